// Stand-in for the maker's cloud functions: congregation sharing's sign-in, password, shared persons and requests, worked out on the local store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Google.Cloud.Firestore;

namespace CloudFunctions
{
    public sealed partial class CloudFunctionsService
    {
        // Names and values the program reads and writes at run time under hidden strings: the resolver's text of each number.
        private const string SignInPurpose = "aosz", CallPurpose = "-280917501", StatusField = "-280770867", Succeeded = "-280919970",
            Refused = "-280767387", MessageField = "-280770864", DeviceField = "-280770820", FirstNameField = "-280998975";

        // The program's result codes (ProgramConstants).
        private const string Authenticated = "AUTHENTICATED", PasswordIncorrect = "PASSWORD_INCORRECT", CongregationNotExist = "CONG_NOT_EXIST",
            CongregationDeleted = "CONG_RECENTLY_DELETED", PersonNotExist = "PERSON_NOT_EXIST", PersonDeleted = "PERSON_REMOTELY_DELETE_DATA",
            ServerError = "ERROR", Ok = "OK", PermissionDenied = "PERMISSION_DENIED";

        // The program's SharedDataSet numbers of the events kept in the activity log.
        private const int SharingEnabled = 0, SharingRegionChanged = 1, SharingDisabled = 2, SharingPasswordChanged = 3, DeviceFirstConnected = 6,
            FailedLoginAttempt = 8, SharedPersonRemoved = 10, MobileEnabled = 12, AddPerson = 20, UpdateSharedPerson = 22, Schedules = 23,
            PublisherRecords = 24, Territories = 25;

        private DocumentReference Congregation(string code) => own.Collection("congregations").Document(code);

        private static bool Flag(DocumentSnapshot document, string field) => document.Exists && document.ContainsField(field) && document.GetValue<bool>(field);

        private static List<string> Devices(DocumentSnapshot record) =>
            record.Exists && record.ContainsField("Devices") ? record.GetValue<List<string>>("Devices") : new List<string>();

        private static bool IsOpen(DocumentSnapshot record) => record.Exists && record.ContainsField("AuthenticationKey") && !Flag(record, "Deleted");

        private void AddSharingFunctions()
        {
            functions["verifyCongregationSharingClientByNWSDesktopClient2"] = SignInAsync;
            functions["setupCongregationSharingByNWSDesktopClient2"] = request => SetPasswordAsync(request, false);
            functions["changeCongregationSharingPasswordByNWSDesktopClient2"] = request => SetPasswordAsync(request, true);
            functions["downloadCongregationSharedPersons1"] = SharedPersonsAsync;
            functions["removeAllCongregationSharedData2"] = RemoveAllAsync;
            functions["emailAllCongregationElders2"] = async request =>
            {
                await own.Collection("outbox").Document().SetAsync(new Dictionary<string, object>
                {
                    { "code", Crypto.CongregationCode(Text(request, "congregationID")) }, { "title", Text(request, "title") ?? "" },
                    { "message", Text(request, "message") ?? "" }, { "emailAddress", Text(request, "emailAddress") ?? "" }, { "timestamp", DateTime.UtcNow.ToString("o") }
                });
                return new JsonObject { ["result"] = Ok };
            };
        }

        /// <summary>
        /// A device signs in with the congregation ID and the password's SHA-256. A congregation without a password gets
        /// CONG_NOT_EXIST and a token to set one with; a wrong password PASSWORD_INCORRECT; the right one the shared person
        /// of the device's e-mail, the server's time and a custom token.
        /// </summary>
        private async Task<JsonObject> SignInAsync(JsonObject request)
        {
            string text = Crypto.Open(Text(request, "data"), options.SharingKey, SignInPurpose);
            if (text == null) return new JsonObject { ["result"] = ServerError, ["errorMessage"] = "The sign-in request does not open with this service's key." };
            var login = JsonNode.Parse(text).AsObject();
            string code = Crypto.CongregationCode(Text(login, "SharedPersonAccessNodeToken"));
            string email = (Text(login, "SharedPersonEmail") ?? "").Trim().ToLowerInvariant(), device = Text(login, "SharedPersonGUID") ?? "";
            DocumentSnapshot record = await Congregation(code).GetSnapshotAsync();
            var reply = new JsonObject { ["serverUTCTime"] = DateTime.UtcNow.ToString("o") };

            if (Flag(record, "Deleted")) { reply["result"] = CongregationDeleted; return reply; }
            if (!IsOpen(record))
            {
                reply["result"] = CongregationNotExist;
                reply["token"] = await TokenFor("device-" + code + "-" + device);
                return reply;
            }
            if (!string.Equals(record.GetValue<string>("AuthenticationKey"), Text(login, "SharedPersonAuthenticationKey"), StringComparison.Ordinal))
            {
                await Log(code, FailedLoginAttempt, Text(login, "SharedPersonFirstName"), email, device);
                reply["result"] = PasswordIncorrect;
                return reply;
            }

            var (_, persons) = await Find(code, "SC_Users");
            DocumentSnapshot person = persons.FirstOrDefault(p => p.ContainsField("Email") && p.GetValue<string>("Email") == Crypto.Sha256Hex(email));
            List<string> devices = Devices(record);
            if (person == null)
            {
                // Only a device that set the password may push the congregation's first persons.
                reply["result"] = PersonNotExist;
                if (devices.Contains(device)) reply["token"] = await TokenFor("device-" + code + "-" + device);
                return reply;
            }
            if (Flag(person, "Deleted")) { reply["result"] = PersonDeleted; return reply; }

            if (!devices.Contains(device))
            {
                devices.Add(device);
                await Congregation(code).SetAsync(new Dictionary<string, object> { { "Devices", devices } }, SetOptions.MergeAll);
                await Log(code, DeviceFirstConnected, Text(login, "SharedPersonFirstName"), email, device);
            }
            reply["result"] = Authenticated;
            reply["token"] = await TokenFor("person-" + code + "-" + person.Id);
            reply["personID"] = person.Id;
            reply["firstConnect"] = Flag(person, "FirstConnect");
            return reply;
        }

