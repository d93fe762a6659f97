/*
 * Defines the main view model's navigation commands. Each Select… command pairs a guard with a
 * Show… method. The method sets MainHeading from NWSDataObject.ProgramUI, swaps SelectedViewModel
 * to a child view model and picks the SelectedMainView layout. Most guards require a selected view
 * model that is neither the welcome nor the getting-started one, and many also need a valid
 * congregation ID or ExportedForCO equal to false. Commands with a bool? parameter record the
 * screen through TrackRecentScreen unless passed true. The Navigate… commands open other screens,
 * then select a month, group, tip, person or speaker inside them.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using MicroMvvm;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// A command property written with =&gt; builds a new RelayCommand on every read, so each
        /// binding or caller gets its own instance carrying this guard.
        /// </summary>
        public ICommand SelectAppPersonsView => new RelayCommand(ShowAppPersons, () =>
        {
            // This is the guard repeated throughout the file. A view model must already be
            // selected, and it must be neither the welcome nor the getting-started view model, so
            // these screens cannot open from either of those two.
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        });
        private void ShowAppPersons()
        {
            // Persons, settings and logs all use the AppView layout.
            MainHeading = NWSDataObject.ProgramUI.NWPAppPersons;
            SelectedViewModel = AppPersonsViewModel;
            SelectedMainView = MainViews.AppView;
        }
        public ICommand SelectAppSettingsView => new RelayCommand(ShowAppSettings, CanShowAppSettings);
        private bool CanShowAppSettings()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        private void ShowAppSettings()
        {
            // The flag is cleared on every visit before the settings view model is selected, so
            // each visit starts with FeaturesUpdated false.
            AppSettingsViewModel.FeaturesUpdated = false;

            MainHeading = NWSDataObject.ProgramUI.NWPAppSettings;
            SelectedViewModel = AppSettingsViewModel;
            SelectedMainView = MainViews.AppView;
        }
        public ICommand SelectAppLogsView => new RelayCommand(ShowAppLogs, CanShowAppLogs);
        private bool CanShowAppLogs()
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel;
        }
        private void ShowAppLogs()
        {
            MainHeading = NWSDataObject.ProgramUI.NWPAppLogs;
            SelectedViewModel = AppLogsViewModel;
            SelectedMainView = MainViews.AppView;
        }
        /// <summary>
        /// For every RelayCommand&lt;bool?&gt; here, a parameter of true skips recording the screen
        /// in the recent list, while null or false records it.
        /// </summary>
        public ICommand SelectMeView => new RelayCommand<bool?>(ShowMe, CanShowMe);
        private bool CanShowMe(bool? a)
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                // The ID check runs only after the view check passes.
                // NWSDataObject?.Congregation?.ID yields null when either object is missing, and
                // IsValidCongregationId then decides on that null.
                if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    return true;
                }
            }
            return false;
        }
        private void ShowMe(bool? a)
        {
            // MeViewModel.RefreshDisplay runs before the heading and view change, so it runs even when the
            // heading ends up without a person name.
            MeViewModel.RefreshDisplay();

            // a != true is true for both null and false, so executing the command with no
            // parameter still tracks the screen.
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.MeView);
            }

            MainHeading = NWSDataObject.ProgramUI.Me;
            if (NWSDataObject.MyPerson != null)
            {
                // For example, heading text H and display name X give the heading HⓘXⓘ. With no
                // MyPerson, the heading stays the plain ProgramUI.Me text.
                MainHeading += "ⓘ" + NWSDataObject.MyPerson.DisplayName + "ⓘ";
            }

            SelectedViewModel = MeViewModel;
            SelectedMainView = MainViews.MeView;
        }
        public ICommand SelectTasksView => new RelayCommand<bool?>(ShowTasks, CanShowTasks);
        private bool CanShowTasks(bool? a)
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    // ExportedForCO must compare equal to false. A null value, including one
                    // caused by a missing congregation, makes the comparison false and keeps the
                    // tasks screen closed.
                    if (NWSDataObject?.Congregation?.ExportedForCO == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private void ShowTasks(bool? a)
        {
            // This heading uses null-conditional access, so a missing NWSDataObject or ProgramUI
            // gives a null heading instead of throwing at this line.
            MainHeading = NWSDataObject?.ProgramUI?.Tasks;
            // The layout is set before the view model. The tasks tab is chosen only after
            // TasksViewModel is selected.
            SelectedMainView = MainViews.MeView;

            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.TasksView);
            }

            SelectedViewModel = TasksViewModel;

            // The tab remembered in SelectedTasksView is restored. UserTasksView reopens user
            // tasks, and any other value falls back to the automatic list.
            if (SelectedTasksView == TaskListViews.UserTasksView)
            {
                ShowTasksUser();
            }
            else
            {
                ShowTasksAutomatic();
            }
        }
        public ICommand SelectTasksUserView => new RelayCommand(ShowTasksUser, CanShowTasksUser);
        private bool CanShowTasksUser()
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    return true;
                }
            }
            return false;
        }
        private void ShowTasksUser()
        {
            // Sets both the tab's view model and the remembered tab value that ShowTasks reads on
            // the next visit.
            SelectedTasksViewModel = TasksUserViewModel;
            SelectedTasksView = TaskListViews.UserTasksView;
        }
        public ICommand SelectTasksAutomaticView => new RelayCommand(ShowTasksAutomatic, () =>
        {
            // Same conditions as CanShowTasksUser, written as one expression. Neither tasks tab
            // guard checks ExportedForCO, unlike CanShowTasks.
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID);
        });
        private void ShowTasksAutomatic()
        {
            SelectedTasksViewModel = TasksAutomaticViewModel;
            SelectedTasksView = TaskListViews.AutomaticTasksView;
        }
        public ICommand SelectRegistrationView => new RelayCommand<bool?>(ShowRegistration, CanShowRegistration);
        private bool CanShowRegistration(bool? a)
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    if (NWSDataObject?.Congregation?.ExportedForCO == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private void ShowRegistration(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.License;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.RegistrationView);
            }
            // Eligibility is initialized on every visit, before the registration view model is
            // selected.
            RegistrationViewModel.InitializeFinancialMeansEligibility();
            SelectedViewModel = RegistrationViewModel;
            SelectedMainView = MainViews.MeView;
        }
        public ICommand SelectMeViewAlertsView => new RelayCommand<bool?>(ShowMeViewAlerts, CanShowMeViewAlerts);
        private bool CanShowMeViewAlerts(bool? a)
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    return true;
                }
            }
            return false;
        }
        private void ShowMeViewAlerts(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.MeViewAlerts;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.MeViewAlertsView);
            }
            SelectedViewModel = MeViewAlertsViewModel;
            SelectedMainView = MainViews.MeView;
        }
        public ICommand SelectSettingsView => new RelayCommand<bool?>(ShowSettings, CanShowSettings);
        private bool CanShowSettings(bool? a)
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    return true;
                }
            }
            return false;
        }
        private void ShowSettings(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Settings;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.SettingsView);
            }
            SelectedViewModel = SettingsViewModel;
            SelectedMainView = MainViews.MeView;
        }
        public ICommand SelectUpdatesView => new RelayCommand<bool?>(ShowUpdates, CanShowUpdates);
        private bool CanShowUpdates(bool? a)
        {
            // Updates only needs some view model to be selected, so it also opens from the welcome
            // and getting-started screens.
            return SelectedViewModel != null;
        }
        private void ShowUpdates(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Updates;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.UpdateView);
            }
            SelectedViewModel = UpdatesViewModel;
            SelectedMainView = MainViews.MeView;
        }
        public ICommand SelectPrintingView => new RelayCommand(ShowPrinting, () =>
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                // This guard rejects only an ID equal to the empty string. A missing
                // NWSDataObject, congregation or ID yields null, which does not equal
                // string.Empty, so the guard passes.
                if (NWSDataObject?.Congregation?.ID != string.Empty)
                {
                    return true;
                }
            }
            return false;
        });
        private void ShowPrinting()
        {
            MainHeading = NWSDataObject.ProgramUI.Printing;
            // Charts are rebuilt on every visit, before the view model switches. This command
            // takes no parameter and never calls TrackRecentScreen.
            PrintingViewModel.RebuildCharts();
            SelectedViewModel = PrintingViewModel;
            SelectedMainView = MainViews.PrintingView;
        }
        public ICommand SelectSaveAndPrintView => new RelayCommand<bool?>(ShowSaveAndPrint, CanShowSaveAndPrint);
        private bool CanShowSaveAndPrint(bool? a)
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                if (NWSDataObject?.Congregation?.ID != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }
        private void ShowSaveAndPrint(bool? a)
        {
            // Save-and-print and email share the PrintingView layout with the printing screen.
            MainHeading = NWSDataObject.ProgramUI.SavePrintAndEmailReports;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.SaveAndPrint);
            }
            SelectedViewModel = SaveAndPrintViewModel;
            SelectedMainView = MainViews.PrintingView;
        }
        public ICommand SelectEmailView => new RelayCommand<bool?>(ShowEmail, CanShowEmail);
        private bool CanShowEmail(bool? a)
        {
            if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
            {
                if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    if (NWSDataObject?.Congregation?.ExportedForCO == false)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        private void ShowEmail(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Email;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.EmailView);
            }
            SelectedViewModel = EmailViewModel;
            SelectedMainView = MainViews.PrintingView;
        }
        public ICommand SelectHelpView => new RelayCommand<bool?>(ShowHelp, CanShowHelp);
        private bool CanShowHelp(bool? a)
        {
            // Help guards leave out the getting-started check, so help opens during getting
            // started but not from the welcome screen.
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }
        private void ShowHelp(bool? a)
        {
            // All help pages use the HelpView layout. Most show the Help heading, while the logs
            // page shows Logs.
            MainHeading = NWSDataObject.ProgramUI.Help;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.HelpView);
            }
            SelectedViewModel = HelpViewModel;
            SelectedMainView = MainViews.HelpView;
        }
        /// <summary>
        /// Reuses CanShowHelp as its guard.
        /// </summary>
        public ICommand SelectHelpLogsView => new RelayCommand<bool?>(ShowHelpLogs, CanShowHelp);
        private void ShowHelpLogs(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Logs;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.HelpLogsView);
            }
            SelectedViewModel = HelpLogsViewModel;
            SelectedMainView = MainViews.HelpView;
            // Logs are loaded last, after the view has already switched, and the call's result is
            // not awaited here.
            HelpLogsViewModel.LoadLogsAsync();
        }
        public ICommand SelectHelpRequestPersonalView => new RelayCommand<bool?>(ShowHelpRequestPersonal, CanShowHelpRequestPersonal);
        private bool CanShowHelpRequestPersonal(bool? a)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }
        private void ShowHelpRequestPersonal(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.RequestHelpPersonalView);
            }
            // NoVolunteersFound is reset on each visit, before the view model is shown.
            HelpRequestPersonalViewModel.NoVolunteersFound = false;
            SelectedViewModel = HelpRequestPersonalViewModel;
            SelectedMainView = MainViews.HelpView;
        }
        public ICommand SelectHelpOfferPersonalView => new RelayCommand<bool?>(ShowHelpOfferPersonal, CanShowHelpOfferPersonal);
        private bool CanShowHelpOfferPersonal(bool? a)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }
        private void ShowHelpOfferPersonal(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.OfferHelpPersonalView);
            }
            SelectedViewModel = HelpOfferPersonalViewModel;
            SelectedMainView = MainViews.HelpView;
        }
        public ICommand SelectHelpVideosView => new RelayCommand<bool?>(ShowHelpVideos, a =>
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        });
        private void ShowHelpVideos(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.HelpVideosView);
            }
            SelectedViewModel = HelpVideosViewModel;
            SelectedMainView = MainViews.HelpView;
        }
        public ICommand SelectHelpTestimonialsView => new RelayCommand<bool?>(ShowHelpTestimonials, CanShowHelpTestimonials);
        private bool CanShowHelpTestimonials(bool? a)
        {
            return SelectedViewModel != null && SelectedViewModel != WelcomeViewModel;
        }
        private void ShowHelpTestimonials(bool? a)
        {
            MainHeading = NWSDataObject.ProgramUI.Help;
            if (a != true)
            {
                TrackRecentScreen(MainHeadingIndex.HelpTestimonialsView);
            }
            // ClearLoadingAfterDelay is called on each visit, before the view switches.
            HelpTestimonialsViewModel.ClearLoadingAfterDelay();
            SelectedViewModel = HelpTestimonialsViewModel;
            SelectedMainView = MainViews.HelpView;
        }
        public ICommand NavigatePreviousTip => new RelayCommand(SelectPreviousTip);
        private void SelectPreviousTip()
        {
            // Wraps around. With 3 tips and the first one selected (index 0), previous moves to
            // index 2; any other index steps back by one.
            int currentIndex = NWSDataObject.Tips.IndexOf(NWSDataObject.SelectedTip);
            if (currentIndex == 0)
            {
                currentIndex = NWSDataObject.Tips.Count - 1;
            }
            else
            {
                currentIndex -= 1;
            }
            NWSDataObject.SelectedTip = NWSDataObject.Tips.ElementAt(currentIndex);
        }
        public ICommand NavigateNextTip => new RelayCommand(SelectNextTip);
        private void SelectNextTip()
        {
            // Wraps around. With 3 tips and the last one selected (index 2), next moves to index
            // 0. A selected tip that is not in the list gives IndexOf -1, and next then also lands
            // on index 0.
            int currentIndex = NWSDataObject.Tips.IndexOf(NWSDataObject.SelectedTip);
            if (currentIndex == NWSDataObject.Tips.Count - 1)
            {
                currentIndex = 0;
            }
            else
            {
                currentIndex += 1;
            }
            NWSDataObject.SelectedTip = NWSDataObject.Tips.ElementAt(currentIndex);
        }
        /// <summary>
        /// From here on the navigation commands open screens through the class's Show… methods,
        /// passing false wherever a method takes an argument.
        /// </summary>
        public ICommand NavigateCongregationView => new RelayCommand(() => ShowCongregationInformation(false));
        public ICommand NavigateCongregationSharing => new RelayCommand(ShowCongregationSharing);
        private void ShowCongregationSharing()
        {
            ShowCongregationSharing(false);
        }
        public ICommand NavigateCongregationSharingSharedPersons => new RelayCommand(() =>
        {
            ShowCongregationSharing(false);
            // The sharing screen opens first, and only then is its shared persons part shown.
            ShowSharedPersons();
        });
        public ICommand NavigateCongregationEvents => new RelayCommand(() => ShowCongregationEvents(false));
        public ICommand NavigateCongregationFieldServiceReportsView => new RelayCommand<DateTime?>((DateTime? a) =>
        {
            // The publishers audience is set before the report screen opens.
            SelectedCongregationFieldServiceReportView = ShareAudiences.Publishers;
            ShowFieldServiceReport(false);
            if (a != null)
            {
                // Only the date part of the given value is kept, so any time of day is dropped. A
                // null argument leaves the month unchanged.
                CongregationFieldServiceReportViewModel.SelectedMonth = a.Value.Date;
            }
        });
        public ICommand NavigateCongregationFieldServiceReportsMissingView => new RelayCommand<DateTime?>(ShowCongregationFieldServiceMissing);
        private void ShowCongregationFieldServiceMissing(DateTime? a)
        {
            SelectedCongregationFieldServiceReportView = ShareAudiences.Publishers;
            ShowFieldServiceReport(false);
            if (a != null)
            {
                CongregationFieldServiceReportViewModel.SelectedMonth = a.Value.Date;
            }
            // After the screen and month are set, the publishers list is put at group index 0 and
            // filter index 1.
            CongregationFieldServiceReportPublishersViewModel.SelectedFieldServiceGroupIndex = 0;
            CongregationFieldServiceReportPublishersViewModel.SelectedFilterIndex = 1;
        }
        public ICommand NavigateCircuitsView => new RelayCommand(() => ShowCircuits(false));
        /// <summary>
        /// Opens the same circuits screen as NavigateCircuitsView.
        /// </summary>
        public ICommand NavigatePublicSpeakersView => new RelayCommand(ShowPublicSpeakers);
        private void ShowPublicSpeakers()
        {
            ShowCircuits(false);
        }
        public ICommand SetSelectedCongregationAndPublicSpeaker => new RelayCommand<DateTime?>((DateTime? a) =>
        {
            if (a != null)
            {
                var dateStartTalks = a;
                // Dates are compared by their Date part, so any time on the given day matches, and
                // only the first LocalPublicTalk assignment of that day is used. A null date, or
                // no such assignment, changes nothing.
                Assignment LocalPublicTalk = NWSDataObject.AssignmentsList.FirstOrDefault(i => i.Date.Date == dateStartTalks.Value.Date && i.Type == AssignmentTypes.LocalPublicTalk);
                if (LocalPublicTalk != null)
                {
                    // The congregation is matched by ID against the speaker's congregation. If
                    // nothing matches, the selection becomes null and the speaker is left
                    // unchanged.
                    NWSDataObject.SelectedPublicSpeakerCongregation = NWSDataObject.PublicSpeakerCongregationsWithSelf.FirstOrDefault(s => s.ID == LocalPublicTalk.PublicSpeakerCongregationID);
                    // When the host congregation is this congregation, the speaker is looked up
                    // among local persons. Otherwise the public speakers list is used. Both
                    // look-ups match on UserID, and a miss selects null.
                    if (NWSDataObject.SelectedPublicSpeakerCongregation != null && NWSDataObject.SelectedPublicSpeakerCongregation.ID == NWSDataObject.Congregation.ID)
                    {
                        CircuitsCongregationsAndSpeakersViewModel.SelectedPublicSpeaker = NWSDataObject.PersonsListHere.FirstOrDefault(s => s.ID == LocalPublicTalk.UserID);
                    }
                    else
                    {
                        CircuitsCongregationsAndSpeakersViewModel.SelectedPublicSpeaker = NWSDataObject.PublicSpeakersList.FirstOrDefault(s => s.ID == LocalPublicTalk.UserID);
                    }
                }
            }
        });
        public ICommand NavigatePublicSpeakerSharingView => new RelayCommand(ShowPublicSpeakerSharing);
        private void ShowPublicSpeakerSharing()
        {
            ShowPublicSpeakerSharing(false);
        }
        public ICommand NavigateFieldServiceGroupsView => new RelayCommand<int?>(ShowFieldServiceGroups);
        private void ShowFieldServiceGroups(int? a)
        {
            // The tab is chosen before ShowGroupsAndFamilies runs.
            SelectedGroupsAndFamiliesView = GroupKinds.FieldServiceGroups;
            ShowGroupsAndFamilies(false);
            int index = NWSDataObject.FieldServiceGroupsListWithUnassigned.FindIndex(i => i.ID == a);
            // The group given is selected on the screen; with none given (or none found) the
            // selection is kept.
            if (index >= 0)
                GroupsAndFamiliesFieldServiceGroupsViewModel.SelectedFieldServiceGroup = NWSDataObject.FieldServiceGroupsListWithUnassigned[index];
        }

        public ICommand NavigateFamiliesView => new RelayCommand<int?>(ShowFamilies);
        private void ShowFamilies(int? a)
        {
            // Same pattern with the families tab, and no group is selected afterwards.
            SelectedGroupsAndFamiliesView = GroupKinds.Families;
            ShowGroupsAndFamilies(false);
        }
        public ICommand NavigateOtherGroupsView => new RelayCommand(ShowOtherGroups2);
        private void ShowOtherGroups2()
        {
            // Same pattern with the other groups tab.
            SelectedGroupsAndFamiliesView = GroupKinds.OtherGroups;
            ShowGroupsAndFamilies(false);
        }
        public ICommand NavigateCongregationResponsibilitiesView => new RelayCommand(() => ShowCongregationResponsibilities(false));
        public ICommand NavigateLiteratureView => new RelayCommand(() => ShowLiterature(false));
        public ICommand NavigatePersonsInformationView => new RelayCommand<int?>((int? a) =>
        {
            int? personID = a;

            // The sub-tab is opened first, then the persons screen, then the person. The emergency
            // and spiritual commands below follow the same order.
            ShowPersonsInformation();
            ShowPersons(false);

            // Null and 0 both mean no person, so the current selection is kept. Otherwise the
            // first person in PersonsList for whom MatchesPersonIDOrID returns true is selected.
            if (personID != null && personID != 0)
            {
                PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(e => e.MatchesPersonIDOrID(personID.Value));
            }
        });
        public ICommand NavigatePersonsEmergencyView => new RelayCommand<int?>(ShowPersonsEmergency);
        private void ShowPersonsEmergency(int? a)
        {
            int? personID = a;

            ShowPersonsEmergency();
            ShowPersons(false);

            if (personID != null && personID != 0)
            {
                PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(e => e.MatchesPersonIDOrID(personID.Value));
            }
        }
        public ICommand NavigatePersonsSpiritualView => new RelayCommand<int?>((int? a) =>
        {
            int? personID = a;

            ShowPersonsSpiritual();
            ShowPersons(false);

            if (personID != null && personID != 0)
            {
                PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(e => e.MatchesPersonIDOrID(personID.Value));
            }
        });
        public ICommand NavigatePersonAssignView => new RelayCommand(ShowPersonAssign);
        private void ShowPersonAssign()
        {
            // Opens the assign sub-tab and then the persons screen, without changing the selected
            // person.
            ShowPersonsAssign();
            ShowPersons(false);
        }
        /// <summary>
        /// Opens the publisher record of the person in the MissingReportPerson.
        /// </summary>
        public ICommand NavigatePublisherRecordsView => new RelayCommand<MissingReportPerson>((MissingReportPerson a) =>
        {
            // Calls Execute on the publisher record command directly with null, without consulting
            // its CanExecute, and then opens the persons screen.
            SelectPersonsPublisherRecordView.Execute(null);
            ShowPersons(false);

            // A null argument or a ReportMissingPerson of 0 keeps the current selection. Otherwise
            // the person is matched the same way as in the other persons commands.
            if (a != null && a.ReportMissingPerson != 0)
            {
                PersonsViewModel.SelectedPerson = NWSDataObject.PersonsList.FirstOrDefault(e => e.MatchesPersonIDOrID(a.ReportMissingPerson));
            }
        });
    }
}
