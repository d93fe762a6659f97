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
    /// The records screens' jobs, from the command a button runs to the file written and read back
    /// at a later start: field service reports, persons, groups and the print screen's formats.
    /// </summary>
    public class RecordsTests : IDisposable
    {
        public void Dispose() => System.Windows.Window.Answer = null;

        // One start of the program: the data files' key, and the licence registered (Gold, a month
        // ahead) with a secretary who may edit everything, as the reports' Create and Submit ask.
        private static CongregationDataViewModel Data()
        {
            var data = new CongregationDataViewModel();
            data.Congregation = new Congregation { ID = "C1", Name = "Riverside" };
            data.Config.LOCAL_DATA_ENTROPY = "entropy";
            TestSetup.Registered(data);
            return data;
        }

        // A later start, with the congregation's reports read from the saved file.
        private static CongregationDataViewModel Reopened()
        {
            var data = Data();
            Assert.True(data.LoadFieldServiceReports(false).success);
            return data;
        }

        [Fact]
        public async Task Two_months_reports_are_created_submitted_and_read_back_with_their_totals()
        {
            var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2);
            var months = new[] { first, first.AddMonths(1) };
            var data = Data();
            var screen = new FieldServiceReportViewModel(data);
            foreach (var month in months)
            {
                screen.SelectedMonth = month;
                Assert.True(screen.CreateCongregationFieldServiceReport.CanExecute(null));
                screen.CreateCongregationFieldServiceReport.Execute(null);
            }
            Assert.True(await data.SaveAsync());

            // Next start: the publishers' reports are in, and each month is submitted and confirmed.
            data = Reopened();
            data.SavePerson(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB, Active = true }, false, false);
            data.SavePerson(new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E, Gender = Gender.Male, Active = true }, false, false);
            data.SavePublisherReport(new PublisherReport { ID = 11, PersonID = 1, Date = months[0], SharedInMinistry = true, BibleStudies = 1 }, false);
            data.SavePublisherReport(new PublisherReport { ID = 12, PersonID = 2, Date = months[0], SharedInMinistry = true, BibleStudies = 2 }, false);
            data.SavePublisherReport(new PublisherReport { ID = 13, PersonID = 1, Date = months[1], SharedInMinistry = true, BibleStudies = 4 }, false);
            screen = new FieldServiceReportViewModel(data);
            System.Windows.Window.Answer = window => { Assert.IsType<SubmitReportConfirmationWindow>(window); return true; };
            foreach (var month in months)
            {
                screen.SelectedMonth = month;
                Assert.True(screen.SubmitFieldServiceReport.CanExecute(null));
                screen.SubmitFieldServiceReport.Execute(null);
            }
            Assert.True(await data.SaveAsync());

            // The start after: each month is submitted, and its Total row shows what was submitted.
            screen = new FieldServiceReportViewModel(Reopened());
            var totals = months.Select(month =>
            {
                screen.SelectedMonth = month;
                return (screen.SelectedCongregationFieldServiceReport.Submitted, screen.TotalCount, screen.TotalBibleStudies);
            });
            Assert.Equal(new[] { (true, 2, 3), (true, 1, 4) }, totals.ToArray());
        }

        [Fact]
        public async Task A_person_added_as_a_brother_is_shown_in_the_list_and_saved()
        {
            var data = Data();
            var screen = new PersonEditorViewModel(data);
            var announced = new List<string>();
            screen.PropertyChanged += (_, e) => announced.Add(e.PropertyName);

            Assert.True(screen.AddPerson.CanExecute(null));
            screen.AddPerson.Execute(null);
            Person person = screen.SelectedPerson;
            person.FirstName = "Carl";
            person.LastName = "Dahl";
            // The editor's gender box.
            person.Gender = Gender.Male;

            // The list the screen binds is announced again and holds him.
            Assert.Contains(nameof(PersonEditorViewModel.PersonsFilteredBySearch), announced);
            Assert.Contains(person, screen.PersonsFilteredBySearch);
            Assert.True(await data.SaveAsync());
            Assert.Equal(Gender.Male, data.FileReader.LoadPersons(ProgramConstants.MY_DATA_FOLDER, false).Single(p => p.ID == person.ID).Gender);
        }

        [Fact]
        public void Unticking_one_brothers_public_talks_keeps_the_other_brothers_talks()
        {
            var data = Data();
            data.SavePerson(new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E, Gender = Gender.Male, UseForPublicTalksLocal = true, UseForPublicTalksAway = true }, false, false);
            data.SavePerson(new Person { ID = 3, FirstName = "Erik", LastName = "Falk", Privilege = Privilege.E, Gender = Gender.Male, UseForPublicTalksLocal = true, UseForPublicTalksAway = true }, false, false);
            // Talks given two weeks ago: the persons screen lets a box be unticked once no talk lies ahead.
            DateTime given = DateTime.Today.AddDays(-14);
            data.SaveAssignment(new Assignment { ID = 31, Type = AssignmentTypes.LocalPublicTalk, UserID = 3, PublicSpeakerCongregationID = "C1", Date = given }, false);
            data.SaveAssignment(new Assignment { ID = 32, Type = AssignmentTypes.AwayPublicTalk, UserID = 3, Date = given }, false);

            // Carl's two talk boxes unticked on the persons screen.
            var screen = new PersonEditorViewModel(data) { SelectedPerson = data.Persons.Single(p => p.ID == 2) };
            screen.SelectedPersonUseForPublicTalksLocal = false;
            screen.SelectedPersonUseForPublicTalksAway = false;

            Assert.Equal(new[] { 31, 32 }, data.AssignmentsList.Where(a => a.UserID == 3).Select(a => a.ID).OrderBy(id => id));
        }

        [Fact]
        public void Parts_while_away_name_each_assignment_and_duty_once_on_its_day()
        {
            var data = Data();
            data.ProgramUI = new ProgramUI { Weekend = "Weekend", Chairman = "Chairman", FieldServiceConductor = "Conductor" };
            data.CongregationSchedule.Duty1Name = "Attendant";
            data.SavePerson(new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E, Gender = Gender.Male }, false, false);
            data.SaveAwayPeriod(new AwayPeriod { ID = 41, PersonID = 2, FromDate = new DateTime(2026, 12, 20), ToDate = new DateTime(2026, 12, 31) }, false);
            var tuesday = new DateTime(2026, 12, 22, 9, 30, 0);
            data.SaveAssignment(new Assignment { ID = 42, Type = AssignmentTypes.Chairman, UserID = 2, Date = new DateTime(2026, 12, 26) }, false);
            data.SaveAssignment(new Assignment { ID = 43, Type = AssignmentTypes.FieldServiceConductor, UserID = 2, Date = tuesday }, false);
            data.SaveDuty(new Duty { ID = 44, Type = DutyTypes.Duty1P1, AssignTo = AssignToTypes.Person, UserID = 2, Date = new DateTime(2026, 12, 21) }, false);

            // The persons screen's away button: its dialog closed, the warning lists what falls in the period.
            string shown = null;
            System.Windows.Window.Answer = dialog =>
            {
                if (dialog.GetType() == typeof(InfoDialog))
                    shown = ((System.Windows.Controls.TextBlock)typeof(InfoDialog).GetField("HeaderBlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text;
                return true;
            };
            new PersonEditorViewModel(data) { SelectedPerson = data.Persons.Single(p => p.ID == 2) }.OpenAway.Execute(null);

            string[] lines = shown.Split(Environment.NewLine).Where(l => l.Contains(" - ")).ToArray();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { data.ProgramUI.WeekendChairman, "Attendant", "Conductor" }.Select(name => lines.Count(l => l.EndsWith(" - " + name))));
            Assert.Contains(tuesday.ToString(data.Settings.ShortDateFormat) + " - Conductor", lines);
        }

        [Fact]
        public async Task A_group_made_and_named_on_the_groups_screen_shows_a_person_moved_into_it()
        {
            // The program started and registered, then the main screen's groups button and its field service groups tab.
            StartTests.EmptyDataFolder();
            var main = MainViewModelStartTests.Start(true);
            var data = TestSetup.Registered(main.NWSDataObject);
            data.Settings.FieldServiceGroupsPerPage = 2;
            data.Congregation.ID = "ABCDEFGHIJ1234567";
            data.SavePerson(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB }, false, false);
            var groups = (FieldServiceGroupsTabItemViewModel)main.GroupsAndFamiliesFieldServiceGroupsViewModel;
            main.SelectGroupsAndFamiliesView.Execute(null);
            main.SelectFieldServiceGroupsView.Execute(null);
            Assert.True(groups.NewFieldServiceGroup.CanExecute(null));
            groups.NewFieldServiceGroup.Execute(null);
            Assert.True(await data.SaveAsync());

            // The name box, then the save that follows.
            FieldServiceGroup group = groups.SelectedFieldServiceGroup;
            group.Name = "North";
            Assert.True(await data.SaveAsync());
            Assert.Equal("North", data.FileReader.LoadFieldServiceGroups(ProgramConstants.MY_DATA_FOLDER, false).Single(g => g.ID == group.ID).Name);

            // Moved on the persons screen, then the families tab and the field service groups tab again.
            new PersonEditorViewModel(data) { SelectedPerson = data.Persons[0] }.SelectedFieldServiceGroupIndex = data.FieldServiceGroupsListWithUnassigned.IndexOf(group);
            main.SelectFamiliesView.Execute(null);
            Assert.True(main.SelectFieldServiceGroupsView.CanExecute(null));
            main.SelectFieldServiceGroupsView.Execute(null);

            Assert.Same(groups, main.SelectedGroupsAndFamiliesViewModel);

            // The tab's columns as its view (ScreensD.xaml), made anew as the tab opens, binds them: a column shows unless
            // its Visibility binds false through a true-to-Visible converter; a heading's group is read as the view is made
            // and again when the tab announces it, as WPF's binding does, its name and the persons as they stand.
            var columns = TestSetup.Xaml("Screens/ScreensD").Descendants()
                .Single(e => (string)e.Attribute("DataType") == "{x:Type local:FieldServiceGroupsTabItemViewModel}")
                .Descendants().Single(e => e.Name.LocalName == "UniformGrid").Elements().Where(e => e.Name.LocalName == "DockPanel").ToList();
            string[] headings = columns.Select(c => TestSetup.BindingPath(c.Elements().Single(e => e.Name.LocalName == "TextBlock"), "Text").Split('.')[0]).ToArray();
            object[] headingGroups = headings.Select(h => Read(groups, h)).ToArray();
            groups.PropertyChanged += (_, e) => { int i = Array.IndexOf(headings, e.PropertyName); if (i >= 0) headingGroups[i] = Read(groups, headings[i]); };
            bool Shows(XElement column)
            {
                string visibility = (string)column.Attribute("Visibility");
                // Unbound, or a bool that WPF makes no Visibility of, leaves the column shown.
                if (visibility == null || !visibility.Contains("StaticResource "))
                    return true;
                // The file is loaded on its own, so a key resolves in its own resources around the column, not MainWindow's
                // (where it is missing WPF fails as the tab opens).
                string key = visibility.Split("StaticResource ")[1].Split('}')[0];
                XElement converter = column.AncestorsAndSelf().SelectMany(a => a.Elements()).SelectMany(e => e.Name.LocalName.EndsWith(".Resources") ? e.Elements() : new[] { e })
                    .FirstOrDefault(e => (string)e.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")) == key);
                Assert.Equal("BooleanToVisibilityConverter", converter?.Name.LocalName);
                return (bool)Read(groups, TestSetup.BindingPath(column, "Visibility"));
            }
            (string, string)[] Shown() => columns.Select((column, i) => (column, i)).Where(c => Shows(c.column)).Select(c => (
                ((FieldServiceGroup)headingGroups[c.i])?.Name,
                string.Join(",", ((IEnumerable<Person>)Read(groups, TestSetup.BindingPath(c.column.Elements().Single(e => e.Name.LocalName == "DataGrid"), "ItemsSource"))).Select(p => p.FirstName)))).ToArray();
            Assert.Equal(new[] { (data.ProgramUI.Unassigned, ""), ("North", "Anna") }, Shown());

            // Four groups a page (the box and its button), then Add group: the new group sorts before North.
            data.Settings.FieldServiceGroupsPerPage = 4;
            groups.UpdateFieldServiceGroupssPerPage.Execute(null);
            groups.NewFieldServiceGroup.Execute(null);
            Assert.Equal(new[] { (data.ProgramUI.Unassigned, ""), (groups.SelectedFieldServiceGroup.Name, ""), ("North", "Anna"), (null, "") }, Shown());

            // The name box on the tab: the renamed group sorts after North, and Anna dropped under its heading joins it.
            groups.SelectedFieldServiceGroup.Name = "West";
            Assert.Equal(new[] { (data.ProgramUI.Unassigned, ""), ("North", "Anna"), ("West", ""), (null, "") }, Shown());
            var grid = new System.Windows.Controls.DataGrid { Name = (string)columns[2].Descendants().Single(e => e.Name.LocalName == "DataGrid").Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")) };
            // What the drag and drop stand-in hands the tab's drop handler as Anna is dropped onto the grid.
            object dropped = Activator.CreateInstance(Type.GetType("GongSolutions.Wpf.DragDrop.DragDrop+DropInfo, GongSolutions.Wpf.DragDrop"), data.Persons[0], null, grid);
            typeof(FieldServiceGroupsTabItemViewModel).GetMethod("Drop").Invoke(groups, new[] { dropped });
            Assert.Equal(new[] { (data.ProgramUI.Unassigned, ""), ("North", ""), ("West", "Anna"), (null, "") }, Shown());
        }

        // What a binding reads: the path's properties one after another, null past a null.
        private static object Read(object source, string path) =>
            path.Split('.').Aggregate(source, (value, name) => value?.GetType().GetProperty(name).GetValue(value));

        [Fact]
        public async Task A_report_is_saved_in_each_format_the_print_screen_offers()
        {
            var data = Data();
            data.Persons.Add(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB, Active = true });
            data.Templates = new List<TemplateFile> { new TemplateFile { Type = nameof(ReportTypes.PersonList), Name = "Default", FilePath = Path.Combine(AppContext.BaseDirectory, "Templates", "en", "PersonList", "Default.docx") } };
            var screen = new ReportViewModel(data);
            screen.SelectedReportCategoryIndex = (int)ReportCategories.Persons;
            screen.SelectedReportType = ReportTypes.PersonList;
            screen.SelectedPersonObjects.Add(data.Persons[0]);
            screen.SelectedTemplate = screen.TemplatesAvailable.Single();
            var export = typeof(ReportViewModel).GetMethod("RequestConfirmationAsync", BindingFlags.Instance | BindingFlags.NonPublic);

            // Each choice of the format box, saved as Save does once its dialog has given the path.
            for (int index = 0; index < data.ProgramUI.ReportFileFormats.Count; index++)
            {
                data.Settings.FileOutputFormatIndex = index;
                string output = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N") + ".report");
                Assert.True(await (Task<bool?>)export.Invoke(screen, new object[] { output, (ExportFormat)data.Settings.FileOutputFormatIndex }));
                Assert.True(File.Exists(output) && new FileInfo(output).Length > 0, "no file in format " + index);
            }
        }
    }
}