        /// <summary>
        /// Sets the password of a congregation that has none, or changes it from a device that signed in to it.
        /// The reply carries the status under the name the program reads.
        /// </summary>
        private async Task<JsonObject> SetPasswordAsync(JsonObject request, bool change)
        {
            string text = Crypto.Open(Text(request, "Token"), options.SharingKey, CallPurpose);
            if (text == null) return new JsonObject { [StatusField] = Refused, [MessageField] = "The request does not open with this service's key." };
            var call = JsonNode.Parse(text).AsObject();
            string code = Text(call, "congregationID"), key = Text(call, "authenticationKey"), device = Text(call, DeviceField) ?? "";
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(key)) return new JsonObject { [StatusField] = ServerError, [MessageField] = "No congregation or password." };
            DocumentSnapshot record = await Congregation(code).GetSnapshotAsync();
            List<string> devices = Devices(record);
            if (change ? !IsOpen(record) || !devices.Contains(device) : IsOpen(record))
                return new JsonObject { [StatusField] = Refused };

            if (!devices.Contains(device)) devices.Add(device);
            await Congregation(code).SetAsync(new Dictionary<string, object> { { "AuthenticationKey", key }, { "Deleted", false }, { "Devices", devices } }, SetOptions.MergeAll);
            await Log(code, change ? SharingPasswordChanged : SharingEnabled, Text(call, FirstNameField), "", device);
            return new JsonObject { [StatusField] = Succeeded };
        }

        /// <summary>The congregation's shared persons as the program pushed them: ID, sealed data and removal flag.</summary>
        private async Task<JsonObject> SharedPersonsAsync(JsonObject request)
        {
            string code = Text(request, "congregationUID");
            if (!IsOpen(await Congregation(code).GetSnapshotAsync())) return new JsonObject { ["result"] = PermissionDenied };
            var (_, persons) = await Find(code, "SC_Users");
            var rows = new JsonArray();
            foreach (DocumentSnapshot person in persons)
                rows.Add(new JsonObject
                {
                    ["personID"] = person.Id,
                    ["data"] = person.ContainsField("SharedData") ? person.GetValue<string>("SharedData") : "",
                    ["remotelyDeleteData"] = Flag(person, "Deleted")
                });
            return new JsonObject { ["result"] = Ok, ["sharedPersons"] = rows };
        }

        private async Task<JsonObject> RemoveAllAsync(JsonObject request)
        {
            string code = Text(request, "congregationID");
            var (_, persons) = await Find(code, "SC_Users");
            foreach (DocumentSnapshot person in persons) await person.Reference.DeleteAsync();
            await Congregation(code).SetAsync(new Dictionary<string, object> { { "Deleted", true } }, SetOptions.MergeAll);
            await Log(code, SharingDisabled, "", "");
            return new JsonObject { ["result"] = Ok };
        }

