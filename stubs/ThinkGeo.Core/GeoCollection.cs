// Stand-in for ThinkGeo.Core (not the vendor's library): an ordered collection whose items also have keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ThinkGeo.Core
{
    public class GeoCollection<T> : IEnumerable<T>
    {
        private readonly List<KeyValuePair<string, T>> items = new List<KeyValuePair<string, T>>();

        public T this[string key] => items[IndexOfKey(key) is int i && i >= 0 ? i : throw new KeyNotFoundException(key)].Value;

        /// <summary>Adds under the item's own id (a feature's Id), or a new unique key.</summary>
        public void Add(T item) => Add(item is Feature feature && feature.Id != null ? feature.Id : Guid.NewGuid().ToString(), item);

        public void Add(string key, T item) => Insert(items.Count, key, item);

        public void Insert(int index, string key, T item)
        {
            if (Contains(key))
                throw new ArgumentException("An item with the same key has already been added: " + key, nameof(key));
            items.Insert(index, new KeyValuePair<string, T>(key, item));
        }

        public bool Contains(string key) => IndexOfKey(key) >= 0;

        public bool Remove(string key)
        {
            int index = IndexOfKey(key);
            if (index < 0)
                return false;
            items.RemoveAt(index);
            return true;
        }

        public bool Remove(T item)
        {
            int index = items.FindIndex(pair => EqualityComparer<T>.Default.Equals(pair.Value, item));
            if (index < 0)
                return false;
            items.RemoveAt(index);
            return true;
        }

        public void Clear() => items.Clear();

        public System.Collections.ObjectModel.Collection<string> GetKeys() => new System.Collections.ObjectModel.Collection<string>(items.Select(pair => pair.Key).ToList());

        public IEnumerator<T> GetEnumerator() => items.Select(pair => pair.Value).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private int IndexOfKey(string key) => items.FindIndex(pair => pair.Key == key);
    }
}
