/*
 * Runs quick-step report tasks, checks the program password and controls how the main window
 * closes. Each quick step fills a month list counted back from the first of the current month,
 * shows a month-selection dialog bound to this view model, copies the choice into
 * SaveAndPrintViewModel and runs the emailing or recipient selection on a background task. The
 * closing handler always cancels the first close request, backs up all data and may start an
 * update installer. Only after that does it call Application.Shutdown. The flags shutdownApproved,
 * isClosing and closeWarningExpired carry state between repeated Closing events.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        #region ICommandLines/Delegates
        async void SendFieldServiceReportsAsync()
        {
            ResetEmailState();
            QuickStepOption = PrintoutTypes.FieldServiceReportCollection;
            QuickStepMonthsList.Clear();
            // Both datePointer and the loop bound are first-of-month dates, and the bound is
            // inclusive, so the list holds seven months, newest first: in March it runs from March
            // back to the previous September.
            var datePointer = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            while (datePointer >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-6))
            {
                QuickStepMonthsList.Add(new ReportMonth { Date = datePointer, Number = datePointer.Month, Name = datePointer.Date.ToString("MMMM", NWSDataObject.CongregationLanguageCultureInfo) });
                datePointer = datePointer.AddMonths(-1);
            }

            // The loop above always adds seven entries, so this preselects the current month.
            if (QuickStepMonthsList.Count > 1)
                QuickStepSelectedMonth = QuickStepMonthsList.FirstOrDefault();

            var dateWindow = new MonthSelectionWindow { Owner = Application.Current.MainWindow, DataContext = this };

            // ShowDialog returns a nullable bool, and null or false means the dialog was
            // cancelled, so nothing is configured or sent.
            if (dateWindow.ShowDialog().GetValueOrDefault())
            {
                IsProcessingQuickStep = true;
                SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
                SaveAndPrintViewModel.SelectedReportType = ReportTypes.GroupFieldServiceReportsCollection;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.SendIndividually = true;

                PrepareEmailTemplate(4, 3);

                // Recipient selection runs on a thread-pool thread, after the report settings and
                // email template above have been set.
                await Task.Run(SelectRecipientsInReport5);
            }
        }

        async void ShowSchoolWorkSheetsAsync()
        {
            ResetEmailState();
            QuickStepOption = PrintoutTypes.Weeks;
            QuickStepMonthsList.Clear();
            // This list runs from four months ahead down to the previous month, six entries,
            // newest first: in June it covers October down to May.
            var datePointer = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(4);
            while (datePointer >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1))
            {
                QuickStepMonthsList.Add(new ReportMonth { Date = datePointer, Number = datePointer.Month, Name = datePointer.Date.ToString("MMMM", NWSDataObject.CongregationLanguageCultureInfo) });
                datePointer = datePointer.AddMonths(-1);
            }

            // Every entry is dated the first of a month, so a match is found only when today is
            // the first; on any other day the selection is null.
            QuickStepSelectedMonth = QuickStepMonthsList.Where((ReportMonth t) => t.Date.Date == DateTime.Now.Date).FirstOrDefault();

            var dateWindow = new MonthSelectionWindow { Owner = Application.Current.MainWindow, DataContext = this };

            if (dateWindow.ShowDialog().GetValueOrDefault())
            {
                // If no week was ticked in the dialog, the method returns before
                // IsProcessingQuickStep is set or anything is sent.
                if (QuickStepWeeks.Count(a => a.IsSelected) == 0)
                    return;

                IsProcessingQuickStep = true;
                SaveAndPrintViewModel.SelectedReportCategoryIndex = 3;
                SaveAndPrintViewModel.SelectedReportType = ReportTypes.SchoolWorksheets;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                // All quick-step weeks are copied over, ticked or not, and each week object keeps
                // its own IsSelected flag.
                SaveAndPrintViewModel.Weeks.Clear();
                foreach (var week in QuickStepWeeks)
                    SaveAndPrintViewModel.Weeks.Add(week);
                SaveAndPrintViewModel.SendIndividually = true;

                PrepareEmailTemplate(2, 3);

                await Task.Run(() => SaveAndPrintViewModel.EmailReport(RecipientGroups.EveryoneInReport));
            }
        }

        /// <summary>
        /// Unlike the other quick steps, this one neither rebuilds QuickStepMonthsList nor sets
        /// QuickStepOption or SelectedMonth. The dialog therefore sees whatever those hold at that
        /// moment.
        /// </summary>
        async void ShowMissingReportsAsync()
        {
            ResetEmailState();
            if (new MonthSelectionWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            {
                IsProcessingQuickStep = true;
                SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
                SaveAndPrintViewModel.SelectedReportType = ReportTypes.MissingReports;
                SaveAndPrintViewModel.SendIndividually = true;

                PrepareEmailTemplate(4, 1);

                // The recipient filter is set on the shared data object before the background
                // selection starts.
                NWSDataObject.SelectedEmailToPersonsFilter = 19;

                await Task.Run(SelectRecipientsInReport4);
            }
        }

        /// <summary>
        /// After switching to the assignment-records view and running the list selection, this
        /// waits half a second before choosing the territory. A null territoryId or an unknown ID
        /// sets the selection to null.
        /// </summary>
        async void ShowTerritoriesListAsync(int? territoryId)
        {
            SelectedTerritorySubView = TerritorySections.TerritoryAssignmentRecords;

            ExecuteTerritoriesListSelection();

            await Task.Delay(500);

            TerritoriesViewModel.SelectedTerritory = NWSDataObject.TerritoriesList.FirstOrDefault((Territory a) => a.ID == territoryId);
        }
        #endregion

        #region Methods
        /// <summary>
        /// The main window's password button while the program password is not yet given; it
        /// stays disabled while the typed password is empty or whitespace.
        /// </summary>
        public System.Windows.Input.ICommand EnterPassword => new RelayCommand(CheckPassword, () => !string.IsNullOrWhiteSpace(Password));

        /// <summary>
        /// The typed password is hashed with SHA-256 and compared as a hex string with the stored
        /// setting, using exact string equality.
        /// </summary>
        async void CheckPassword()
        {
            // Clearing the flag first hides the error from the previous attempt while this one is
            // checked.
            NWSDataObject.PasswordIncorrect = false;

            if (EncryptionHelper.Sha256Hex(Password) == NWSDataObject.Settings.ProgramPassword)
            {
                Password = string.Empty;

                NWSDataObject.PasswordValid = true;

                // On the first successful login after the program version changes, the new version
                // is recorded and the update notes are shown once.
                if (NWSDataObject.Settings.CurrentProgramVersion != NWSDataObject.Settings.ProgramVersion)
                {
                    NWSDataObject.Settings.CurrentProgramVersion = NWSDataObject.Settings.ProgramVersion;
                    ShowUpdates(false);
                }
            }
            else
            {
                // A wrong password sets the waiting flag for two seconds before the error flag is
                // raised.
                NWSDataObject.PasswordWaiting = true;

                await Task.Delay(2000);

                NWSDataObject.PasswordWaiting = false;
                NWSDataObject.PasswordIncorrect = true;
            }
        }

        /// <summary>
        /// Closing is cancelled unless shutdownApproved is already set, because the backup is
        /// awaited and the window must stay open meanwhile. isClosing makes further close requests
        /// return at once while a close is in progress.
        /// </summary>
        async void MainWindowClosing(CancelEventArgs e)
        {
            if (shutdownApproved)
                return;

            e.Cancel = true;

            if (isClosing)
                return;

            // The warning appears only when the app link is enabled, data is waiting to be sent
            // and the congregation has not been exported for CO. If the user confirms the dialog,
            // closing stops and any queued installer is dropped.
            if (!closeWarningExpired && (NWSDataObject?.CongregationApp.AppEnabled ?? false) && NWSDataObject.HasAppDataToSend && NWSDataObject?.Congregation?.ExportedForCO == false)
            {
                if (new ThreeButtonDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                {
                    updateInstallerPath = string.Empty;
                    updateInstallerArguments = string.Empty;
                    return;
                }
            }

            // The watcher timers are stopped during the backup; the finally block restarts them if
            // the close does not go through.
            isClosing = true;
            watcherTimer4?.Stop();
            watcherTimer5?.Stop();
            closeWarningTimer?.Stop();

            var progressWindow = new SecondaryWindow();
            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.DataContext = this;

            try
            {
                try
                {
                    // A ready minor update is offered only when no installer is already queued and
                    // the close warning has not expired.
                    if (!closeWarningExpired && string.IsNullOrWhiteSpace(updateInstallerPath))
                    {
                        if ((UpdateConnector?.MinorUpdateReadyToInstall ?? false) && !UpdateConnector.MinorUpdateInstallStarted && !string.IsNullOrWhiteSpace(UpdateConnector.MinorUpdateDownloadFilePath))
                        {
                            if (new ErrorDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                            {
                                updateInstallerPath = UpdateConnector.MinorUpdateDownloadFilePath;
                                updateInstallerArguments = ProgramConstants.MINOR_UPDATE_INSTALL_ARGUMENTS;
                            }
                        }
                    }

                    Application.Current.MainWindow.IsEnabled = false;
                    progressWindow.Show();

                    // The main window stays disabled and the progress window stays shown until the
                    // backup finishes.
                    bool sessionValid = await BackupAllDataAsync();

                    // An installer is only started after a successful save; otherwise the user is
                    // told nothing was saved and closing is rolled back in the finally block.
                    if (!sessionValid)
                    {
                        new MessageDialog(NWSDataObject.ProgramUI.NotSaved, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        return;
                    }

                    if (!string.IsNullOrWhiteSpace(updateInstallerPath))
                    {
                        try
                        {
                            Process.Start(updateInstallerPath, updateInstallerArguments + ResourceStrings.GetString(-280667221));

                            // Marking the minor update as started keeps it from being offered
                            // again when the window next closes.
                            if (UpdateConnector != null && updateInstallerPath == UpdateConnector.MinorUpdateDownloadFilePath)
                                UpdateConnector.MinorUpdateInstallStarted = true;
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLogger.WriteErrorLog(ex.ToString(), null, ResourceStrings.GetString(-280667257), false);
                            new MessageDialog(NWSDataObject.ProgramUI.CannotOpenUpdateFile, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            return;
                        }
                    }

                    // This flag must be set before Shutdown, because Shutdown raises Closing again
                    // and that call has to pass the first check.
                    shutdownApproved = true;
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    DiagnosticLogger.WriteErrorLog(ex.ToString(), null, ResourceStrings.GetString(-280667257), false);
                    new MessageDialog(ex.Message, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }
            finally
            {
                // The finally block also runs after the early returns above. Unless shutdown was
                // approved, it clears the installer, re-enables the window, resets the
                // close-warning count and restarts both watcher timers.
                progressWindow.Close();

                if (!shutdownApproved)
                {
                    updateInstallerPath = string.Empty;
                    updateInstallerArguments = string.Empty;
                    isClosing = false;
                    Application.Current.MainWindow.IsEnabled = true;
                    closeWarningExpired = false;
                    closeWarningElapsedSeconds = 0;
                    watcherTimer4?.Start();
                    watcherTimer5?.Start();
                }
            }
        }
        #endregion
    }
}
