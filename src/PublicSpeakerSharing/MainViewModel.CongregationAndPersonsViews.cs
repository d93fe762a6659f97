/*
 * Provides the navigation commands for the congregation and persons screens of the main view
 * model, plus the code that keeps the selected language group in step across the schedule-style
 * view models. Each top-level command sets MainHeading, SelectedViewModel and SelectedMainView,
 * and usually records the screen in the recent list. Each sub-tab command swaps the inner view
 * model and stores the tab in an enum property, so the parent command can reopen the last tab. The
 * private Show helpers run the same commands from code. OnViewModelPropertyChanged copies a view
 * model's chosen group into GlobalLanguageGroupID, and UpdateLanguageGroupIndex pushes it back
 * under a guard flag.
 */
using MicroMvvm;
using Microsoft.Win32;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Each read of a command property builds a new RelayCommand; the second lambda is the
        /// can-execute test. Unlike the congregation screens below, this one does not require a
        /// valid congregation ID, only that some screen other than Welcome or Getting Started is
        /// showing. It changes only the inner sharing tab and leaves MainHeading and
        /// SelectedMainView as they are.
        /// </summary>
        public ICommand SelectCongregationSharingSharingProblemsView { get { return new RelayCommand(() => { SelectedCongregationSharingViewModel = CongregationSharingSharingProblemsViewModel; SelectedCongregationSharingView = SharingViews.SharingProblemsView; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel); } }

        /// <summary>
        /// The screen is tracked unless the argument is exactly true, so both null and false record
        /// it. The first-time message opens as a modal dialog owned by the main window and bound to
        /// this view model. SeenInformationBoardMessage is set only after ShowDialog returns, so
        /// the message appears once per settings state and not on later visits.
        /// </summary>
        public ICommand SelectInformationBoardView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.InformationBoard; SelectedMainView = MainViews.CongregationView; if (a != true) TrackRecentScreen(MainHeadingIndex.InformationBoardModule); SelectedViewModel = InformationBoardViewModel; if (!NWSDataObject.Settings.SeenInformationBoardMessage) { new NWS_Desktop.Views.OtherViews.CustomMessageInformationMedium(NWSDataObject.ProgramUI.InformationBoardMessage1, NWSDataObject.ProgramUI.InformationBoardMessage2, NWSDataObject.ProgramUI.InformationBoardMessage3) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); NWSDataObject.Settings.SeenInformationBoardMessage = true; } }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// The can-execute test used here, and by most commands below, also needs
        /// NWSDataObject.Congregation.ID to pass HelperMethods.IsValidCongregationId.
        /// </summary>
        public ICommand SelectCongregationEventsView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.CongregationEvents; SelectedMainView = MainViews.CongregationView; if (a != true) TrackRecentScreen(MainHeadingIndex.CongregationEventsModule); SelectedViewModel = CongregationEventsViewModel; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// The inner tab is picked from SelectedCongregationFieldServiceReportView: Congregation
        /// and JWorg map to their own view models, and any other value falls back to Publishers.
        /// The report month is reset to day 1 of the previous month; in January, AddMonths(-1)
        /// rolls back to December of the year before. If SelectedMonth already equals that date,
        /// Update is called directly; otherwise only SelectedMonth is assigned, so any refresh for
        /// a new month depends on that property's setter.
        /// </summary>
        public ICommand SelectCongregationFieldServiceReportView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.CongregationFieldServiceReportS1; if (SelectedCongregationFieldServiceReportView == ShareAudiences.Congregation) SelectedCongregationFieldServiceReportViewModel = CongregationFieldServiceReportCongregationViewModel; else if (SelectedCongregationFieldServiceReportView == ShareAudiences.JWorg) SelectedCongregationFieldServiceReportViewModel = CongregationFieldServiceReportJWorgViewModel; else SelectedCongregationFieldServiceReportViewModel = CongregationFieldServiceReportPublishersViewModel; if (a != true) TrackRecentScreen(MainHeadingIndex.CongregationFieldServiceReportModule); DateTime lastMonth = DateTime.Today.AddMonths(-1); DateTime lastMonthDT = new DateTime(lastMonth.Year, lastMonth.Month, 1); if (CongregationFieldServiceReportViewModel.SelectedMonth == lastMonthDT) CongregationFieldServiceReportViewModel.Update(); else CongregationFieldServiceReportViewModel.SelectedMonth = lastMonthDT; SelectedViewModel = CongregationFieldServiceReportViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// Refreshes the shared report view model before switching the inner tab, as the JWorg tab
        /// does too; the Publishers tab switches without calling Update.
        /// </summary>
        public ICommand SelectCongregationFieldServiceReportCongregationView { get { return new RelayCommand(() => { CongregationFieldServiceReportViewModel.Update(); SelectedCongregationFieldServiceReportViewModel = CongregationFieldServiceReportCongregationViewModel; SelectedCongregationFieldServiceReportView = ShareAudiences.Congregation; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectCongregationFieldServiceReportJWorgView { get { return new RelayCommand(() => { CongregationFieldServiceReportViewModel.Update(); SelectedCongregationFieldServiceReportViewModel = CongregationFieldServiceReportJWorgViewModel; SelectedCongregationFieldServiceReportView = ShareAudiences.JWorg; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectCongregationFieldServiceReportPublishersView { get { return new RelayCommand(() => { SelectedCongregationFieldServiceReportViewModel = CongregationFieldServiceReportPublishersViewModel; SelectedCongregationFieldServiceReportView = ShareAudiences.Publishers; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// The inner tab is restored from SelectedGroupsAndFamiliesView. FieldServiceGroups calls
        /// RefreshSlots before the tab is shown, OtherGroups has its own view model, and any other
        /// value falls back to Families.
        /// </summary>
        public ICommand SelectGroupsAndFamiliesView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.GroupsAndFamilies; if (a != true) TrackRecentScreen(MainHeadingIndex.GroupsAndFamiliesModule); SelectedViewModel = GroupsAndFamiliesViewModel; SelectedMainView = MainViews.CongregationView; if (SelectedGroupsAndFamiliesView == GroupKinds.FieldServiceGroups) { GroupsAndFamiliesFieldServiceGroupsViewModel.RefreshSlots(); SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesFieldServiceGroupsViewModel; } else if (SelectedGroupsAndFamiliesView == GroupKinds.OtherGroups) SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesOtherGroupsViewModel; else SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesFamiliesViewModel; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// RefreshSlots runs here too, so the field service groups tab is refreshed whether it is
        /// reached from the parent command or from this tab command.
        /// </summary>
        public ICommand SelectFieldServiceGroupsView { get { return new RelayCommand(() => { GroupsAndFamiliesFieldServiceGroupsViewModel.RefreshSlots(); SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesFieldServiceGroupsViewModel; SelectedGroupsAndFamiliesView = GroupKinds.FieldServiceGroups; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectOtherGroupsView { get { return new RelayCommand(() => { SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesOtherGroupsViewModel; SelectedGroupsAndFamiliesView = GroupKinds.OtherGroups; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectFamiliesView { get { return new RelayCommand(() => { SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesFamiliesViewModel; SelectedGroupsAndFamiliesView = GroupKinds.Families; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// Unlike the Persons screen, this screen and the other top-level congregation screens set
        /// SelectedMainView to CongregationView.
        /// </summary>
        public ICommand SelectCircuitsCongregationsAndSpeakersView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.CircuitsCongregationsAndSpeakers; if (a != true) TrackRecentScreen(MainHeadingIndex.CircuitsCongregationsAndSpeakersModule); SelectedViewModel = CircuitsCongregationsAndSpeakersViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// The execute body repeats the loaded and connector checks and returns early when they
        /// fail, so a direct Execute call such as ShowPublicSpeakerSharing leaves the screen
        /// unchanged instead of touching a missing connector. The can-execute test also needs
        /// ExportedForCO to be false; with a null congregation the lifted comparison with false
        /// yields false, so the command stays disabled.
        /// </summary>
        public ICommand SelectPublicSpeakerSharingView { get { return new RelayCommand<bool?>((a) => { if (!LoadedSuccesfully || NWSDataObject?.PublicSpeakerSharingConnector == null) return; MainHeading = NWSDataObject.ProgramUI.PublicSpeakerSharing; if (a != true) TrackRecentScreen(MainHeadingIndex.PublicSpeakerSharingModule); SelectedViewModel = PublicSpeakerSharingViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => LoadedSuccesfully && NWSDataObject?.PublicSpeakerSharingConnector != null && SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && NWSDataObject?.Congregation?.ExportedForCO == false); } }

        public ICommand SelectCongregationMeetingAttendanceView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.MeetingAttendance; if (a != true) TrackRecentScreen(MainHeadingIndex.MeetingAttendanceModule); SelectedViewModel = MeetingAttendanceViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// Literature requests are refreshed on every visit, before the heading changes. The inner
        /// tab is LiteratureRequests when that was the last choice; any other value falls back to
        /// the items list.
        /// </summary>
        public ICommand SelectLiteratureView { get { return new RelayCommand<bool?>((a) => { LiteratureViewModel.RefreshLiteratureRequests(); MainHeading = NWSDataObject.ProgramUI.Literature; if (a != true) TrackRecentScreen(MainHeadingIndex.LiteratureModule); if (SelectedLiteratureView == LiteratureListKinds.LiteratureRequests) SelectedLiteratureViewModel = LiteratureRequestsViewModel; else SelectedLiteratureViewModel = LiteratureItemsViewModel; SelectedViewModel = LiteratureViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectLiteratureRequestsView { get { return new RelayCommand(() => { SelectedLiteratureViewModel = LiteratureRequestsViewModel; SelectedLiteratureView = LiteratureListKinds.LiteratureRequests; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectLiteratureItemsView { get { return new RelayCommand(() => { SelectedLiteratureViewModel = LiteratureItemsViewModel; SelectedLiteratureView = LiteratureListKinds.LiteratureItems; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectCongregationResponsibilitiesView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.CongregationResponsibilities; if (a != true) TrackRecentScreen(MainHeadingIndex.CongregationResponsibilitiesModule); SelectedViewModel = CongregationResponsibilitiesViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// Import/export, data maintenance and backup/restore are also disabled for a sample
        /// congregation. None of these three calls TrackRecentScreen, so the argument of this
        /// command and of backup/restore is ignored.
        /// </summary>
        public ICommand SelectImportExportView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.ImportOrExport; SelectedViewModel = ImportExportViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && !NWSDataObject.Congregation.Sample); } }

        public ICommand SelectDataMaintenanceView { get { return new RelayCommand(() => { MainHeading = NWSDataObject.ProgramUI.DataMaintenance; SelectedViewModel = DataMaintenanceViewModel; SelectedMainView = MainViews.CongregationView; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && !NWSDataObject.Congregation.Sample); } }

        public ICommand SelectBackupRestoreView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.BackupAndRestore; SelectedViewModel = BackupRestoreViewModel; SelectedMainView = MainViews.CongregationView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && !NWSDataObject.Congregation.Sample); } }

        /// <summary>
        /// The inner tab is chosen from SelectedPersonsView, but there is no final else: a value
        /// outside the five listed sections keeps the previous SelectedPersonsViewModel. The loop
        /// walks a ToList copy of PersonsList and clears IsSelected on every person except the
        /// selected one. When SelectedPerson is null, nothing is cleared.
        /// RaisePersonPropertiesChanged then refreshes bindings before the view model is shown.
        /// This is the only command here that switches SelectedMainView to PersonsView.
        /// </summary>
        public ICommand SelectPersonsView { get { return new RelayCommand<bool?>((a) => { MainHeading = NWSDataObject.ProgramUI.Persons; if (a != true) TrackRecentScreen(MainHeadingIndex.PersonsModule); if (SelectedPersonsView == PersonPrintSections.Information) SelectedPersonsViewModel = PersonsInformationViewModel; else if (SelectedPersonsView == PersonPrintSections.Emergency) SelectedPersonsViewModel = PersonsEmergencyViewModel; else if (SelectedPersonsView == PersonPrintSections.Spiritual) SelectedPersonsViewModel = PersonsSpiritualViewModel; else if (SelectedPersonsView == PersonPrintSections.Assign) SelectedPersonsViewModel = PersonsAssignViewModel; else if (SelectedPersonsView == PersonPrintSections.PublisherRecord) SelectedPersonsViewModel = PersonsPublisherRecordViewModel; foreach (Person ps in NWSDataObject.PersonsList.ToList()) if (PersonsViewModel.SelectedPerson != null && PersonsViewModel.SelectedPerson.ID != ps.ID) ps.IsSelected = false; PersonsViewModel.RaisePersonPropertiesChanged(); SelectedViewModel = PersonsViewModel; SelectedMainView = MainViews.PersonsView; }, (a) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        /// <summary>
        /// This and the next four tab commands only swap SelectedPersonsViewModel and store the
        /// section, so a later SelectPersonsView call reopens the same section.
        /// </summary>
        public ICommand SelectPersonsInformationView { get { return new RelayCommand(() => { SelectedPersonsViewModel = PersonsInformationViewModel; SelectedPersonsView = PersonPrintSections.Information; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectPersonsEmergencyView { get { return new RelayCommand(() => { SelectedPersonsViewModel = PersonsEmergencyViewModel; SelectedPersonsView = PersonPrintSections.Emergency; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectPersonsSpiritualView { get { return new RelayCommand(() => { SelectedPersonsViewModel = PersonsSpiritualViewModel; SelectedPersonsView = PersonPrintSections.Spiritual; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectPersonsAssignView { get { return new RelayCommand(() => { SelectedPersonsViewModel = PersonsAssignViewModel; SelectedPersonsView = PersonPrintSections.Assign; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        public ICommand SelectPersonsPublisherRecordView { get { return new RelayCommand(() => { SelectedPersonsViewModel = PersonsPublisherRecordViewModel; SelectedPersonsView = PersonPrintSections.PublisherRecord; }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID)); } }

        // The screens above are opened from code (history, quick steps, other screens) through
        // their commands; the argument is the command's "from history" flag.
        private void ShowCongregationView(bool? a) => SelectCongregationView.Execute(a);
        private void ShowCongregationInformation(bool? a) => SelectCongregationInformationView.Execute(a);
        private void ShowCongregationSharing(bool? a) => SelectCongregationSharingView.Execute(a);
        /// <summary>
        /// Helpers whose commands take no argument pass null to Execute.
        /// </summary>
        private void ShowSharingProblems() => SelectCongregationSharingSharingProblemsView.Execute(null);
        private void ShowInformationBoard(bool? a) => SelectInformationBoardView.Execute(a);
        private void ShowCongregationEvents(bool? a) => SelectCongregationEventsView.Execute(a);
        private void ShowFieldServiceReport(bool? a) => SelectCongregationFieldServiceReportView.Execute(a);
        private void ShowGroupsAndFamilies(bool? a) => SelectGroupsAndFamiliesView.Execute(a);
        private void ShowCircuits(bool? a) => SelectCircuitsCongregationsAndSpeakersView.Execute(a);
        /// <summary>
        /// Goes through the command's own early return, so nothing changes when data has not loaded
        /// or there is no sharing connector.
        /// </summary>
        private void ShowPublicSpeakerSharing(bool? a) => SelectPublicSpeakerSharingView.Execute(a);
        private void ShowMeetingAttendance(bool? a) => SelectCongregationMeetingAttendanceView.Execute(a);
        private void ShowLiterature(bool? a) => SelectLiteratureView.Execute(a);
        private void ShowCongregationResponsibilities(bool? a) => SelectCongregationResponsibilitiesView.Execute(a);
        private void ShowImportExport(bool? a) => SelectImportExportView.Execute(a);
        private void ShowDataMaintenance() => SelectDataMaintenanceView.Execute(null);
        private void ShowBackupRestore(bool? a) => SelectBackupRestoreView.Execute(a);
        private void ShowPersons(bool? a) => SelectPersonsView.Execute(a);
        private void ShowPersonsInformation() => SelectPersonsInformationView.Execute(null);
        private void ShowPersonsEmergency() => SelectPersonsEmergencyView.Execute(null);
        private void ShowPersonsSpiritual() => SelectPersonsSpiritualView.Execute(null);
        private void ShowPersonsAssign() => SelectPersonsAssignView.Execute(null);
        /// <summary>
        /// Unlike the helpers above, this one does not run a command; it calls ShowEmail with
        /// false.
        /// </summary>
        private void ShowEmailView() => ShowEmail(false);

        /// <summary>
        /// Event when the SelectedLanguageGroup of a view model changes
        /// </summary>
        private void OnViewModelPropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Events raised while UpdateLanguageGroupIndex is writing an index are skipped, so
            // pushing the global group into a view model is not copied back into
            // GlobalLanguageGroupID. Changes to any other property are ignored as well.
            if (ignoreSelectedLanguageGroupIndexChanged || e.PropertyName != nameof(PublicTalksLocalViewModel.SelectedLanguageGroup)) return;
            // Only the view model on screen may change the global group. The one exception is
            // PublicTalksLocalViewModel, which also counts while the combined public talks view is
            // selected, since it is shown inside that view.
            if (s != SelectedViewModel) if ((s != PublicTalksLocalViewModel || SelectedViewModel != PublicTalksCombinedViewModel)) return;
            // Any sender other than the schedule, CLM and local public talks view models is read
            // as COVisitScheduleViewModel.
            OtherGroup languageGroup = s == ScheduleViewModel ? ScheduleViewModel.SelectedLanguageGroup : s == CLMViewModel ? CLMViewModel.SelectedLanguageGroup : s == PublicTalksLocalViewModel ? PublicTalksLocalViewModel.SelectedLanguageGroup : COVisitScheduleViewModel.SelectedLanguageGroup;
            // A null group leaves GlobalLanguageGroupID unchanged.
            if (languageGroup != null) GlobalLanguageGroupID = languageGroup.ID;
        }

        /// <summary>
        /// Sets the Language Group for all ViewModels that have selected language groups.
        /// </summary>
        private void UpdateLanguageGroupIndex(object viewModel)
        {
            // Each view model draws its index from its own list: all groups for the schedule,
            // midweek groups for CLM, weekend groups for local public talks, and groups for any
            // meeting for every other view model. The index is only meaningful within that list.
            List<OtherGroup> languageGroups = (viewModel == ScheduleViewModel ? NWSDataObject.LanguageGroupsAll : viewModel == CLMViewModel ? NWSDataObject.LanguageGroupsMidweekMeeting : viewModel == PublicTalksLocalViewModel ? NWSDataObject.LanguageGroupsWeekendMeeting : NWSDataObject.LanguageGroupsAnyMeeting);
            // FindIndex returns -1 when no group matches IsOtherGroupSelected, which includes an
            // empty list.
            int index = languageGroups.FindIndex(IsOtherGroupSelected);
            // Raising the flag before any index is written makes OnViewModelPropertyChanged ignore
            // the change events these assignments cause.
            ignoreSelectedLanguageGroupIndexChanged = true;
            try
            {
                // Math.Max clamps a missing match to the first entry: an index of -1 becomes 0,
                // while a match at 2 stays 2. The same clamp applies in each branch, and any view
                // model not named falls through to COVisitScheduleViewModel, matching the list
                // choice above.
                if (viewModel == ScheduleViewModel) ScheduleViewModel.SelectedLanguageGroupIndex = Math.Max(0, index);
                else if (viewModel == CLMViewModel) CLMViewModel.SelectedLanguageGroupIndex = Math.Max(0, index);
                else if (viewModel == PublicTalksLocalViewModel) PublicTalksLocalViewModel.SelectedLanguageGroupIndex = Math.Max(0, index);
                else COVisitScheduleViewModel.SelectedLanguageGroupIndex = Math.Max(0, index);
            }
            finally { ignoreSelectedLanguageGroupIndexChanged = false; }
        }
    }
}
