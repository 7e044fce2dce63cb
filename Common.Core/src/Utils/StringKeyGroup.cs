using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Common.Core.Utils
{
    /// <summary>
    /// The items that share one key, for grouped lists.
    /// </summary>
    public class StringKeyGroup<T> : List<T>
    {
        public StringKeyGroup(string key, IEnumerable<T> items)
            : base(items)
        {
            Key = key;
        }

        public string Key { get; private set; }

        /// <summary>
        /// Groups keep the order of their first item unless sort orders them by key.
        /// </summary>
        public static ObservableCollection<StringKeyGroup<T>> CreateGroups(IEnumerable<T> items, Func<T, string> keySelector, bool sort)
        {
            var groups = items.GroupBy(keySelector).Select(g => new StringKeyGroup<T>(g.Key, g));
            if (sort)
                groups = groups.OrderBy(g => g.Key);
            return new ObservableCollection<StringKeyGroup<T>>(groups);
        }
    }
}
