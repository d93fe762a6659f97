// Stand-in for the maker's cloud functions: the public speaker sharing verification mail, sent through the Gmail stand-in's outbox.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using Google.Cloud.Firestore;
using MimeKit;

namespace CloudFunctions
{
    public sealed partial class CloudFunctionsService
    {
        private readonly List<FirestoreChangeListener> mailers = new List<FirestoreChangeListener>();

        /// <summary>
        /// The program keeps each verification code of public speaker sharing in its store's verification document; this
        /// service watches those documents in every speaker sharing project and mails each new code once to the address
        /// it names, writing it on its console as well.
        /// </summary>
        private void StartMailing()
        {
            foreach (string project in options.SpeakerSharingProjects)
                mailers.Add(FirestoreDb.Create(project).Collection("publicSpeakerSharingVerifications").Listen(async (snapshot, token) =>
                {
                    foreach (DocumentChange change in snapshot.Changes)
                        if (change.ChangeType == DocumentChange.Type.Added) await MailCodeAsync(project, change.Document);
                }));
        }

        private async Task MailCodeAsync(string project, DocumentSnapshot verification)
        {
            DocumentReference mailed = own.Collection("mailed").Document(project + "-" + verification.Id);
            if ((await mailed.GetSnapshotAsync()).Exists || !verification.ContainsField("email") || !verification.ContainsField("code")) return;
            string email = verification.GetValue<string>("email"), code = verification.GetValue<string>("code");
            var message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse("cloud-functions@localhost"));
            message.To.Add(MailboxAddress.Parse(email));
            message.Subject = "Public speaker sharing verification code";
            message.Body = new TextPart("plain") { Text = code };
            using var raw = new MemoryStream();
            message.WriteTo(raw);
            await new GmailService(new BaseClientService.Initializer()).Users.Messages.Send(
                new Google.Apis.Gmail.v1.Data.Message { Raw = Convert.ToBase64String(raw.ToArray()).Replace('+', '-').Replace('/', '_').TrimEnd('=') }, "cloud-functions").ExecuteAsync();
            await mailed.SetAsync(new Dictionary<string, object> { { "email", email }, { "timestamp", DateTime.UtcNow.ToString("o") } });
            Console.WriteLine("Verification code for " + email + ": " + code);
        }
    }
}
