using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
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
        private readonly string storeFolder = FirestoreDb.LocalStoreFolder;
        // The sharing screens a test opened, with their data: their sessions are closed when it ends.
        private readonly List<(PublicSpeakerSharingViewModel2 Screen, CongregationDataViewModel Data)> sharing = new();

        public SpeakerSharingPhoneAppTests()
        {
            var data = new CongregationDataViewModel();
            Assert.True(data.LoadConfig().Item1);
            shipped = data.Config;
            service = CloudFunctionsService.StartOnFreePort(new CloudFunctionsOptions
            {
                SharingKey = shipped.bjjw, AppTokenKey = shipped.NWP_AUTH_TOKEN_KEY, MessagingKey = shipped.NWP_MESSAGING_KEY,
                DiagnosticsCode = shipped.DIAG_CODE, DiagnosticsTokenKey = shipped.DIAG_TOKEN_CODE,
                Projects = shipped.SharingRegions.Select(r => r.ServerName).Concat(shipped.APP_SERVERS.Select(s => s.ServerName)).ToList(),
                SpeakerSharingProjects = shipped.SharingRegions.Select(r => "public-speaker-sharing-" + r.ID).ToList(),
            });
        }

        public void Dispose()
        {
            // A session's listeners go on saving what they hear into the data folder, which the next test lays anew: the
            // sessions end as they do when their programs end, and the work they or the screen's commands began is waited for.
            foreach (var (screen, data) in sharing)
            {
                Task.Run(() => ((PublicSpeakerSharingService)typeof(PublicSpeakerSharingViewModel2).GetField("connection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen))?.DisposeAsync() ?? Task.CompletedTask).GetAwaiter().GetResult();
                Until(() => !screen.IsBusy).GetAwaiter().GetResult();
                Task.Run(() => data.SaveAsync()).GetAwaiter().GetResult();
            }
            System.Windows.Window.Answer = null;
            System.Windows.Application.Current.MainWindow = null;
            service.Dispose();
            FirestoreDb.LocalStoreFolder = storeFolder;
        }

        /// <summary>
        /// One device of a congregation, loaded as the program's start loads its config, texts and connections, with
        /// settings of its own; the shipped addresses are pointed at the stand-in's port, each keeping its path. The program runs Expired here, so the
        /// device is registered (behind the licence gate, as the tests register their own data object) and its user may
        /// edit everything.
        /// </summary>
        private CongregationDataViewModel Device(string congregationId, string name)
        {
            StartTests.LayShippedProgramData();
            var data = new CongregationDataViewModel();
            var (loaded, _, error) = data.LoadProgramData(Stopwatch.StartNew());
            Assert.True(loaded, error);
            return Prepared(data, congregationId, name);
        }

        private CongregationDataViewModel Prepared(CongregationDataViewModel data, string congregationId, string name)
        {
            data.Settings = new Settings { Email = "anna@example.org", GUID = Guid.NewGuid().ToString() };
            data.Congregation = new Congregation { ID = congregationId, Name = name };
            Connected(data);
            data.Persons = new ObservableCollection<Person>
            {
                new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.E, Gender = Gender.Male, AppPIN = 4711 },
                new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Email = "carl@example.org", Privilege = Privilege.MS, Gender = Gender.Male, AppPIN = 815 },
            };
            return data;
        }

        /// <summary>A device's addresses pointed at the stand-in's port, each keeping its path, and its licence registered.</summary>
        private CongregationDataViewModel Connected(CongregationDataViewModel data)
        {
            data.SharingRegions.ForEach(region => region.CloudFunction = service.Address + new Uri(region.CloudFunction).AbsolutePath.TrimStart('/'));
            data.AppServers.ForEach(server => server.CloudFunctions = service.Address + new Uri(server.CloudFunctions).AbsolutePath.TrimStart('/'));
            data.Config.FIREBASE_JWS_DIAGNOSTICS_AUTH_FUNCTION = data.Config.FIREBASE_JWS_CHECK_ID_FUNCTION = service.Address;
            return TestSetup.Registered(data);
        }

        /// <summary>A congregation ID as GettingStarted's Create makes it, checked free with the stand-in as the start's connections sign in.</summary>
        private static async Task<string> CreatedCongregationId(CongregationDataViewModel device)
        {
            device.DiagnosticsSender = new DiagnosticsConnector(device);
            await device.DiagnosticsSender.CreateDiagnosticsConnectionAsync();
            return await HelperMethods.CreateCongregationIdAsync(false, device);
        }

        /// <summary>
        /// The program started on a data folder that holds only this congregation and its weekend weeks: the main view model made with its own
        /// constructor, as MainWindow makes it, and the window's Loaded raised; once that work ends, its device prepared as the others.
        /// The folder's data may be added to (through the program's own saves) before it is written.
        /// </summary>
        private MainViewModel Started(string congregationId, string name, Action<CongregationDataViewModel> saving = null)
        {
            StartTests.LayShippedProgramData();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(ProgramConstants.NW_SCHEDULER_FOLDER), "*", SearchOption.AllDirectories))
                if (file.StartsWith(ProgramConstants.NW_SCHEDULER_FOLDER)) File.Delete(file);
            var saved = new CongregationDataViewModel();
            Assert.True(saved.LoadProgramData(Stopwatch.StartNew()).Item1);
            Assert.True(saved.LoadMyData(Stopwatch.StartNew(), false).Item1);
            saved.SetCongregation(new Congregation { ID = congregationId, Name = name }, false);
            // The maintenance makes the weekend weeks.
            AutomaticDataMaintenance.PerformAutomaticDataMaintenance(saved);
            saving?.Invoke(saved);
            Assert.True(saved.SaveAsync(null, false).GetAwaiter().GetResult());
            var main = MainViewModelStartTests.Start(true);
            Prepared(main.NWSDataObject, congregationId, name);
            return main;
        }

        /// <summary>The element of this kind in a window's XAML that shows this ProgramUI text, as its user finds it; null if none does.</summary>
        private static XElement Labelled(System.Windows.Window window, string element, string text)
        {
            return TestSetup.Xaml(window.GetType().Name).Descendants()
                .SingleOrDefault(e => e.Name.LocalName == element && ((string)e.Attribute("Content") ?? "").Contains("ProgramUI." + text + ","));
        }

        private static T Named<T>(System.Windows.Window window, XElement control) =>
            (T)window.GetType().GetField((string)control.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")), BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);

        /// <summary>
        /// The user checks the window's radio button that shows this text; tells whether it shows. (Join's dialog opens in
        /// work that no caller awaits, so its answers report what failed by their result rather than by an assertion.)
        /// </summary>
        private static bool Check(System.Windows.Window window, string text)
        {
            XElement control = Labelled(window, "RadioButton", text);
            if (control != null) Named<System.Windows.Controls.RadioButton>(window, control).IsChecked = true;
            return control != null;
        }

        /// <summary>
        /// The user clicks the window's button that shows this text, if it shows and is enabled: the command it binds runs
        /// on the window's data, or its Click handlers run. Tells whether it was clicked.
        /// </summary>
        private static bool Click(System.Windows.Window window, string text)
        {
            XElement control = Labelled(window, "Button", text);
            string command = ((string)control?.Attribute("Command"))?.Replace("{Binding ", "").TrimEnd('}');
            if (command != null)
            {
                var bound = (System.Windows.Input.ICommand)window.DataContext.GetType().GetProperty(command).GetValue(window.DataContext);
                if (!bound.CanExecute(null)) return false;
                bound.Execute(null);
                return true;
            }
            var button = control == null ? null : Named<System.Windows.Controls.Button>(window, control);
            if (button?.Visibility != System.Windows.Visibility.Visible) return false;
            button.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            return true;
        }

        /// <summary>
        /// The screens' commands run on without being awaited; this waits for what they end in, read as the screen reads it:
        /// on the UI thread, between the listeners' pieces of work. A mail the stand-in is still writing is not there yet.
        /// </summary>
        private static async Task<bool> Until(Func<bool> done)
        {
            bool Done() { try { return System.Windows.Application.Current.Dispatcher.Invoke(done); } catch (IOException) { return false; } }
            var watch = Stopwatch.StartNew();
            while (!Done() && watch.Elapsed < TimeSpan.FromSeconds(30)) await Task.Delay(50);
            return Done();
        }

        private static DocumentReference AppDocument(CongregationDataViewModel device, ServerEnvironment server) =>
            FirestoreDb.Create(server.ServerName).Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(device.Congregation.ID));

        /// <summary>The phone app's send screen: its template in the screens' XAML.</summary>
        private static XElement SendScreen() => TestSetup.Xaml(Path.Combine("Screens", "ScreensD")).Elements()
            .Single(e => (string)e.Attribute("DataType") == "{x:Type local:" + nameof(AppDataSendViewModel) + "}");

        /// <summary>
        /// The rows the send screen lists, read as its bindings read them (the list from the main window's data object): each
        /// row's type, count and whether its checkbox is ticked.
        /// </summary>
        private static List<(DataTypes Type, int Count, bool Ticked)> SendScreenRows(CongregationDataViewModel device)
        {
            XElement list = SendScreen().Descendants().Single(e => e.Name.LocalName == "ItemsControl");
            string rows = TestSetup.BindingPath(list, "ItemsSource"), ticked = TestSetup.BindingPath(list.Descendants().Single(e => e.Name.LocalName == "CheckBox"), "IsChecked");
            Assert.StartsWith("DataContext.NWSDataObject.", rows);
            return ((IEnumerable<AppDataToSend>)typeof(CongregationDataViewModel).GetProperty(rows.Split('.').Last()).GetValue(device))
                .Select(row => (row.Type, row.Count, (bool)typeof(AppDataToSend).GetProperty(ticked).GetValue(row))).ToList();
        }

        /// <summary>
        /// The user clicks the send screen's button that shows this ProgramUI text: the command its template binds runs on
        /// the screen. Every button of the screen shows a text of the program's.
        /// </summary>
        private static void Click(AppDataSendViewModel screen, string text)
        {
            var buttons = SendScreen().Descendants().Where(e => e.Name.LocalName == "Button").ToList();
            Assert.All(buttons, button => Assert.Contains("ProgramUI.", (string)button.Attribute("Content")));
            string command = TestSetup.BindingPath(buttons.Single(button => ((string)button.Attribute("Content")).Contains("ProgramUI." + text + ",")), "Command");
            var bound = (System.Windows.Input.ICommand)screen.GetType().GetProperty(command).GetValue(screen);
            Assert.True(bound.CanExecute(null));
            bound.Execute(null);
        }

        /// <summary>
        /// A congregation whose user, its coordinator and public talk coordinator, gives talks away; its circuit is named
        /// and the sharing region the sharing screen sets is chosen.
        /// </summary>
        private static CongregationDataViewModel Coordinator(CongregationDataViewModel data, string circuitName)
        {
            var coordinator = data.Persons[0];
            coordinator.Email = data.Congregation.Name.ToLowerInvariant() + "@example.org";
            coordinator.UseForPublicTalksAway = true;
            coordinator.PublicTalksCanGive = "12";
            data.Congregation.COBEPersonID = data.Congregation.PublicTalkCoordinatorPersonID = coordinator.ID;
            data.MyPerson = coordinator;
            data.Settings.SharingServerRegion = (int)SharingRegion.Europe;
            var circuit = new Circuit { ID = Guid.NewGuid().ToString("N"), Name = circuitName };
            data.SaveCircuit(circuit, true);
            data.CongregationSchedule.CircuitID = circuit.ID;
            return data;
        }

        /// <summary>A congregation ID of the old 17-character form.</summary>
        private static string OldId(string name) => name.ToUpperInvariant().PadRight(9, 'X').Substring(0, 9) + Guid.NewGuid().ToString("N").Substring(0, 8);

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
            var hillsideData = Coordinator(Device(OldId("Hillside"), "Hillside"), "DK-7");
            var hillside = new PublicSpeakerSharingViewModel2(hillsideData);
            sharing.Add((hillside, hillsideData));
            // Riverside's program is started, and its user opens the speaker sharing screen.
            var main = Started(OldId("Riverside"), "Riverside");
            // From here the test is the users at their screens: as in WPF, their clicks and reads, and what the clicks
            // await, run on the UI thread, so one piece at a time with the listeners' work.
            SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(System.Windows.Application.Current.Dispatcher));
            await Task.Yield();
            var riversideData = Coordinator(main.NWSDataObject, "DK-9");
            main.SelectPublicSpeakerSharingView.Execute(null);
            var riverside = Assert.IsType<PublicSpeakerSharingViewModel2>(main.SelectedViewModel);
            sharing.Add((riverside, riversideData));
            await Enable(hillside, outbox);
            await Enable(riverside, outbox);

            // Hillside picks Denmark from the screen's countries and creates its circuit there.
            hillside.SelectedCountryCode = hillsideData.UI.CountriesPSS.Keys.Single(code => code == "DK");
            Assert.True(hillside.CreateMyCircuit.CanExecute(null));
            hillside.CreateMyCircuit.Execute(null);
            Assert.True(await Until(() => !hillside.IsBusy && hillside.MyCircuitsList.Any(c => c.Status == CircuitSharedCongregationStatuses.Approved)), hillside.ErrorMessage);
            var circuit = hillside.MyCircuitsList.Single(c => c.Status == CircuitSharedCongregationStatuses.Approved);

            // Riverside finds it in Denmark and asks to join. Join's dialog asks which circuit it is: Cancel closes it
            // without joining; the guest circuit and OK join it beside Riverside's own circuit.
            riverside.SelectedCountryCode = "DK";
            Assert.True(await Until(() => riverside.CircuitsList.Any(c => c.ID == circuit.ID)), riverside.ErrorMessage);
            riverside.SelectedCircuit = riverside.CircuitsList.Single(c => c.ID == circuit.ID);
            Assert.True(riverside.RequestToJoin.CanExecute(null));
            bool? cancelled = null, joined = null;
            System.Windows.Window.Answer = window => window.GetType() == typeof(CircuitTypeDialog) && Click(window, nameof(ProgramUI.Cancel)) ? cancelled = window.DialogResult : null;
            riverside.RequestToJoin.Execute(null);
            Assert.False(cancelled);
            System.Windows.Window.Answer = window => window.GetType() == typeof(CircuitTypeDialog) && Check(window, nameof(ProgramUI.GuestCircuit))
                && Click(window, nameof(ProgramUI.OK)) ? joined = window.DialogResult : null;
            riverside.RequestToJoin.Execute(null);
            Assert.True(joined);
            Assert.True(await Until(() => riverside.MyCircuitsList.Any(c => c.ID == circuit.ID && c.Status == CircuitSharedCongregationStatuses.Requested)), riverside.ErrorMessage);
            Assert.NotEqual(circuit.ID, riversideData.CongregationSchedule.CircuitID);
            System.Windows.Window.Answer = window => true;

            // Hillside goes to join-or-create and back to its circuit, whose congregations are listed again, and approves.
            hillside.SelectJoinOrCreate.Execute(null);
            hillside.CancelJoinCircuits.Execute(null);
            Assert.True(await Until(() => hillside.PublicSpeakerCongregations.Any(c => c.ID == riverside.CongregationIDHash)), hillside.ErrorMessage);
            hillside.SelectedPublicSpeakerCongregation = hillside.PublicSpeakerCongregations.Single(c => c.ID == riverside.CongregationIDHash);
            hillside.ApproveCongregation.Execute(null);
            Assert.True(await Until(() => hillside.PublicSpeakerCongregations.Any(c => c.ID == riverside.CongregationIDHash && c.Status == CircuitSharedCongregationStatuses.Approved)), hillside.ErrorMessage);

            // Riverside refreshes and receives Hillside and its speaker.
            riverside.RefreshWaitingPublicSpeakerSharing.Execute(null);
            Assert.True(await Until(() => riversideData.PublicSpeakerCongregations.Any(c => c.ID == hillside.CongregationIDHash && c.Shared)
                && riversideData.PublicSpeakers.Any(p => p.CongregationID == hillside.CongregationIDHash)), riverside.ErrorMessage);

            // On the local talks screen Riverside's user picks a weekend and, in the speaker dialog, Hillside and its
            // speaker; Request opens the request window, whose Send sends it.
            main.SelectPublicTalkIncomingScheduleView.Execute(null);
            var local = Assert.IsType<PublicTalkScheduleViewModel>(main.SelectedViewModel);
            var saturday = HelperMethods.GetNextWeekday(DateTime.Today.AddDays(14), DayOfWeek.Saturday);
            local.SelectedDisplayWeekendScheduleIndex = local.PublicTalkIncomingSchedule.ToList().FindIndex(week => week.Date.Date == saturday);
            System.Windows.Window.Answer = window =>
            {
                Assert.IsType<UpdatePublicSpeakerTalkWindow>(window);
                local.SelectedPublicSpeakerCongregation = local.PublicSpeakerCongregationList.Single(c => c.ID == hillside.CongregationIDHash);
                local.SelectedPublicSpeaker = local.PublicSpeakers.Single();
                return null;
            };
            local.SelectPublicSpeakerTalk.Execute(null);
            // The request window's Send, then its confirmations, then OK.
            var confirmations = new List<string>();
            System.Windows.Window.Answer = window =>
            {
                if (window.GetType().Name == nameof(OutgoingPublicSpeakerRequestWindow)) Assert.True(Click(window, nameof(ProgramUI.SendRequest)));
                if (window.GetType() == typeof(MessageDialog4)) confirmations.Add(((System.Windows.Controls.TextBlock)typeof(MessageDialog7).GetField("txtMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).Text);
                return true;
            };
            Assert.True(local.NewPublicSpeakerSharingRequest.CanExecute(null));
            local.NewPublicSpeakerSharingRequest.Execute(null);
            Assert.True(await Until(() => riversideData.PublicSpeakerRequests1.Any(r => r.Sent)), riverside.ErrorMessage);
            // The speaker has no talk on the date, so the summary does not warn that every speaker is unavailable.
            Assert.Contains(confirmations, text => text.StartsWith(riversideData.ProgramUI.Summary));
            Assert.DoesNotContain(confirmations, text => text.Contains(riversideData.ProgramUI.WarningAllRequestedSpeakersUnavailableAllRequestedDates));

            // Hillside approves its speaker for the date on its incoming request and replies; Riverside reads the reply.
            hillside.OutgoingRequestsSelected = false;
            Assert.True(await Until(() => hillside.RequestsList.Count == 1), hillside.ErrorMessage);
            hillside.SelectedPublicSpeakerRequest = hillside.RequestsList.Single();
            hillside.LoadSelectedOutgoingRequest();
            hillside.SelectedRequestedSpeakerAndOutlinePair = hillside.SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines.Single();
            hillside.SelectedRequestedDate = hillside.SelectedPublicSpeakerRequestRequestedDates.Single();
            hillside.ApproveSelectedSpeaker.Execute(null);
            // The reply is confirmed in its notice dialog, which asks the program's question.
            string asked = null;
            System.Windows.Window.Answer = window => { if (window.GetType() == typeof(NoticeDialog)) asked = window.Title; return true; };
            hillside.SendIncomingRequestReply.Execute(null);
            Assert.Equal(hillsideData.ProgramUI.AreYouSure, asked);
            Assert.True(await Until(() => riversideData.PublicSpeakerRequests1.Any(r => r.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)), hillside.ErrorMessage);
            var approval = riversideData.PublicSpeakerRequests1.Single().PublicSpeakerRequestApprovals.Single();
            Assert.Equal((1, 12, saturday), (approval.SpeakerID, approval.Outline, approval.Date.Date));
        }

        [Fact]
        public void A_weekend_with_a_live_outgoing_request_opens_no_speaker_dialog_and_turns_the_sharing_screen_to_its_outgoing_list()
        {
            // The data folder holds Riverside's new request to another congregation for a weekend, saved as the program saves one.
            var saturday = HelperMethods.GetNextWeekday(DateTime.Today.AddDays(14), DayOfWeek.Saturday);
            string id = OldId("Riverside");
            var main = Started(id, "Riverside", saved => saved.AddUpdatePublicSpeakerRequest(new PublicSpeakerRequest { ID = 1234567, Date = saturday,
                RequesterCongregationID = id, RequestedCongregationID = OldId("Hillside"), RequestStatus = PublicSpeakerRequestStatuses.NewRequest, RequestedDates = { saturday } }, false));
            main.SelectPublicTalkIncomingScheduleView.Execute(null);
            var local = Assert.IsType<PublicTalkScheduleViewModel>(main.SelectedViewModel);
            local.SelectedDisplayWeekendScheduleIndex = local.PublicTalkIncomingSchedule.ToList().FindIndex(week => week.Date.Date == saturday);
            System.Windows.Window opened = null;
            System.Windows.Window.Answer = window => { opened = window; return null; };
            local.SelectPublicSpeakerTalk.Execute(null);
            Assert.Null(opened);
            Assert.True(main.PublicSpeakerSharingViewModel.OutgoingRequestsSelected);
        }

        [Fact]
        public async Task Phone_app_enabled_on_the_chosen_server_sends_its_persons_which_another_device_reads_with_the_PIN_then_disabled()
        {
            // The store keeps its documents in a folder, as the cloud functions stand-in run as its own process keeps them.
            FirestoreDb.LocalStoreFolder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"), "store");
            // A congregation whose ID Create made.
            var device = Device(null, "Riverside");
            string congregationId = device.Congregation.ID = await CreatedCongregationId(device);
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

            // The send screen lists the rows of data waiting, as BuildDataToSend ticks them (the persons, and the
            // announcements and documents, none of which are kept, so their lists are sent empty), each with its checkbox.
            var send = new AppDataSendViewModel(device);
            Click(send, nameof(ProgramUI.Refresh));
            var rows = SendScreenRows(device);
            Assert.Contains(rows, row => row.Type == DataTypes.Person);
            Assert.Contains((DataTypes.CongregationAnnouncement, 0, true), rows);
            Assert.All(rows, row => Assert.True(row.Ticked));
            // The heading is told of a change when the send begins and again when it ends.
            int headings = 0;
            send.PropertyChanged += (sender, e) => headings += e.PropertyName == nameof(AppDataSendViewModel.NotificationsHeading) ? 1 : 0;
            Click(send, nameof(ProgramUI.SendWithoutNotifications));
            await Until(() => headings == 2);
            Assert.Equal(string.Empty, device.AppConnector.ErrorMessage);
            Assert.Empty(SendScreenRows(device));

            // An event made on the events screen, named and dated next week, waits to be sent, and each person has a
            // registered device. Sent with notifications, each device is given the event's notice.
            var events = new CongregationEventViewModel(device);
            events.NewCongregationEvent.Execute(null);
            events.SelectedCongregationEvent.Name = "Assembly";
            events.SelectedCongregationEvent.StartDate = DateTime.Today.AddDays(7);
            device.Devices = new ObservableCollection<NWS_Desktop.Models.Device>
            {
                new NWS_Desktop.Models.Device { PersonID = 1, Name = "Phone", Token = "anna-phone" },
                new NWS_Desktop.Models.Device { PersonID = 2, Name = "Tablet", Token = "carl-tablet" },
            };
            Click(send, nameof(ProgramUI.Refresh));
            Assert.Equal((DataTypes.CongregationEvent, 1, true), SendScreenRows(device).Single());
            Click(send, nameof(ProgramUI.SendWithNotifications));
            // Its heading is told also when the notices are made.
            await Until(() => headings == 5);
            Assert.Equal(string.Empty, device.AppConnector.ErrorMessage);
            Assert.Equal(new[] { ("anna-phone", device.ProgramUI.Sent), ("carl-tablet", device.ProgramUI.Sent) },
                send.Notifications.Select(n => (n.DeviceToken, n.Result)).OrderBy(n => n.DeviceToken));
            var notices = (await FirestoreDb.Create(CloudFunctionsService.OwnProject).Collection("notifications").GetSnapshotAsync()).Documents;
            Assert.Equal(new[] { ("anna-phone", "Assembly"), ("carl-tablet", "Assembly") },
                notices.Select(n => (n.GetValue<string>("token"), n.GetValue<string>("description"))).OrderBy(n => n.Item1));

            // Another device of the congregation signs in with the PIN. Each server answers at its own address from its
            // own store: on another server the congregation isn't found. On the same server its persons' app sign-ins are
            // checked, and the persons sent open with the key its PIN makes.
            var other = Device(congregationId, "Riverside");
            var otherApp = new CongregationAppViewModel(other);
            otherApp.SelectedAppRegionIndex = 1;
            otherApp.CongregationPIN = pin;
            otherApp.Connect.Execute(null);
            await Until(() => other.AppConnector.AppStatus is AppStatus.NoData or AppStatus.Connected or AppStatus.Error);
            Assert.Equal(AppStatus.NoData, other.AppConnector.AppStatus);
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

            // Disable, confirmed, removes the congregation from its server.
            app.DisableAppButton.Execute(null);
            await Until(() => !device.CongregationApp.AppEnabled);
            Assert.False((await AppDocument(device, server).GetSnapshotAsync()).Exists, device.AppConnector.ErrorMessage);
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

        [Fact]
        public async Task Phone_app_removed_from_a_server_other_than_the_settings_one_deletes_the_app_users_on_that_server()
        {
            var device = Device(OldId("Lakeside"), "Lakeside");
            var connector = device.AppConnector;
            var target = device.AppServers[2];
            device.Settings.AppServerID = target.ID;
            await connector.Connect(StringResolver.GetString(-281011513));
            device.Settings.CongregationPIN = "482913";
            await connector.CreateUpdateCongregation();
            await connector.Connect(device.Settings.CongregationPIN);
            Assert.Equal(AppStatus.Connected, connector.AppStatus);
            // The persons' app users, as the phone app's sign-ins make them.
            var accounts = FirestoreDb.Create(CloudFunctionsService.OwnProject).Collection("accounts");
            var users = device.PersonsListAppWithCO.Select(p => device.Congregation.ID + "_" + p.ID).ToList();
            foreach (string user in users) await accounts.Document(user).SetAsync(new Dictionary<string, object> { { "LocalId", user } });
            // The settings name another server, which doesn't answer.
            var other = device.AppServers[0];
            other.CloudFunctions = "http://127.0.0.1:1/" + other.ServerName + "/";
            device.Settings.AppServerID = other.ID;

            await connector.DeleteApp(target.ID, false);
            Assert.False((await AppDocument(device, target).GetSnapshotAsync()).Exists, connector.ErrorMessage);
            await Until(() => connector.AppStatus is AppStatus.Connected or AppStatus.Error);
            foreach (string user in users) Assert.False((await accounts.Document(user).GetSnapshotAsync()).Exists, connector.ErrorMessage);
        }

        [Fact]
        public void Every_app_data_type_refreshed_gives_its_items_maintenance_tasks_too()
        {
            var device = Device(OldId("Hillside"), "Hillside");
            device.MaintenanceTasks.Add(new MaintenanceTask { ID = 1, Name = "Roof" });

            Assert.All(AppHelpers.AppDataTypes, type => Assert.NotNull(AppHelpers.GetRefreshAppDataItems(device, type)));
            Assert.Equal("Roof", Assert.Single((IEnumerable<MaintenanceTask>)AppHelpers.GetRefreshAppDataItems(device, DataTypes.MaintenanceTask)).Name);
        }

        [Fact]
        public void Midweek_schedules_built_for_the_phone_app_hold_each_language_groups_week()
        {
            var device = Device(OldId("Hillside"), "Hillside");
            device.Settings.CongregationPIN = "482913";
            device.OtherGroups.Add(new OtherGroup { ID = 7, Name = "Spanish", IsLanguageGroup = true, HasMidweekMeeting = true });
            var monday = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday).Date;
            device.CLMSchedules.Add(new CLMSchedule { Date = monday, LanguageGroupID = -2 });
            device.CLMSchedules.Add(new CLMSchedule { Date = monday, LanguageGroupID = 7 });

            foreach (var (error, exported) in new[] { AppObjectCreator.CreateMidweekScheduleAssignmentsObjects(device, new()), AppObjectCreator.CreateMidweekScheduleDutiesObjects(device, new()) })
            {
                Assert.Equal("", error);
                var sent = EncryptionHelper.DecryptDecompressAppData(device, exported, device.AppCongregationDataKey);
                Assert.True(sent.IsSuccess());
                Assert.Equal(new[] { "-2", "7" }, Newtonsoft.Json.Linq.JArray.Parse(sent.Value).Select(week => (string)week["lGID"]).OrderBy(id => id));
            }
        }
    }
}
