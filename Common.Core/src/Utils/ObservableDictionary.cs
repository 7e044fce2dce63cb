using System.Collections.Generic;

namespace Common.Core.Utils
{
    /// <summary>
    /// A dictionary that bindings can index by key.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
