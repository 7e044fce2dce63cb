namespace Soltanix.Mobile.Core.Models
{
    /// <summary>
    /// Carries only the number of pending suggestions.
    /// </summary>
    public class Suggestion
    {
        public Suggestion()
        {

        }

        /// <summary>
        /// Gets or sets the suggestion count.
        /// </summary>
        /// <value>The suggestion count.</value>
        public int SuggestionCount { get; set; }
    }
}
