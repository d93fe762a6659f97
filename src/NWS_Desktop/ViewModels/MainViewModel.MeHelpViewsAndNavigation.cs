/*
 * Switches the main window between the Me, Printing and Help areas and forwards shortcut commands
 * to the selectors for other areas. Most commands pair a can-execute guard with an execute method
 * that sets MainHeading from NWSDataObject.ProgramUI, records the destination in the navigation
 * history unless the call comes from the navigation buttons, and then sets SelectedViewModel and
 * SelectedMainView. The guards read SelectedViewModel, so whether a command is enabled depends on
 * the view that is showing now. Tips are cycled in place on NWSDataObject, and the Navigate
 * commands call Execute methods directly.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Managers;
using NWS_Desktop.Models;
using NWS_Desktop.UI;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.Absent;
using NWS_Desktop.ViewModels.Assignments;
using NWS_Desktop.ViewModels.Assignments.Circuits;
using NWS_Desktop.ViewModels.Congregations;
using NWS_Desktop.ViewModels.Congregations.FieldServiceReports;
using NWS_Desktop.ViewModels.CoWorkers;
using NWS_Desktop.ViewModels.GroupsAndFamilies;
using NWS_Desktop.ViewModels.HelpAndUpdates;
using NWS_Desktop.ViewModels.HelpAndUpdates.Help;
using NWS_Desktop.ViewModels.LocalPublicSpeakersSharing;
using NWS_Desktop.ViewModels.Me;
using NWS_Desktop.ViewModels.Printing;
using NWS_Desktop.ViewModels.ProgramAlerts;
using NWS_Desktop.ViewModels.Reminders;
using NWS_Desktop.ViewModels.Responsibilities;
using NWS_Desktop.ViewModels.SubWindows;
using NWS_Desktop.ViewModels.WelcomeOnboarding;
using NWS_Desktop.Views;
using NWS_Desktop.Windows.Subwindows;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

using Window = System.Windows.Window;

namespace NWS_Desktop.ViewModels
{
    internal partial class MainViewModel : ObservableObject
    {
        #region Me Commands

        /// <summary>
        /// Each read of the property builds a new RelayCommand. The bool? parameter is true only
        /// when the back and forward navigation buttons trigger the command.
        /// </summary>
        public ICommand SelectMeView { get => new RelayCommand<bool?>(SelectMeViewExecute, CanSelectMeViewExecute); }

        /// <summary>
        /// Enabled only after a view model is showing and the Welcome and Getting Started screens
        /// are left, and only when the congregation ID passes IsCongregationIDValid. A null
        /// NWSDataObject or Congregation passes a null ID to that check.
        /// </summary>
        private bool CanSelectMeViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        private void SelectMeViewExecute(bool? fromNavigationButtons = false)
        {
            // SetMe runs before the heading is built, so Me.DisplayName is read from the refreshed
            // state.
            MeViewModel.SetMe();

            // Null and false both record history. Only true skips it, which stops a back or
            // forward step from pushing a new history entry.
            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.MeView);

            MainHeading = NWSDataObject.ProgramUI.Me;

            // A blank or whitespace display name, or a null Me, leaves the heading as just the Me
            // caption. Otherwise the name is added in parentheses after it.
            if (!string.IsNullOrWhiteSpace(MeViewModel.Me?.DisplayName))
                MainHeading += $" ({MeViewModel.Me.DisplayName})";

            SelectedViewModel = MeViewModel;
            SelectedMainView = MainViews.MeView;
        }

        public ICommand SelectTasksView { get => new RelayCommand<bool?>(SelectTasksViewExecute, CanSelectTasksViewExecute); }

        /// <summary>
        /// Besides the usual guard, ExportedForCO must be exactly false. If Congregation is null,
        /// the lifted comparison null == false is false, so the command stays disabled.
        /// </summary>
        private bool CanSelectTasksViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID)
                && NWSDataObject?.Congregation?.ExportedForCO == false;
        }

        private void SelectTasksViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject?.ProgramUI?.Tasks;
            // Tasks reuse the Me main view and record their own MeTasksView history entry.
            SelectedMainView = MainViews.MeView;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.MeTasksView);

            SelectedViewModel = TasksViewModel;

            // Reopens whichever Tasks sub-view was last chosen. UserTasksView picks the user
            // tasks, and every other value, including the default, falls through to the automatic
            // tasks.
            switch (SelectedTasksView)
            {
                case TasksViews.UserTasksView:
                    SelectTasksUserViewExecute();
                    break;

                case TasksViews.AutomaticTasksView:
                default:
                    SelectTasksAutomaticViewExecute();
                    break;
            }
        }

        public ICommand SelectTasksUserView { get => new RelayCommand(SelectTasksUserViewExecute, CanSelectTasksUserViewExecute); }

        private bool CanSelectTasksUserViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        /// <summary>
        /// Only the inner Tasks selection changes here. MainHeading, SelectedViewModel and the
        /// history are left alone, so this method relies on SelectTasksViewExecute having shown the
        /// Tasks area first.
        /// </summary>
        private void SelectTasksUserViewExecute()
        {
            SelectedTasksViewModel = TasksUserViewModel;
            SelectedTasksView = TasksViews.UserTasksView;
        }

        public ICommand SelectTasksAutomaticView { get => new RelayCommand(SelectTasksAutomaticViewExecute, CanSelectTasksAutomaticViewExecute); }

        /// <summary>
        /// Same guard as the Me view, without the ExportedForCO check that gates the Tasks area
        /// itself.
        /// </summary>
        private bool CanSelectTasksAutomaticViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        private void SelectTasksAutomaticViewExecute()
        {
            SelectedTasksViewModel = TasksAutomaticViewModel;
            SelectedTasksView = TasksViews.AutomaticTasksView;
        }

        public ICommand SelectRegistrationView { get => new RelayCommand<bool?>(SelectRegistrationViewExecute, CanSelectRegistrationViewExecute); }

        /// <summary>
        /// Like Tasks, the license view is also disabled when ExportedForCO is not false.
        /// </summary>
        private bool CanSelectRegistrationViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID)
                && NWSDataObject?.Congregation?.ExportedForCO == false;
        }

        private void SelectRegistrationViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.License;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.MeRegistrationView);

            // SetLimitedFinancialMeans runs on every visit, before the registration view model
            // becomes the selected one.
            RegistrationViewModel.SetLimitedFinancialMeans();
            SelectedViewModel = RegistrationViewModel;
            SelectedMainView = MainViews.MeView;
        }

        public ICommand SelectMeViewAlertsView { get => new RelayCommand<bool?>(SelectMeViewAlertsViewExecute, CanSelectMeViewAlertsViewExecute); }

        private bool CanSelectMeViewAlertsViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        private void SelectMeViewAlertsViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.MeViewAlerts;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.MeViewAlertsView);

            SelectedViewModel = MeViewAlertsViewModel;
            SelectedMainView = MainViews.MeView;
        }

        public ICommand SelectSettingsView { get => new RelayCommand<bool?>(SelectSettingsViewExecute, CanSelectSettingsViewExecute); }

        private bool CanSelectSettingsViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        private void SelectSettingsViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Settings;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.MeSettingsView);

            SelectedViewModel = SettingsViewModel;
            SelectedMainView = MainViews.MeView;
        }

        public ICommand SelectUpdatesView { get => new RelayCommand<bool?>(SelectUpdatesViewExecute, CanSelectUpdatesViewExecute); }

        /// <summary>
        /// Unlike the other Me selectors, Updates does not need a valid congregation ID. It only
        /// requires that the Welcome and Getting Started screens are not showing.
        /// </summary>
        private bool CanSelectUpdatesViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }

        private void SelectUpdatesViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Updates;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.MeUpdatesView);

            SelectedViewModel = UpdatesViewModel;
            SelectedMainView = MainViews.MeView;
        }

        #endregion Me Commands

        #region Printing Commands

        public ICommand SelectPrintingView { get => new RelayCommand(SelectPrintingViewExecute, CanSelectPrintingViewExecute); }

        /// <summary>
        /// This guard compares the ID against a literal instead of calling IsCongregationIDValid. A
        /// null Congregation gives a null ID, which differs from the literal, so it passes this
        /// part.
        /// </summary>
        private bool CanSelectPrintingViewExecute()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && NWSDataObject?.Congregation?.ID != "";
        }

        /// <summary>
        /// Takes no parameter and never calls UpdateNavigationHistory. It reloads the chart data on
        /// each visit before the view model is shown.
        /// </summary>
        private void SelectPrintingViewExecute()
        {
            MainHeading = NWSDataObject.ProgramUI.Printing;
            PrintingViewModel.LoadChartData();
            SelectedViewModel = PrintingViewModel;
            SelectedMainView = MainViews.PrintingView;
        }

        public ICommand SelectSaveAndPrintView { get => new RelayCommand<bool?>(SelectSaveAndPrintViewExecute, CanSelectSaveAndPrintViewExecute); }

        private bool CanSelectSaveAndPrintViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && NWSDataObject?.Congregation?.ID != "";
        }

        private void SelectSaveAndPrintViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.SavePrintAndEmailReports;

            // Save and print is recorded under AllViews.PrintingView, not a view value of its own.
            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.PrintingView);

            SelectedViewModel = SaveAndPrintViewModel;
            SelectedMainView = MainViews.PrintingView;
        }

        public ICommand SelectEmailView { get => new RelayCommand<bool?>(SelectEmailViewExecute, CanSelectEmailViewExecute); }

        /// <summary>
        /// The email view is gated on ExportedForCO being false, unlike the Save and Print view in
        /// the same group.
        /// </summary>
        private bool CanSelectEmailViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID)
                && NWSDataObject?.Congregation?.ExportedForCO == false;
        }

        private void SelectEmailViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Email;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.EmailView);

            SelectedViewModel = EmailViewModel;
            SelectedMainView = MainViews.PrintingView;
        }

        #endregion Printing Commands

        #region Help Commands

        public ICommand SelectHelpView { get => new RelayCommand<bool?>(SelectHelpViewExecute, CanSelectHelpViewExecute); }

        private bool CanSelectHelpViewExecute(bool? fromNavigationButtons = false)
        {
            // The Help guards exclude only the Welcome screen, so Help stays reachable during
            // Getting Started and without a valid congregation ID.
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }

        private void SelectHelpViewExecute(bool? fromNavigationButtons = false)
        {
            // Every Help sub-view shares the single Help heading and the HelpView main view. Only
            // the view model and the history entry differ.
            MainHeading = NWSDataObject.ProgramUI.Help;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.HelpView);

            SelectedViewModel = HelpViewModel;
            SelectedMainView = MainViews.HelpView;
        }

        public ICommand SelectHelpRequestPersonalView { get => new RelayCommand<bool?>(SelectHelpRequestPersonalViewExecute, CanSelectHelpRequestPersonalViewExecute); }

        private bool CanSelectHelpRequestPersonalViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }

        private void SelectHelpRequestPersonalViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.HelpRequestPersonalView);

            // NoVolunteersFound is cleared on every visit, before the view model is shown.
            HelpRequestPersonalViewModel.NoVolunteersFound = false;
            SelectedViewModel = HelpRequestPersonalViewModel;
            SelectedMainView = MainViews.HelpView;
        }

        public ICommand SelectHelpOfferPersonalView { get => new RelayCommand<bool?>(SelectHelpOfferPersonalViewExecute, CanSelectHelpOfferPersonalViewExecute); }

        private bool CanSelectHelpOfferPersonalViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }

        private void SelectHelpOfferPersonalViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.HelpOfferPersonalView);

            SelectedViewModel = HelpOfferPersonalViewModel;
            SelectedMainView = MainViews.HelpView;
        }

        public ICommand SelectHelpVideosView { get => new RelayCommand<bool?>(SelectHelpVideosViewExecute, CanSelectHelpVideosViewExecute); }

        private bool CanSelectHelpVideosViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }

        private void SelectHelpVideosViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.HelpVideosView);

            SelectedViewModel = HelpVideosViewModel;
            SelectedMainView = MainViews.HelpView;
        }

        public ICommand SelectHelpTestimonialsView { get => new RelayCommand<bool?>(SelectHelpTestimonialsViewExecute, CanSelectHelpTestimonialsViewExecute); }

        private bool CanSelectHelpTestimonialsViewExecute(bool? fromNavigationButtons = false)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }

        private void SelectHelpTestimonialsViewExecute(bool? fromNavigationButtons = false)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;

            if (fromNavigationButtons != true)
                UpdateNavigationHistory(AllViews.HelpTestimonialsView);

            // StartLoading is called on every visit, before the testimonials view model becomes
            // selected.
            HelpTestimonialsViewModel.StartLoading();
            SelectedViewModel = HelpTestimonialsViewModel;
            SelectedMainView = MainViews.HelpView;
        }

        /// <summary>
        /// Has no can-execute predicate, so the command is always enabled.
        /// </summary>
        public ICommand NavigatePreviousTip { get => new RelayCommand(NavigatePreviousTipExecute); }

        private void NavigatePreviousTipExecute()
        {
            // Finds where the selected tip sits in the list and steps back one, wrapping at the
            // start. With 5 tips, index 0 moves to 4 and index 3 moves to 2.
            int currentTipIndex = NWSDataObject.Tips.IndexOf(NWSDataObject.SelectedTip);

            if (currentTipIndex == 0)
            {
                currentTipIndex = NWSDataObject.Tips.Count - 1;
            }
            else
            {
                currentTipIndex--;
            }

            NWSDataObject.SelectedTip = NWSDataObject.Tips.ElementAt(currentTipIndex);
        }

        public ICommand NavigateNextTip { get => new RelayCommand(NavigateNextTipExecute); }

        private void NavigateNextTipExecute()
        {
            int currentTipIndex = NWSDataObject.Tips.IndexOf(NWSDataObject.SelectedTip);

            // Steps forward one and wraps at the end. With 5 tips, index 4 moves to 0. If
            // SelectedTip is not in the list, IndexOf gives -1 and the increment lands on the
            // first tip.
            if (currentTipIndex == NWSDataObject.Tips.Count - 1)
            {
                currentTipIndex = 0;
            }
            else
            {
                currentTipIndex++;
            }

            NWSDataObject.SelectedTip = NWSDataObject.Tips.ElementAt(currentTipIndex);
        }

        /// <summary>
        /// The Navigate commands have no can-execute predicate. They call the target Execute method
        /// directly, so that target's own guard is not checked through this command.
        /// </summary>
        public ICommand NavigateCongregationView { get => new RelayCommand(NavigateCongregationViewExecute); }

        private void NavigateCongregationViewExecute()
        {
            SelectCongregationInformationViewExecute();
        }

        public ICommand NavigateCongregationSharing { get => new RelayCommand(NavigateCongregationSharingExecute); }

        private void NavigateCongregationSharingExecute()
        {
            SelectCongregationSharingViewExecute();
        }

        public ICommand NavigateCongregationEvents { get => new RelayCommand(NavigateCongregationEventsExecute); }

        private void NavigateCongregationEventsExecute()
        {
            SelectCongregationEventsViewExecute();
        }

        public ICommand NavigateCongregationFieldServiceReportsView { get => new RelayCommand<DateTime?>(NavigateCongregationFieldServiceReportsViewExecute); }

        /// <summary>
        /// The date arrives as the command parameter. It stays null when no parameter is bound.
        /// </summary>
        private void NavigateCongregationFieldServiceReportsViewExecute(DateTime? date = null)
        {
            // The Publishers sub-view is chosen before the area is selected, so the selector opens
            // that sub-view.
            SelectedCongregationFieldServiceReportView = CongregationFieldServiceReportViews.Publishers;

            SelectCongregationFieldServiceReportViewExecute();

            // The month is applied after the view is selected. Date drops the time of day, so
            // 15:30 on a day becomes midnight of that day.
            if (date != null) CongregationFieldServiceReportViewModel.SelectedMonth = date.Value.Date;
        }

        public ICommand NavigateCongregationFieldServiceReportsMissingView { get => new RelayCommand<DateTime?>(NavigateCongregationFieldServiceReportsMissingViewExecute); }

        private void NavigateCongregationFieldServiceReportsMissingViewExecute(DateTime? date = null)
        {
            SelectedCongregationFieldServiceReportView = CongregationFieldServiceReportViews.Publishers;

            SelectCongregationFieldServiceReportViewExecute();

            if (date != null) CongregationFieldServiceReportViewModel.SelectedMonth = date.Value.Date;

            // The group and filter indexes are set last, after the month, on the publishers view
            // model.
            CongregationFieldServiceReportPublishersViewModel.SelectedFieldServiceGroupIndex = 0;
            CongregationFieldServiceReportPublishersViewModel.SelectedFilterIndex = 1;
        }

        /// <summary>
        /// NavigateCircuitsView and NavigatePublicSpeakersView both end up in the same circuits,
        /// congregations and speakers view.
        /// </summary>
        public ICommand NavigateCircuitsView { get => new RelayCommand(NavigateCircuitsViewExecute); }

        private void NavigateCircuitsViewExecute()
        {
            SelectCircuitsCongregationsAndSpeakersViewExecute();
        }

        public ICommand NavigatePublicSpeakersView { get => new RelayCommand(NavigatePublicSpeakersViewExecute); }

        private void NavigatePublicSpeakersViewExecute()
        {
            SelectCircuitsCongregationsAndSpeakersViewExecute();
        }

        public ICommand SetSelectedCongregationAndPublicSpeaker { get => new RelayCommand<DateTime?>(SetSelectedCongregationAndPublicSpeakerExecute); }

        /// <summary>
        /// Only presets selections and does not change the visible view. A null date, or no local
        /// public talk on that calendar day, leaves both selections untouched.
        /// </summary>
        private void SetSelectedCongregationAndPublicSpeakerExecute(DateTime? date = null)
        {
            if (date != null)
            {
                // Matches on Date.Date, so the time of day on either side is ignored. When several
                // local public talks fall on one day, the first in the list wins.
                Assignment existingPublicSpeakerAssignment = NWSDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Value.Date && x.Type == AssignmentTypes.LocalPublicTalk);

                if (existingPublicSpeakerAssignment != null)
                {
                    NWSDataObject.SelectedPublicSpeakerCongregation = NWSDataObject.PublicSpeakerCongregationsWithSelf.FirstOrDefault(x => x.ID == existingPublicSpeakerAssignment.PublicSpeakerCongregationID);

                    // A talk given by the home congregation is looked up among PersonsListHere.
                    // Every other case, including a congregation ID with no match in
                    // PublicSpeakerCongregationsWithSelf, is looked up in PublicSpeakersList.
                    // Either lookup can set the speaker to null when the ID has no match.
                    if (NWSDataObject.SelectedPublicSpeakerCongregation != null && NWSDataObject.SelectedPublicSpeakerCongregation.ID == NWSDataObject.Congregation.ID)
                    {
                        CircuitsCongregationsAndSpeakersViewModel.SelectedPublicSpeaker = NWSDataObject.PersonsListHere.FirstOrDefault(x => x.ID == existingPublicSpeakerAssignment.SpeakerID);
                    }
                    else
                    {
                        CircuitsCongregationsAndSpeakersViewModel.SelectedPublicSpeaker = NWSDataObject.PublicSpeakersList.FirstOrDefault(x => x.ID == existingPublicSpeakerAssignment.SpeakerID);
                    }
                }
            }
        }

        public ICommand NavigatePublicSpeakerSharingView { get => new RelayCommand(NavigatePublicSpeakerSharingViewExecute); }

        private void NavigatePublicSpeakerSharingViewExecute()
        {
            SelectPublicSpeakerSharingViewExecute();
        }

        /// <summary>
        /// The int? parameter comes from the command binding. A null value compares unequal to
        /// every group ID in the lambda.
        /// </summary>
        public ICommand NavigateFieldServiceGroupsView { get => new RelayCommand<int?>(NavigateFieldServiceGroupsViewExecute); }

        private void NavigateFieldServiceGroupsViewExecute(int? groupID = 0)
        {
            // Each groups and families shortcut sets the sub-view enum first, so
            // SelectGroupsAndFamiliesViewExecute opens the wanted tab.
            SelectedGroupsAndFamiliesView = GroupsAndFamiliesViews.FieldServiceGroups;
            SelectGroupsAndFamiliesViewExecute();
            NWSDataObject.FieldServiceGroupsListWithUnassigned.FindIndex(x => x.ID == groupID);
        }

        public ICommand NavigateFamiliesView { get => new RelayCommand<int?>(NavigateFamiliesViewExecute); }

        /// <summary>
        /// The personID parameter is accepted from the binding and is not read in the method body.
        /// </summary>
        private void NavigateFamiliesViewExecute(int? personID = 0)
        {
            SelectedGroupsAndFamiliesView = GroupsAndFamiliesViews.Families;
            SelectGroupsAndFamiliesViewExecute();
        }

        public ICommand NavigateOtherGroupsView { get => new RelayCommand(NavigateOtherGroupsViewExecute); }

        private void NavigateOtherGroupsViewExecute()
        {
            SelectedGroupsAndFamiliesView = GroupsAndFamiliesViews.OtherGroups;
            SelectGroupsAndFamiliesViewExecute();
        }

        public ICommand NavigateCongregationResponsibilitiesView { get => new RelayCommand(NavigateCongregationResponsibilitiesViewExecute); }

        /// <summary>
        /// Forwards straight to the responsibilities selector with its default arguments.
        /// </summary>
        private void NavigateCongregationResponsibilitiesViewExecute()
        {
            SelectCongregationResponsibilitiesViewExecute();
        }

        public ICommand NavigateLiteratureView { get => new RelayCommand(NavigateLiteratureViewExecute); }

        /// <summary>
        /// Forwards straight to the literature selector, the same way as the other Navigate
        /// shortcuts.
        /// </summary>
        private void NavigateLiteratureViewExecute()
        {
            SelectLiteratureViewExecute();
        }

        #endregion Help Commands
    }
}
