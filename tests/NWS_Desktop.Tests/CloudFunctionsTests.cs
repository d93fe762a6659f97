using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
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
    /// <summary>Congregation sharing through its screens and the phone app through its connector, with the cloud functions stand-in running.</summary>
    public class CloudFunctionsTests : IDisposable
    {
        private readonly CloudFunctionsService service = StartService();

        public void Dispose() { service.Dispose(); System.Windows.Window.Answer = null; System.Windows.Application.Current.MainWindow = null; }

        /// <summary>The cloud-functions stand-in on a free loopback port, its keys and projects read from the shipped config.</summary>
        internal static CloudFunctionsService StartService()
        {
            var shipped = new CongregationDataViewModel();
            Assert.True(shipped.LoadConfig().Item1);
            AppConfigurationData config = shipped.Config;
            return CloudFunctionsService.StartOnFreePort(new CloudFunctionsOptions
            {
                SharingKey = config.bjjw, AppTokenKey = config.NWP_AUTH_TOKEN_KEY, DiagnosticsCode = config.DIAG_CODE, DiagnosticsTokenKey = config.DIAG_TOKEN_CODE,
                Projects = config.SharingRegions.Select(r => r.ServerName).Concat(config.APP_SERVERS.Select(s => s.ServerName)).ToList(),
            });
        }

        /// <summary>
        /// A device as the program's start makes it (its config, settings, texts and connectors), its licence registered
        /// as the tests register it; the config's addresses are pointed at the stand-in's port, each keeping its path.
        /// </summary>
        internal static CongregationDataViewModel Device(CloudFunctionsService service, string email)
        {
            // A new install: the program's files laid, its data folder empty (the devices take turns in the one folder the tests have).
            StartTests.LayShippedProgramData();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(ProgramConstants.NW_SCHEDULER_FOLDER), "*", SearchOption.AllDirectories))
                if (file.StartsWith(ProgramConstants.NW_SCHEDULER_FOLDER)) File.Delete(file);
            var data = new CongregationDataViewModel();
            var (loaded, _, error) = data.LoadProgramData(Stopwatch.StartNew());
            Assert.True(loaded, error);
            (loaded, _, error) = data.LoadMyData(Stopwatch.StartNew(), false);
            Assert.True(loaded, error);
            data.Settings.GUID = Guid.NewGuid().ToString();
            return Connected(data, service, email);
        }

        /// <summary>A device's addresses pointed at the stand-in's port, each keeping its path; its user named and its licence registered.</summary>
        internal static CongregationDataViewModel Connected(CongregationDataViewModel data, CloudFunctionsService service, string email)
        {
            foreach (var region in data.SharingRegions) region.CloudFunction = service.Address + new Uri(region.CloudFunction).AbsolutePath.TrimStart('/');
            foreach (var server in data.AppServers) server.CloudFunctions = service.Address + new Uri(server.CloudFunctions).AbsolutePath.TrimStart('/');
            data.Settings.Email = email;
            data.Settings.FirstName = email.Split('@')[0];
            typeof(CongregationDataViewModel).GetField("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, new LicenseState(data));
            data.RegistrationProcessor.RegistrationType = RegistrationKind.Congregation_Gold_YearlyFee;
            data.RegistrationProcessor.RegistrationExpiryDate = DateTime.Now.AddDays(30);
            return data;
        }

        /// <summary>The first device's congregation: two appointed brothers with their e-mail, the user its administrator.</summary>
        internal static CongregationDataViewModel WithCongregation(CongregationDataViewModel data, string congregationId)
        {
            data.Congregation = new Congregation { ID = congregationId, Name = "Hillside" };
            data.SavePerson(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.E, Gender = Gender.Male }, false, false);
            data.SavePerson(new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Email = "carl@example.org", Privilege = Privilege.MS, Gender = Gender.Male }, false, false);
            data.UserAccess = new UserAccess { IsCongregationAdministrator = true };
            data.UserAccess.UnlockAll();
            return data;
        }

        private CongregationDataViewModel Device(string congregationId, string email) => WithCongregation(Device(service, email), congregationId);

        private static bool Is<T>(object dialog) => dialog.GetType() == typeof(T);

        /// <summary>Waits for what a screen's fire-and-forget work leads to.</summary>
        internal static async Task Until(Func<bool> condition, string what, int seconds = 30)
        {
            for (var wait = Stopwatch.StartNew(); !condition(); await Task.Delay(50))
                Assert.True(wait.Elapsed < TimeSpan.FromSeconds(seconds), "Still waiting for " + what);
        }

        /// <summary>The sharing screen as the main window makes it, set to the region the user picks in its list.</summary>
        internal static PublicSpeakerSharing.CongregationSharingViewModel SharingScreen(CongregationDataViewModel device, int regionId, PublicSpeakerSharing.CongregationSharingViewModel screen = null)
        {
            screen ??= new PublicSpeakerSharing.CongregationSharingViewModel(device);
            screen.SelectedSharingServerRegionIndex = device.SharingRegions.FindIndex(r => r.ID == regionId);
            return screen;
        }

        /// <summary>
        /// The first device turns sharing on from the sharing screen: the region is confirmed, the server knows no such
        /// congregation, the user identifies himself, sets the password, and his shared person goes out before the connect.
        /// </summary>
        internal static async Task<PublicSpeakerSharing.CongregationSharingViewModel> EnableSharing(CongregationDataViewModel first, string password, PublicSpeakerSharing.CongregationSharingViewModel screen = null)
        {
            screen = SharingScreen(first, 13, screen);
            screen.CongregationInEuropeanUnionIndex = 1;
            screen.EnableSharingConsent1 = screen.EnableSharingConsent2 = true;
            System.Windows.Window.Answer = dialog => Is<PublicSpeakerSharing.MessageDialog4>(dialog);
            Assert.True(screen.EnableSharing.CanExecute(null));
            screen.EnableSharing.Execute(null);
            await Until(() => screen.CongregationSharingView == SharingViews.SetCongregationPasswordView, "the password step");

            screen.CreateSharingPassword = screen.CreateSharingReEnterPassword = password;
            // OK in the identify dialog with no person picked: the user is told his e-mail matches no one, and nothing goes out.
            var shown = new List<Type>();
            System.Windows.Window.Answer = dialog => { shown.Add(dialog.GetType()); return true; };
            screen.CreateCongregationAndSetPassword.Execute(null);
            Assert.Equal(new[] { typeof(PublicSpeakerSharing.MessageDialog2), typeof(PublicSpeakerSharing.DialogWindow2), typeof(PublicSpeakerSharing.InfoDialog) }, shown);
            Assert.Empty(first.SharedPersons);

            System.Windows.Window.Answer = dialog =>
            {
                if (Is<PublicSpeakerSharing.DialogWindow2>(dialog)) screen.SelectedFilterPerson = first.Persons.Single(p => p.Email == first.Settings.Email);
                return Is<PublicSpeakerSharing.DialogWindow2>(dialog) || Is<PublicSpeakerSharing.MessageDialog2>(dialog);
            };
            Assert.True(screen.CreateCongregationAndSetPassword.CanExecute(null));
            screen.CreateCongregationAndSetPassword.Execute(null);
            await Until(() => screen.CongregationSharingView == SharingViews.OverviewView, "the overview after the connect");
            // What the sync timer runs once the changes made while connecting are due.
            await first.SharingConnector1.SyncAllSharedData(first.Congregation.ID);
            return screen;
        }

        [Fact]
        public async Task Sharing_enabled_on_one_device_lets_another_connect_with_its_password_and_pull_the_shared_persons()
        {
            string congregationId = "HILLSIDE" + Guid.NewGuid().ToString("N").Substring(0, 9);
            var first = Device(congregationId, "anna@example.org");
            await EnableSharing(first, "Hillside#2026");
            Assert.Equal(1, first.Settings.SharedPersonID);
            Assert.True(first.Congregation.CongregationSharingEnabled);

            // The shared persons screen's Add: Carl picked in its person dialog.
            var sharedPersons = new PublicSpeakerSharing.CongregationSharingSharedPersonsViewModel(first);
            System.Windows.Window.Answer = dialog => { sharedPersons.SelectedFilterPerson = first.Persons.Single(p => p.ID == 2); return Is<PublicSpeakerSharing.DialogWindow2>(dialog); };
            sharedPersons.AddSharedPerson.Execute(null);
            await Until(() => first.SharedPersons.Any(p => p.ID == 2), "Carl's shared person");

            // The second device: a new user opens the congregation from sharing with its ID and password.
            var second = Device(service, "carl@example.org");
            var screen = SharingScreen(second, 13);
            screen.CongregationID = congregationId;
            screen.CongregationPassword = "Hillside#2026";
            System.Windows.Window.Answer = null;
            screen.Connect.Execute(null);
            await Until(() => screen.CongregationSharingView == SharingViews.OverviewView, "the second device's overview");
            Assert.Equal(2, second.Settings.SharedPersonID);
            Assert.Equal((congregationId, "Hillside"), (second.Congregation.ID, second.Congregation.Name));
            Assert.Equal(new[] { "Anna Berg", "Carl Dahl" }, second.Persons.OrderBy(p => p.ID).Select(p => p.FirstName + " " + p.LastName));

            // An edit on the first device's persons screen goes out with the sync it schedules, and arrives at the second.
            first.Persons.Single(p => p.ID == 1).LastName = "Lind";
            await first.SharingConnector1.SyncAllSharedData(first.Congregation.ID);
            await Until(() => second.Persons.Single(p => p.ID == 1).LastName == "Lind", "the edit on the second device");

            // Connect again: the listeners of the first connect stop, and the screen comes back to its overview.
            // The new listeners' first snapshots start a sync that shows Syncing for a moment, so wait for Connected.
            screen.Connect.Execute(null);
            await Until(() => second.SharingConnectedInitialSyncCompleted && screen.CongregationSharingView == SharingViews.OverviewView
                && second.SharingConnector1.SharingStatus == SharingStatusTypes.Connected, "the connected overview after connecting again", 10);
            Assert.Equal("", second.SharingConnector1.ErrorMessage);

            var stranger = Device(service, "carl@example.org");
            var wrong = SharingScreen(stranger, 13);
            wrong.CongregationID = congregationId;
            wrong.CongregationPassword = "wrong password";
            wrong.Connect.Execute(null);
            await Until(() => stranger.SharingConnector1.SharingStatus == SharingStatusTypes.CongregationKeyIncorrect, "the wrong password refused");
        }

        /// <summary>
        /// The program started as MainWindow starts it on the data folder as it stands: the main view model made with its own
        /// constructor and the window's Loaded raised, its work waited for; then its addresses pointed at the stand-in.
        /// </summary>
        private PublicSpeakerSharing.MainViewModel Started(string email)
        {
            var main = MainViewModelStartTests.Start(true);
            Connected(main.NWSDataObject, service, email);
            return main;
        }

        /// <summary>What the sync timer runs, once no other sync (such as one a listener started) is running.</summary>
        private static async Task Synced(CongregationDataViewModel device)
        {
            while ((await device.SharingConnector1.SyncAllSharedData(device.Congregation.ID)).Item2 == SharingStatusTypes.Syncing)
                await Task.Delay(50);
        }

        private static string Names(CongregationDataViewModel device) => string.Join(",", device.Persons.OrderBy(p => p.ID).Select(p => p.ID + ":" + p.FirstName + " " + p.LastName));

        [Fact]
        public async Task Two_started_programs_sharing_a_congregation_hold_each_person_and_record_once_and_take_each_others_edits()
        {
            // A's data folder: Hillside with two elders and a publisher, saved at a first start.
            string congregationId = "HILLSIDE" + Guid.NewGuid().ToString("N").Substring(0, 9);
            var saved = Device(service, "anna@example.org");
            saved.SetCongregation(new Congregation { ID = congregationId, Name = "Hillside" }, false);
            saved.SavePerson(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.E, Gender = Gender.Male }, false, false);
            saved.SavePerson(new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Email = "carl@example.org", Privilege = Privilege.E, Gender = Gender.Male }, false, false);
            saved.SavePerson(new Person { ID = 3, FirstName = "Dora", LastName = "Ek", Privilege = Privilege.PUB, Gender = Gender.Female }, false, false);
            Assert.True(await saved.SaveAsync(null, false));

            var a = Started("anna@example.org");
            a.NWSDataObject.UserAccess = new UserAccess { IsCongregationAdministrator = true };
            a.NWSDataObject.UserAccess.UnlockAll();
            // This month's attendance, made on the attendance screen.
            a.SelectCongregationMeetingAttendanceView.Execute(null);
            a.MeetingAttendanceViewModel.CreateMeetingAttendanceRecord.Execute(null);
            a.MeetingAttendanceViewModel.SelectedMeetingAttendanceRecord.Week1Midweek = 40;
            a.SelectCongregationSharingView.Execute(null);
            await EnableSharing(a.NWSDataObject, "Hillside#2026", a.CongregationSharingViewModel);
            a.SelectCongregationSharingSharedPersonsView.Execute(null);
            var sharedPersons = a.CongregationSharingSharedPersonsViewModel;
            System.Windows.Window.Answer = dialog => { sharedPersons.SelectedFilterPerson = a.NWSDataObject.Persons.Single(p => p.ID == 2); return Is<PublicSpeakerSharing.DialogWindow2>(dialog); };
            sharedPersons.AddSharedPerson.Execute(null);
            await Until(() => a.NWSDataObject.SharedPersons.Any(p => p.ID == 2), "Carl's shared person");
            await Synced(a.NWSDataObject);
            string held = Names(a.NWSDataObject);
            long[] stamps = a.NWSDataObject.Persons.OrderBy(p => p.ID).Select(p => p.Timestamp).ToArray();

            // B: a new install; its user opens the congregation from sharing with its ID and password.
            StartTests.LayShippedProgramData();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(ProgramConstants.NW_SCHEDULER_FOLDER), "*", SearchOption.AllDirectories))
                if (file.StartsWith(ProgramConstants.NW_SCHEDULER_FOLDER)) File.Delete(file);
            var b = Started("carl@example.org");
            b.FirstName = "Carl";
            b.Email = "carl@example.org";
            System.Windows.Window.Answer = dialog => true;
            b.WelcomeViewStart.Execute(null);
            Assert.Same(b.GettingStartedViewModel, b.SelectedViewModel);
            b.OpenCongregationFromSharing.Execute(null);
            var screen = SharingScreen(b.NWSDataObject, 13, b.CongregationSharingViewModel);
            screen.CongregationID = congregationId;
            screen.CongregationPassword = "Hillside#2026";
            System.Windows.Window.Answer = null;
            screen.Connect.Execute(null);
            await Until(() => b.NWSDataObject.SharingConnectedInitialSyncCompleted && b.NWSDataObject.SharingConnector1.SharingStatus == SharingStatusTypes.Connected, "B connected");
            Assert.Equal(held, Names(b.NWSDataObject));
            // What the sync timers run: B sends what it changed, A takes in what B sent.
            await Synced(b.NWSDataObject);
            await Synced(a.NWSDataObject);
            Assert.Equal(held, Names(a.NWSDataObject));
            Assert.Equal(stamps, a.NWSDataObject.Persons.OrderBy(p => p.ID).Select(p => p.Timestamp));
            Assert.Equal(stamps, b.NWSDataObject.Persons.OrderBy(p => p.ID).Select(p => p.Timestamp));

            // An edit of Carl on A's persons screen arrives on B. (The stamps count whole seconds: a user's edit comes a
            // second or more after the change the sync brought.)
            await Task.Delay(TimeSpan.FromSeconds(1));
            a.SelectPersonsView.Execute(null);
            a.PersonsViewModel.SelectedPerson = a.NWSDataObject.Persons.Single(p => p.ID == 2);
            a.PersonsViewModel.SelectedPerson.LastName = "Lind";
            await Synced(a.NWSDataObject);
            await Synced(b.NWSDataObject);
            Assert.Equal("1:Anna Berg,2:Carl Lind,3:Dora Ek", Names(b.NWSDataObject));

            // An edit of Dora and of the attendance on B's screens arrives on A.
            await Task.Delay(TimeSpan.FromSeconds(1));
            b.SelectPersonsView.Execute(null);
            b.PersonsViewModel.SelectedPerson = b.NWSDataObject.Persons.Single(p => p.ID == 3);
            b.PersonsViewModel.SelectedPerson.LastName = "Nord";
            b.SelectCongregationMeetingAttendanceView.Execute(null);
            b.MeetingAttendanceViewModel.SelectedMeetingAttendanceRecord.Week1Midweek = 42;
            await Synced(b.NWSDataObject);
            await Synced(a.NWSDataObject);
            Assert.Equal("1:Anna Berg,2:Carl Lind,3:Dora Nord", Names(a.NWSDataObject));
            Assert.Equal(42, a.NWSDataObject.MeetingAttendanceRecords.Single().Week1Midweek);
        }

        [Fact]
        public async Task Phone_app_enabled_and_connected_keeps_the_data_the_program_sends()
        {
            var device = Device("RIVERSIDE" + Guid.NewGuid().ToString("N").Substring(0, 8), "anna@example.org");
            var connector = device.AppConnector;
            device.Settings.AppServerID = 3;

            await connector.Connect(StringResolver.GetString(-281011513));
            Assert.Equal(AppStatus.NoData, connector.AppStatus);
            device.Settings.CongregationPIN = "482913";
            await connector.CreateUpdateCongregation();
            await connector.Connect(device.Settings.CongregationPIN);
            Assert.Equal(AppStatus.Connected, connector.AppStatus);

            var stored = await FirestoreDb.Create(device.AppServers.Single(s => s.ID == device.Settings.AppServerID).ServerName).Collection(FirestoreDatabaseVariables.CollectionRoot)
                .Document(HelperMethods.FormatEncryptedCode(device.Congregation.ID)).GetSnapshotAsync();
            Assert.Equal(EncryptionHelper.Sha384Hex(EncryptionHelper.Sha384Hex(device.Congregation.ID) + EncryptionHelper.Sha384Hex("482913")), stored.GetValue<string>("Meta_Code"));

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
