// Stand-in for Google.Cloud.Firestore (not served here): where the documents are kept - in memory, or as one JSON file for each document under FirestoreDb.LocalStoreFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Cloud.Firestore
{
    internal sealed class StoredDocument
    {
        public Dictionary<string, object> Fields;
        public Timestamp CreateTime;
        public Timestamp UpdateTime;
    }

    internal static class LocalStore
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<string, StoredDocument> Memory = new Dictionary<string, StoredDocument>(StringComparer.Ordinal);
        private static TaskCompletionSource<bool> changed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>Completes at the next write made in this process.</summary>
        public static Task Changed { get { lock (Gate) return changed.Task; } }

        /// <summary>Writes by other processes into the folder are picked up by looking again this often.</summary>
        public static int PollMilliseconds => FirestoreDb.LocalStoreFolder == null ? Timeout.Infinite : 250;

        public static StoredDocument Read(FirestoreDb db, string path)
        {
            lock (Gate)
            {
                if (FirestoreDb.LocalStoreFolder == null) return Memory.TryGetValue(db.ProjectId + "\n" + path, out var document) ? document : null;
                return ReadFile(db, FileOf(db, path) + ".json");
            }
        }

        public static List<(string Id, StoredDocument Document)> ReadCollection(FirestoreDb db, string collectionPath)
        {
            lock (Gate)
            {
                if (FirestoreDb.LocalStoreFolder == null)
                {
                    string prefix = db.ProjectId + "\n" + collectionPath + "/";
                    return Memory.Where(entry => entry.Key.StartsWith(prefix, StringComparison.Ordinal) && entry.Key.IndexOf('/', prefix.Length) < 0)
                        .Select(entry => (entry.Key.Substring(prefix.Length), entry.Value)).ToList();
                }
                string folder = FileOf(db, collectionPath);
                if (!Directory.Exists(folder)) return new List<(string, StoredDocument)>();
                return Directory.GetFiles(folder, "*.json")
                    .Select(file => (Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(file)), ReadFile(db, file)))
                    .Where(entry => entry.Item2 != null).ToList();
            }
        }

        /// <summary>Applies the writes in order, all or none; a write gets the document as the writes before it left it (null: none).</summary>
        public static void Commit(FirestoreDb db, IReadOnlyList<(string Path, Func<StoredDocument, Timestamp, StoredDocument> Apply)> writes)
        {
            lock (Gate)
            {
                using (FolderLock(db))
                {
                    Timestamp now = Timestamp.GetCurrentTimestamp();
                    var pending = new Dictionary<string, StoredDocument>(StringComparer.Ordinal);
                    foreach (var (path, apply) in writes)
                        pending[path] = apply(pending.TryGetValue(path, out var document) ? document : Read(db, path), now);
                    foreach (var entry in pending) Write(db, entry.Key, entry.Value);
                    var signal = changed;
                    changed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    signal.TrySetResult(true);
                }
            }
        }

        private static void Write(FirestoreDb db, string path, StoredDocument document)
        {
            if (FirestoreDb.LocalStoreFolder == null)
            {
                if (document == null) Memory.Remove(db.ProjectId + "\n" + path);
                else Memory[db.ProjectId + "\n" + path] = document;
                return;
            }
            string file = FileOf(db, path) + ".json";
            if (document == null)
            {
                if (File.Exists(file)) File.Delete(file);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string temporary = Path.Combine(Path.GetDirectoryName(file), Guid.NewGuid().ToString("N") + ".tmp");
            using (var stream = File.Create(temporary))
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                writer.WriteStartObject();
                writer.WriteString("createTime", Text(document.CreateTime));
                writer.WriteString("updateTime", Text(document.UpdateTime));
                writer.WritePropertyName("fields");
                WriteMap(writer, document.Fields);
                writer.WriteEndObject();
            }
            File.Move(temporary, file, true);
        }

        private static IDisposable FolderLock(FirestoreDb db)
        {
            if (FirestoreDb.LocalStoreFolder == null) return null;
            string file = Path.Combine(FileOf(db, ""), ".lock");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            while (true)
            {
                try { return new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) { Thread.Sleep(5); }
            }
        }

        /// <summary>The file (less ".json") or folder of a path; each segment is escaped so that any ID is a safe file name.</summary>
        private static string FileOf(FirestoreDb db, string path) =>
            Path.Combine(new[] { FirestoreDb.LocalStoreFolder, Escape(db.ProjectId) }
                .Concat(path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Escape)).ToArray());

        private static string Escape(string segment) => Uri.EscapeDataString(segment).Replace(".", "%2E");

        private static StoredDocument ReadFile(FirestoreDb db, string file)
        {
            byte[] bytes;
            try { bytes = File.ReadAllBytes(file); }
            catch (Exception exception) when (exception is FileNotFoundException || exception is DirectoryNotFoundException) { return null; }
            using (var json = JsonDocument.Parse(bytes))
            {
                var root = json.RootElement;
                return new StoredDocument
                {
                    CreateTime = ParseTimestamp(root.GetProperty("createTime").GetString()),
                    UpdateTime = ParseTimestamp(root.GetProperty("updateTime").GetString()),
                    Fields = ReadMap(db, root.GetProperty("fields")),
                };
            }
        }

        private static string Text(Timestamp timestamp) => timestamp.Seconds.ToString(CultureInfo.InvariantCulture) + ":" + timestamp.Nanoseconds.ToString(CultureInfo.InvariantCulture);

        private static Timestamp ParseTimestamp(string text)
        {
            string[] parts = text.Split(':');
            return Timestamp.FromTicks(long.Parse(parts[0], CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond + long.Parse(parts[1], CultureInfo.InvariantCulture) / 100);
        }

        private static void WriteMap(Utf8JsonWriter writer, Dictionary<string, object> map)
        {
            writer.WriteStartObject();
            foreach (var entry in map)
            {
                writer.WritePropertyName(entry.Key);
                WriteValue(writer, entry.Value);
            }
            writer.WriteEndObject();
        }

        /// <summary>null, true/false, whole numbers, strings and arrays stand as themselves; every other kind is an object of one tagged property.</summary>
        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNullValue(); return;
                case bool b: writer.WriteBooleanValue(b); return;
                case long l: writer.WriteNumberValue(l); return;
                case string s: writer.WriteStringValue(s); return;
                case List<object> list:
                    writer.WriteStartArray();
                    foreach (object item in list) WriteValue(writer, item);
                    writer.WriteEndArray();
                    return;
            }
            writer.WriteStartObject();
            switch (value)
            {
                case double d: writer.WriteString("double", d.ToString("R", CultureInfo.InvariantCulture)); break;
                case Timestamp t: writer.WriteString("timestamp", Text(t)); break;
                case byte[] bytes: writer.WriteBase64String("bytes", bytes); break;
                case Dictionary<string, object> map: writer.WritePropertyName("map"); WriteMap(writer, map); break;
            }
            writer.WriteEndObject();
        }

        private static Dictionary<string, object> ReadMap(FirestoreDb db, JsonElement element) =>
            element.EnumerateObject().ToDictionary(property => property.Name, property => ReadValue(db, property.Value));

        private static object ReadValue(FirestoreDb db, JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Null: return null;
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return element.GetInt64();
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Array: return element.EnumerateArray().Select(item => ReadValue(db, item)).ToList();
            }
            var tagged = element.EnumerateObject().First();
            switch (tagged.Name)
            {
                case "double": return double.Parse(tagged.Value.GetString(), CultureInfo.InvariantCulture);
                case "timestamp": return ParseTimestamp(tagged.Value.GetString());
                case "bytes": return tagged.Value.GetBytesFromBase64();
                default: return ReadMap(db, tagged.Value);
            }
        }
    }
}
