/*
 * Routes the main window to its screens and reacts to property changes raised by child view models
 * and connectors, opening the matching screen when they signal it. Almost every handler returns at
 * once until LoadedSuccesfully is set, so nothing opens during start-up. A quick-step flow also
 * lives here: SendPublicWitnessingSchedule calls ResetEmailState, builds a month list and shows a
 * dialog. If the user confirms, it copies QuickStepSelectedMonth and QuickStepWeeks into
 * SaveAndPrintViewModel, calls PrepareEmailTemplate, and then sends. The rest are thin wrappers
 * over file cleanup, dialogs, auto-assignment and fixed-recipient email calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using GongSolutions.Wpf.DragDrop;
using System.Windows.Controls;
using System.Windows.Documents;

using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Maps one heading value to the method that shows that screen, testing each value in turn.
        /// A value that matches no branch does nothing. Navigation passes true to each Show or
        /// Execute method, while the property handlers below pass false to some of the same
        /// methods.
        /// </summary>
        private void NavigateToScreen(MainHeadingIndex a)
        {
            // Blocks navigation until loading has finished; before that every request is dropped.
            if (!LoadedSuccesfully) return; 

            if (a == MainHeadingIndex.CongregationView) 
            {
                ShowCongregationView(true); 
            }
            else if (a == MainHeadingIndex.CongregationInformation) 
            {
                ShowCongregationInformation(true); 
            }
            else if (a == MainHeadingIndex.CongregationSharing) 
            {
                ShowCongregationSharing(true); 
            }
            else if (a == MainHeadingIndex.InformationBoardModule) 
            {
                ShowInformationBoard(true); 
            }
            else if (a == MainHeadingIndex.CongregationEventsModule) 
            {
                ShowCongregationEvents(true); 
            }
            else if (a == MainHeadingIndex.CongregationFieldServiceReportModule) 
            {
                ShowFieldServiceReport(true); 
            }
            else if (a == MainHeadingIndex.GroupsAndFamiliesModule) 
            {
                ShowGroupsAndFamilies(true); 
            }
            else if (a == MainHeadingIndex.CircuitsCongregationsAndSpeakersModule) 
            {
                ShowCircuits(true); 
            }
            else if (a == MainHeadingIndex.PublicSpeakerSharingModule) 
            {
                ShowPublicSpeakerSharing(true); 
            }
            else if (a == MainHeadingIndex.PublicWitnessingLocalSchedules) 
            {
                ShowPublicSpeakerSharing(true); 
            }
            else if (a == MainHeadingIndex.MeetingAttendanceModule) 
            {
                ShowMeetingAttendance(true); 
            }
            else if (a == MainHeadingIndex.LiteratureModule) 
            {
                ShowLiterature(true); 
            }
            else if (a == MainHeadingIndex.CongregationResponsibilitiesModule) 
            {
                ShowCongregationResponsibilities(true); 
            }
            else if (a == MainHeadingIndex.ImportExportView) 
            {
                ShowImportExport(true); 
            }
            else if (a == MainHeadingIndex.DataMaintenanceView) 
            {
                // This branch passes no flag, unlike every other branch.
                ShowDataMaintenance();
            }
            else if (a == MainHeadingIndex.BackupRestoreView) 
            {
                ShowBackupRestore(true); 
            }
            else if (a == MainHeadingIndex.PersonsModule) 
            {
                ShowPersons(true); 
            }
            else if (a == MainHeadingIndex.Schedule) 
            {
                ExecuteScheduleSelection(true); 
            }
            else if (a == MainHeadingIndex.CLMSchedule) 
            {
                ExecuteClmSelection(true); 
            }
            else if (a == MainHeadingIndex.LocalNeedsSchedule) 
            {
                ExecuteLocalNeedsSelection(true); 
            }
            else if (a == MainHeadingIndex.IncomingTalksSchedule) 
            {
                ExecutePublicTalkIncomingSelection(true); 
            }
            else if (a == MainHeadingIndex.OutgoingTalksSchedule)
            {
                ExecutePublicTalkOutgoingSelection(true); 
            }
            else if (a == MainHeadingIndex.PublicTalks)
            {
                ExecutePublicTalkCombinedSelection(true); 
            }
            else if (a == MainHeadingIndex.FieldServiceSchedule)
            {
                ExecuteFieldServiceSelection(true); 
            }
            else if (a == MainHeadingIndex.PublicWitnessing)
            {
                ExecutePublicWitnessingSelection(true); 
            }
            else if (a == MainHeadingIndex.DutiesSchedule)
            {
                ExecuteDutiesSelection(true); 
            }
            else if (a == MainHeadingIndex.CleaningSchedule)
            {
                ExecuteCleaningSelection(true); 
            }
            else if (a == MainHeadingIndex.GardenCareSchedule)
            {
                ExecuteGardenCareSelection(true); 
            }
            else if (a == MainHeadingIndex.MaintenanceSchedule)
            {
                ExecuteMaintenanceSelection(true); 
            }
            else if (a == MainHeadingIndex.COVisitScheduleView)
            {
                ExecuteCircuitOverseerVisitSelection(true); 
            }
            else if (a == MainHeadingIndex.MemorialScheduleView)
            {
                ExecuteMemorialSelection(true); 
            }
            else if (a == MainHeadingIndex.CustomSchedulesView)
            {
                ExecuteCustomSchedulesSelection(true); 
            }
            else if (a == MainHeadingIndex.SaveAndPrint)
            {
                ShowSaveAndPrint(true); 
            }
            else if (a == MainHeadingIndex.EmailView)
            {
                ShowEmail(true); 
            }
            else if (a == MainHeadingIndex.NWPAppView)
            {
                ExecuteAppSelection(true); 
            }
            else if (a == MainHeadingIndex.MeView)
            {
                ShowMe(true); 
            }
            else if (a == MainHeadingIndex.TasksView)
            {
                ShowTasks(true); 
            }
            else if (a == MainHeadingIndex.RegistrationView)
            {
                ShowRegistration(true); 
            }
            else if (a == MainHeadingIndex.MeViewAlertsView)
            {
                ShowMeViewAlerts(true); 
            }
            else if (a == MainHeadingIndex.SettingsView)
            {
                ShowSettings(true); 
            }
            else if (a == MainHeadingIndex.UpdateView)
            {
                ShowUpdates(true); 
            }
            else if (a == MainHeadingIndex.HelpLogsView)
            {
                ShowHelpLogs(true); 
            }
            else if (a == MainHeadingIndex.HelpView)
            {
                ShowHelp(true); 
            }
            else if (a == MainHeadingIndex.RequestHelpPersonalView)
            {
                ShowHelpRequestPersonal(true); 
            }
            else if (a == MainHeadingIndex.OfferHelpPersonalView)
            {
                ShowHelpOfferPersonal(true); 
            }
            else if (a == MainHeadingIndex.HelpVideosView)
            {
                ShowHelpVideos(true); 
            }
            else if (a == MainHeadingIndex.HelpTestimonialsView)
            {
                ShowHelpTestimonials(true); 
            }
        }

        #region Events
        /// <summary>
        /// Handles property changes from the sharing connector and may hide the congregation
        /// sharing screen.
        /// </summary>
        private void OnSharingStatusChanged(object a, PropertyChangedEventArgs d) 
        {
            if (!LoadedSuccesfully) return; 

            // Leaves without action when the data object or its connector is missing, so the
            // status checks below never dereference null.
            if (NWSDataObject == null || NWSDataObject.SharingConnector1 == null) return; 
            // The sharing screen is hidden only when this status property changes to a value that
            // is none of Connected, Connecting, Syncing or NotConnected. Any of those four leaves the
            // screen as it is.
            if ((d.PropertyName == ResourceStrings.GetString(-280768809)) &&
                NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Connected && 
                NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Connecting && 
                NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.Syncing && 
                NWSDataObject.SharingConnector1.SharingStatus != SharingStatusTypes.NotConnected) 
            {
                ShowCongregationSharing(false); 
            }
        }

        /// <summary>
        /// Opens the email screen when the save-and-print view model asks for a new email.
        /// </summary>
        private void OnCreateNewEmailChanged(object a, PropertyChangedEventArgs d) 
        {
            if (!LoadedSuccesfully) return; 

            if (d.PropertyName == ResourceStrings.GetString(-280659588)) 
            {
                // Reacts only when the flag is now true; a change to false is ignored.
                if(SaveAndPrintViewModel.CreateNewEmail) 
                {
                    // The special filter is copied before the attachment is added and the screen
                    // is shown, so the email view opens with the report's recipients and file
                    // together.
                    EmailViewModel.SelectedSpecialEmailFilter = (int)SaveAndPrintViewModel.EmailSpecialFilter;
                    EmailViewModel.AddAttachmentOnUiThread(SaveAndPrintViewModel.Attachment);
                    ShowEmail(false);
                }
            }
        }
        /// <summary>
        /// Shows the update screen only when this property changes and the connector's trigger is
        /// true at that moment.
        /// </summary>
        private void OnProgramUpdateAvailableChanged(object a, PropertyChangedEventArgs d) 
        {
            if (!LoadedSuccesfully) return; 

            if (d.PropertyName == ResourceStrings.GetString(-280759221) && UpdateConnector.ProgramUpdateAvailableTrigger)
            {
                ShowUpdates(false); 
            }
        }
        /// <summary>
        /// Dispatches on the changed property name to one of three actions: show congregation
        /// information, reload the territory list, or redraw the map addresses. Any other name is
        /// ignored.
        /// </summary>
        private void OnTerritoryPropertyChanged(object a, PropertyChangedEventArgs d) 
        {
            if (!LoadedSuccesfully) return; 

            if (d.PropertyName == ResourceStrings.GetString(-280654987)) 
            {
                ShowCongregationInformation(false); 
            }
            else if (d.PropertyName == ResourceStrings.GetString(-280644892)) 
            {
                TerritoriesViewModel.RefreshTerritories(); 
            }
            else if (d.PropertyName == ResourceStrings.GetString(-280642261))
            {
                TerritoriesViewModel.RefreshAddressesOnMap();
            }
        }
        /// <summary>
        /// When the public talk schedule asks to process an outgoing request, gathers the current
        /// selections and forwards them to the speaker sharing view model.
        /// </summary>
        private void OnPublicTalkSelectionChanged(object a, PropertyChangedEventArgs d) 
        {
            if (!LoadedSuccesfully) return;

            if (d.PropertyName == nameof(PublicTalkScheduleViewModel.ProcessOutgoingNewRequest) ||
                d.PropertyName == nameof(PublicTalkScheduleViewModel.ProcessOutgoingOpenRequest))
            {
                // Defaults of an empty string and 0 stand in for any selection that is null, so
                // the calls below always receive values, even with nothing selected.
                string selectedPublicSpeakerCongregationID = string.Empty;
                int selectedPublicSpeakerID = 0;
                int selectedPublicTalkNumber = 0;
                int selectedPublicSpeakerRequestID = 0;

                if (PublicTalksLocalViewModel.SelectedPublicSpeakerCongregation != null)
                {
                    selectedPublicSpeakerCongregationID = PublicTalksLocalViewModel.SelectedPublicSpeakerCongregation.ID;
                }
                if (PublicTalksLocalViewModel.SelectedPublicSpeaker != null) 
                {
                    selectedPublicSpeakerID = PublicTalksLocalViewModel.SelectedPublicSpeaker.ID; 
                }
                if (PublicTalksLocalViewModel.SelectedOutline != null)
                {
                    selectedPublicTalkNumber = PublicTalksLocalViewModel.SelectedOutline.Number;
                }
                if (PublicTalksLocalViewModel.SelectedPublicSpeakerRequest != null)
                {
                    selectedPublicSpeakerRequestID = PublicTalksLocalViewModel.SelectedPublicSpeakerRequest.ID;
                }
                // A new request passes congregation, date, speaker and talk number; an open
                // request passes only the selected request's ID.
                if (d.PropertyName == nameof(PublicTalkScheduleViewModel.ProcessOutgoingNewRequest)) 
                {
                    PublicSpeakerSharingViewModel.CreateOutgoingRequest(selectedPublicSpeakerCongregationID, PublicTalksLocalViewModel.SelectedPublicSpeakerRequestDate, selectedPublicSpeakerID, selectedPublicTalkNumber, true);
                }
                else if (d.PropertyName == nameof(PublicTalkScheduleViewModel.ProcessOutgoingOpenRequest))
                {
                    PublicSpeakerSharingViewModel.SetNewSpeakerPublisher(selectedPublicSpeakerRequestID, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Appends the screen to the recent-screen list. When a sixth entry arrives the oldest is
        /// removed, so growth by one at a time keeps five entries.
        /// </summary>
        private void TrackRecentScreen(MainHeadingIndex a) 
        {
            MainHeadingIndexes.Add(a); 
            // Raises mainHeadingLimit to at least 4; a larger value is kept.
            if (mainHeadingLimit < 4) mainHeadingLimit = 4; 

            // The test is for exactly 6, so a list that already held more entries would not be
            // trimmed here.
            if (MainHeadingIndexes.Count == 6)
            {
                MainHeadingIndexes.RemoveAt(0); 
            }
        }

        /// <summary>
        /// Refills QuickStepWeeks from the midweek schedules of the selected quick-step month, then
        /// raises a property change so bound views reload.
        /// </summary>
        private void RebuildQuickStepWeeks()
        {
            // The list is cleared first, so a null month leaves it empty rather than stale.
            QuickStepWeeks.Clear(); 

            if (QuickStepSelectedMonth != null) 
            {
                // Schedules are matched by formatting both dates with the same format string and
                // comparing the text, and only those with LanguageGroupID -2 are kept. Results are
                // ordered by date, so weeks appear in calendar order.
                foreach (CLMSchedule schedule in NWSDataObject.CLMSchedulesList
                                                        .Where(a => a.Date.ToString(ResourceStrings.GetString(-280910309)) == QuickStepSelectedMonth.Date.ToString(ResourceStrings.GetString(-280910309)) && a.LanguageGroupID == -2)
                                                        .OrderBy(a => a.Date)) 
                {
                    // Each week starts selected, so all matching weeks are included unless the
                    // user clears some.
                    QuickStepWeeks.Add(new ServiceWeek
                    {
                        Date = schedule.Date, 
                        DisplayDate = schedule.Date.ToString(NWSDataObject.Settings.DateFormat), 
                        IsSelected = true
                    }); 
                }
            }

            base.RaisePropertyChanged(ResourceStrings.GetString(-280670265));
        }

        private void DeleteOldBackups() 
        {
            // Delegates pruning of automatic backups to the file writer.
            fileWriter.DeleteOldAutomaticBackups(); 
        }

        private void ClearUpdateFiles()
        {
            // Passes false to the updates-folder cleanup, whereas ClearTempFiles passes true to
            // its own cleanup.
            fileWriter.ClearUpdatesFolder(false); 
        }

        private void ClearMinorUpdateFiles()
        {
            fileWriter.ClearMinorUpdatesFolder(); 
        }

        private void ClearAttachmentFiles()
        {
            fileWriter.ClearAttachmentsFolder(false); 
        }

        private void ClearTempFiles()
        {
            fileWriter.ClearTempFolder(true); 
        }

        private void RefreshScheduleData()
        {
            // Writes the sharing change log for the current data object.
            ExpiryRecordUpdater.WriteSharingChangeLog(NWSDataObject); 
        }

        private void CheckForProgramUpdates()
        {
            UpdateConnector.ExecuteCheckForUpdates(); 
        }

        private void ShowErrorLog()
        {
            // The message is three resource strings separated by blank lines, with the error-log
            // folder path appended directly after the third.
            new MessageDialog(ResourceStrings.GetString(-280659723) + Environment.NewLine + Environment.NewLine + ResourceStrings.GetString(-280659908) + Environment.NewLine + Environment.NewLine + ResourceStrings.GetString(-280659873) + ProgramConstants.ERROR_LOGS_FOLDER, string.Empty)
            {
                Owner = Application.Current.MainWindow, 
                DataContext = this
            }.ShowDialog(); 
        }

        /// <summary>
        /// Closes the main window only when the confirmation dialog returns true. A false or null
        /// result from ShowDialog keeps the program open.
        /// </summary>
        private void ConfirmExit()
        {
            ConfirmWindow confirmWindow = new ConfirmWindow() 
            {
                Owner = Application.Current.MainWindow, 
                DataContext = this
            };

            if (confirmWindow.ShowDialog() == true) 
            {
                // The null-conditional call skips closing when there is no main window.
                Application.Current.MainWindow?.Close(); 
            }
        }

        /// <summary>
        /// Compares only the date parts, and the comparison is inclusive, so a month whose date
        /// equals the start month's date counts as in range.
        /// </summary>
        private bool IsInQuickStepRange(ReportMonth a) 
        {
            return a.Date.Date >= QuickStepSelectedStartMonth.Date.Date;
        }

        /// <summary>
        /// Opening a congregation is allowed only while no open is in progress, which prevents a
        /// second open from starting during the first.
        /// </summary>
        private bool CanOpenCongregation() 
        {
            return !IsProcessingOpenCongregation;
        }

        /// <summary>
        /// A meeting qualifies when its date is one of the CLM view model's meeting weeks and its
        /// date plus DATA_EXPIRY_DAYS_CLM_SCHEDULE days is not before today. A meeting dated
        /// exactly that many days ago still passes; one day older fails.
        /// </summary>
        private bool IsMidweekMeetingInRange(MidweekMeetingData a)
        {
            return CLMViewModel.MidweekMeetingWeeks.Contains(a.Date.Date) && a.Date.Date.AddDays(NWS_Desktop.UI_Objects.ProgramConstants.DATA_EXPIRY_DAYS_CLM_SCHEDULE) >= DateTime.Today;
        }

        private bool IsDataValid() 
        {
           // Returns whatever SeedDemoData reports for the current data object.
           return DemoDataSeeder.SeedDemoData(NWSDataObject); 
        }

        private void LoadPublicTalks() 
        {
            // The start date comes from GetNextWeekday applied to the date three months back and
            // Saturday. It is passed with 26 and a fixed set of flags to the weekend
            // auto-assignment.
            PublicTalksLocalViewModel.AutoAssignWeekendAssignments(HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(-3), DayOfWeek.Saturday), 26, true, true, false, false, true); 
        }

        private void LoadCleaningSchedule() 
        {
            // The start is derived the same way but with Monday. Duties are assigned by field
            // service group, with 26 and a fixed flag set.
            CleaningScheduleViewModel.AutoAssignDuties(HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(-3), DayOfWeek.Monday), 26, AssignToTypes.FieldServiceGroup, true, false, true, false, false, false, false, false); 
        }

        private void LoadGardenCare() 
        {
            // Starts on the first day of the month three months before the current one, passes 8,
            // and assigns by field service group. For a current month of May, the start is the
            // first of February.
            GardenCareViewModel.AutoAssignDuties(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-3), 8, AssignToTypes.FieldServiceGroup); 
        }

        private bool IsOtherGroupSelected(OtherGroup a) 
        {
            // A group counts as selected when its ID equals GlobalLanguageGroupID.
            return a.ID == GlobalLanguageGroupID;
        }
     
        private void SelectRecipientsEveryoneFirst()
        {
            // Each SelectRecipients method sends the current report to one fixed recipient group:
            // Everyone, EveryoneInReport or Elders.
            SaveAndPrintViewModel.EmailReport(RecipientGroups.Everyone);
        }

        private void SelectRecipientsEveryoneSecond()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.Everyone);
        }

        private void SelectRecipientsInReport1()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport2()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport3()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsElders()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.Elders);
        }

        private void SelectRecipientsInReport4()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport5()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport6()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsEveryoneThird()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.Everyone);
        }

        private void SelectRecipientsInReport7()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport8()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport9()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private bool HasTerritoryRecord(Territory a) 
        {
            // A territory has a record when the data object returns a non-null current checkout
            // date for its ID.
            return NWSDataObject.GetCurrentTerritoryCheckoutDate(a.ID, true) != null;
        }

        private void ShowInfoMessage()
        {
            // Shows a single-text information dialog owned by the main window, using this view
            // model as its data context.
            new MessageDialog(ResourceStrings.GetString(-280873362), string.Empty)
            {
                Owner = Application.Current.MainWindow, 
                DataContext = this
            }.ShowDialog(); 
        }

        private void SelectRecipientsInReport10()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsEveryoneFourth()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.Everyone);
        }

        private void SelectRecipientsInReport11()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport12()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void SelectRecipientsInReport13()
        {
            SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport);
        }

        private void ShowPasswordReset()
        {
            // The detail text joins the recovery-email text, a resource string and the address
            // from Settings.Email.
            new DetailMessageDialog(NWSDataObject.ProgramUI.PasswordResetMessage, NWSDataObject.ProgramUI.PasswordRecoveryEmail + ResourceStrings.GetString(-280916254) + NWSDataObject.Settings.Email, string.Empty)
            {
                Owner = Application.Current.MainWindow, 
                DataContext = this
            }.ShowDialog();
        }

        private void ShowPasswordNotFound()
        {
            // Tells the user that no valid recovery email was found.
            new MessageDialog(NWSDataObject.ProgramUI.ValidPasswordRecoveryEmailNotFound, string.Empty)
            {
                Owner = Application.Current.MainWindow, 
                DataContext = this
            }.ShowDialog(); 
        }

        /// <summary>
        /// Quick-step flow for emailing the public witnessing schedule: reset the email state,
        /// offer a month choice, and if the user confirms, configure save-and-print and send to
        /// everyone.
        /// </summary>
        private async void SendPublicWitnessingSchedule() 
        {
            ResetEmailState();
            QuickStepOption = PrintoutTypes.Weeks;
            QuickStepMonthsList.Clear();
            // The list runs backwards from two months ahead to one month back. For a current month
            // of May, it holds July, June, May and April, in that order.
            DateTime startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(2);
            while (startDate >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1))
            {
                QuickStepMonthsList.Add(new ReportMonth
                {
                    Date = startDate, 
                    Number = startDate.Month,
                    Name = startDate.Date.ToString(ResourceStrings.GetString(-280908459), NWSDataObject.CongregationLanguageCultureInfo), 
                });

                startDate = startDate.AddMonths(-1); 
            }

            // Preselects the current month. FirstOrDefault would give null if it were missing, but
            // the loop above always adds it.
            QuickStepSelectedMonth = QuickStepMonthsList.Where(a => a.Date == new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)).FirstOrDefault(); 

            // Only a true dialog result continues; cancelling leaves the reset email state and the
            // rebuilt month list in place.
            if (new QuickStepDialog()
            {
                Owner = Application.Current.MainWindow, 
                DataContext = this
            }.ShowDialog() == true)
            {
                IsProcessingQuickStep = true;
                // The save-and-print settings and the week list must be in place before the
                // template is applied and the report sent, because the send reads them.
                NWSDataObject.SelectedEmailToPersonsFilter = 24;
                SaveAndPrintViewModel.SelectedReportCategoryIndex = 5;
                SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublicWitnessingSchedule;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                // The report's weeks are replaced by the current quick-step weeks, so weeks from
                // an earlier run are not carried over.
                SaveAndPrintViewModel.Weeks.Clear(); 
                foreach (ServiceWeek QuickStepWeeksItem in QuickStepWeeks) 
                {
                    SaveAndPrintViewModel.Weeks.Add(QuickStepWeeksItem);
                }
                SaveAndPrintViewModel.SendIndividually = false;
                // Applies template 2 from category 0: a custom template linked to 2 if one exists,
                // otherwise the default template with ID 2.
                PrepareEmailTemplate(0, 2); 

                // The send runs on a thread-pool thread, so the UI stays responsive during report
                // generation.
                await Task.Run(() =>
                {
                    SelectRecipientsEveryoneSecond(); 
                });
            }
        }

        /// <summary>
        /// Switches to the territory list, waits 500 ms, then selects the territory. The delay lets
        /// the list screen come up before the selection is set.
        /// </summary>
        private async void ShowTerritoryInformation(int? territoryId)
        {
            SelectedTerritorySubView = TerritorySections.TerritoryInformation;
            ExecuteTerritoriesListSelection(); 
            await Task.Delay(500);
            // A null ID, or one that matches no territory, sets the selection to null.
            TerritoriesViewModel.SelectedTerritory = NWSDataObject.TerritoriesList.FirstOrDefault(a => a.ID == territoryId); 
        }

        /// <summary>
        /// Selects an email template by category and number, falling back from custom to default,
        /// and applies it.
        /// </summary>
        private void PrepareEmailTemplate(int category, int template)
        {
            // The group index is reset to 0 before the template is chosen, so recipients are not
            // limited by an earlier group choice.
            NWSDataObject.SelectedGroupIndex = 0;
            EmailViewModel.SelectedEmailTemplateCategory = category;
            EmailViewModel.EmailTemplatesCustomSelected = true;
            // EmailTemplatesInCategory follows the category set just above, so the category must
            // be set first. A custom template is matched on LinkID, the default fallback on its ID.
            EmailViewModel.SelectedCustomEmailTemplate = EmailViewModel.EmailTemplatesInCategory.FirstOrDefault(item => item.LinkID == template);
            if (EmailViewModel.SelectedCustomEmailTemplate == null)
            {
                EmailViewModel.EmailTemplatesCustomSelected = false;
                EmailViewModel.SelectedDefaultEmailTemplate = EmailViewModel.EmailTemplatesInCategory.FirstOrDefault(item => item.ID == template);
            }            
            // Applies the template with false, whichever of the custom or default templates was
            // chosen, including when both lookups returned null.
            EmailViewModel.ApplyTemplate(false);
        }

        /// <summary>
        /// Clears the previous emails and recipients and zeroes every filter index.
        /// </summary>
        private void ResetEmailState()
        {
            EmailViewModel.Emails.Clear();
            EmailViewModel.PersonsToEmail.Clear();
            NWSDataObject.SelectedEmailToAssignFilter = 0;
            NWSDataObject.SelectedEmailToPersonsFilter = 0;
            NWSDataObject.SelectedGroupIndex = 0;
            EmailViewModel.SelectedSpecialEmailFilter = 0;
            // Runs last so that the recipient list is recomputed from the zeroed filters rather
            // than the old ones.
            EmailViewModel.UpdateFilteredPersons();
        }
    }
}
