/*
 * Holds one search response: matching users plus compositions found by text and by tag, with count
 * properties kept alongside the lists.
 */
namespace Soltanix.Mobile.Core.Models
{
    using System.Collections.ObjectModel;

    public class SearchResult
    {
        public SearchResult()
        {

        }

        public ObservableCollection<User> Users { get; set; }

        public ObservableCollection<Composition> ClipsByText { get; set; }

        public ObservableCollection<Composition> ClipsByTag { get; set; }

        public int ClipsCount { get; set; }

        public int ClipsByTextCount { get; set; }

        public int CliptByTagCount { get; set; }

        public int UsersCount { get; set; }
    }
}
