// Stand-in for the maker's sign-in and cloud functions (not to be had): a local HTTP service on the Firestore and Firebase.Auth stand-ins' store and accounts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Auth;
using Google.Cloud.Firestore;

namespace CloudFunctions
{
    /// <summary>What the service needs from the program's config.</summary>
    public sealed class CloudFunctionsOptions
    {
        /// <summary>The key the sharing requests are sealed with (the config's bjjw).</summary>
        public string SharingKey { get; set; }

        /// <summary>The key of the phone app's sign-in token (the config's NWP_AUTH_TOKEN_KEY).</summary>
        public string AppTokenKey { get; set; }

        /// <summary>The document projects of the sharing regions and app servers (their ServerName); searched in this order.</summary>
        public List<string> Projects { get; set; } = new List<string>();

        /// <summary>The diagnostics sign-in's code and the key it is sealed with (the config's DIAG_CODE and DIAG_TOKEN_CODE).</summary>
        public string DiagnosticsCode { get; set; }

        public string DiagnosticsTokenKey { get; set; }

        /// <summary>The key the phone app's notifications are sealed with (the config's NWP_MESSAGING_KEY).</summary>
        public string MessagingKey { get; set; }

        /// <summary>The public speaker sharing projects (public-speaker-sharing-&lt;region ID&gt;) whose verification codes are mailed.</summary>
        public List<string> SpeakerSharingProjects { get; set; } = new List<string>();
    }

    /// <summary>
    /// Answers each function under the last segment of the request's path. What the functions keep - congregations,
    /// the accounts minted for them and the logs - stands in the document store's project <see cref="OwnProject"/>;
    /// the congregations' shared persons and app documents are read where the program writes them.
    /// </summary>
    public sealed partial class CloudFunctionsService : IDisposable
    {
        public const string OwnProject = "cloud-functions";
        public const string DefaultAddress = "http://localhost:5117/";

        private readonly HttpListener listener = new HttpListener();
        private readonly CloudFunctionsOptions options;
        private readonly FirestoreDb own = FirestoreDb.Create(OwnProject);
        private readonly FirebaseAuthProvider accounts = new FirebaseAuthProvider(new FirebaseConfig(null));
        private readonly Dictionary<string, Func<JsonObject, Task<JsonObject>>> functions;

        public string Address { get; }

        public CloudFunctionsService(string address, CloudFunctionsOptions options)
        {
            Address = address.EndsWith("/") ? address : address + "/";
            this.options = options;
            listener.Prefixes.Add(Address);
            functions = new Dictionary<string, Func<JsonObject, Task<JsonObject>>>(StringComparer.Ordinal);
            AddSharingFunctions();
            AddRequestFunctions();
            AddAppFunctions();
            AddDiagnosticsFunctions();
        }

        /// <summary>Starts on a free loopback port.</summary>
        public static CloudFunctionsService StartOnFreePort(CloudFunctionsOptions options)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var service = new CloudFunctionsService($"http://127.0.0.1:{port}/", options);
            service.Start();
            return service;
        }

        public void Start()
        {
            listener.Start();
            _ = Task.Run(AcceptAsync);
            StartMailing();
        }

        public void Dispose()
        {
            listener.Close();
            mailers.ForEach(mailer => mailer.StopAsync());
        }

