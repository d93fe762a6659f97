using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CloudFunctions;
using Google.Apis.Gmail.v1;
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
            TestSetup.Registered(data);
            data.Persons = new ObservableCollection<Person>
            {
                new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.E, Gender = Gender.Male, AppPIN = 4711 },
                new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Email = "carl@example.org", Privilege = Privilege.MS, Gender = Gender.Male, AppPIN = 815 },
            };
            return data;
        }

        /// <summary>The screens' commands run on without being awaited; this waits for what they end in.</summary>
        private static async Task<bool> Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(30)) await Task.Delay(50);
            return done();
        }

        private static DocumentReference AppDocument(CongregationDataViewModel device, ServerEnvironment server) =>
            FirestoreDb.Create(server.ServerName).Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(device.Congregation.ID));

        /// <summary>
        /// A congregation whose user, its coordinator and public talk coordinator, gives talks away; its circuit is named
        /// and the sharing region the sharing screen sets is chosen.
        /// </summary>
        private (PublicSpeakerSharingViewModel2, CongregationDataViewModel) SharingScreen(string name, string circuitName)
        {
            var data = Device(name.ToUpperInvariant().PadRight(9, 'X').Substring(0, 9) + Guid.NewGuid().ToString("N").Substring(0, 8), name);
            var coordinator = data.Persons[0];
            coordinator.Email = name.ToLowerInvariant() + "@example.org";
            coordinator.UseForPublicTalksAway = true;
            coordinator.PublicTalksCanGive = "12";
            data.Congregation.COBEPersonID = data.Congregation.PublicTalkCoordinatorPersonID = coordinator.ID;
            data.MyPerson = coordinator;
            data.Settings.SharingServerRegion = (int)SharingRegion.Europe;
            var circuit = new Circuit { ID = Guid.NewGuid().ToString("N"), Name = circuitName };
            data.SaveCircuit(circuit, true);
            data.CongregationSchedule.CircuitID = circuit.ID;
            return (new PublicSpeakerSharingViewModel2(data), data);
        }

        /// <summary>The coordinator enables sharing with the code the stand-in mailed him.</summary>
        private static async Task Enable(PublicSpeakerSharingViewModel2 screen, string outbox)
        {
            await screen.InitializeSharingAsync();
            screen.EnablePublicSpeakerSharing.Execute(null);
            string mail = null;
            await Until(() => (mail = Directory.Exists(outbox) ? Directory.GetFiles(outbox, "*.eml", SearchOption.AllDirectories)
                .Select(File.ReadAllText).FirstOrDefault(m => m.Contains("To: " + screen.VerificationRecipientEmail)) : null) != null);
            Assert.NotNull(mail);
            screen.VerificationCode = MimeKit.MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(mail))).TextBody.Trim();
            screen.VerifyEmailCode.Execute(null);
            await Until(() => screen.SharingStatus is SharingRequestStates.Connected or SharingRequestStates.Error);
            Assert.Equal(SharingRequestStates.Connected, screen.SharingStatus);
        }

        [Fact]
        public async Task Speaker_sharing_circuit_created_and_joined_then_a_request_approved_and_the_reply_read_back()
        {
            string outbox = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"), "outbox");
            GmailService.OutboxFolder = outbox;
            System.Windows.Window.Answer = window => true;
            var (hillside, hillsideData) = SharingScreen("Hillside", "DK-7");
            var (riverside, riversideData) = SharingScreen("Riverside", "DK-9");
            await Enable(hillside, outbox);
            await Enable(riverside, outbox);

            // Hillside picks Denmark from the screen's countries and creates its circuit there.
            hillside.SelectedCountryCode = hillsideData.UI.CountriesPSS.Keys.Single(code => code == "DK");
            Assert.True(hillside.CreateMyCircuit.CanExecute(null));
            hillside.CreateMyCircuit.Execute(null);
            Assert.True(await Until(() => !hillside.IsBusy && hillside.MyCircuitsList.Any(c => c.Status == CircuitSharedCongregationStatuses.Approved)), hillside.ErrorMessage);
            var circuit = hillside.MyCircuitsList.Single(c => c.Status == CircuitSharedCongregationStatuses.Approved);

            // Riverside finds it in Denmark and asks to join.
            riverside.SelectedCountryCode = "DK";
            Assert.True(await Until(() => riverside.CircuitsList.Any(c => c.ID == circuit.ID)), riverside.ErrorMessage);
            var found = riverside.CircuitsList.Single(c => c.ID == circuit.ID);
            riverside.SelectedCircuit = found;
            Assert.True(riverside.RequestToJoin.CanExecute(null));
            // What Join runs once its dialog (whose controls the shims don't carry) is answered: shared with its own circuit.
            await (Task)typeof(PublicSpeakerSharingViewModel2).GetMethod("LoadNewCircuit", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(riverside, new object[] { found.ID, CircuitSharedTypes.Shared, found, riverside.AdministrationCircuitID, false });
            Assert.True(await Until(() => riverside.MyCircuitsList.Any(c => c.ID == circuit.ID && c.Status == CircuitSharedCongregationStatuses.Requested)), riverside.ErrorMessage);

            // Hillside goes to join-or-create and back to its circuit, whose congregations are listed again, and approves.
            hillside.SelectJoinOrCreate.Execute(null);
            hillside.CancelJoinCircuits.Execute(null);
            Assert.True(await Until(() => hillside.PublicSpeakerCongregations.Any(c => c.ID == riverside.CongregationIDHash)), hillside.ErrorMessage);
            hillside.SelectedPublicSpeakerCongregation = hillside.PublicSpeakerCongregations.Single(c => c.ID == riverside.CongregationIDHash);
            hillside.ApproveCongregation.Execute(null);
            Assert.True(await Until(() => hillside.PublicSpeakerCongregations.Any(c => c.ID == riverside.CongregationIDHash && c.Status == CircuitSharedCongregationStatuses.Approved)), hillside.ErrorMessage);

            // Riverside refreshes, receives Hillside and its speaker, and asks him for a talk in the request window.
            riverside.RefreshWaitingPublicSpeakerSharing.Execute(null);
            Assert.True(await Until(() => riversideData.PublicSpeakerCongregations.Any(c => c.ID == hillside.CongregationIDHash && c.Shared)
                && riversideData.PublicSpeakers.Any(p => p.CongregationID == hillside.CongregationIDHash)), riverside.ErrorMessage);
            var saturday = HelperMethods.GetNextWeekday(DateTime.Today.AddDays(14), DayOfWeek.Saturday);
            System.Windows.Window.Answer = window =>
            {
                if (window.GetType().Name == nameof(OutgoingPublicSpeakerRequestWindow))
                {
                    riverside.SelectedPublicSpeaker = riverside.PublicSpeakersCanRequest.Single();
                    riverside.AddRequestedSpeaker.Execute(null);
                    riverside.SendOutgoingRequest.Execute(null);
                }
                return true;
            };
            riverside.CreateOutgoingRequest(hillside.CongregationIDHash, saturday, 0, 0, true);
            Assert.True(await Until(() => riversideData.PublicSpeakerRequests1.Any(r => r.Sent)), riverside.ErrorMessage);

            // Hillside approves its speaker for the date on its incoming request and replies; Riverside reads the reply.
            hillside.OutgoingRequestsSelected = false;
            Assert.True(await Until(() => hillside.RequestsList.Count == 1), hillside.ErrorMessage);
            hillside.SelectedPublicSpeakerRequest = hillside.RequestsList.Single();
            hillside.LoadSelectedOutgoingRequest();
            hillside.SelectedRequestedSpeakerAndOutlinePair = hillside.SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines.Single();
            hillside.SelectedRequestedDate = hillside.SelectedPublicSpeakerRequestRequestedDates.Single();
            hillside.ApproveSelectedSpeaker.Execute(null);
            hillside.SendIncomingRequestReply.Execute(null);
            Assert.True(await Until(() => riversideData.PublicSpeakerRequests1.Any(r => r.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)), hillside.ErrorMessage);
            var approval = riversideData.PublicSpeakerRequests1.Single().PublicSpeakerRequestApprovals.Single();
            Assert.Equal((1, 12, saturday), (approval.SpeakerID, approval.Outline, approval.Date.Date));
        }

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
