// Stand-in for Google.Apis.Gmail.v1 (not served here): messages sent are written as .eml files to a local outbox folder; no mail service is reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Services;
using MimeKit;

namespace Google.Apis.Gmail.v1
{
    /// <summary>
    /// OutboxFolder comes from the GMAIL_OUTBOX_FOLDER environment variable, else CLOUD_STANDIN_FOLDER + "/gmail-outbox",
    /// else a folder in the temporary directory. Each sent message is one file: OutboxFolder/&lt;user&gt;/&lt;message id&gt;.eml.
    /// </summary>
    public class GmailService : BaseClientService
    {
        public static string OutboxFolder { get; set; } = Folder();

        private static string Folder()
        {
            string folder = Environment.GetEnvironmentVariable("GMAIL_OUTBOX_FOLDER");
            string shared = Environment.GetEnvironmentVariable("CLOUD_STANDIN_FOLDER");
            return !string.IsNullOrEmpty(folder) ? folder : Path.Combine(string.IsNullOrEmpty(shared) ? Path.GetTempPath() : shared, "gmail-outbox");
        }

        public GmailService(Initializer initializer) : base(initializer) => Users = new UsersResource();

        public override string Name => "gmail";
        public override string BaseUri => "https://gmail.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];

        public virtual UsersResource Users { get; }
    }

    public class UsersResource
    {
        internal UsersResource() => Messages = new MessagesResource();

        public virtual MessagesResource Messages { get; }

        public class MessagesResource
        {
            internal MessagesResource()
            {
            }

            public virtual SendRequest Send(Data.Message body, string userId) => new SendRequest(body, userId);

            public class SendRequest
            {
                private readonly Data.Message body;
                private readonly string userId;

                internal SendRequest(Data.Message body, string userId)
                {
                    this.body = body;
                    this.userId = userId;
                }

                /// <summary>Reads the base64url Raw message and writes it to the outbox; refused when it names no recipient.</summary>
                public Task<Data.Message> ExecuteAsync(CancellationToken cancellationToken = default) => Task.Run(() =>
                {
                    string raw = (body?.Raw ?? throw new GoogleApiException("gmail", "'raw' RFC822 payload message string is required.")).Replace('-', '+').Replace('_', '/');
                    MimeMessage message;
                    using (var stream = new MemoryStream(Convert.FromBase64String(raw.PadRight(raw.Length + (4 - raw.Length % 4) % 4, '='))))
                        message = MimeMessage.Load(stream, cancellationToken);
                    if (message.To.Count + message.Cc.Count + message.Bcc.Count == 0) throw new GoogleApiException("gmail", "Recipient address required");
                    string id = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                    string folder = Path.Combine(GmailService.OutboxFolder, string.Join("_", userId.Split(Path.GetInvalidFileNameChars())));
                    Directory.CreateDirectory(folder);
                    message.WriteTo(Path.Combine(folder, id + ".eml"), cancellationToken);
                    return body;
                }, cancellationToken);
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    public class Message
    {
        public virtual string Raw { get; set; }
    }
}
