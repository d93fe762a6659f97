// Stand-in for the maker's cloud functions: the diagnostics sign-in and the congregation ID check that GettingStarted's Create asks.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Google.Cloud.Firestore;

namespace CloudFunctions
{
    public sealed partial class CloudFunctionsService
    {
        // The name the program posts its sign-in payload under, and the purpose it seals it for.
        private const string DiagnosticsField = "AO4CF3942DF1ED1A2B84508401E4455C3A97FBA8A71AC556F10E9BC30E5B7A3", DiagnosticsPurpose = "requestToken";

        private void AddDiagnosticsFunctions()
        {
            // The config names the sign-in by the service's own address (the root) and the check under it.
            functions[""] = DiagnosticsSignInAsync;
            functions["Congregation_Id"] = CheckCongregationIdAsync;
        }

        /// <summary>
        /// The payload is the installation's GUID and the config's DIAG_CODE, sealed with DIAG_TOKEN_CODE. One that opens and
        /// carries the code gets the custom token of a local account kept for that installation; else no token.
        /// </summary>
        private async Task<JsonObject> DiagnosticsSignInAsync(JsonObject request)
        {
            string text = Crypto.Open(Text(request, DiagnosticsField), options.DiagnosticsTokenKey, DiagnosticsPurpose);
            int split = text?.LastIndexOf('&') ?? -1;
            if (split <= 0 || string.IsNullOrEmpty(options.DiagnosticsCode) || text.Substring(split + 1) != options.DiagnosticsCode)
                return new JsonObject { ["token"] = "", ["errorMessage"] = "The sign-in does not open with this service's keys." };
            return new JsonObject { ["token"] = await TokenFor("diagnostics-" + text.Substring(0, split)) };
        }

        /// <summary>
        /// An ID is taken when the store holds its congregation: the record sharing keeps, or in any project the congregation's
        /// document (the phone app's) or its shared persons or shared data (sharing), all under the code the program makes of the ID.
        /// </summary>
        private async Task<JsonObject> CheckCongregationIdAsync(JsonObject request)
        {
            string id = Text(request, "id");
            if (string.IsNullOrWhiteSpace(id)) return new JsonObject { ["errorStatusCode"] = 400, ["errorMessage"] = "No congregation ID." };
            string code = Crypto.CongregationCode(id);
            bool taken = (await Congregation(code).GetSnapshotAsync()).Exists;
            foreach (string project in Projects())
            {
                DocumentReference congregation = FirestoreDb.Create(project).Collection("Congregations").Document(code);
                taken = taken || (await congregation.GetSnapshotAsync()).Exists
                    || (await congregation.Collection("SC_Users").GetSnapshotAsync()).Documents.Count > 0
                    || (await congregation.Collection("SharedData").GetSnapshotAsync()).Documents.Count > 0;
            }
            return new JsonObject { ["result"] = taken, ["errorStatusCode"] = 0, ["errorMessage"] = "" };
        }
    }
}
