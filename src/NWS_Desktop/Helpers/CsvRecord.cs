using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// One row of HelperMethods.GetCSVRecords. Its headers are stored lowercased without white
    /// space, while the readers look columns up both so (record.firstname) and as the exports write
    /// them (record.Congregation_Name, HasProperty(record, "Title")): columns are matched without
    /// case, by member and by key alike.
    /// </summary>
    public sealed class CsvRecord : DynamicObject, IDictionary<string, object>
    {
        private readonly IDictionary<string, object> fields;

        public CsvRecord(IDictionary<string, object> row) => fields = new Dictionary<string, object>(row, StringComparer.OrdinalIgnoreCase);

        public override bool TryGetMember(GetMemberBinder binder, out object result) => fields.TryGetValue(binder.Name, out result);
        public override bool TrySetMember(SetMemberBinder binder, object value) { fields[binder.Name] = value; return true; }
        public override IEnumerable<string> GetDynamicMemberNames() => fields.Keys;

        object IDictionary<string, object>.this[string key] { get => fields[key]; set => fields[key] = value; }
        ICollection<string> IDictionary<string, object>.Keys => fields.Keys;
        ICollection<object> IDictionary<string, object>.Values => fields.Values;
        int ICollection<KeyValuePair<string, object>>.Count => fields.Count;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => fields.IsReadOnly;
        void IDictionary<string, object>.Add(string key, object value) => fields.Add(key, value);
        bool IDictionary<string, object>.ContainsKey(string key) => fields.ContainsKey(key);
        bool IDictionary<string, object>.Remove(string key) => fields.Remove(key);
        bool IDictionary<string, object>.TryGetValue(string key, out object value) => fields.TryGetValue(key, out value);
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => fields.Add(item);
        void ICollection<KeyValuePair<string, object>>.Clear() => fields.Clear();
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => fields.Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => fields.CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => fields.Remove(item);
        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator() => fields.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => fields.GetEnumerator();
    }
}
