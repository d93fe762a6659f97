// Stand-in for the maker's cloud functions: the phone app's sign-in, checked against the congregation documents the program writes.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Google.Cloud.Firestore;

namespace CloudFunctions
{
    public sealed partial class CloudFunctionsService
    {
        private void AddAppFunctions()
        {
            functions["authenticateNWPClientByNWSClient"] = AuthenticateAppAsync;
            AddAppUserFunctions();
        }

        /// <summary>
        /// The token holds the hash of the congregation ID and PIN. A congregation document whose Meta_Code holds the same
        /// hash signs in ("success"); else the congregation is taken as new ("new"), and its token lets the program write it.
        /// The hash cannot tell a wrong PIN from a congregation not yet on the server.
        /// </summary>
        private async Task<JsonObject> AuthenticateAppAsync(JsonObject request)
        {
            string text = Crypto.OpenLegacy(Text(request, "Token"), options.AppTokenKey);
            string hash = text?.Split('&')[0];
            if (string.IsNullOrEmpty(hash)) return new JsonObject { ["result"] = "invalid-argument", ["errorMessage"] = "The token does not open with this service's key." };
            foreach (string project in RequestProjects())
            {
                IReadOnlyList<DocumentSnapshot> found = (await FirestoreDb.Create(project).Collection("Congregations").WhereEqualTo("Meta_Code", hash).GetSnapshotAsync()).Documents;
                if (found.Count > 0) return new JsonObject { ["result"] = "success", ["token"] = await TokenFor("app-" + found.First().Id) };
            }
            return new JsonObject { ["result"] = "new", ["token"] = await TokenFor("app-new-" + hash) };
        }
    }
}
