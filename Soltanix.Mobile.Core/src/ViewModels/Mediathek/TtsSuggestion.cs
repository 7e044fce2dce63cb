/*
 * A text-to-speech suggestion entry with an id, a language and a display name.
 */
namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    public class TtsSuggestion : ITtsItem
    {
        public TtsSuggestion()
        {
        }

        public int Id { get; set; }

        public string Language { get; set; }

        public string Name { get; set; }
    }
}