        /// <summary>The requests the program posts to its sharing host (SendRequestAsync).</summary>
        private void AddRequestFunctions()
        {
            functions["GetRegionApi"] = async request =>
            {
                string code = Text(request, "cID");
                if (!IsOpen(await Congregation(code).GetSnapshotAsync())) return new JsonObject { ["result"] = CongregationNotExist };
                await Congregation(code).SetAsync(new Dictionary<string, object> { { "Region", Text(request, "rid") } }, SetOptions.MergeAll);
                await Log(code, SharingRegionChanged, "", "");
                return new JsonObject { ["result"] = Ok, ["reT"] = await TokenFor("region-" + code) };
            };
            functions["CheckConnection"] = async request =>
                new JsonObject { ["result"] = IsOpen(await Congregation(Text(request, "congregationID")).GetSnapshotAsync()) ? Ok : CongregationNotExist };
            functions["createCongregation"] = NameCongregationAsync;
            functions["welcomeCongregation"] = NameCongregationAsync;
            functions["requestSharedSchedules"] = request => DataRequestAsync(request, Schedules);
            functions["requestSharedPublisherRecords"] = request => DataRequestAsync(request, PublisherRecords);
            functions["requestSharedTerritories"] = request => DataRequestAsync(request, Territories);
            functions["SC_CreatePerson"] = request => SavePersonAsync(request, AddPerson);
            functions["SC_SavePerson"] = request => SavePersonAsync(request, UpdateSharedPerson);
            functions["DeleteSharedPerson"] = async request =>
            {
                string code = Text(request, "congregationID");
                var (project, _) = await Find(code, "SC_Users");
                if (project == null) return new JsonObject { ["result"] = ServerError };
                DocumentReference person = project.Collection("Congregations").Document(code).Collection("SC_Users").Document(Text(request, "personID"));
                if (Text(request, "includeAll") == "true") await person.DeleteAsync();
                else await person.SetAsync(new Dictionary<string, object> { { "Deleted", true } }, SetOptions.MergeAll);
                await Log(code, SharedPersonRemoved, Text(request, "personID"), "");
                return new JsonObject { ["result"] = Ok };
            };
            functions["GetActivityLog"] = async request =>
            {
                var logs = new JsonArray();
                foreach (var entry in await Activity(Text(request, "congregationID")))
                    logs.Add(new JsonObject
                    {
                        ["timestamp"] = (string)entry["timestamp"], ["dataType"] = Convert.ToInt32(entry["dataType"]), ["name"] = (string)entry["name"],
                        ["email"] = (string)entry["email"], ["deviceid"] = (string)entry["deviceid"]
                    });
                return new JsonObject { ["logs"] = logs, ["continuationToken"] = "" };
            };
            functions["NWSMobileVersionSetConfig"] = async request =>
            {
                string code = Text(request, "CongregationID");
                await Congregation(code).SetAsync(new Dictionary<string, object> { { "NWSMobile", true } }, SetOptions.MergeAll);
                await Log(code, MobileEnabled, "", "");
                return new JsonObject { ["result"] = Ok, ["NWSMobile"] = true };
            };
            functions["NWSMobileVersionGetConfig"] = async request =>
                new JsonObject { ["result"] = Ok, ["NWSMobile"] = Flag(await Congregation(Text(request, "CongregationID")).GetSnapshotAsync(), "NWSMobile") };
            // The sharing security log: every refused sign-in kept (the request names no congregation).
            functions["Z0WJ"] = async request =>
            {
                var lines = new JsonArray();
                foreach (var entry in (await own.Collection("activity").WhereEqualTo("dataType", FailedLoginAttempt).GetSnapshotAsync()).Documents.Select(d => d.ToDictionary()))
                    lines.Add($"{entry["timestamp"]} {entry["code"]} {entry["email"]} {entry["deviceid"]}");
                return new JsonObject { ["Value"] = lines };
            };
        }

        private async Task<JsonObject> NameCongregationAsync(JsonObject request)
        {
            string code = Text(request, "congregationID");
            await Congregation(code).SetAsync(new Dictionary<string, object> { { "Name", Text(request, "congregationName") ?? "" }, { "Version", Text(request, "version") ?? "" } }, SetOptions.MergeAll);
            return new JsonObject { ["result"] = Ok };
        }

        private async Task<JsonObject> DataRequestAsync(JsonObject request, int dataSet)
        {
            await Log(Text(request, "congregation"), dataSet, Text(request, "requestId"), "");
            return new JsonObject { ["result"] = Ok, ["requestId"] = Text(request, "requestId") };
        }

        /// <summary>Writes the person's fields into the congregation's shared persons, where the download reads them.</summary>
        private async Task<JsonObject> SavePersonAsync(JsonObject request, int dataSet)
        {
            string code = Text(request, "CloudID"), id = Text(request, "PersonID");
            var (project, _) = await Find(code, "SC_Users");
            if (project == null || string.IsNullOrEmpty(id)) return new JsonObject { ["result"] = ServerError };
            var fields = (Dictionary<string, object>)Plain(request.FirstOrDefault(p => string.Equals(p.Key, "Person", StringComparison.OrdinalIgnoreCase)).Value ?? new JsonObject());
            await project.Collection("Congregations").Document(code).Collection("SC_Users").Document(id).SetAsync(fields, SetOptions.MergeAll);
            await Log(code, dataSet, id, "");
            return new JsonObject { ["result"] = Ok };
        }

        /// <summary>A JSON value as the plain values the document store keeps.</summary>
        private static object Plain(JsonNode node) => node switch
        {
            JsonObject map => map.ToDictionary(pair => pair.Key, pair => Plain(pair.Value)),
            JsonArray list => list.Select(Plain).ToList(),
            JsonValue value when value.GetValueKind() == JsonValueKind.String => value.GetValue<string>(),
            JsonValue value when value.GetValueKind() == JsonValueKind.True || value.GetValueKind() == JsonValueKind.False => value.GetValue<bool>(),
            JsonValue value when value.TryGetValue(out long whole) => whole,
            JsonValue value => value.GetValue<double>(),
            _ => null
        };
    }
}
