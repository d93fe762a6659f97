using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CloudFunctions;
using Google.Cloud.Firestore;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Xunit;

namespace NWS_Desktop.Tests
{
    /// <summary>GettingStarted's Create: the new congregation's ID is checked with the server, here the cloud functions stand-in.</summary>
    public class CreateCongregationTests
    {
        [Fact]
        public async Task Create_makes_an_ID_the_server_finds_free_and_an_ID_held_in_the_store_is_reported_taken()
        {
            const string project = "app-create";
            using var service = CloudFunctionsService.StartOnFreePort(new CloudFunctionsOptions
            {
                DiagnosticsCode = "local-diag-code", DiagnosticsTokenKey = "local-diag-key", Projects = { project }
            });
            var data = new CongregationDataViewModel
            {
                // As the shipped config: the sign-in is the service's address, the check is appended to it.
                Config = new AppConfigurationData
                {
                    DIAG_CODE = "local-diag-code", DIAG_TOKEN_CODE = "local-diag-key", FIREBASE_JWS_DIAGNOSTICS_NAME = "local", FIREBASE_JWS_DIAGNOSTICS_WEB_API = "local",
                    FIREBASE_JWS_DIAGNOSTICS_AUTH_FUNCTION = service.Address, FIREBASE_JWS_CHECK_ID_FUNCTION = service.Address,
                },
                Settings = new Settings { GUID = Guid.NewGuid().ToString() },
                ProgramUI = new ProgramUI(),
            };
            // What the start's LoadConnections runs (without awaiting it).
            data.DiagnosticsSender = new DiagnosticsConnector(data);
            await data.DiagnosticsSender.CreateDiagnosticsConnectionAsync();

            string id = await HelperMethods.CreateCongregationIdAsync(false, data);
            Assert.True(HelperMethods.IsValidCongregationId(id));

            // Once the congregation is on the server (the phone app's congregation document), its ID is taken.
            await FirestoreDb.Create(project).Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(id))
                .SetAsync(new Dictionary<string, object> { { "Meta_Code", "x" } });
            Assert.True(await data.DiagnosticsSender.CheckCongregationIDAsync(id));
        }
    }
}