        private async Task AcceptAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception exception) when (exception is HttpListenerException || exception is ObjectDisposedException) { return; }
                _ = Task.Run(() => AnswerAsync(context));
            }
        }

        private async Task AnswerAsync(HttpListenerContext context)
        {
            int status = 200;
            JsonObject reply;
            try
            {
                string name = context.Request.Url.Segments.Last().Trim('/');
                string[] segments = context.Request.Url.Segments;
                regionProject.Value = segments.Length > 2 ? segments[^2].Trim('/') : null;
                string body = await new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
                JsonObject request = JsonNode.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body) as JsonObject ?? new JsonObject();
                if (functions.TryGetValue(name, out var function)) reply = await function(request);
                else { status = 404; reply = new JsonObject { ["result"] = "ERROR", ["errorMessage"] = "No function " + name }; }
            }
            catch (Exception exception)
            {
                status = 500;
                reply = new JsonObject { ["result"] = "ERROR", ["errorMessage"] = exception.Message };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }

        /// <summary>A member of a request, whatever the case of its name.</summary>
        private static string Text(JsonObject request, string name)
        {
            var pair = request.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            return pair.Value is JsonValue value && value.TryGetValue(out string text) ? text : pair.Value?.ToJsonString();
        }

        /// <summary>
        /// The custom token of the local account kept for this holder, made the first time. The Firebase.Auth
        /// stand-in takes a custom token as the ID of the account it signs in.
        /// </summary>
        private async Task<string> TokenFor(string holder)
        {
            DocumentReference document = own.Collection("accounts").Document(holder);
            DocumentSnapshot snapshot = await document.GetSnapshotAsync();
            if (snapshot.Exists)
            {
                string localId = snapshot.GetValue<string>("LocalId");
                try { return (await accounts.SignInWithCustomTokenAsync(localId)).User.LocalId; }
                catch (FirebaseAuthException) { }
            }
            FirebaseAuthLink link = await accounts.CreateUserWithEmailAndPasswordAsync(holder + "." + Guid.NewGuid().ToString("N") + "@cloud-functions.local", Guid.NewGuid().ToString());
            await document.SetAsync(new Dictionary<string, object> { { "LocalId", link.User.LocalId } });
            return link.User.LocalId;
        }

        /// <summary>
        /// The project a request's address names before the function's name: each sharing region's and app server's functions
        /// have their own address (the config's CloudFunction(s), such as http://localhost:5117/sharing-13/ or
        /// http://localhost:5117/app-1/), and keep to its project.
        /// </summary>
        private static readonly AsyncLocal<string> regionProject = new AsyncLocal<string>();

        /// <summary>
        /// The congregation's documents under this collection in the region's project the request was sent to; a request
        /// to the service's own address gets those of the first project that holds any.
        /// </summary>
        private async Task<(FirestoreDb Project, IReadOnlyList<DocumentSnapshot> Documents)> Find(string code, string collection)
        {
            IEnumerable<string> projects = RequestProjects();
            foreach (string project in projects)
            {
                FirestoreDb db = FirestoreDb.Create(project);
                var documents = (await db.Collection("Congregations").Document(code).Collection(collection).GetSnapshotAsync()).Documents;
                if (documents.Count > 0) return (db, documents);
            }
            return (projects.Select(project => FirestoreDb.Create(project)).FirstOrDefault(), Array.Empty<DocumentSnapshot>());
        }

        /// <summary>The project the request's address names (a sharing region's or an app server's); at the service's own address, all of them.</summary>
        private IEnumerable<string> RequestProjects() => string.IsNullOrEmpty(regionProject.Value) ? Projects() : new[] { regionProject.Value };

        /// <summary>The configured projects; else those the store's folder holds.</summary>
        private IEnumerable<string> Projects()
        {
            if (options.Projects.Count > 0) return options.Projects;
            string folder = FirestoreDb.LocalStoreFolder;
            return folder == null || !Directory.Exists(folder) ? Enumerable.Empty<string>()
                : Directory.GetDirectories(folder).Select(d => Uri.UnescapeDataString(Path.GetFileName(d))).Where(p => p != OwnProject).OrderBy(p => p, StringComparer.Ordinal);
        }

        /// <summary>Keeps a line of the congregation's activity, which GetActivityLog and the security log read back.</summary>
        private Task Log(string code, int dataType, string name, string email = "", string device = "") =>
            own.Collection("activity").Document().SetAsync(new Dictionary<string, object>
            {
                { "code", code }, { "timestamp", DateTime.UtcNow.ToString("o") }, { "dataType", dataType }, { "name", name ?? "" }, { "email", email ?? "" }, { "deviceid", device ?? "" }
            });

        private async Task<List<Dictionary<string, object>>> Activity(string code) =>
            (await own.Collection("activity").WhereEqualTo("code", code).GetSnapshotAsync()).Documents.Select(d => d.ToDictionary()).ToList();

        /// <summary>
        /// Settings: the address from the first argument or CLOUD_FUNCTIONS_ADDRESS (default http://localhost:5117/);
        /// the keys (sharing, app, notifications, diagnostics), the projects and the speaker sharing projects of its regions from the program's config file (--config PATH or CLOUD_FUNCTIONS_CONFIG), overridden by
        /// CLOUD_FUNCTIONS_SHARING_KEY, CLOUD_FUNCTIONS_APP_KEY and CLOUD_FUNCTIONS_PROJECTS (comma-separated).
        /// The store is the one CLOUD_STANDIN_FOLDER (or FIRESTORE_STANDIN_FOLDER / FIREBASE_AUTH_STANDIN_FILE) names.
        /// </summary>
        public static async Task Main(string[] args)
        {
            string Argument(string name) { int i = Array.IndexOf(args, name); return i >= 0 && i + 1 < args.Length ? args[i + 1] : null; }
            string address = args.FirstOrDefault(a => a.StartsWith("http", StringComparison.OrdinalIgnoreCase)) ?? Environment.GetEnvironmentVariable("CLOUD_FUNCTIONS_ADDRESS") ?? DefaultAddress;
            var options = new CloudFunctionsOptions();
            string config = Argument("--config") ?? Environment.GetEnvironmentVariable("CLOUD_FUNCTIONS_CONFIG");
            if (!string.IsNullOrEmpty(config))
            {
                var values = new List<(string Name, string Value)>();
                Collect(JsonNode.Parse(File.ReadAllText(config)), values);
                options.SharingKey = values.FirstOrDefault(v => v.Name == "bjjw").Value;
                options.AppTokenKey = values.FirstOrDefault(v => v.Name == "NWP_AUTH_TOKEN_KEY").Value;
                options.DiagnosticsCode = values.FirstOrDefault(v => v.Name == "DIAG_CODE").Value;
                options.DiagnosticsTokenKey = values.FirstOrDefault(v => v.Name == "DIAG_TOKEN_CODE").Value;
                options.Projects = values.Where(v => v.Name == "ServerName" && !string.IsNullOrEmpty(v.Value)).Select(v => v.Value).Distinct().ToList();
                options.MessagingKey = values.FirstOrDefault(v => v.Name == "NWP_MESSAGING_KEY").Value;
                options.SpeakerSharingProjects = (JsonNode.Parse(File.ReadAllText(config))["SharingRegions"] as JsonArray ?? new JsonArray()).Select(r => "public-speaker-sharing-" + r["ID"]).ToList();
            }
            options.SharingKey = Environment.GetEnvironmentVariable("CLOUD_FUNCTIONS_SHARING_KEY") ?? options.SharingKey;
            options.AppTokenKey = Environment.GetEnvironmentVariable("CLOUD_FUNCTIONS_APP_KEY") ?? options.AppTokenKey;
            string projects = Environment.GetEnvironmentVariable("CLOUD_FUNCTIONS_PROJECTS");
            if (!string.IsNullOrEmpty(projects)) options.Projects = projects.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

            using var service = new CloudFunctionsService(address, options);
            service.Start();
            Console.WriteLine("Cloud functions stand-in listening on " + service.Address + " (Ctrl+C stops it).");
            var stop = new TaskCompletionSource();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.TrySetResult(); };
            await stop.Task;
        }

        private static void Collect(JsonNode node, List<(string, string)> values)
        {
            if (node is JsonObject map)
                foreach (var pair in map)
                {
                    if (pair.Value is JsonValue value && value.TryGetValue(out string text)) values.Add((pair.Key, text));
                    else Collect(pair.Value, values);
                }
            else if (node is JsonArray list)
                foreach (var item in list) Collect(item, values);
        }
    }
}
