// Stand-in for Firebase.Storage (not served here): files are put, fetched and deleted under a local folder; no storage service is reached.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class FirebaseStorageOptions
    {
        public Func<Task<string>> AuthTokenAsyncFactory { get; set; }
    }

    public sealed class FirebaseStorageException : Exception
    {
        public FirebaseStorageException(string url, string responseData)
            : base("Exception occured while processing the request.\nUrl: " + url + "\nResponse: " + responseData)
        {
        }
    }

    /// <summary>
    /// Bucket files live in LocalFolder/&lt;bucket&gt;/&lt;child path&gt;. LocalFolder comes from the FIREBASE_STORAGE_STANDIN_FOLDER
    /// environment variable, else CLOUD_STANDIN_FOLDER + "/storage", else a folder in the temporary directory.
    /// </summary>
    public sealed class FirebaseStorage
    {
        public static string LocalFolder { get; set; } = Folder();

        private static string Folder()
        {
            string folder = Environment.GetEnvironmentVariable("FIREBASE_STORAGE_STANDIN_FOLDER");
            string shared = Environment.GetEnvironmentVariable("CLOUD_STANDIN_FOLDER");
            return !string.IsNullOrEmpty(folder) ? folder : Path.Combine(string.IsNullOrEmpty(shared) ? Path.GetTempPath() : shared, "storage");
        }

        public FirebaseStorage(string storageBucket, FirebaseStorageOptions options = null)
        {
            StorageBucket = storageBucket;
            Options = options ?? new FirebaseStorageOptions();
        }

        internal string StorageBucket { get; }
        internal FirebaseStorageOptions Options { get; }

        public FirebaseStorageReference Child(string childRoot) => new FirebaseStorageReference(this, childRoot);
    }

    public sealed class FirebaseStorageReference
    {
        private readonly FirebaseStorage storage;
        private readonly string path;

        internal FirebaseStorageReference(FirebaseStorage storage, string path)
        {
            this.storage = storage;
            this.path = path.Trim('/');
        }

        public FirebaseStorageReference Child(string name) => new FirebaseStorageReference(storage, path + "/" + name.Trim('/'));

        private string FilePath => Path.Combine(FirebaseStorage.LocalFolder, storage.StorageBucket ?? "", path);

        private string Url => new Uri(Path.GetFullPath(FilePath)).AbsoluteUri;

        /// <summary>The file is written under the folder; the task's result is its download URL (a file: URL).</summary>
        public FirebaseStorageTask PutAsync(Stream stream) => new FirebaseStorageTask(Put(stream));

        private async Task<string> Put(Stream stream)
        {
            await Authorize().ConfigureAwait(false);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var file = File.Create(FilePath)) await stream.CopyToAsync(file).ConfigureAwait(false);
            return Url;
        }

        public async Task DeleteAsync()
        {
            await Authorize().ConfigureAwait(false);
            if (!File.Exists(FilePath)) throw new FirebaseStorageException(Url, "404 Not Found");
            File.Delete(FilePath);
        }

        /// <summary>As with the storage rules, a call without a sign-in token is refused.</summary>
        private async Task Authorize()
        {
            string token = storage.Options.AuthTokenAsyncFactory == null ? null : await storage.Options.AuthTokenAsyncFactory().ConfigureAwait(false);
            if (string.IsNullOrEmpty(token)) throw new FirebaseStorageException(Url, "403 Forbidden: no sign-in token");
        }
    }

    public sealed class FirebaseStorageTask
    {
        private readonly Task<string> targetTask;

        internal FirebaseStorageTask(Task<string> targetTask) => this.targetTask = targetTask;

        public TaskAwaiter<string> GetAwaiter() => targetTask.GetAwaiter();
    }
}
