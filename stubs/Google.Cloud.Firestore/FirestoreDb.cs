// Stand-in for Google.Cloud.Firestore (not served here): the database handle of the local document store, and the client it is made from.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Cloud.Firestore.V1;

namespace Google.Cloud.Firestore
{
    public sealed class FirestoreDb
    {
        /// <summary>
        /// Folder that holds the documents (one sub-folder for each project ID). Null keeps them in this
        /// process's memory. Taken at start from the FIRESTORE_STANDIN_FOLDER environment variable, else
        /// from CLOUD_STANDIN_FOLDER + "/firestore"; programs pointed at the same folder share one store.
        /// </summary>
        public static string LocalStoreFolder { get; set; } = Folder();

        private static string Folder()
        {
            string folder = Environment.GetEnvironmentVariable("FIRESTORE_STANDIN_FOLDER");
            string shared = Environment.GetEnvironmentVariable("CLOUD_STANDIN_FOLDER");
            return !string.IsNullOrEmpty(folder) ? folder : string.IsNullOrEmpty(shared) ? null : Path.Combine(shared, "firestore");
        }

        internal string ProjectId { get; }

        private FirestoreDb(string projectId) => ProjectId = projectId;

        public static FirestoreDb Create(string projectId, FirestoreClient client = null) =>
            new FirestoreDb(projectId ?? throw new ArgumentNullException(nameof(projectId)));

        public CollectionReference Collection(string path) => new CollectionReference(this, Paths.Check(path, true));

        public WriteBatch StartBatch() => new WriteBatch(this);
    }

    internal static class Paths
    {
        /// <summary>Collections have an odd number of segments, documents an even number.</summary>
        public static string Check(string path, bool collection)
        {
            string[] segments = (path ?? throw new ArgumentNullException(nameof(path))).Split('/');
            if (Array.Exists(segments, string.IsNullOrEmpty) || (segments.Length % 2 == 1) != collection)
                throw new ArgumentException($"'{path}' is not a valid {(collection ? "collection" : "document")} path.", nameof(path));
            return path;
        }

    }
}

namespace Google.Cloud.Firestore.V1
{
    /// <summary>The connection a FirestoreDb is made over. The local store is reached without one; the credentials are kept but never sent anywhere.</summary>
    public class FirestoreClient
    {
        internal FirestoreClient()
        {
        }
    }

    public sealed class FirestoreClientBuilder
    {
        public Grpc.Core.ChannelCredentials ChannelCredentials { get; set; }

        public FirestoreClient Build() => new FirestoreClient();
    }
}
