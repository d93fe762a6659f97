// Stand-in for Google.Cloud.Firestore (not served here): queries over one collection of the local store, run for real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Cloud.Firestore
{
    public class Query
    {
        private enum Op { Equal, GreaterThan, ArrayContains }

        internal FirestoreDb Database { get; }
        internal string CollectionPath { get; }
        private readonly List<(FieldPath Field, Op Op, object Value)> filters = new List<(FieldPath, Op, object)>();

        internal Query(FirestoreDb database, string collectionPath)
        {
            Database = database;
            CollectionPath = collectionPath;
        }

        private Query AddFilter(string path, Op op, object value)
        {
            var query = new Query(Database, CollectionPath);
            query.filters.AddRange(filters);
            query.filters.Add((FieldPath.FromDotted(path), op, Values.Serialize(value)));
            return query;
        }

        public Query WhereEqualTo(string path, object value) => AddFilter(path, Op.Equal, value);
        public Query WhereGreaterThan(string path, object value) => AddFilter(path, Op.GreaterThan, value);
        public Query WhereArrayContains(string path, object value) => AddFilter(path, Op.ArrayContains, value);

        public Task<QuerySnapshot> GetSnapshotAsync(CancellationToken cancellationToken = default) => Task.FromResult(Run(null));

        public FirestoreChangeListener Listen(Action<QuerySnapshot> callback, CancellationToken cancellationToken = default) =>
            Listen((snapshot, token) => { callback(snapshot); return Task.CompletedTask; }, cancellationToken);

        public FirestoreChangeListener Listen(Func<QuerySnapshot, CancellationToken, Task> callback, CancellationToken cancellationToken = default)
        {
            QuerySnapshot previous = null;
            return FirestoreChangeListener.Start(() => Run(previous),
                snapshot => string.Join("|", snapshot.Documents.Select(document => document.Id + "@" + document.UpdateTime)),
                (snapshot, token) => { previous = snapshot; return callback(snapshot, token); }, cancellationToken);
        }

        /// <summary>
        /// Runs the query on the documents as they are now, in document ID order (by the compared field first where a
        /// WhereGreaterThan is given); the changes are told against the previous result, if any.
        /// </summary>
        private QuerySnapshot Run(QuerySnapshot previous)
        {
            Timestamp readTime = Timestamp.GetCurrentTimestamp();
            var documents = LocalStore.ReadCollection(Database, CollectionPath)
                .Select(entry => new DocumentSnapshot(new DocumentReference(Database, CollectionPath + "/" + entry.Id), entry.Document))
                .Where(document => filters.All(filter => Matches(document, filter)))
                .OrderBy(document => 0);
            foreach (var filter in filters.Where(filter => filter.Op == Op.GreaterThan))
                documents = documents.ThenBy(document => document.TryGetRaw(filter.Field, out object value) ? value : null, Comparer<object>.Create(Values.Compare));
            var result = documents.ThenBy(document => document.Id, StringComparer.Ordinal).ToList();
            return new QuerySnapshot(result, Changes(previous?.Documents ?? new List<DocumentSnapshot>(), result), readTime);
        }

        private static bool Matches(DocumentSnapshot document, (FieldPath Field, Op Op, object Value) filter)
        {
            if (!document.TryGetRaw(filter.Field, out object value)) return false;
            switch (filter.Op)
            {
                case Op.Equal: return Values.ValueEquals(value, filter.Value);
                case Op.ArrayContains: return value is List<object> list && list.Any(item => Values.ValueEquals(item, filter.Value));
                default: return Values.SameKind(value, filter.Value) && Values.Compare(value, filter.Value) > 0;
            }
        }

        private static List<DocumentChange> Changes(IReadOnlyList<DocumentSnapshot> before, List<DocumentSnapshot> after)
        {
            var changes = before.Where(old => !after.Any(now => now.Id == old.Id))
                .Select(old => new DocumentChange(old, DocumentChange.Type.Removed)).ToList();
            foreach (DocumentSnapshot now in after)
            {
                DocumentSnapshot old = before.FirstOrDefault(document => document.Id == now.Id);
                if (old == null) changes.Add(new DocumentChange(now, DocumentChange.Type.Added));
                else if (old.UpdateTime != now.UpdateTime) changes.Add(new DocumentChange(now, DocumentChange.Type.Modified));
            }
            return changes;
        }
    }

    public sealed class QuerySnapshot
    {
        internal QuerySnapshot(IReadOnlyList<DocumentSnapshot> documents, IReadOnlyList<DocumentChange> changes, Timestamp readTime)
        {
            Documents = documents;
            Changes = changes;
            ReadTime = readTime;
        }

        public IReadOnlyList<DocumentSnapshot> Documents { get; }
        /// <summary>For a listener: what differs from the result it was told before (at first, every document Added).</summary>
        public IReadOnlyList<DocumentChange> Changes { get; }
        public Timestamp ReadTime { get; }
        public int Count => Documents.Count;
    }

    public sealed class DocumentChange
    {
        public enum Type { Added, Removed, Modified }

        internal DocumentChange(DocumentSnapshot document, Type changeType)
        {
            Document = document;
            ChangeType = changeType;
        }

        public DocumentSnapshot Document { get; }
        public Type ChangeType { get; }
    }
}
