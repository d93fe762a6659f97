using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    // Weekend weeks, away talks, witnessing shifts, events, midweek auto-assign and duties, each
    // from its screen's command to what the data object holds or its file reads back.
    public class SchedulesTests : IDisposable
    {
        public void Dispose()
        {
            System.Windows.Window.Answer = null;
            System.Windows.Application.Current.MainWindow = null;
        }

        // Registered behind the licence gate by the test's own call, as SchedulesEventsTerritoriesTests does.
        private static CongregationDataViewModel Data()
        {
            var data = new CongregationDataViewModel();
            data.Congregation.ID = "C1";
            data.Config = new AppConfigurationData { LOCAL_DATA_ENTROPY = "entropy" };
            data.ProgramUI = new ProgramUI { AddUpdate = "Add/Update", Delete = "Delete", Pending = "Pending", Available = "Available", Unavailable = "Unavailable" };
            data.ProgramLanguageOutlines = new() { new Outline { Number = 12, Title = "Love" } };
            TestSetup.Registered(data);
            // As the persons screen makes them: in this congregation.
            data.SavePerson(new Person { ID = 1, CongregationID = "C1", FirstName = "Anna", LastName = "Berg", Privilege = Privilege.PUB }, false, false);
            data.SavePerson(new Person { ID = 2, CongregationID = "C1", FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E, Gender = Gender.Male }, false, false);
            return data;
        }

        // The program started as MainWindow starts it (MainViewModelStartTests.Start), registered behind the licence gate.
        internal static MainViewModel Started()
        {
            var main = MainViewModelStartTests.Start();
            TestSetup.Registered(main.NWSDataObject);
            return main;
        }

        // A congregation saved at a first start: an ID of the form Create makes, its user's name and
        // e-mail, a speaker, and the weekend weeks the maintenance adds. The program is then started again.
        internal static async Task<MainViewModel> StartedWithACongregation()
        {
            StartTests.EmptyDataFolder();
            var data = MainViewModelStartTests.Start().NWSDataObject;
            string separator = StringResolver.GetString(-280913405);
            data.SetCongregation(new Congregation { ID = "123" + separator + "456" + separator + "789", Name = "Riverside" }, false);
            (data.Settings.FirstName, data.Settings.Email) = ("Anna", "anna@example.org");
            data.SavePerson(new Person { ID = 2, CongregationID = data.Congregation.ID, FirstName = "Carl", LastName = "Dahl", Privilege = Privilege.E, Gender = Gender.Male, UseForPublicTalksLocal = true, PublicTalksCanGive = "12" }, false, false);
            data.AddNewWeekendMeetingSchedules();
            Assert.True(await data.SaveAsync(null, false));
            return Started();
        }

        // The control of a view's XAML that its user finds by the ProgramUI text it shows: a check box showing
        // the text, or the control below the text block that shows it.
        private static XElement Labelled(string view, string text)
        {
            var elements = TestSetup.Xaml(view).Descendants().ToList();
            int at = elements.FindIndex(e => (e.Name.LocalName == "CheckBox" ? (string)e.Attribute("Content") : e.Name.LocalName == "TextBlock" ? (string)e.Attribute("Text") : null)?.Contains("ProgramUI." + text + ",") == true);
            Assert.True(at >= 0, $"{view} shows no {text}");
            return elements[at].Name.LocalName == "CheckBox" ? elements[at] : elements[at + 1];
        }

        // The user ticks, types into or picks from its list (if it is enabled) the control that this text labels.
        private static void Enter(MainViewModel main, string view, string text, object value)
        {
            var control = Labelled(view, text);
            if (control.Attribute("IsEnabled") != null)
                Assert.True((bool)Read(TestSetup.Bound(main, main.PublicTalksLocalViewModel, control, "IsEnabled")));
            if (control.Name.LocalName == "ComboBox")
            {
                value = ((System.Collections.IList)Read(TestSetup.Bound(main, main.PublicTalksLocalViewModel, control, "ItemsSource"))).IndexOf(value);
                Assert.NotEqual(-1, value);
            }
            var (source, property) = TestSetup.Bound(main, main.PublicTalksLocalViewModel, control, control.Name.LocalName switch { "CheckBox" => "IsChecked", "TextBox" => "Text", _ => "SelectedIndex" });
            property.SetValue(source, value);
        }

        private static object Read((object Source, PropertyInfo Property) bound) => bound.Property.GetValue(bound.Source);

        private const string WeekendScreen = "Screens/PublicTalkScheduleView";

        [Fact]
        public async Task Weekend_weeks_keep_their_local_talk_notes_and_settings_at_the_next_start()
        {
            var main = await StartedWithACongregation();
            Assert.True(main.SelectPublicTalkIncomingScheduleView.CanExecute(null));
            main.SelectPublicTalkIncomingScheduleView.Execute(null);
            var screen = main.PublicTalksLocalViewModel;
            var ui = main.NWSDataObject.ProgramUI;
            // The speaker and outline dialog: streamed, or online with the congregation, its speaker and his talk
            // from the outlines that ship with the program; then OK.
            void Talk(bool stream)
            {
                System.Windows.Window.Answer = dialog =>
                {
                    Assert.IsType<UpdatePublicSpeakerTalkWindow>(dialog);
                    Enter(main, nameof(UpdatePublicSpeakerTalkWindow), "JWStream", stream);
                    if (!stream)
                    {
                        Enter(main, nameof(UpdatePublicSpeakerTalkWindow), "Online", true);
                        screen.SelectedPublicSpeakerCongregation = screen.PublicSpeakerCongregationList.First();
                        screen.SelectedPublicSpeaker = screen.PublicSpeakers.Single();
                        screen.SelectedOutline = screen.CongregationPublicTalkHistory.Single(o => o.Number == 12);
                    }
                    screen.SelectPublicTalkPersonOKButton.Execute(null);
                    return true;
                };
                screen.SelectPublicSpeakerTalk.Execute(null);
            }

            // The screen opens on the coming week. On each week no meeting is ticked first, while the week
            // edited last is another; the second week's talk is streamed.
            int next = screen.SelectedDisplayWeekendScheduleIndex;
            foreach (var (week, song, hospitality, name) in new[] { (next, "5", ui.Confirmed, "A"), (next + 1, "7", ui.NotAvailable, "B") })
            {
                screen.SelectedDisplayWeekendScheduleIndex = week;
                Enter(main, WeekendScreen, "NoMeeting", true);
                Talk(week != next);
                Enter(main, WeekendScreen, "OpeningSong", song);
                Enter(main, WeekendScreen, "Hospitality", hospitality);
                Enter(main, WeekendScreen, "Notes", "Notes " + name);
                Enter(main, WeekendScreen, "PublicNotes", "Public " + name);
            }
            // The second week cleared again, but for its stream and local notes.
            screen.SelectedDisplayWeekendScheduleIndex = next + 1;
            Enter(main, WeekendScreen, "NoMeeting", false);
            Enter(main, WeekendScreen, "OpeningSong", "");
            Enter(main, WeekendScreen, "Hospitality", ui.Unconfirmed);
            Enter(main, WeekendScreen, "PublicNotes", "");
            // The autosave.
            Assert.True(await main.NWSDataObject.SaveAsync(null, false));

            main = Started();
            main.SelectPublicTalkIncomingScheduleView.Execute(null);
            var weeks = main.PublicTalksLocalViewModel.PublicTalkIncomingSchedule.Skip(next).Take(2);
            Assert.Equal(new[] { ("Carl Dahl", "Notes A", "Public A", true, (int?)5, 1, true, false), (ui.JWStream, "Notes B", "", false, null, 0, false, true) },
                weeks.Select(w => (w.PublicSpeakerName, w.LocalNotes, w.PublicNotes, w.NoMeeting, w.OpeningSong, w.HospitalityStatus, w.PublicTalkOnline, w.PublicTalkJWStream)));
            Assert.Equal(12, Assert.Single(main.NWSDataObject.AssignmentsList, a => a.Type == AssignmentTypes.LocalPublicTalk).OutlineNumber);
            Assert.All(weeks, w => Assert.Single(main.NWSDataObject.WeekendMeetingSchedules, s => s.Date == w.Date));
        }

        // A weekend role reopened on the weekend screen and confirmed unchanged keeps its one record.
        [Fact]
        public async Task A_weekend_role_reopened_and_confirmed_unchanged_is_not_added_twice()
        {
            var main = await StartedWithACongregation();
            main.SelectPublicTalkIncomingScheduleView.Execute(null);
            var screen = main.PublicTalksLocalViewModel;
            // The chairman's dialog: a name typed as free text, then OK; reopened, OK at once.
            System.Windows.Window.Answer = dialog =>
            {
                screen.SelectedAssignToType = AssignToTypes.FreeText;
                screen.CustomUserName = "Guest";
                return true;
            };
            screen.SelectWeekendChairman.Execute(null);
            System.Windows.Window.Answer = dialog => true;
            screen.SelectWeekendChairman.Execute(null);

            Assert.Equal("Guest", Assert.Single(main.NWSDataObject.AssignmentsList, a => a.Type == AssignmentTypes.Chairman).UserName);
        }

        [Fact]
        public void Away_talk_shows_in_the_away_grid()
        {
            var data = Data();
            data.Persons[1].UseForPublicTalksAway = true;
            data.Persons[1].PublicTalksCanGive = "12";
            data.AddOrUpdatePublicSpeakerCongregation(new PublicSpeakerCongregation { ID = "C2", Name = "Hillside", CircuitID = "CI1" }, false);
            var screen = new AwayPublicSpeakersViewModel(data) { SelectedCircuitID = "CI1" };
            screen.RefreshAwaySchedule();
            var week = screen.PublicTalkAwaySchedule.First(w => w.Date > DateTime.Today);
            screen.SelectedDisplayAwayPublicTalks = week;
            screen.SelectedPublicSpeaker = data.Persons[1];
            System.Windows.Window.Answer = dialog =>
            {
                screen.SelectedPublicSpeakerCongregation = screen.PublicSpeakerCongregations.Single(c => c.ID == "C2");
                screen.SelectedOutline = screen.PersonPublicTalks.Single();
                return true;
            };

            screen.AssignTalk.Execute(null);

            // The grid's first column is the Pending entry; the speaker's is the second.
            var row = screen.PublicTalkAwaySchedule.Single(w => w.Date == week.Date);
            Assert.Equal(("Hillside - 12", PublicTalkOutlineAvailabilityTypes.ExistingAwayTalkThisWeekend), (row.Speaker2AssignmentText, row.Speaker2Availability));
        }

        [Fact]
        public async Task Witnessing_shift_reads_back_its_times()
        {
            var data = Data();
            var screen = new PublicWitnessingScheduleViewModel(data);
            screen.NewPublicWitnessingLocation.Execute(null);
            screen.AddPublicWitnessingShift.Execute(null);

            screen.SelectedPublicWitnessingShiftStartTime = DateTime.Today.AddHours(9);

            Assert.True(await data.SaveAsync());
            var shift = Assert.Single(Assert.Single(data.FileReader.LoadPublicWitnessingLocations(ProgramConstants.MY_DATA_FOLDER, false)).PublicWitnessingShifts);
            Assert.Equal((TimeSpan.FromHours(9), TimeSpan.FromHours(10)), (shift.StartTime.Value.TimeOfDay, shift.EndTime.Value.TimeOfDay));
        }

        [Fact]
        public void Other_event_is_listed_under_its_own_name_and_a_deleted_one_is_not()
        {
            var data = Data();
            data.CongregationLanguageUI = new ProgramUI { CircuitAssembly = "Circuit assembly", EventName = "Event" };
            var screen = new CongregationEventViewModel(data);
            screen.NewCongregationEvent.Execute(null);
            var other = screen.SelectedCongregationEvent;
            screen.CongregationEventTypeIndex = HelperMethods.EventTypeToIndex(EventTypes.Other);
            screen.NewCongregationEvent.Execute(null);
            var deleted = screen.SelectedCongregationEvent;
            System.Windows.Window.Answer = dialog => true;

            screen.DeleteCongregationEvent.Execute(null);

            Assert.Equal(new[] { other }, screen.CongregationEventsOrdered);
            Assert.Equal((EventTypes.Other, "(Event)"), (other.Type, other.Name));
            Assert.True(deleted.Deleted);
        }

        [Fact]
        public async Task Memorial_event_gives_its_screen_roles_to_assign_in_the_same_session()
        {
            var main = await StartedWithACongregation();
            main.SelectCongregationEventsView.Execute(null);
            var events = main.CongregationEventsViewModel;
            events.NewCongregationEvent.Execute(null);
            events.CongregationEventTypeIndex = HelperMethods.EventTypeToIndex(EventTypes.Memorial);
            events.SelectedCongregationEvent.StartDate = DateTime.Today.AddDays(30);
            events.ValidateDates.Execute(null);

            Assert.True(main.SelectMemorialScheduleView.CanExecute(null));
            main.SelectMemorialScheduleView.Execute(null);
            var screen = main.MemorialScheduleViewModel;
            // The first role's first cell; its dialog lists the persons and Carl is chosen.
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<SortableGridDialog>(dialog);
                screen.SelectedUser = screen.SelectUserList.Single(u => u.PersonID == 2);
                return true;
            };
            screen.SelectDutyUser.Execute(screen.RoleDisplays.First().PositionDisplays.First());

            Assert.Equal("Carl Dahl", screen.RoleDisplays.First().PositionDisplays.First().DisplayName);

            // The same cell opened again and its dialog confirmed as it opens keeps one duty.
            System.Windows.Window.Answer = dialog => true;
            screen.SelectDutyUser.Execute(screen.RoleDisplays.First().PositionDisplays.First());

            Assert.Equal(2, Assert.Single(main.NWSDataObject.DutiesList, d => d.Type == DutyTypes.CustomSchedule).UserID);
        }

        // A custom schedule's cell assigned, then reopened and confirmed unchanged, keeps one duty.
        [Fact]
        public async Task Custom_schedule_cell_confirmed_unchanged_keeps_one_duty()
        {
            var main = await StartedWithACongregation();
            main.SelectCustomSchedulesView.Execute(null);
            var screen = main.CustomSchedulesViewModel;
            screen.AddSchedule.Execute(null);
            screen.NewSelectedDate = DateTime.Today.AddDays(7);
            screen.AddSelectedDate.Execute(null);
            screen.AddRole.Execute(null);
            System.Windows.Window.Answer = dialog =>
            {
                screen.SelectedUser = screen.SelectUserList.Single(u => u.PersonID == 2);
                return true;
            };
            screen.SelectDutyUser.Execute(screen.SelectedScheduleRow.RoleDisplays.First().PositionDisplays.First());
            System.Windows.Window.Answer = dialog => true;
            screen.SelectDutyUser.Execute(screen.SelectedScheduleRow.RoleDisplays.First().PositionDisplays.First());

            Assert.Equal(2, Assert.Single(main.NWSDataObject.DutiesList, d => d.Type == DutyTypes.CustomSchedule).UserID);
        }

        [Fact]
        public async Task Midweek_chairman_talk_part_is_carried_into_the_next_week_and_kept_in_the_last()
        {
            var main = await StartedWithACongregation();
            var data = main.NWSDataObject;
            data.Persons.Single().UseForChairman = true;
            var monday = new DateTime(2026, 12, 7);
            foreach (var week in new[] { monday, monday.AddDays(7) })
                data.CLMSchedules.Add(new CLMSchedule { Date = week, LanguageGroupID = -2, HasMeetingData = true, SchoolsThisWeek = 1, Apply1Type = (int)ApplyPartTypes.MakingDisciplesChairmanTalk });
            data.AddUpdateCLMAssignment(new CLMAssignment { ID = 6, Date = monday, PartType = PartTypes.Apply1, School = 1, PersonID = 2, LanguageGroupID = -2 }, false);
            main.SelectCLMView.Execute(null);
            var screen = main.CLMViewModel;
            screen.SelectedWeek = monday.AddDays(7);
            System.Windows.Window.Answer = dialog => { screen.SelectedCLMPersonItem = screen.SelectCLMPersonsList.Single(p => p.PersonID == 2); return true; };

            // The second week's chairman chosen: last week's talk part stays, and this week's is carried from it.
            screen.SelectChairmanPerson.Execute(null);

            Assert.Equal(new[] { (monday, 2), (monday.AddDays(7), 2) },
                data.CLMAssignmentsList.Where(a => a.PartType == PartTypes.Apply1).OrderBy(a => a.Date).Select(a => (a.Date, a.PersonID)));
        }

        [Fact]
        public async Task Midweek_auto_assign_keeps_a_later_weeks_chairman()
        {
            var main = await StartedWithACongregation();
            var data = main.NWSDataObject;
            var monday = new DateTime(2026, 12, 7);
            data.CLMSchedules.Add(new CLMSchedule { Date = monday, LanguageGroupID = -2 });
            data.CLMSchedules.Add(new CLMSchedule { Date = monday.AddDays(7), LanguageGroupID = -2 });
            data.AddUpdateCLMAssignment(new CLMAssignment { ID = 6, Date = monday, PartType = PartTypes.Chairman, School = 1, PersonID = 1, LanguageGroupID = -2 }, false);
            data.AddUpdateCLMAssignment(new CLMAssignment { ID = 7, Date = monday.AddDays(7), PartType = PartTypes.Chairman, School = 1, PersonID = 2, LanguageGroupID = -2 }, false);
            main.SelectCLMView.Execute(null);
            var screen = main.CLMViewModel;
            screen.SelectedWeek = monday;
            // The options dialog: the chairman part only.
            var dialogs = new System.Collections.Generic.List<string>();
            System.Windows.Window.Answer = dialog => { dialogs.Add(dialog.GetType().Name); screen.AutoAssignChairman = true; return true; };

            screen.AutoAssign.Execute(null);
            await Task.Yield();

            Assert.Equal(new[] { nameof(SingleButtonDialog) }, dialogs);
            // The week auto-assigned has its chairman cleared to be filled again; the later week keeps his.
            Assert.DoesNotContain(data.CLMAssignmentsList, a => a.ID == 6);
            var kept = Assert.Single(data.CLMAssignmentsList, a => a.Date == monday.AddDays(7));
            Assert.Equal((7, 2), (kept.ID, kept.PersonID));
        }

        [Fact]
        public void Two_person_duty_is_shown_with_its_names_after_the_dialog()
        {
            var data = Data();
            data.Persons[0].UseForDuty1 = data.Persons[1].UseForDuty1 = true;
            var screen = new DashboardShiftManagerViewModel(data);
            screen.SetDutiesSchedule();
            screen.SelectedDisplayDutiesIndex = 0;
            System.Windows.Window.Answer = dialog =>
            {
                Assert.IsType<DualGridDialog>(dialog);
                screen.SelectedDutyPerson1Item = screen.SelectDutyPersonList.Single(p => p.PersonID == 2);
                screen.SelectedDutyPerson2Item = screen.SelectDutyPersonList.Single(p => p.PersonID == 1);
                return true;
            };

            screen.SelectDuty1Persons.Execute(null);

            Assert.Equal(("Carl Dahl", "Anna Berg"), (screen.Duty1P1?.UserName, screen.Duty1P2?.UserName));
        }
    }
}
