using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    /// <summary>
    /// The persons, print, e-mail and Me screens' jobs, followed from what their controls set to
    /// the file written: each test sets what the view binds and runs the command it calls.
    /// </summary>
    public class PersonsPrintEmailMeTests : IDisposable
    {
        public void Dispose()
        {
            System.Windows.Window.Answer = null;
            System.Windows.Application.Current.MainWindow = null;
        }

        private static CongregationDataViewModel Data()
        {
            var data = new CongregationDataViewModel();
            data.Congregation = new Congregation { ID = "C1", Name = "Riverside" };
            // The data files' key, which the program's start reads from its configuration.
            data.Config.LOCAL_DATA_ENTROPY = "entropy";
            // The licence as the program reads it at its start: unregistered, so Expired.
            typeof(CongregationDataViewModel).GetField("ViewState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, new LicenseState(data));
            return data;
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public async Task A_person_added_on_the_persons_screen_is_edited_saved_and_read_back()
        {
            var data = Data();
            data.FieldServiceGroups.Add(new FieldServiceGroup { ID = 4, Name = "North" });
            // The user may edit persons and every group's publisher records.
            data.UserAccess = new UserAccess { PersonInformationAccess = ViewAccessTypes.Edit, PersonPublisherRecordsAccess = ViewAccessTypes.Edit, PublisherRecordsGroupID = -1 };
            var screen = new PersonEditorViewModel(data);

            screen.AddPerson.Execute(null);
            Person person = screen.SelectedPerson;
            person.FirstName = "Anna";
            person.LastName = "Berg";
            person.PhoneMobile = "555 0101";
            person.Privilege = Privilege.MS;
            screen.SelectedFieldServiceGroupIndex = data.FieldServiceGroupsListWithUnassigned.FindIndex(g => g.ID == 4);
            Assert.True(await data.SaveAsync());

            Person saved = data.FileReader.LoadPersons(ProgramConstants.MY_DATA_FOLDER, false).Single(p => p.ID == person.ID);
            Assert.Equal(("Anna", "Berg", "555 0101", Privilege.MS, 4), (saved.FirstName, saved.LastName, saved.PhoneMobile, saved.Privilege, saved.FieldServiceGroupID));
            // The new person's publisher record has its months at once.
            Assert.Contains(data.PublisherReportsList, r => r.PersonID == person.ID);
        }

        [Theory]
        [InlineData(0, "PK")]
        [InlineData(1, "%PDF")]
        public async Task A_report_chosen_on_the_print_screen_is_saved_in_the_chosen_format(int formatIndex, string fileStart)
        {
            var data = Data();
            data.Persons.Add(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB, Active = true });
            data.Templates = new List<TemplateFile> { new TemplateFile { Type = nameof(ReportTypes.PersonList), Name = "Default", FilePath = Path.Combine(AppContext.BaseDirectory, "Templates", "en", "PersonList", "Default.docx") } };
            var screen = new ReportViewModel(data);

            screen.SelectedReportCategoryIndex = (int)ReportCategories.Persons;
            screen.SelectedReportType = ReportTypes.PersonList;
            screen.SelectedPersonObjects.Add(data.Persons[0]);
            data.Settings.FileOutputFormatIndex = formatIndex;

            // The template list offers the type's templates; the user picks one.
            screen.SelectedTemplate = screen.TemplatesAvailable.Single();
            Assert.True(screen.Save.CanExecute(null));
            // Save, once its dialog has given the path: the export in the format the setting names.
            string output = Path.Combine(NewFolder(), "report");
            var export = typeof(ReportViewModel).GetMethod("RequestConfirmationAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(await (Task<bool?>)export.Invoke(screen, new object[] { output, (ExportFormat)data.Settings.FileOutputFormatIndex }));

            Assert.StartsWith(fileStart, System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(output).Take(4).ToArray()));
        }

        [Fact]
        public async Task A_message_to_a_person_chosen_in_the_to_dialog_is_sent_to_the_outbox()
        {
            string outbox = NewFolder();
            Google.Apis.Gmail.v1.GmailService.OutboxFolder = outbox;
            var data = Data();
            data.Persons.Add(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.PUB, Active = true });
            data.Settings.EmailSendFromSelectedOption = 0; // Gmail
            data.Settings.SendFromGmailSignedIn = true;
            // The Google sign-in done before: its token, kept where the program keeps it.
            Directory.CreateDirectory(ProgramConstants.NW_SCHEDULER_FOLDER);
            File.WriteAllText(Path.Combine(ProgramConstants.NW_SCHEDULER_FOLDER, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-secretary@example.org"),
                "{\"access_token\":\"token\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"refresh_token\":\"refresh\",\"IssuedUtc\":\"" + DateTime.UtcNow.ToString("o") + "\"}");
            var screen = new EmailViewModel(data);

            // The sender dialog, then the To dialog's picker; the dialog's close hands its persons on.
            screen.SenderName = "Riverside";
            screen.SenderEmail = "secretary@example.org";
            screen.EmailToFiltersChanged.Execute(null);
            screen.SelectedEmailToPerson = screen.EmailToPersonsFilteredList.Single(p => p.ID == 1);
            screen.AddPersonToEmail.Execute(null);
            screen.AddRecipientEmails(screen.PersonsToEmail.ToList(), EmailSendMode.To);
            screen.SubjectText = "Meeting";
            screen.MessageText = "See you on Sunday";
            screen.SendEmail.Execute(null);
            for (int i = 0; i < 100 && screen.SendingStatus != EmailResultTypes.Sent && screen.SendingStatus != EmailResultTypes.Error; i++)
                await Task.Delay(100);

            Assert.Equal(EmailResultTypes.Sent, screen.SendingStatus);
            string message = File.ReadAllText(Directory.GetFiles(outbox, "*.eml", SearchOption.AllDirectories).Single());
            Assert.Contains("anna@example.org", message);
        }

        // The away talks placeholder, previewed for a speaker in a week that also holds a local talk and another speaker's away talk, lists his away talk only.
        [Fact]
        public void The_away_talks_placeholder_previewed_for_a_speaker_lists_his_away_talk_only()
        {
            var data = Data();
            data.Persons.Add(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Email = "anna@example.org", Privilege = Privilege.E, Active = true });
            data.Persons.Add(new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Email = "carl@example.org", Privilege = Privilege.E, Active = true });
            // The week of Monday 5 January 2015, the e-mail screen's first period.
            var saturday = new DateTime(2015, 1, 10);
            data.SaveAssignment(new Assignment { ID = 31, Type = AssignmentTypes.LocalPublicTalk, UserID = 2, PublicSpeakerCongregationID = "C1", Date = saturday }, false);
            data.SaveAssignment(new Assignment { ID = 32, Type = AssignmentTypes.AwayPublicTalk, UserID = 1, Date = saturday, OtherCongregationName = "Hillside" }, false);
            data.SaveAssignment(new Assignment { ID = 33, Type = AssignmentTypes.AwayPublicTalk, UserID = 2, Date = saturday, OtherCongregationName = "Lakeside" }, false);
            var screen = new EmailViewModel(data);

            screen.EmailToFiltersChanged.Execute(null);
            screen.SelectedEmailToPerson = screen.EmailToPersonsFilteredList.Single(p => p.ID == 1);
            screen.AddPersonToEmail.Execute(null);
            screen.AddRecipientEmails(screen.PersonsToEmail.ToList(), EmailSendMode.To);
            screen.MessageText = "#EARecordsCLMSpeakers#";
            screen.PreviewEmail.Execute(null);

            string message = screen.EmailPreviews.Single().Message;
            // The local talk's block would start with its meeting date; the other speaker's names Lakeside.
            Assert.Equal("Hillside", message.Trim());
        }

        // A send log the program writes is the one the e-mail screen shows when it is picked in its log window.
        [Fact]
        public void A_written_email_send_log_is_shown_when_picked_on_the_email_screen()
        {
            var data = Data();
            string day = Guid.NewGuid().ToString("N");
            data.FileWriter.WriteEmailLog(day, "Sent to anna@example.org");
            var screen = new EmailViewModel(data);

            screen.SelectedEmailLogDisplay = day;

            Assert.Contains("Sent to anna@example.org", screen.SelectedEmailLogDetails);
        }

        [Fact]
        public async Task The_person_identified_on_the_me_screen_keeps_his_name_and_ticks_his_task_at_the_next_start()
        {
            // A congregation with two persons, saved at a first start.
            StartTests.EmptyDataFolder();
            var data = MainViewModelStartTests.Start(true).NWSDataObject;
            string separator = StringResolver.GetString(-280913405);
            data.SetCongregation(new Congregation { ID = "123" + separator + "456" + separator + "789", Name = "Riverside" }, false);
            (data.Settings.FirstName, data.Settings.Email) = ("Anna", "anna@example.org");
            data.SavePerson(new Person { ID = 1, CongregationID = data.Congregation.ID, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB }, false, false);
            data.SavePerson(new Person { ID = 2, CongregationID = data.Congregation.ID, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E }, false, false);
            Assert.True(await data.SaveAsync(null, false));

            // Me's Identify: the dialog lists the persons, the user picks Carl, and OK is enabled.
            var main = MainViewModelStartTests.Start(true);
            main.SelectMeView.Execute(null);
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<SelectSharedPersonDialog>(dialog);
                var controls = TestSetup.Xaml(nameof(SelectSharedPersonDialog)).Descendants().ToList();
                XElement list = controls.Single(e => e.Name.LocalName == "ListBox");
                var listed = TestSetup.Bound(main, dialog.DataContext, list, "ItemsSource");
                var selected = TestSetup.Bound(main, dialog.DataContext, list, "SelectedItem");
                selected.Property.SetValue(selected.Source, ((IEnumerable<Person>)listed.Property.GetValue(listed.Source)).Single(p => p.FirstName == "Carl"));
                var ok = TestSetup.Bound(main, dialog.DataContext, controls.Single(e => (string)e.Attribute("IsDefault") == "True"), "IsEnabled");
                return (bool)ok.Property.GetValue(ok.Source);
            };
            main.MeViewModel.IdentifyYourself.Execute(null);
            Assert.Equal(2, main.NWSDataObject.Settings.SharedPersonID);

            // A task made on the tasks screen, then the autosave.
            main.SelectTasksView.Execute(null);
            main.SelectTasksUserView.Execute(null);
            var tasks = (TaskViewModel)main.SelectedTasksViewModel;
            Assert.True(tasks.NewTask.CanExecute(null));
            tasks.NewTask.Execute(null);
            tasks.SelectedTask.Name = "Visit the group";
            Assert.True(await main.NWSDataObject.SaveAsync(null, false));

            // The next start: Me names Carl and lists his task for him, which he ticks.
            main = MainViewModelStartTests.Start(true);
            main.SelectMeView.Execute(null);
            Assert.EndsWith("ⓘCarl Dahlⓘ", main.MainHeading);
            UserTask task = Assert.Single(main.NWSDataObject.TasksAssignedToMe);
            Assert.Equal("Visit the group", task.Name);
            main.MeViewModel.CompleteTask(task);
            Assert.True(await main.NWSDataObject.SaveAsync(null, false));

            Assert.True(main.NWSDataObject.DataService.LoadUserTasks(ProgramConstants.MY_DATA_FOLDER, false).Single(t => t.ID == task.ID).Completed);
            Assert.Empty(main.NWSDataObject.TasksAssignedToMe);
        }
    }
}
