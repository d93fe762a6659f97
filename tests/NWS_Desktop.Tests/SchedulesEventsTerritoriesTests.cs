using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    // Schedules, events and territories as their screens run them once the dialog they open has
    // closed: the tests set what the dialog's controls bind and call what runs after it.
    public class SchedulesEventsTerritoriesTests : IDisposable
    {
        public void Dispose()
        {
            System.Windows.Window.Answer = null;
            System.Windows.Application.Current.MainWindow = null;
        }

        // The program runs Expired here; these jobs stand behind the licence gate, so the data object
        // is registered (Gold, a month ahead) and its user may edit everything.
        private static CongregationDataViewModel Data()
        {
            var data = new CongregationDataViewModel();
            data.Congregation.ID = "C1";
            data.Congregation.Name = "Riverside";
            // Words the language file gives that these jobs write into logs and lists.
            data.ProgramUI = new ProgramUI { AddUpdate = "Add/Update", Delete = "Delete", Pending = "Pending", Available = "Available" };
            TestSetup.Registered(data);
            data.SavePerson(new Person { ID = 1, FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB }, false, false);
            data.SavePerson(new Person { ID = 2, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E, Gender = Gender.Male }, false, false);
            return data;
        }

        // What the screen runs once its dialog closes (the dialogs are windows, which don't load here).
        private static object Call(object screen, string method, params object[] arguments) =>
            screen.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Single(m => m.Name == method && m.GetParameters().Length == arguments.Length).Invoke(screen, arguments);

        [Fact]
        public async System.Threading.Tasks.Task Midweek_part_assigned_reassigned_and_cleared_reads_back_its_brother()
        {
            var main = await SchedulesTests.StartedWithACongregation();
            var data = main.NWSDataObject;
            data.Persons.Single().UseForTreasuresTalk = true;
            data.SavePerson(new Person { ID = 3, CongregationID = data.Congregation.ID, FirstName = "Erik", LastName = "Falk", Privilege = Privilege.MS, Gender = Gender.Male, UseForTreasuresTalk = true }, false, false);
            var monday = new DateTime(2026, 12, 7);
            data.CLMSchedules.Add(new CLMSchedule { Date = monday, LanguageGroupID = -2 });
            Assert.True(main.SelectCLMView.CanExecute(null));
            main.SelectCLMView.Execute(null);
            var screen = main.CLMViewModel;
            screen.SelectedWeek = monday;

            // The part's dialog: a brother picked in its list, or its Clear button, then OK.
            foreach (int pick in new[] { 3, 2, 0 })
            {
                System.Windows.Window.Answer = dialog =>
                {
                    Assert.IsType<APPLY_ASSIGNMENTS_ASSIGN>(dialog);
                    if (pick == 0) screen.ClearPerson.Execute(null);
                    else screen.SelectedCLMPersonItem = screen.SelectCLMPersonsList.Single(p => p.PersonID == pick);
                    return true;
                };
                screen.SelectTreasuresTalkPerson.Execute(null);
                Assert.Equal(pick == 0 ? new int[0] : new[] { pick }, PersonOn(data, monday));
            }
        }

        private static int[] PersonOn(CongregationDataViewModel data, DateTime date) =>
            data.CLMAssignmentsList.Where(a => a.Date == date && a.PartType == PartTypes.TreasuresTalk).Select(a => a.PersonID).ToArray();

        // On the away talks screen its main view model opens, the speaker's talk list holds only 12: all
        // outlines that ship with the program shown in the dialog, and 40 chosen, read back at the next start.
        [Fact]
        public async System.Threading.Tasks.Task Away_talk_assigned_from_the_week_and_speaker_chosen_in_the_grid_keeps_its_outline_at_the_next_start()
        {
            var main = await SchedulesTests.StartedWithACongregation();
            var data = main.NWSDataObject;
            data.Persons.Single().UseForPublicTalksAway = true;
            data.AddOrUpdatePublicSpeakerCongregation(new PublicSpeakerCongregation { ID = "C2", Name = "Hillside", CircuitID = "CI1" }, false);
            main.SelectPublicTalkOutgoingScheduleView.Execute(null);
            var screen = main.PublicTalksAwayViewModel;
            screen.SelectedCircuitID = "CI1";

            screen.SelectedDisplayAwayPublicTalks = screen.PublicTalkAwaySchedule.First(w => w.Date > DateTime.Today);
            screen.SelectedPublicSpeaker = data.Persons.Single();
            // The Assign button's dialog: the congregation chosen in its list, all outlines shown, and 40.
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<SelectionDialog>(dialog);
                screen.SelectedPublicSpeakerCongregation = screen.PublicSpeakerCongregations.Single(c => c.ID == "C2");
                screen.ShowAllOutlines = true;
                screen.SelectedOutline = screen.PersonPublicTalks.Single(o => o.Number == 40);
                return true;
            };
            Assert.True(screen.AssignTalk.CanExecute(null));
            screen.AssignTalk.Execute(null);
            Assert.True(await data.SaveAsync(null, false));

            var talk = Assert.Single(SchedulesTests.Started().NWSDataObject.AssignmentsList, a => a.Type == AssignmentTypes.AwayPublicTalk);
            Assert.Equal((2, "C2", 40, screen.SelectedDate.Date), (talk.UserID, talk.OutgoingTalkCongregationID, talk.OutlineNumber, talk.Date));
        }

        [Fact]
        public void Four_person_duty_part_is_filled_with_the_person_chosen_in_its_grid()
        {
            var data = Data();
            data.Persons[1].UseForDuty4 = true;
            var screen = new DashboardShiftManagerViewModel(data);
            screen.SetDutiesSchedule();
            screen.SelectedDisplayDutiesIndex = 0;
            // The Assign button's search dialog: the publisher chosen in its list. Then the date pickers.
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<DataGridsDialog>(dialog);
                screen.SelectedDutyPerson3Item = screen.SelectDutyPersonList.Single(p => p.PersonID == 2);
                return true;
            };

            screen.SelectDuty4Persons.Execute(null);

            var duty = Assert.Single(data.DutiesList);
            Assert.Equal((DutyTypes.Duty4P3, 2, screen.SelectedDisplayDuties.Date), (duty.Type, duty.UserID, duty.Date));
        }

        [Fact]
        public void Field_service_meeting_keeps_the_location_chosen_for_it()
        {
            var data = Data();
            data.SaveFieldServiceLocation(new FieldServiceLocation { ID = 5, Name = "Park" }, false);
            var screen = new FieldServiceScheduleViewModel2(data) { SelectedDate = new DateTime(2026, 12, 12) };
            screen.AddFieldServiceMeeting.Execute(null);

            screen.SelectedFieldServiceMeetingLocation = data.FieldServiceLocationsList.Single(l => l.ID == 5);

            Assert.Equal(5, Assert.Single(data.FieldServiceMeetingsList).LocationID);
        }

        [Fact]
        public void Field_service_meeting_moved_to_another_day_keeps_one_conductor_assignment_on_the_new_day()
        {
            var data = Data();
            var meeting = new FieldServiceMeeting { ID = 7, DateAndTime = new DateTime(2026, 12, 8, 9, 30, 0), ConductorPersonID = 2 };
            data.SaveFieldServiceMeeting(meeting, false);

            meeting.DateAndTime = new DateTime(2026, 12, 9, 9, 30, 0);

            var conductor = Assert.Single(data.AssignmentsList, a => a.FieldServiceMeetingID == 7);
            Assert.Equal((AssignmentTypes.FieldServiceConductor, 2, new DateTime(2026, 12, 9)), (conductor.Type, conductor.UserID, conductor.Date.Date));
        }

        [Fact]
        public void Field_service_meeting_saved_again_on_another_day_replaces_its_conductor_assignment()
        {
            var data = Data();
            data.AddUpdateFieldServiceMeeting(new FieldServiceMeeting { ID = 8, DateAndTime = new DateTime(2026, 12, 8, 9, 30, 0), ConductorPersonID = 2 }, false);

            data.AddUpdateFieldServiceMeeting(new FieldServiceMeeting { ID = 8, DateAndTime = new DateTime(2026, 12, 10, 9, 30, 0), ConductorPersonID = 2 }, false);

            var conductor = Assert.Single(data.AssignmentsList, a => a.FieldServiceMeetingID == 8);
            Assert.Equal((AssignmentTypes.FieldServiceConductor, 2, new DateTime(2026, 12, 10)), (conductor.Type, conductor.UserID, conductor.Date.Date));
        }

        [Fact]
        public void Circuit_overseer_event_takes_the_overseers_names_and_a_tuesday_to_sunday_week()
        {
            var data = Data();
            data.Congregation.CircuitOverseerName = "Gus Holm";
            var screen = new CongregationEventViewModel(data);
            screen.NewCongregationEvent.Execute(null);
            // The one-day box's enabled state as the view binds it, read again on the screen's notices.
            bool oneDayEnabled = screen.CanSelectOneDayOnly;
            screen.PropertyChanged += (_, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(screen.CanSelectOneDayOnly)) oneDayEnabled = screen.CanSelectOneDayOnly; };

            // What choosing the type runs up to the date checks: the end date's check names a
            // dialog window; the start date's check fills the visit.
            screen.SelectedCongregationEvent.Type = EventTypes.CircuitOverseer;
            screen.SelectedCongregationEvent.StartDate = new DateTime(2026, 12, 15);
            Call(screen, "ValidateStartDate");

            var visit = Assert.Single(data.CongregationEventsList);
            Assert.Equal((EventTypes.CircuitOverseer, "Gus Holm", DayOfWeek.Tuesday, DayOfWeek.Sunday),
                (visit.Type, visit.COName, visit.StartDate.Value.DayOfWeek, visit.EndDate.Value.DayOfWeek));

            // The type box set to the visit turns the one-day box off, and set back to an assembly on again.
            screen.CongregationEventTypeIndex = HelperMethods.EventTypeToIndex(EventTypes.CircuitOverseer);
            Assert.False(oneDayEnabled);
            screen.CongregationEventTypeIndex = HelperMethods.EventTypeToIndex(EventTypes.Assembly);
            Assert.True(oneDayEnabled);
        }

        // The main screen's constructor builds every screen (their windows don't load here); it is
        // given the territory sections that constructor makes, the assignments section is chosen and
        // the data's one territory selected.
        private static TerritoryAssignmentViewModel TerritoryScreen(CongregationDataViewModel data)
        {
            var main = (MainViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainViewModel));
            main.TerritoryAssignmentsViewModel = new EmptyHolder();
            main.TerritoryAddressesViewModel = new EmptyHelper();
            main.SelectTerritoryAssignmentsView.Execute(null);
            var screen = new TerritoryAssignmentViewModel(data, main);
            screen.SelectedTerritory = data.TerritoriesList.Single();
            return screen;
        }

        [Fact]
        public async System.Threading.Tasks.Task Territory_is_checked_out_to_a_publisher_and_returned()
        {
            var data = Data();
            data.Config = new AppConfigurationData { LOCAL_DATA_ENTROPY = "entropy" };
            data.AddTerritoryFromList(new Territory { ID = 3, Number = 3 }, false);
            var screen = TerritoryScreen(data);

            // The Assign button's search dialog: the publisher chosen in its list. Then the date pickers.
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<SearchDialog>(dialog);
                screen.SelectedPublisher = screen.PublishersList.Single(p => p.ID == 1);
                return true;
            };
            screen.SelectTerritoryAssignToPersonGroupCongregation.Execute(null);
            screen.CheckOutDate = new DateTime(2026, 12, 1);
            Assert.True(screen.CheckOutTerritory.CanExecute(null));
            screen.CheckOutTerritory.Execute(null);

            var assignment = Assert.Single(data.TerritoryAssignmentsList);
            Assert.Equal((3, 1, new DateTime(2026, 12, 1)), (assignment.TerritoryID, assignment.AssignedPublisherID, assignment.DateAssigned));
            Assert.True(screen.IsSelectedTerritoryAssigned);
            Assert.True(await data.SaveAsync());

            screen.CheckInDate = new DateTime(2026, 12, 10);
            Assert.True(screen.CheckInTerritory.CanExecute(null));
            screen.CheckInTerritory.Execute(null);

            // What the program's save timer writes after the check-in (the check-out's save is done).
            Assert.True(await data.SaveAsync());
            var saved = Assert.Single(data.FileReader.LoadTerritoryAssignments(ProgramConstants.MY_DATA_FOLDER, false));
            Assert.Equal((1, new DateTime(2026, 12, 1), new DateTime(2026, 12, 10)), (saved.AssignedPublisherID, saved.DateAssigned, saved.DateCompleted));
            Assert.False(screen.IsSelectedTerritoryAssigned);
            // Returned, it is no longer out for service (the territory reports' filter).
            Assert.False(data.TerritoryIsOutForService(screen.SelectedTerritory, 0));
        }

        // The Convert to phone witnessing button, its dialog confirmed with the not-home status it
        // preselects: a building's apartments go over as a house does, not home and with a phone.
        [Fact]
        public void Territory_converted_to_phone_witnessing_takes_the_not_home_apartments_with_a_phone()
        {
            var data = Data();
            data.AddTerritoryFromList(new Territory { ID = 3, Number = 3 }, false);
            data.UpdateAddress(new TerritoryAddress { ID = 10, TerritoryID = 3, AddressType = (int)TerritoryAddressTypes.Apartment, Street = "Main" }, false, false);
            foreach (var (id, phone, status) in new[] { (11, "555 0101", AddressVisitStatuses.NotHome), (12, "", AddressVisitStatuses.NotHome), (13, "555 0103", AddressVisitStatuses.Home) })
                data.UpdateApartment(new TerritoryAddressApartment { ID = id, TerritoryID = 3, TerritoryAddressID = 10, Number = id.ToString(), Phone = phone, Status = (int)status }, false, false);
            var screen = TerritoryScreen(data);

            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<ConfirmDialog2>(dialog);
                return true;
            };
            Assert.True(screen.ConvertAddressesToPhoneWitnessing.CanExecute(null));
            screen.ConvertAddressesToPhoneWitnessing.Execute(null);

            var phoneTerritory = data.TerritoriesList.Single(t => t.Type == TerritoryTypes.Phone);
            Assert.Equal("555 0101", Assert.Single(data.TerritoryAddressesList, a => a.TerritoryID == phoneTerritory.ID).Phone);
        }

        // The Export selected address types button: the address types dialog with Not at home ticked,
        // then the file named in the save dialog. A house and a building's apartment, both not home,
        // are written under the same columns.
        [Fact]
        public void Selected_address_types_are_exported_to_csv_with_houses_and_apartments_under_the_same_columns()
        {
            var data = Data();
            data.AddTerritoryFromList(new Territory { ID = 3, Number = 3 }, false);
            data.UpdateAddress(new TerritoryAddress { ID = 10, TerritoryID = 3, Number = "1", Street = "Elm", Status = (int)AddressVisitStatuses.NotHome }, false, false);
            data.UpdateAddress(new TerritoryAddress { ID = 20, TerritoryID = 3, AddressType = (int)TerritoryAddressTypes.Apartment, Number = "2", Street = "Main", Status = (int)AddressVisitStatuses.NotHome }, false, false);
            data.UpdateApartment(new TerritoryAddressApartment { ID = 21, TerritoryID = 3, TerritoryAddressID = 20, Number = "4B", Status = (int)AddressVisitStatuses.NotHome }, false, false);
            // A building's own status is not its apartments': each apartment is written by its own status.
            data.UpdateApartment(new TerritoryAddressApartment { ID = 22, TerritoryID = 3, TerritoryAddressID = 20, Number = "4C", Status = (int)AddressVisitStatuses.Home }, false, false);
            data.UpdateAddress(new TerritoryAddress { ID = 30, TerritoryID = 3, AddressType = (int)TerritoryAddressTypes.Apartment, Number = "3", Street = "Oak" }, false, false);
            data.UpdateApartment(new TerritoryAddressApartment { ID = 31, TerritoryID = 3, TerritoryAddressID = 30, Number = "7A", Status = (int)AddressVisitStatuses.NotHome }, false, false);
            var screen = TerritoryScreen(data);
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<NoticeDialog2>(dialog);
                screen.ConvertTypeNotHome = true;
                return true;
            };
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            Microsoft.Win32.CommonDialog.Answer = dialog => { ((Microsoft.Win32.FileDialog)dialog).FileName = file; return true; };
            try
            {
                Assert.True(screen.ExportSelectedAddressTypes.CanExecute(null));
                screen.ExportSelectedAddressTypes.Execute(null);

                var rows = File.ReadAllLines(file).Select(line => line.Split(',')).ToArray();
                string Field(string[] row, string column) => row[Array.IndexOf(rows[0], column)];
                Assert.Equal(new[] { ("10", "", "", "Elm"), ("", "21", "4B", "Main"), ("", "31", "7A", "Oak") },
                    rows.Skip(1).Select(row => (Field(row, "AddressId"), Field(row, "ApartmentId"), Field(row, "Apartment"), Field(row, "Street"))));
                Assert.Equal(Field(rows[1], "Territory"), Field(rows[2], "Territory"));
            }
            finally
            {
                Microsoft.Win32.CommonDialog.Answer = null;
                File.Delete(file);
            }
        }

        [Fact]
        public void Literature_request_is_made_for_a_person_and_found_by_the_persons_name()
        {
            var data = Data();
            var screen = new LiteratureViewModel2(data);
            // As NewLiteratureRequest makes it (its licence branch names a dialog window).
            screen.SelectedLiteratureRequest = new LiteratureRequest { ID = data.GetNextLiteratureRequestID(), Date = DateTime.Now, Quantity = 1 };
            data.AddOrUpdateLiteratureRequest(screen.SelectedLiteratureRequest, false);

            screen.SelectedLiteratureRequest.PersonID = 2;
            screen.SearchTextLiteratureRequests = "Dahl";

            Assert.Equal(2, Assert.Single(screen.LiteratureRequestsFiltered).PersonID);
        }
    }
}
