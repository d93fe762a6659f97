using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CloudFunctions;
using Google.Cloud.Firestore;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;

namespace NWS_Desktop.Tests
{
    /// <summary>Congregation sharing and the phone app through the program's connectors, with the cloud functions stand-in running.</summary>
    public class CloudFunctionsTests : IDisposable
    {
        private const string SharingKey = "local-sharing-key", AppKey = "local-app-key", SharingProject = "sharing-europe", AppProject = "app-europe";

        private readonly CloudFunctionsService service = CloudFunctionsService.StartOnFreePort(new CloudFunctionsOptions
        {
            SharingKey = SharingKey, AppTokenKey = AppKey, Projects = { SharingProject, AppProject }
        });

        public void Dispose() => service.Dispose();

        /// <summary>One device of the congregation: its config points every region and app server at the stand-in.</summary>
        private CongregationDataViewModel Device(string congregationId, string email)
        {
            var data = new CongregationDataViewModel();
            data.Config = new AppConfigurationData
            {
                bjjw = SharingKey, NWP_AUTH_TOKEN_KEY = AppKey, WebAppKey = "local-web-key", cloudDesktopSyncKey = "local-sync-key",
                SharingRegions = new List<ServerEndpoint> { new ServerEndpoint { ID = 13, ServerName = SharingProject, API = "local", CloudFunction = service.Address } },
            };
            data.Settings = new Settings { Email = email, FirstName = email.Split('@')[0], SharingServerRegion = 13, AppServerID = 3 };
            data.ProgramUI = new ProgramUI();
            data.Congregation = new Congregation { ID = congregationId, Name = "Hillside" };
            data.Persons = new ObservableCollection<Person>
            {
                new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.E },
                new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Email = "carl@example.org", Privilege = Privilege.MS },
            };
            data.SharingRegions = data.Config.SharingRegions;
            data.AppServers = new List<ServerEnvironment> { new ServerEnvironment { ID = 3, ServerName = AppProject, API = "local", CloudFunctions = service.Address } };
            data.SharingConnector1 = new SharingConnector1(data);
            data.AppConnector = new AppConnector(data);
            return data;
        }

        private static Task Connect(CongregationDataViewModel device) =>
            device.SharingConnector1.Connect(device.Congregation.ID, string.Empty, Stopwatch.StartNew());

        /// <summary>What the sharing screen stores when a password is set or typed in.</summary>
        private static void UsePassword(CongregationDataViewModel device, string password)
        {
            device.Settings.AuthenticationKey = EncryptionHelper.Sha256Hex(password);
            device.Settings.TransferKey = EncryptionHelper.Sha384Hex(password);
        }

        [Fact]
        public async Task Sharing_enabled_on_one_device_lets_another_connect_with_its_password_and_pull_the_shared_persons()
        {
            string congregationId = "HILLSIDE" + Guid.NewGuid().ToString("N").Substring(0, 9);
            var first = Device(congregationId, "anna@example.org");

            // What EnableSharing starts once its dialogs are answered.
            await new PublicSpeakerSharing.CongregationSharingViewModel(first).ConnectToSharingAsync(congregationId, false, ConnectionPurpose.CheckIsNotCongregationAdminAndConnect);
            Assert.Equal(SharingStatusTypes.CongregationNotExist, first.SharingConnector1.SharingStatus);
            Assert.True(await first.SharingConnector1.SendCongregation(EncryptionHelper.Sha256Hex("Hillside#2026"), false));
            UsePassword(first, "Hillside#2026");
            first.SharedPersons = new ObservableCollection<SharedPerson>
            {
                new SharedPerson { ID = 1, Email = "anna@example.org", UserAccess = new UserAccess(), FirstConnect = true },
                new SharedPerson { ID = 2, Email = "carl@example.org", UserAccess = new UserAccess() },
            };
            Assert.True(await first.SharingConnector1.ProcessSendSharedPersons(first.SharedPersonsList));
            await Connect(first);
            Assert.Equal(SharingStatusTypes.Connected, first.SharingConnector1.SharingStatus);
            Assert.Equal(1, first.Settings.SharedPersonID);

            var second = Device(congregationId, "carl@example.org");
            UsePassword(second, "Hillside#2026");
            await new PublicSpeakerSharing.CongregationSharingViewModel(second).ConnectToSharingAsync(congregationId, false, ConnectionPurpose.Optional);
            Assert.Equal(2, second.Settings.SharedPersonID);
            Assert.Equal(new[] { "anna@example.org", "carl@example.org" }, second.SharedPersons.OrderBy(p => p.ID).Select(p => p.Email));

            var stranger = Device(congregationId, "carl@example.org");
            UsePassword(stranger, "wrong password");
            await new PublicSpeakerSharing.CongregationSharingViewModel(stranger).ConnectToSharingAsync(congregationId, false, ConnectionPurpose.Optional);
            Assert.Equal(SharingStatusTypes.CongregationKeyIncorrect, stranger.SharingConnector1.SharingStatus);
        }

        [Fact]
        public async Task Phone_app_enabled_and_connected_keeps_the_data_the_program_sends()
        {
            var device = Device("RIVERSIDE" + Guid.NewGuid().ToString("N").Substring(0, 8), "anna@example.org");
            var connector = device.AppConnector;

            await connector.Connect(StringResolver.GetString(-281011513));
            Assert.Equal(AppStatus.NoData, connector.AppStatus);
            device.Settings.CongregationPIN = "482913";
            await connector.CreateUpdateCongregation();
            await connector.Connect(device.Settings.CongregationPIN);
            Assert.Equal(AppStatus.Connected, connector.AppStatus);

            var stored = await FirestoreDb.Create(AppProject).Collection(FirestoreDatabaseVariables.CollectionRoot)
                .Document(HelperMethods.FormatEncryptedCode(device.Congregation.ID)).GetSnapshotAsync();
            Assert.Equal(EncryptionHelper.Sha384Hex(EncryptionHelper.Sha384Hex(device.Congregation.ID) + EncryptionHelper.Sha384Hex("482913")), stored.GetValue<string>("Meta_Code"));

            device.UserAccess = new UserAccess { IsCongregationAdministrator = true };
            Assert.True(await connector.SendPersonAppData(
                new Dictionary<PersonInfoCategory, List<Person>> { { PersonInfoCategory.BasicInformation, device.PersonsList } }, new List<ServerLog>()));
            var section = await stored.Reference.Collection(FirestoreDatabaseVariables.Collection_SharedData)
                .Document(AccessRules.GetPersonSectionName(PersonInfoCategory.BasicInformation)).GetSnapshotAsync();
            var sent = EncryptionHelper.DecryptDecompressAppData(device, section.GetValue<string>(nameof(Person)), device.AppCongregationDataKey);
            Assert.True(sent.IsSuccess());
            // One entry for each person sent (their fields are picked by hidden names, so the entries carry none here).
            Assert.Equal(device.PersonsList.Count, Newtonsoft.Json.Linq.JArray.Parse(sent.Value).Count);
        }
    }
}
