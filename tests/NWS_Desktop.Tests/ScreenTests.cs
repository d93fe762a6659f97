using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    public class ScreenTests
    {
        // The program's data object, as the screens' view models read it: settings, labels, the
        // congregation and two persons; each test adds the rest.
        private static CongregationDataViewModel Data()
        {
            var data = new CongregationDataViewModel();
            data.Settings = new Settings();
            data.ProgramUI = new ProgramUI();
            data.CongregationLanguageUI = new ProgramUI();
            data.ProgramLanguageCultureInfo = CultureInfo.InvariantCulture;
            data.Congregation = new Congregation { ID = "C1", Name = "Riverside" };
            data.CongregationSchedule = new CongregationSchedule();
            data.Persons = new ObservableCollection<Person>
            {
                new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB },
                new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E },
            };
            data.FieldServiceGroups = new ObservableCollection<FieldServiceGroup>();
            data.PublisherReports = new ObservableCollection<PublisherReport>();
            data.CongregationFieldServiceReports = new ObservableCollection<CongregationFieldServiceReport>();
            data.Duties = new ObservableCollection<Duty>();
            data.MaintenanceTasks = new ObservableCollection<MaintenanceTask>();
            return data;
        }

        [Fact]
        public void Persons_editor_moves_the_selected_person_into_the_chosen_group()
        {
            var data = Data();
            data.FieldServiceGroups.Add(new FieldServiceGroup { ID = 2, Name = "North" });
            var screen = new PersonEditorViewModel(data) { SelectedPerson = data.Persons[0] };

            screen.SelectedFieldServiceGroupIndex = data.FieldServiceGroupsListWithUnassigned.FindIndex(g => g.ID == 2);

            Assert.Equal(2, data.Persons[0].FieldServiceGroupID);
        }

        [Fact]
        public void Groups_screen_lists_each_groups_members_overseer_first_and_counts_them()
        {
            var data = Data();
            data.Settings.FieldServiceGroupsPerPage = 2;
            data.FieldServiceGroups.Add(new FieldServiceGroup { ID = 2, Name = "North" });
            data.Persons.Add(new Person { ID = 3, FirstName = "Eva", LastName = "Falk", Privilege = Privilege.UBP });
            data.Persons[0].FieldServiceGroupID = 2;
            data.Persons[1].FieldServiceGroupID = 2;
            data.Persons[1].GroupResponsibility = GroupResponsibilities.Overseer;
            var screen = new FieldServiceGroupsTabItemViewModel(data);

            screen.RefreshSlots();

            Assert.Equal(new[] { "Eva" }, screen.FieldServiceGroup1ViewModel.Persons.Select(p => p.FirstName));
            var north = screen.FieldServiceGroup2ViewModel;
            Assert.Equal(new[] { "Carl", "Anna" }, north.Persons.Select(p => p.FirstName));
            Assert.Equal((2, 1, 0), (north.Publishers, north.Elders, north.Unbaptized));
        }

        [Fact]
        public void Field_service_report_screen_sums_the_months_reports_by_category()
        {
            var data = Data();
            var month = new DateTime(2024, 3, 1);
            data.Persons[1].PioneerStatus = PioneerStatusTypes.RegularPioneer;
            data.PublisherReports.Add(new PublisherReport { PersonID = 1, Date = month, SharedInMinistry = true, BibleStudies = 1 });
            data.PublisherReports.Add(new PublisherReport { PersonID = 2, Date = month, Hours = 50, BibleStudies = 2 });
            data.CongregationFieldServiceReports.Add(new CongregationFieldServiceReport { Date = month });

            var screen = new FieldServiceReportViewModel(data) { SelectedMonth = month };

            Assert.Equal((1, 1, 50f, 2, 3), (screen.PublishersCount, screen.RegularPioneersCount, screen.RegularPioneersHours, screen.TotalCount, screen.TotalBibleStudies));
        }

        [Fact]
        public void Duties_screen_shows_the_persons_on_duty_in_the_current_week()
        {
            var data = Data();
            DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            data.CongregationSchedule.DutiesAssignByPeriod = (int)ScheduleGroupings.Week;
            data.Duties.Add(new Duty { ID = 9, Date = monday, Type = DutyTypes.Duty1P1, UserID = 2 });
            var screen = new DashboardShiftManagerViewModel(data);

            screen.SetDutiesSchedule();
            screen.SelectDutiesForToday();

            Assert.Equal(monday, screen.SelectedDisplayDuties.Date);
            Assert.Equal(9, screen.Duty1P1.ID);
        }

        [Fact]
        public void Maintenance_screen_marks_the_selected_month_of_a_task_completed()
        {
            var data = Data();
            var task = new MaintenanceTask { ID = 5, Name = "Roof" };
            data.MaintenanceTasks.Add(task);
            var screen = new MaintenanceScheduleViewModel(data) { SelectedMaintenanceTask = task };

            screen.SelectedMaintenanceTaskCompleted = true;

            var thisMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Assert.Contains(thisMonth, task.DatesCompleted);
            Assert.True(screen.SelectedMaintenanceTaskSchedule.Single(a => a.Date == thisMonth).Completed);
        }

        [Fact]
        public void Sharing_overview_counts_one_administrator_leaving_out_persons_being_removed()
        {
            var data = Data();
            data.Persons.Add(new Person { ID = 3, FirstName = "Eva", LastName = "Falk", Privilege = Privilege.E });
            data.SharedPersons = new ObservableCollection<SharedPerson>
            {
                new SharedPerson { ID = 2, UserAccess = Role(Roles.Secretary, true) },
                new SharedPerson { ID = 1, UserAccess = Role(Roles.TerritoryServant, false) },
                new SharedPerson { ID = 3, UserAccess = Role(Roles.Secretary, true), RemotelyDeleteData = true },
            };
            var screen = new SharingPermissionsViewModel(data);

            screen.RefreshPersonLists();

            Assert.True(screen.HasOneSharingAdministrator);
        }

        [Theory]
        [InlineData(NameFormat.FirstLast, "Anna Berg")]
        // The user's name format choice is stored as an index: 3 is last name, comma, first name.
        [InlineData((NameFormat)3, "Berg, Anna")]
        [InlineData(NameFormat.FullName, "Anna Berg")]
        [InlineData(NameFormat.Duplicate, "Anna Berg")]
        public void A_persons_label_is_built_in_the_name_format_asked_for(NameFormat format, string label)
        {
            Assert.Equal(label, Data().GetPersonLabel(1, format, false));
        }

        private static UserAccess Role(Roles role, bool administrator)
        {
            var access = new UserAccess { IsCongregationAdministrator = administrator };
            access.LoadRecommendedUserAccess(role);
            return access;
        }

        [Fact]
        public void App_send_screen_prepares_one_event_notification_for_each_device_of_an_app_person()
        {
            var data = Data();
            data.CongregationEvents = new ObservableCollection<CongregationEvent> { new CongregationEvent { Name = "Assembly", Type = EventTypes.Assembly, SendToApp = true } };
            data.Devices = new ObservableCollection<Device> { new Device { PersonID = 1, Name = "Phone", Token = "t1" }, new Device { PersonID = 1, Name = "Tablet", Token = "t2" } };
            data.AppDataToSendSummary = new ObservableCollection<AppDataToSend> { new AppDataToSend { Type = DataTypes.CongregationEvent, Count = 1, IsSelected = true } };

            var notifications = NWS_Desktop.DataConnection.AppNotificationsCreator.CreateNotifications(data);

            Assert.Equal(new[] { "t1", "t2" }, notifications.Select(n => n.DeviceToken).OrderBy(t => t));
            Assert.All(notifications, n => Assert.Equal("Assembly", n.Description));
        }

        [Fact]
        public void Weekend_schedule_screen_builds_the_coming_weeks_row_from_its_talk_assignment()
        {
            var data = Data();
            DateTime saturday = NWS_Desktop.Helpers.HelperMethods.GetNextWeekday(DateTime.Now.Date, DayOfWeek.Saturday);
            data.OtherGroups = new ObservableCollection<OtherGroup>();
            data.PublicSpeakerRequests = new ObservableCollection<PublicSpeakerRequest>();
            data.PublicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation>();
            data.AwayPeriods = new ObservableCollection<AwayPeriod>();
            data.CongregationEvents = new ObservableCollection<CongregationEvent>();
            data.WeekendMeetingSchedules = new ObservableCollection<WeekendMeetingSchedule> { new WeekendMeetingSchedule { Date = saturday, LanguageGroupID = -2 } };
            data.Assignments = new ObservableCollection<Assignment>
            {
                new Assignment { ID = 1, Date = saturday, Type = AssignmentTypes.LocalPublicTalk, LanguageGroupID = -2, UserID = 2, PublicSpeakerCongregationID = "C1", OutlineNumber = 12, OutlineName = "Hope" },
            };
            var screen = new PublicTalkScheduleViewModel(data);

            screen.CommitChange(true);

            var week = screen.SelectedDisplayWeekendSchedule;
            Assert.Equal((saturday, "Hope", "Riverside"), (week.Date, week.PublicTalk, week.Congregation));
        }

        [Fact]
        public void Territory_is_held_by_the_publisher_of_its_open_assignment_until_it_is_returned()
        {
            var data = Data();
            var open = new TerritoryAssignment { ID = 7, TerritoryID = 4, AssignedPublisherID = 1, DateAssigned = new DateTime(2024, 5, 2) };
            data.TerritoryAssignments = new ObservableCollection<TerritoryAssignment>
            {
                new TerritoryAssignment { ID = 6, TerritoryID = 4, AssignedPublisherID = 2, DateAssigned = new DateTime(2024, 1, 5), DateCompleted = new DateTime(2024, 3, 1) },
                open,
            };
            Assert.Equal(1, data.GetTerritoryAssignmentAssignedPublisher(4));

            data.CloseTerritoryAssignmentEvents(4);

            Assert.Equal(DateTime.Today, open.DateCompleted);
            Assert.Equal(0, data.GetTerritoryAssignmentAssignedPublisher(4));
        }

        [Fact]
        public void Witnessing_week_shows_each_location_shift_with_its_reservations()
        {
            var data = Data();
            DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            var location = new PublicWitnessingLocation { ID = 1, LocationID = 8, AvailableFrom = monday.AddDays(-7), AvailableTo = monday.AddDays(7) };
            location.AddPublicWitnessingShift(new WitnessingSlot { ID = 3, DayOfWeek = (int)DayOfWeek.Monday, StartTime = monday.AddHours(9), EndTime = monday.AddHours(11), MaxPersons = 2 });
            data.FieldServiceLocations = new ObservableCollection<FieldServiceLocation> { new FieldServiceLocation { ID = 8, Name = "Market" } };
            data.PublicWitnessingLocations = new ObservableCollection<PublicWitnessingLocation> { location };
            data.PublicWitnessingReservations = new ObservableCollection<PublicWitnessingReservation> { new PublicWitnessingReservation { ID = 1, Date = monday.AddHours(9), ShiftID = 3, PersonID = 1, Position = 1 } };

            var screen = new PublicWitnessingScheduleViewModel(data);

            string count = StringResolver.GetString(-280916585) + "1" + StringResolver.GetString(-280942085) + "2";
            Assert.StartsWith("Market" + Environment.NewLine, screen.MondayAM);
            Assert.Contains(count, screen.MondayAM);
            Assert.Equal(string.Empty, screen.MondayPM);
        }
    }
}
