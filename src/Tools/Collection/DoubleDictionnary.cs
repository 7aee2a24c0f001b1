namespace Tools.Collection
{
    using System.Collections.Generic;

    /// <summary>
    /// Dictionary keyed by a pair of keys. Reading a pair that was never set throws
    /// KeyNotFoundException, as a Dictionary does.
    /// </summary>
    public class DoubleDictionnary<TKey1, TKey2, TValue>
    {
        private readonly Dictionary<TKey1, Dictionary<TKey2, TValue>> values = new Dictionary<TKey1, Dictionary<TKey2, TValue>>();

        public TValue this[TKey1 key1, TKey2 key2]
        {
            get { return values[key1][key2]; }
            set
            {
                Dictionary<TKey2, TValue> inner;
                if (!values.TryGetValue(key1, out inner))
                {
                    inner = new Dictionary<TKey2, TValue>();
                    values.Add(key1, inner);
                }
                inner[key2] = value;
            }
        }

        public bool ContainsKeys(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TValue> inner;
            return values.TryGetValue(key1, out inner) && inner.ContainsKey(key2);
        }
    }
}
