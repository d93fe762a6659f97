// Stand-in for the maker's cloud functions: the phone app's persons status, notifications and removals, worked out on the congregation documents the program writes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Google.Cloud.Firestore;

namespace CloudFunctions
{
    public sealed partial class CloudFunctionsService
    {
        // The program's purpose of the sealed notification (EncryptionHelper.AadNwpClientMessaging) and its field delimiter (TOKEN_DELIMITER).
        private const string MessagingPurpose = "nWPClientMessaging", Delimiter = "&";

        // The collections the program writes under a congregation's app document.
        private static readonly string[] AppCollections = { "SharedData", "ReceivedAppData", "Territories", "TerritoryAddresses", "TerritoryAssignments",
            "TerritoryAssignmentsCache", "PublicWitnessingReservations", "Devices", "ServerRestore", "DeviceActionDailyRecords", "Persons", "AppData" };

        private void AddAppUserFunctions()
        {
            functions["getNWPublisherAppPersonsStatus"] = AppPersonsStatusAsync;
            functions["sendNWPublisherPersonNotification"] = SendNotificationAsync;
            functions["deleteNWPublisherUsers"] = DeleteAppUsersAsync;
            functions["deleteNWPublisherUsersAndCongregation"] = DeleteAppCongregationAsync;
        }

        /// <summary>The congregation's app document, in the first project that holds it; null when none does.</summary>
        private async Task<DocumentReference> AppCongregation(string code)
        {
            foreach (string project in RequestProjects())
            {
                DocumentReference document = FirestoreDb.Create(project).Collection("Congregations").Document(code);
                if ((await document.GetSnapshotAsync()).Exists) return document;
            }
            return null;
        }

        private static JsonObject Failed(string result, string message) => new JsonObject { ["result"] = result, ["errorMessage"] = message };

        /// <summary>
        /// For each person asked for: the sign-in documents the program keeps under Persons (with the hashes of the first name
        /// and PIN), the app's documents of that person under AppData, and whether an account is kept for the person's app user.
        /// </summary>
        private async Task<JsonObject> AppPersonsStatusAsync(JsonObject request)
        {
            string congregationId = Text(request, "congregationID");
            DocumentReference congregation = await AppCongregation(Crypto.CongregationCode(congregationId));
            if (congregation == null) return Failed("not-found", "No app data is kept for this congregation.");
            var signIns = (await congregation.Collection("Persons").GetSnapshotAsync()).Documents.Where(d => d.ContainsField("PersonID")).ToList();
            var persons = new JsonArray();
            foreach (JsonNode node in request["personIDs"] as JsonArray ?? new JsonArray())
            {
                long personId = node.GetValue<long>();
                var held = signIns.Where(d => d.GetValue<long>("PersonID") == personId || d.Id == personId.ToString()).ToList();
                var devices = (await congregation.Collection("AppData").WhereEqualTo("PersonID", personId).GetSnapshotAsync()).Documents;
                bool account = (await own.Collection("accounts").Document(congregationId + "_" + personId).GetSnapshotAsync()).Exists;
                DocumentSnapshot signIn = held.FirstOrDefault(d => d.Id == personId.ToString()) ?? held.FirstOrDefault();
                persons.Add(new JsonObject
                {
                    ["PersonID"] = personId,
                    ["FirstNameHash"] = signIn != null && signIn.ContainsField("FirstName") ? signIn.GetValue<string>("FirstName") : "",
                    ["PinHash"] = signIn != null && signIn.ContainsField("PIN") ? signIn.GetValue<string>("PIN") : "",
                    ["AuthenticationExists"] = held.Count > 0,
                    ["AccountExists"] = account,
                    ["AuthenticationDocumentIDs"] = new JsonArray(held.Select(d => (JsonNode)d.Id).ToArray()),
                    ["DeviceDocumentIDs"] = new JsonArray(devices.Select(d => (JsonNode)d.Id).ToArray()),
                    ["accountStatus"] = account ? "exists" : "none",
                });
            }
            return new JsonObject { ["result"] = "success", ["appPersons"] = persons };
        }

        /// <summary>
        /// Opens the notification (title, text and the device tokens, sealed with the config's NWP_MESSAGING_KEY) and keeps one
        /// message for each device token in this service's notifications, where the devices read them.
        /// </summary>
        private async Task<JsonObject> SendNotificationAsync(JsonObject request)
        {
            JsonObject data = request["data"] as JsonObject ?? request;
            string text = Crypto.Open(Text(data, "data"), options.MessagingKey, MessagingPurpose);
            if (text == null) return Failed("invalid-argument", "The notification does not open with this service's key.");
            string[] parts = text.Split(Delimiter);
            if (parts.Length < 3) return Failed("invalid-argument", "The notification holds no device tokens.");
            string code = Crypto.CongregationCode(Text(data, "congregationId")), title = parts[0], description = parts[1];
            var sent = new JsonObject();
            foreach (string token in string.Join(Delimiter, parts.Skip(2)).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct())
            {
                await own.Collection("notifications").Document().SetAsync(new Dictionary<string, object>
                {
                    { "code", code }, { "token", token }, { "title", title }, { "description", description }, { "timestamp", DateTime.UtcNow.ToString("o") }
                });
                sent[token] = "sent";
            }
            return new JsonObject { ["result"] = "success", ["sendToDeviceResult"] = sent };
        }

        /// <summary>Removes the accounts kept for these app users; an app user without one is passed over.</summary>
        private async Task<JsonObject> DeleteAppUsersAsync(JsonObject request)
        {
            foreach (JsonNode uid in request["uids"] as JsonArray ?? new JsonArray())
                await own.Collection("accounts").Document(uid.GetValue<string>()).DeleteAsync();
            return new JsonObject { ["result"] = "success" };
        }

        /// <summary>
        /// Removes the congregation's app document with the collections under it and the account its sign-in was given, and keeps
        /// a notice of the removal for the e-mail addresses given ("*" for every device of the congregation).
        /// </summary>
        private async Task<JsonObject> DeleteAppCongregationAsync(JsonObject request)
        {
            string code = Text(request, "congregation");
            DocumentReference congregation = string.IsNullOrEmpty(code) ? null : await AppCongregation(code);
            if (congregation == null) return Failed("not-found", "No app data is kept for this congregation.");
            foreach (string collection in AppCollections)
                foreach (DocumentSnapshot document in (await congregation.Collection(collection).GetSnapshotAsync()).Documents)
                    await document.Reference.DeleteAsync();
            await congregation.DeleteAsync();
            await own.Collection("accounts").Document("app-" + code).DeleteAsync();
            await own.Collection("outbox").Document().SetAsync(new Dictionary<string, object>
            {
                { "code", code }, { "title", "Phone app removed" }, { "message", "Removed by " + (Text(request, "requestedBy") ?? "") },
                { "emailAddress", Text(request, "emails") ?? "" }, { "timestamp", DateTime.UtcNow.ToString("o") }
            });
            return new JsonObject { ["result"] = "success" };
        }
    }
}
