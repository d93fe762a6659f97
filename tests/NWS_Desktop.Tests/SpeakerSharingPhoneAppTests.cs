using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CloudFunctions;
using Google.Cloud.Firestore;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    /// <summary>
    /// Public speaker sharing and the phone app from their screens' commands, on the shipped config: its app servers and
    /// sharing regions point at the cloud functions stand-in, started with the same config's keys on a loopback port.
    /// </summary>
    public class SpeakerSharingPhoneAppTests : IDisposable
    {
        private readonly AppConfigurationData shipped;
        private readonly CloudFunctionsService service;

        public SpeakerSharingPhoneAppTests()
        {
            var data = new CongregationDataViewModel();
            Assert.True(data.LoadConfig().Item1);
            shipped = data.Config;
            service = CloudFunctionsService.StartOnFreePort(new CloudFunctionsOptions
            {
                SharingKey = shipped.bjjw, AppTokenKey = shipped.NWP_AUTH_TOKEN_KEY, MessagingKey = shipped.NWP_MESSAGING_KEY,
                Projects = shipped.SharingRegions.Select(r => r.ServerName).Concat(shipped.APP_SERVERS.Select(s => s.ServerName)).ToList(),
                SpeakerSharingProjects = shipped.SharingRegions.Select(r => "public-speaker-sharing-" + r.ID).ToList(),
            });
        }

        public void Dispose()
        {
            System.Windows.Window.Answer = null;
            service.Dispose();
        }

        /// <summary>
        /// One device of a congregation, loaded as the program's start loads its config, texts and connections, with
        /// settings of its own; the shipped addresses are pointed at the stand-in's. The program runs Expired here, so the
        /// device is registered (behind the licence gate, as the tests register their own data object) and its user may
        /// edit everything.
        /// </summary>
        private CongregationDataViewModel Device(string congregationId, string name)
        {
            StartTests.LayShippedProgramData();
            var data = new CongregationDataViewModel();
            var (loaded, _, error) = data.LoadProgramData(Stopwatch.StartNew());
            Assert.True(loaded, error);
            data.Settings = new Settings { Email = "anna@example.org" };
            data.SharingRegions.ForEach(region => region.CloudFunction = service.Address);
            data.AppServers.ForEach(server => server.CloudFunctions = service.Address);
            data.Congregation = new Congregation { ID = congregationId, Name = name };
            typeof(CongregationDataViewModel).GetField("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, new LicenseState(data));
            data.RegistrationProcessor.RegistrationType = RegistrationKind.Congregation_Gold_YearlyFee;
            data.RegistrationProcessor.RegistrationExpiryDate = DateTime.Now.AddDays(30);
            var access = new UserAccess { IsCongregationAdministrator = true };
            access.UnlockAll();
            data.UserAccess = access;
            data.Persons = new ObservableCollection<Person>
            {
                new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.E, Gender = Gender.Male, AppPIN = 4711 },
                new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Email = "carl@example.org", Privilege = Privilege.MS, Gender = Gender.Male, AppPIN = 815 },
            };
            return data;
        }

        /// <summary>The screens' commands run on without being awaited; this waits for what they end in.</summary>
        private static async Task Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(60)) await Task.Delay(50);
        }

        private static DocumentReference AppDocument(CongregationDataViewModel device, ServerEnvironment server) =>
            FirestoreDb.Create(server.ServerName).Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(device.Congregation.ID));

        [Fact]
        public async Task Phone_app_enabled_on_the_chosen_server_sends_its_persons_which_another_device_reads_with_the_PIN()
        {
            string congregationId = "RIVERSIDE" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var device = Device(congregationId, "Riverside");
            var app = new CongregationAppViewModel(device);
            System.Windows.Window.Answer = window => true;

            // The app screen's server list, then Enable.
            app.SelectedAppRegionIndex = 2;
            var server = device.AppServers[2];
            Assert.Equal(server.ID, device.Settings.AppServerID);
            app.EnableApp.Execute(null);
            await Until(() => device.Settings.SeenCongregationPINMessage || device.AppConnector.AppStatus == AppStatus.Error);
            Assert.Equal(AppStatus.Connected, device.AppConnector.AppStatus);
            Assert.True(device.CongregationApp.AppEnabled);
            string pin = device.Settings.CongregationPIN;
            Assert.False(string.IsNullOrWhiteSpace(pin));

            // The send screen, with the persons ticked.
            var send = new AppDataSendViewModel(device);
            Assert.Contains(device.AppDataToSendSummary, row => row.Type == DataTypes.Person);
            foreach (var row in device.AppDataToSendSummary) row.IsSelected = row.Type == DataTypes.Person;
            // The heading is told of a change when the send begins and again when it ends.
            int headings = 0;
            send.PropertyChanged += (sender, e) => headings += e.PropertyName == nameof(AppDataSendViewModel.NotificationsHeading) ? 1 : 0;
            send.SendWithoutNotifications.Execute(null);
            await Until(() => headings == 2);
            Assert.Equal(string.Empty, device.AppConnector.ErrorMessage);
            Assert.DoesNotContain(device.AppDataToSendSummary, row => row.Type == DataTypes.Person);

            // Another device of the congregation signs in with the PIN on the same server: its persons' app sign-ins are
            // checked, and the persons sent open with the key its PIN makes.
            var other = Device(congregationId, "Riverside");
            var otherApp = new CongregationAppViewModel(other);
            otherApp.SelectedAppRegionIndex = 2;
            otherApp.CongregationPIN = pin;
            otherApp.Connect.Execute(null);
            await Until(() => other.Persons.All(p => p.AppAuthenticationExists.HasValue) || other.AppConnector.AppStatus == AppStatus.Error);
            Assert.True(other.Persons.All(p => p.AppAuthenticationExists == true), other.AppConnector.ErrorMessage);

            var section = await AppDocument(other, server).Collection(FirestoreDatabaseVariables.Collection_SharedData)
                .Document(AccessRules.GetPersonSectionName(PersonInfoCategory.BasicInformation)).GetSnapshotAsync();
            var persons = EncryptionHelper.DecryptDecompressAppData(other, section.GetValue<string>(nameof(Person)), other.AppCongregationDataKey);
            Assert.True(persons.IsSuccess());
            // One entry for each person sent (their fields are picked by hidden names, so the entries carry none here).
            Assert.Equal(device.Persons.Count, Newtonsoft.Json.Linq.JArray.Parse(persons.Value).Count);
        }

        [Fact]
        public async Task Changing_the_app_server_of_a_device_without_a_PIN_gives_it_one_and_a_later_change_moves_the_congregation()
        {
            var device = Device("HILLSIDE" + Guid.NewGuid().ToString("N").Substring(0, 9), "Hillside");
            var app = new CongregationAppViewModel(device);
            // The message that the data is sent ends a change that connects.
            int sentMessages = 0;
            System.Windows.Window.Answer = window => { if (window.GetType().Name == nameof(PromptDialog)) sentMessages++; return true; };

            // Change server, pick the first one, confirm: no server was chosen and no PIN made before.
            app.ChangeAppServer.Execute(null);
            Assert.True(app.IsChangingAppServer);
            app.SelectedNewAppServerIndex = 0;
            app.ConfirmChangeAppServer.Execute(null);
            await Until(() => sentMessages == 1 || device.AppConnector.AppStatus is AppStatus.Error or AppStatus.CodeIncorrect);
            Assert.Equal(AppStatus.Connected, device.AppConnector.AppStatus);
            string pin = device.Settings.CongregationPIN;
            Assert.False(string.IsNullOrWhiteSpace(pin));
            var first = device.AppServers[0];
            string metaCode = EncryptionHelper.Sha384Hex(EncryptionHelper.Sha384Hex(device.Congregation.ID) + EncryptionHelper.Sha384Hex(pin));
            Assert.Equal(metaCode, (await AppDocument(device, first).GetSnapshotAsync()).GetValue<string>("Meta_Code"));

            // Moving to another server removes the congregation from the first and keeps its PIN.
            app.ChangeAppServer.Execute(null);
            app.SelectedNewAppServerIndex = 1;
            app.ConfirmChangeAppServer.Execute(null);
            var second = device.AppServers[1];
            await Until(() => sentMessages == 2 || device.AppConnector.AppStatus is AppStatus.Error or AppStatus.CodeIncorrect);
            Assert.Equal(AppStatus.Connected, device.AppConnector.AppStatus);
            Assert.Equal(pin, device.Settings.CongregationPIN);
            Assert.False((await AppDocument(device, first).GetSnapshotAsync()).Exists);
            Assert.Equal(metaCode, (await AppDocument(device, second).GetSnapshotAsync()).GetValue<string>("Meta_Code"));
        }
    }
}
