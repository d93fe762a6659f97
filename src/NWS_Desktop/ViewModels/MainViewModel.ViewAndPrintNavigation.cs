/*
 * Turns navigation requests into view changes on the main view model. Each ICommand property
 * builds a fresh RelayCommand on every read, and its execute method switches the visible area
 * through the class's Select...Execute helpers, then pushes a selection into the matching child
 * view model. Person views choose a persons sub-view before showing the persons area and may then
 * select a person by ID. Schedule views can take a date that picks a week, day or entry, and
 * territory views set a sub-view, wait half a second and then select the territory. Print commands
 * open the save-and-print view and preset a report category index and report type.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.PersonsViewModels;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.ViewModels.ScheduleViewModels;
using NWS_Desktop.ViewModels.TerritoriesViewModels;

namespace NWS_Desktop.ViewModels
{
    partial class MainViewModel : ObservableObject
    {
        // MARK: - Commands
        public ICommand NavigatePersonsInformationView
        {
            // Every read of this property constructs a new RelayCommand, so a binding that reads
            // it twice gets two distinct command objects; the int? type argument is the type of
            // the person ID the execute method receives.
            get
            {
                return new RelayCommand<int?>(NavigatePersonsInformationViewExecute);
            }
        }
        /// <summary>
        /// Picks the information sub-view first and then shows the persons area. The selection only
        /// changes when personID differs from 0, so the default argument leaves the current person
        /// selected. A null personID is not equal to 0 under C# lifted comparison, so null also
        /// reaches the lookup.
        /// </summary>
        private void NavigatePersonsInformationViewExecute(int? personID = 0)
        {
            SelectPersonsInformationViewExecute();
            SelectPersonsViewExecute(false);
            if (personID != 0)
            {
                // FirstOrDefault returns the first person whose PersonID equals the argument. When
                // none matches it returns the default value, so an unknown ID sets SelectedPerson
                // to that default rather than throwing.
                PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(x => x.PersonID == personID);
            }
        }

        public ICommand NavigatePersonsEmergencyView
        {
            get
            {
                return new RelayCommand<int?>(NavigatePersonsEmergencyViewExecute);
            }
        }
        /// <summary>
        /// Same sequence as the information navigation, but the emergency sub-view is chosen before
        /// the persons area is shown.
        /// </summary>
        private void NavigatePersonsEmergencyViewExecute(int? personID = 0)
        {
            SelectPersonsEmergencyViewExecute();
            SelectPersonsViewExecute(false);
            if (personID != 0)
            {
                PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(x => x.PersonID == personID);
            }
        }

        public ICommand NavigatePersonsSpiritualView
        {
            get
            {
                return new RelayCommand<int?>(NavigatePersonsSpiritualViewExecute);
            }
        }
        /// <summary>
        /// Same pattern for the spiritual sub-view; a personID of 0 keeps the current person.
        /// </summary>
        private void NavigatePersonsSpiritualViewExecute(int? personID = 0)
        {
            SelectPersonsSpiritualViewExecute();
            SelectPersonsViewExecute(false);
            if (personID != 0)
            {
                PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(x => x.PersonID == personID);
            }
        }

        public ICommand NavigatePersonAssignView
        {
            get
            {
                return new RelayCommand(NavigatePersonAssignViewExecute);
            }
        }
        /// <summary>
        /// Takes no parameter, so it only switches to the assignment sub-view and the persons area
        /// and never touches SelectedPerson.
        /// </summary>
        private void NavigatePersonAssignViewExecute()
        {
            SelectPersonsAssignViewExecute();
            SelectPersonsViewExecute(false);
        }

        public ICommand NavigatePublisherRecordsView
        {
            get
            {
                // Typed with the parameter object, so a single command parameter carries both the
                // person ID and the report date.
                return new RelayCommand<NavigatePublisherRecordViewObject>(NavigatePublisherRecordsViewExecute);
            }
        }
        /// <summary>
        /// Unlike the other person navigations, this one sets the person, service year and report
        /// on PersonsViewModel first, and only afterwards switches to the publisher record sub-view
        /// and the persons area. The parameter must not be null, because its members are read
        /// directly.
        /// </summary>
        private void NavigatePublisherRecordsViewExecute(NavigatePublisherRecordViewObject navigatePublisherRecordViewObject)
        {
            PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(x => x.PersonID == navigatePublisherRecordViewObject.ReportMissingPerson);

            // Months September to December count toward the following service year. For a report
            // in month 10 of year Y, 10 >= 9, so SelectedServiceYear becomes Y + 1. A report in
            // month 8 of year Y stays in Y.
            if (navigatePublisherRecordViewObject.ReportMissingDate.Date.Month >= 9)
            {
                PersonsViewModel.SelectedServiceYear = navigatePublisherRecordViewObject.ReportMissingDate.Date.Year + 1;
            }
            else
            {
                PersonsViewModel.SelectedServiceYear = navigatePublisherRecordViewObject.ReportMissingDate.Date.Year;
            }

            // A report matches only if it belongs to the same person and falls on the same
            // calendar day. Both sides are reduced with .Date, so the time of day is ignored. With
            // no match, SelectedPublisherReport gets the default value.
            PersonsViewModel.SelectedPublisherReport = NWSDataObject.PublisherReportsList.FirstOrDefault(x => x.PersonID == navigatePublisherRecordViewObject.ReportMissingPerson && x.Date.Date == navigatePublisherRecordViewObject.ReportMissingDate.Date);

            SelectPersonsPublisherRecordViewExecute();
            SelectPersonsViewExecute(false);
        }

        public ICommand NavigateScheduleCLMView
        {
            get
            {
                return new RelayCommand<DateTime?>(NavigateScheduleCLMViewExecute);
            }
        }
        /// <summary>
        /// Does not go through a Select...Execute helper. It assigns CLMViewModel as
        /// SelectedViewModel and sets the schedule main view directly, then resets the language
        /// group to index 0, the first group, on every call.
        /// </summary>
        private void NavigateScheduleCLMViewExecute(DateTime? date = null)
        {
            SelectedViewModel = CLMViewModel;
            SelectedMainView = MainViews.ScheduleView;

            CLMViewModel.SelectedLanguageGroupIndex = 0;
        }

        public ICommand NavigateScheduleLocalNeedsView
        {
            get
            {
                return new RelayCommand(NavigateScheduleLocalNeedsViewExecute);
            }
        }
        /// <summary>
        /// Delegates straight to the local needs selector; nothing is selected afterwards.
        /// </summary>
        private void NavigateScheduleLocalNeedsViewExecute()
        {
            SelectLocalNeedsViewExecute(false);
        }

        public ICommand NavigateSchedulePublicTalksLocalView
        {
            get
            {
                // The DateTime? type argument is what lets a caller pass the date that becomes the
                // public talks view model's UpdatedDate.
                return new RelayCommand<DateTime?>(NavigateSchedulePublicTalksLocalViewExecute);
            }
        }
        /// <summary>
        /// UpdatedDate is written before the view switch, and only when a date is supplied. A null
        /// date leaves whatever date the public talks view model already held.
        /// </summary>
        private void NavigateSchedulePublicTalksLocalViewExecute(DateTime? date = null)
        {
            if (date != null)
            {
                PublicTalksLocalViewModel.UpdatedDate = date;
            }

            SelectPublicTalkIncomingScheduleViewExecute(false);
        }

        public ICommand NavigateSchedulePublicTalksAwayView
        {
            get
            {
                return new RelayCommand(NavigateSchedulePublicTalksAwayViewExecute);
            }
        }
        /// <summary>
        /// Has no parameter, so the outgoing talks view opens with its existing state.
        /// </summary>
        private void NavigateSchedulePublicTalksAwayViewExecute()
        {
            SelectPublicTalkOutgoingScheduleViewExecute(false);
        }

        public ICommand NavigateScheduleFieldServiceView
        {
            get
            {
                return new RelayCommand<DateTime?>(NavigateScheduleFieldServiceViewExecute);
            }
        }
        /// <summary>
        /// Here the view is switched first and the week is chosen afterwards, the reverse of the
        /// order used by the public talks navigation.
        /// </summary>
        private void NavigateScheduleFieldServiceViewExecute(DateTime? date = null)
        {
            SelectFieldServiceScheduleViewExecute(false);

            if (date != null)
            {
                // The week's Date is compared as-is with the midnight part of the argument, so
                // only an entry whose Date has no time component can match. If none matches,
                // SelectedWeek is set to the default value.
                FieldServiceScheduleViewModel.SelectedWeek = FieldServiceScheduleViewModel.WeeksList.FirstOrDefault(x => x.Date == date.Value.Date);
            }
        }

        public ICommand NavigateSchedulePublicWitnessingView
        {
            get
            {
                return new RelayCommand(NavigateSchedulePublicWitnessingViewExecute);
            }
        }
        private void NavigateSchedulePublicWitnessingViewExecute()
        {
            SelectPublicWitnessingViewExecute(false);
        }

        public ICommand NavigateScheduleDutiesView
        {
            get
            {
                return new RelayCommand<DateTime?>(NavigateScheduleDutiesViewExecute);
            }
        }
        /// <summary>
        /// Switches to the duties schedule first, then, if a date was given, moves the displayed
        /// index to the entry for that day.
        /// </summary>
        private void NavigateScheduleDutiesViewExecute(DateTime? date = null)
        {
            SelectDutiesScheduleViewExecute(false);

            if (date != null)
            {
                // ToList copies the schedule into a List so that FindIndex is available. FindIndex
                // returns -1 when no entry falls on the given day, and that -1 is assigned as the
                // selected index.
                DutiesScheduleViewModel.SelectedDisplayDutiesIndex = DutiesScheduleViewModel.DutiesSchedule.ToList().FindIndex(x => x.Date.Date == date.Value.Date);
            }
        }

        public ICommand NavigateScheduleCleaningView
        {
            get
            {
                return new RelayCommand<DateTime?>(NavigateScheduleCleaningViewExecute);
            }
        }
        private void NavigateScheduleCleaningViewExecute(DateTime? date = null)
        {
            SelectCleaningScheduleViewExecute(false);

            if (date != null)
            {
                // Matches the cleaning entry by calendar day on both sides. When several entries
                // share a day the first wins, and when none matches the default value is assigned.
                CleaningScheduleViewModel.SelectedDisplayCleaningSchedule = CleaningScheduleViewModel.CleaningSchedule.FirstOrDefault(x => x.Date.Date == date.Value.Date);
            }
        }

        public ICommand NavigateScheduleCOVisitView
        {
            get
            {
                return new RelayCommand(NavigateScheduleCOVisitViewExecute);
            }
        }
        /// <summary>
        /// Only switches to the circuit visit schedule; there is no date parameter and no
        /// selection.
        /// </summary>
        private void NavigateScheduleCOVisitViewExecute()
        {
            SelectCOVisitScheduleViewExecute(false);
        }

        // MARK: Territories
        public ICommand NavigateTerritoryInformationView
        {
            get
            {
                return new RelayCommand<int?>(NavigateTerritoryInformationViewExecute);
            }
        }
        /// <summary>
        /// Declared async void so it fits the RelayCommand action signature while still awaiting.
        /// The territory sub-view is set before the territories list is shown, and the territory is
        /// selected only after a fixed 500 ms delay. territoryID is not checked, so the default 0
        /// or a null is looked up like any other value, and an ID that matches no territory sets
        /// SelectedTerritory to the default value.
        /// </summary>
        private async void NavigateTerritoryInformationViewExecute(int? territoryID = 0)
        {
            SelectedTerritorySubView = TerritorySubViews.TerritoryInformation;
            SelectTerritoriesListViewExecute();

            // Awaiting Task.Delay yields instead of blocking the caller. The assignment below runs
            // once the 500 ms have passed, on the captured synchronization context when there is
            // one.
            await Task.Delay(500);
            TerritoriesViewModel.SelectedTerritory = NWSDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
        }

        public ICommand NavigateTerritoryAssignmentsView
        {
            get
            {
                return new RelayCommand<int?>(NavigateTerritoryAssignmentsViewExecute);
            }
        }
        /// <summary>
        /// Same switch, wait and select sequence as the information navigation, with the assignment
        /// records sub-view.
        /// </summary>
        private async void NavigateTerritoryAssignmentsViewExecute(int? territoryID = 0)
        {
            SelectedTerritorySubView = TerritorySubViews.TerritoryAssignmentRecords;
            SelectTerritoriesListViewExecute();
            await Task.Delay(500);
            TerritoriesViewModel.SelectedTerritory = NWSDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
        }

        public ICommand NavigateTerritoryAddressesView
        {
            get
            {
                return new RelayCommand<int?>(NavigateTerritoryAddressesViewExecute);
            }
        }
        /// <summary>
        /// Same switch, wait and select sequence again, with the addresses sub-view.
        /// </summary>
        private async void NavigateTerritoryAddressesViewExecute(int? territoryID = 0)
        {
            SelectedTerritorySubView = TerritorySubViews.TerritoryAddresses;
            SelectTerritoriesListViewExecute();

            await Task.Delay(500);
            TerritoriesViewModel.SelectedTerritory = NWSDataObject.TerritoriesList.FirstOrDefault(x => x.ID == territoryID);
        }

        public ICommand NavigateTerritorySettingsView
        {
            get
            {
                return new RelayCommand(NavigateTerritorySettingsViewExecute);
            }
        }
        /// <summary>
        /// Only switches to territory settings; no territory is selected and no delay is used.
        /// </summary>
        private void NavigateTerritorySettingsViewExecute()
        {
            SelectTerritoriesSettingsViewExecute();
        }

        // MARK: Print/Save
        public ICommand NavigatePrint
        {
            get
            {
                return new RelayCommand(NavigatePrintExecute);
            }
        }
        /// <summary>
        /// Opens save and print without presetting anything, so the category index and report type
        /// keep their previous values.
        /// </summary>
        private void NavigatePrintExecute()
        {
            SelectSaveAndPrintViewExecute(false);
        }

        public ICommand NavigatePrintFieldServiceGroups
        {
            get
            {
                return new RelayCommand(NavigatePrintFieldServiceGroupsExecute);
            }
        }
        /// <summary>
        /// Every print preset below follows the same order: open the save-and-print view, set
        /// SelectedReportCategoryIndex, then set SelectedReportType.
        /// </summary>
        private void NavigatePrintFieldServiceGroupsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 0;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.FieldServiceGroups;
        }

        public ICommand NavigatePrintLocalNeeds
        {
            get
            {
                return new RelayCommand(NavigatePrintLocalNeedsExecute);
            }
        }
        /// <summary>
        /// Local needs uses category index 3, the same index the life and ministry schedule preset
        /// uses further down.
        /// </summary>
        private void NavigatePrintLocalNeedsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 3;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.LocalNeeds;
        }

        public ICommand NavigatePrintPublicSpeakers
        {
            get
            {
                return new RelayCommand(NavigatePrintPublicSpeakersExecute);
            }
        }
        /// <summary>
        /// Public speakers share category index 4 with both public talk schedule presets.
        /// </summary>
        private void NavigatePrintPublicSpeakersExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 4;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublicSpeakersList;
        }

        public ICommand NavigatePrintCongregationResponsibilities
        {
            get
            {
                return new RelayCommand(NavigatePrintCongregationResponsibilitiesExecute);
            }
        }
        /// <summary>
        /// Congregation responsibilities share category index 0 with field service groups.
        /// </summary>
        private void NavigatePrintCongregationResponsibilitiesExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 0;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.CongregationResponsibilities;
        }

        public ICommand NavigatePrintTerritoryAssignmentRecords
        {
            get
            {
                return new RelayCommand(NavigatePrintTerritoryAssignmentRecordsExecute);
            }
        }
        /// <summary>
        /// Territory assignment records are reached with category index 7 here, the same index as
        /// territory cards.
        /// </summary>
        private void NavigatePrintTerritoryAssignmentRecordsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 7;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.TerritoryAssignmentRecords;
        }

        public ICommand NavigatePrintTerritoryCard
        {
            get
            {
                return new RelayCommand(NavigatePrintTerritoryCardExecute);
            }
        }
        private void NavigatePrintTerritoryCardExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 7;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.TerritoryCards;
        }

        public ICommand NavigatePrintTerritoryAssignmentRecordsCO
        {
            get
            {
                return new RelayCommand(NavigatePrintTerritoryAssignmentRecordsCOExecute);
            }
        }
        /// <summary>
        /// Uses the same TerritoryAssignmentRecords report type as the preset above but with
        /// category index 9, which is also the index chosen for person contact information.
        /// </summary>
        private void NavigatePrintTerritoryAssignmentRecordsCOExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 9;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.TerritoryAssignmentRecords;
        }

        public ICommand NavigatePrintLiteratureRequests
        {
            get
            {
                return new RelayCommand(NavigatePrintLiteratureRequestsExecute);
            }
        }
        /// <summary>
        /// Literature requests share category index 0 with field service groups, congregation
        /// responsibilities, meeting attendance and the weekly overview.
        /// </summary>
        private void NavigatePrintLiteratureRequestsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 0;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.LiteratureRequests;
        }

        public ICommand NavigatePrintFieldServiceSummary
        {
            get
            {
                return new RelayCommand(NavigatePrintFieldServiceSummaryExecute);
            }
        }
        /// <summary>
        /// Index 1 groups this summary with the missing reports, JWOrg summary and S21 publisher
        /// cards presets.
        /// </summary>
        private void NavigatePrintFieldServiceSummaryExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublishersFieldServiceSummary;
        }

        public ICommand NavigatePrintMissingReports
        {
            get
            {
                return new RelayCommand(NavigatePrintMissingReportsExecute);
            }
        }
        private void NavigatePrintMissingReportsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.MissingReports;
        }

        public ICommand NavigatePrintJWorgSummary
        {
            get
            {
                return new RelayCommand(NavigatePrintJWorgSummaryExecute);
            }
        }
        private void NavigatePrintJWorgSummaryExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.JWOrgSummary;
        }

        public ICommand NavigatePrintPersonInformation
        {
            get
            {
                return new RelayCommand(NavigatePrintPersonInformationExecute);
            }
        }
        /// <summary>
        /// Index 2 is shared by the person information, spiritual, assignment and app persons
        /// presets.
        /// </summary>
        private void NavigatePrintPersonInformationExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 2;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.PersonDetailedInformation;
        }

        public ICommand NavigatePrintPersonSpiritual
        {
            get
            {
                return new RelayCommand(NavigatePrintPersonSpiritualExecute);
            }
        }
        private void NavigatePrintPersonSpiritualExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 2;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.PersonsSpiritualSummary;
        }

        public ICommand NavigatePrintPersonAssign
        {
            get
            {
                return new RelayCommand(NavigatePrintPersonAssignExecute);
            }
        }
        private void NavigatePrintPersonAssignExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 2;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.ApprovedAssignmentsAndDutiesByPerson;
        }

        public ICommand NavigatePrintPersonPublisherRecords
        {
            get
            {
                return new RelayCommand(NavigatePrintPersonPublisherRecordsExecute);
            }
        }
        /// <summary>
        /// Although reached from person records, the publisher cards report is preset with category
        /// index 1, not the index 2 used by the other person presets.
        /// </summary>
        private void NavigatePrintPersonPublisherRecordsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.S21PublisherCards;
        }

        public ICommand NavigatePrintPersonContactInformation
        {
            get
            {
                return new RelayCommand(NavigatePrintPersonContactInformationExecute);
            }
        }
        /// <summary>
        /// Contact information is preset with category index 9, the same index as the second
        /// territory assignment records preset.
        /// </summary>
        private void NavigatePrintPersonContactInformationExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 9;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.PersonContactInformation;
        }

        public ICommand NavigatePrintAppPersons
        {
            get
            {
                return new RelayCommand(NavigatePrintAppPersonsExecute);
            }
        }
        private void NavigatePrintAppPersonsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 2;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.NWPAppPersons;
        }


        public ICommand NavigatePrintMeetingAttendanceRecords
        {
            get
            {
                return new RelayCommand(NavigatePrintMeetingAttendanceRecordsExecute);
            }
        }
        private void NavigatePrintMeetingAttendanceRecordsExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 0;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.S88MeetingAttendanceRecord;
        }

        public ICommand NavigatePrintWeeklyOverview
        {
            get
            {
                return new RelayCommand(NavigatePrintWeeklyOverviewExecute);
            }
        }
        /// <summary>
        /// Besides category and type, this preset also chooses a month, so it is the only print
        /// navigation that changes SelectedMonth.
        /// </summary>
        private void NavigatePrintWeeklyOverviewExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 0;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.WeeklyOverview;
            // Picks the first month entry whose month number equals the current month. The year is
            // not compared, so if the list spans more than one year, the first matching entry in
            // list order wins, and no match gives the default value.
            SaveAndPrintViewModel.SelectedMonth = SaveAndPrintViewModel.MonthsList.FirstOrDefault(x => x.Date.Month == DateTime.Now.Month);
        }

        //Calendar
        public ICommand NavigatePrintCLMSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintCLMScheduleExecute);
            }
        }
        /// <summary>
        /// Calendar presets follow the same three-step order as the report presets above.
        /// </summary>
        private void NavigatePrintCLMScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 3;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.LifeAndMinistrySchedule;
        }

        public ICommand NavigatePrintPublicTalkLocalSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintPublicTalkLocalScheduleExecute);
            }
        }
        private void NavigatePrintPublicTalkLocalScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 4;
            // Both public talk schedules use category index 4 and differ only in the report type.
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublicTalkSchedule;
        }
        public ICommand NavigatePrintPublicTalkOutgoingSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintPublicTalkOutgoingScheduleExecute);
            }
        }
        private void NavigatePrintPublicTalkOutgoingScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 4;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublicTalkAssignments;
        }

        public ICommand NavigatePrintDutiesSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintDutiesScheduleExecute);
            }
        }
        /// <summary>
        /// Duties, cleaning and garden care schedules all use category index 6, while maintenance
        /// uses 8 and field service uses 5.
        /// </summary>
        private void NavigatePrintDutiesScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 6;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.DutiesSchedule;
        }

        public ICommand NavigatePrintCleaningSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintCleaningScheduleExecute);
            }
        }
        private void NavigatePrintCleaningScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 6;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.CleaningSchedule;
        }

        public ICommand NavigatePrintMaintenanceSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintMaintenanceScheduleExecute);
            }
        }
        private void NavigatePrintMaintenanceScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 8;
            // The maintenance calendar is the only preset here with category index 8.
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.MaintenanceCalendar;
        }

        public ICommand NavigatePrintGardenSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintGardenScheduleExecute);
            }
        }
        private void NavigatePrintGardenScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 6;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.GardenCareSchedule;
        }

        public ICommand NavigatePrintFieldServiceSchedule
        {
            get
            {
                return new RelayCommand(NavigatePrintFieldServiceScheduleExecute);
            }
        }
        private void NavigatePrintFieldServiceScheduleExecute()
        {
            SelectSaveAndPrintViewExecute(false);
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 5;
            // Field service schedule is the only preset with category index 5.
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.FieldServiceSchedule;
        }


    }
}
