// Stand-in for Google.Cloud.Firestore (not served here): a document and a collection of the local store, read, written and listened to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Cloud.Firestore
{
    public sealed class DocumentReference
    {
        internal FirestoreDb Database { get; }
        internal string RelativePath { get; }

        internal DocumentReference(FirestoreDb database, string path)
        {
            Database = database;
            RelativePath = path;
        }

        public string Id => RelativePath.Substring(RelativePath.LastIndexOf('/') + 1);

        public CollectionReference Collection(string path) => new CollectionReference(Database, Paths.Check(RelativePath + "/" + path, true));

        public Task<DocumentSnapshot> GetSnapshotAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(DocumentSnapshot.Read(this));

        public async Task<WriteResult> SetAsync(object documentData, SetOptions options = null, CancellationToken cancellationToken = default) =>
            (await Database.StartBatch().Set(this, documentData, options).CommitAsync(cancellationToken).ConfigureAwait(false))[0];

        public async Task<WriteResult> UpdateAsync(IDictionary<string, object> updates, CancellationToken cancellationToken = default) =>
            (await Database.StartBatch().Update(this, updates).CommitAsync(cancellationToken).ConfigureAwait(false))[0];

        public async Task<WriteResult> DeleteAsync(CancellationToken cancellationToken = default) =>
            (await Database.StartBatch().Delete(this).CommitAsync(cancellationToken).ConfigureAwait(false))[0];

        public FirestoreChangeListener Listen(Action<DocumentSnapshot> callback, CancellationToken cancellationToken = default) =>
            Listen((snapshot, token) => { callback(snapshot); return Task.CompletedTask; }, cancellationToken);

        public FirestoreChangeListener Listen(Func<DocumentSnapshot, CancellationToken, Task> callback, CancellationToken cancellationToken = default) =>
            FirestoreChangeListener.Start(() => DocumentSnapshot.Read(this), snapshot => snapshot.Exists + "@" + snapshot.UpdateTime, callback, cancellationToken);

        public override string ToString() => RelativePath;
    }

    public sealed class CollectionReference : Query
    {
        internal CollectionReference(FirestoreDb database, string path) : base(database, path)
        {
        }

        public DocumentReference Document(string documentPath) => new DocumentReference(Database, Paths.Check(CollectionPath + "/" + documentPath, false));

        /// <summary>A new document with a random 20-character ID.</summary>
        public DocumentReference Document()
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return Document(new string(Enumerable.Range(0, 20).Select(_ => letters[Random.Shared.Next(letters.Length)]).ToArray()));
        }
    }
}
