// Stand-in for Google.Cloud.Firestore (not served here): a document as it was read from the local store.
using System;
using System.Collections.Generic;

namespace Google.Cloud.Firestore
{
    public sealed class DocumentSnapshot
    {
        private readonly Dictionary<string, object> fields;

        internal DocumentSnapshot(DocumentReference reference, StoredDocument document)
        {
            Reference = reference;
            fields = document?.Fields;
            UpdateTime = document?.UpdateTime;
        }

        internal static DocumentSnapshot Read(DocumentReference reference) =>
            new DocumentSnapshot(reference, LocalStore.Read(reference.Database, reference.RelativePath));

        public DocumentReference Reference { get; }
        public Timestamp? UpdateTime { get; }
        public string Id => Reference.Id;
        public bool Exists => fields != null;

        /// <summary>A copy of the fields; null when the document does not exist.</summary>
        public Dictionary<string, object> ToDictionary() => fields == null ? null : Values.Deserialize<Dictionary<string, object>>(fields);

        /// <summary>Paths are dotted ("a.b" is field b of map a), as are the names given to Update.</summary>
        public bool ContainsField(string path) => TryGetRaw(FieldPath.FromDotted(path), out _);

        public T GetValue<T>(string path) =>
            TryGetValue(path, out T value) ? value : throw new InvalidOperationException($"Field '{path}' is not present in document {Reference}.");

        public bool TryGetValue<T>(string path, out T value)
        {
            bool found = TryGetRaw(FieldPath.FromDotted(path), out object raw);
            value = found ? Values.Deserialize<T>(raw) : default;
            return found;
        }

        internal bool TryGetRaw(FieldPath path, out object value)
        {
            value = null;
            return fields != null && Values.TryGetPath(fields, path.Segments, out value);
        }
    }
}
