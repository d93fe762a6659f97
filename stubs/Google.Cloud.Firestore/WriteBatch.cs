// Stand-in for Google.Cloud.Firestore (not served here): writes gathered and applied to the local store together, all or none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;

namespace Google.Cloud.Firestore
{
    public sealed class WriteBatch
    {
        private readonly FirestoreDb database;
        private readonly List<(string Path, Func<StoredDocument, Timestamp, StoredDocument> Apply)> writes = new List<(string, Func<StoredDocument, Timestamp, StoredDocument>)>();

        internal WriteBatch(FirestoreDb database) => this.database = database;

        private WriteBatch Add(DocumentReference document, Func<StoredDocument, Timestamp, StoredDocument> apply)
        {
            writes.Add((document.RelativePath, apply));
            return this;
        }

        private static Dictionary<string, object> Map(object documentData) =>
            Values.Serialize(documentData ?? throw new ArgumentNullException(nameof(documentData))) as Dictionary<string, object>
            ?? throw new ArgumentException("The data of a document must be a map of fields.", nameof(documentData));

        private static StoredDocument Stored(StoredDocument old, Dictionary<string, object> fields, Timestamp now) =>
            new StoredDocument { Fields = fields, CreateTime = old?.CreateTime ?? now, UpdateTime = now };

        public WriteBatch Set(DocumentReference documentReference, object documentData, SetOptions options = null)
        {
            var data = Map(documentData);
            bool merge = options?.Merge == true;
            return Add(documentReference, (old, now) => Stored(old, Values.Merge(merge ? old?.Fields : null, data, merge), now));
        }

        public WriteBatch Update(DocumentReference documentReference, IDictionary<string, object> updates) =>
            Update(documentReference, updates.ToDictionary(update => FieldPath.FromDotted(update.Key), update => update.Value));

        public WriteBatch Update(DocumentReference documentReference, IDictionary<FieldPath, object> updates)
        {
            var data = updates.Select(update => (update.Key.Segments, Value: Values.Serialize(update.Value))).ToList();
            return Add(documentReference, (old, now) =>
            {
                if (old == null) throw new RpcException(new Status(StatusCode.NotFound, "No document to update: " + documentReference));
                return Stored(old, data.Aggregate(old.Fields, (fields, update) => Values.SetPath(fields, update.Segments, update.Value)), now);
            });
        }

        public WriteBatch Delete(DocumentReference documentReference) =>
            Add(documentReference, (old, now) => null);

        /// <summary>A refused write (update of a missing document) fails the task and leaves the store as it was.</summary>
        public Task<IList<WriteResult>> CommitAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                LocalStore.Commit(database, writes);
                return Task.FromResult<IList<WriteResult>>(writes.Select(_ => new WriteResult()).ToList());
            }
            catch (Exception exception)
            {
                return Task.FromException<IList<WriteResult>>(exception);
            }
        }
    }

    public sealed class WriteResult
    {
        internal WriteResult()
        {
        }
    }
}
