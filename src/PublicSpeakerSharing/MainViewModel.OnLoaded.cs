using MicroMvvm;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        private async void OnLoaded(object sender, EventArgs e)
        {
            // The window can be closed before this runs. Every await below is followed by the same
            // check, because the rest of startup assumes the main window is still open.
            if (!IsWindowAlive()) return;

            // Unhook the handler so the startup sequence runs only once, even if Loaded is raised
            // again. The handler is async void, so any exception not caught below goes to the
            // dispatcher.
            Application.Current.MainWindow.Loaded -= OnLoaded;
            if (LoadedSuccesfully == false)
            {
                string failureMessage = StringResolver.GetString(-280672533) + Environment.NewLine
                    + StringResolver.GetString(-280672735) + Environment.NewLine
                    + StringResolver.GetString(-280672650) + Environment.NewLine
                    + StringResolver.GetString(-280673898) + Environment.NewLine + Environment.NewLine
                    + StringResolver.GetString(-280673847) + Environment.NewLine
                    + (string.IsNullOrWhiteSpace(LoadingErrorMessage) ? StringResolver.GetString(-280674001) : LoadingErrorMessage) + Environment.NewLine
                    + StringResolver.GetString(-280674027) + Environment.NewLine
                    + LoadingLog;
                global::DiagnosticLogger.WriteErrorLog(failureMessage, null, StringResolver.GetString(-280667327), false);
            }
            else
            {
                string tempErrorMessage = string.Empty;
                bool healthCheckFailed = false;

                // Clear temp folders
                _ = Task.Run(() =>
                {
                    fileWriter.ClearUpdatesFolder(false);
                });
                _ = Task.Run(() =>
                {
                    fileWriter.ClearMinorUpdatesFolder();
                });
                _ = Task.Run(() =>
                {
                    fileWriter.ClearAttachmentsFolder(false);
                });
                _ = Task.Run(() =>
                {
                    fileWriter.ClearTempFolder(true);
                });

                // This time stamp marks when the clean-ups were queued, not when they finished.
                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Temp folders cleared at: " + Environment.NewLine;

                #region Initialize Connectors
                try
                {
                    DetermineStartupView();
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Connectors initialized at: " + Environment.NewLine;
                }
                catch (Exception ex)
                {
                    tempErrorMessage = "Failed to connect to Hub: " + ex.ToString();
                    global::DiagnosticLogger.WriteErrorLog(tempErrorMessage, null, StringResolver.GetString(-280667327), false);

                    // If no usable view was chosen, startup stops here and shows the load error.
                    // If a normal view is already selected, startup continues and the error log is
                    // shown at the end instead.
                    if (this.SelectedViewModel == null || this.SelectedViewModel == this.ErrorLoadingViewModel)
                    {
                        LoadingErrorMessage = LoadingErrorMessage + Environment.NewLine + tempErrorMessage;
                        ShowLoadError("UserControl_Loaded", ex);
                        return;
                    }
                    else
                    {
                        healthCheckFailed = true;
                    }
                }

                #endregion

                // Stop if loading was flagged as failed or the window closed during startup view
                // selection.
                if (LoadedSuccesfully == false || !IsWindowAlive()) return;

                SharingStatusTypes sharingAccessType;
                // This is the default status when no connection attempt is made. The app connect,
                // apps import and schedule refresh all require Connected, so they run only if the
                // connection call below returns Connected.
                sharingAccessType = SharingStatusTypes.NotConnected;

                try
                {
                    // "== false" is also false when the congregation is null, so a null
                    // congregation skips this whole block.
                    if (NWSDataObject?.Congregation?.ExportedForCO == false)
                    {
                        // Individual status wipes the keys and turns sharing off before the
                        // sharing check below. That check therefore always skips in this same run.
                        if (NWSDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual)
                        {
                            NWSDataObject.Settings.AuthenticationKey = string.Empty;
                            NWSDataObject.Settings.TransferKey = string.Empty;
                            NWSDataObject.Settings.VerificationToken = string.Empty;
                            NWSDataObject.Congregation.CongregationSharingEnabled = false;
                            if (NWSDataObject.SharingConnector1 != null)
                            {
                                NWSDataObject.SharingConnector1.SharingStatus = SharingStatusTypes.NotConnected;
                                NWSDataObject.SharingConnector1.UpdateSharingStatus();
                            }
                            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "CO Replacement converted to Individual at: " + Environment.NewLine;
                        }

                        // Sharing - only if sharing is enabled, a region is connected and the congregation ID and email are valid
                        if (NWSDataObject?.Congregation?.CongregationSharingEnabled == true && NWSDataObject.SharingConnector1 != null && NWSDataObject.SharingRegions.Count > 0 && (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && string.IsNullOrWhiteSpace(NWSDataObject.Settings.Email) == false))
                        {
                            // Without an authentication key there is nothing to connect with. The
                            // sharing view is shown instead, and the status stays NotConnected.
                            if (string.IsNullOrWhiteSpace(NWSDataObject.Settings.AuthenticationKey))
                            {
                                NWSDataObject.SharingConnector1.ErrorMessage = string.Empty;
                                NWSDataObject.SharingConnector1.SharingStatus = SharingStatusTypes.NotConnected;
                                sharingAccessType = SharingStatusTypes.NotConnected;
                                ShowCongregationSharing(false);
                                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Syncing (Skipped) at: " + Environment.NewLine;
                            }
                            else
                            {
                                PublicSpeakerSharingViewModel.ConnectingMessage = NWSDataObject.ProgramUI.WaitingForSharingToConnect;
                                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Syncing at: " + Environment.NewLine;

                                // This result replaces the default status. The app connect, apps
                                // import and schedule refresh depend on it.
                                sharingAccessType = await CongregationSharingViewModel.ConnectToSharingAsync(NWSDataObject?.Congregation?.ID, false, ConnectionPurpose.CheckForUpdates);
                                if (!IsWindowAlive()) return;

                                // The initial sync flag is set only on a Connected result. Any
                                // other status leaves it unchanged.
                                if (sharingAccessType == SharingStatusTypes.Connected)
                                {
                                    NWSDataObject.SharingConnectedInitialSyncCompleted = true;
                                }

                                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Syncing Completed at: " + Environment.NewLine;
                            }
                        }

                        // Apps Connector
                        if (NWSDataObject?.CongregationApp.AppEnabled == true && NWSDataObject.AppConnector != null && NWSDataObject.AppServers.Count > 0 && sharingAccessType == SharingStatusTypes.Connected)
                        {
                            // This step runs only after a Connected sharing result, so it is
                            // always skipped when sharing was skipped or failed.
                            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Wrms Connecting at: " + Environment.NewLine;
                            PublicSpeakerSharingViewModel.ConnectingMessage = NWSDataObject.ProgramUI.WaitingForNWPToConnect;
                            await AppViewModel.ConnectAppAsync(NWSDataObject?.Settings.CongregationPIN);
                            if (!IsWindowAlive()) return;
                            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Wrms Connected at: " + Environment.NewLine;
                        }

                        // Apps local import
                        if (NWSDataObject?.CongregationSchedule.PublicSpeakerSharingEnabled == true && NWSDataObject.PublicSpeakerSharingConnector != null && NWSDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && sharingAccessType == SharingStatusTypes.Connected)
                        {
                            // Local talks are processed before the remote sync is awaited.
                            PublicTalksLocalViewModel.CommitChange(false);
                            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Apps data synced at: " + Environment.NewLine;
                            await PublicSpeakerSharingViewModel.InitializeSharingAsync();
                            if (!IsWindowAlive()) return;
                            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "Apps data synced at: " + Environment.NewLine;
                        }
                        else if (NWSDataObject?.CongregationSchedule.PublicSpeakerSharingEnabled == true && NWSDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && sharingAccessType != SharingStatusTypes.Connected)
                        {
                            // Without a sharing connection, only the public speaker sharing sync
                            // timer is stopped. No data is exchanged.
                            NWSDataObject.StopPublicSpeakerSharingSync();
                            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280672992) + Environment.NewLine;
                        }
                    }
                }
                catch (Exception ex)
                {
                    tempErrorMessage = StringResolver.GetString(-280672928) + ex.ToString();
                    // Skip logging if the window is gone. The failure still marks the health
                    // check, so later steps continue.
                    if (!IsWindowAlive()) return;
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280852755), () => ex, true);
                    global::DiagnosticLogger.WriteErrorLog(tempErrorMessage, null, StringResolver.GetString(-280667327), false);
                    healthCheckFailed = true;
                }

                if (!IsWindowAlive()) return;

                try
                {
                    if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && sharingAccessType == SharingStatusTypes.Connected)
                    {
                        // The refresh runs on a worker thread. An exception thrown there is
                        // rethrown by the await and handled by the catch below.
                        await Task.Run(RefreshScheduleData);
                    }
                }
                catch (Exception ex)
                {
                    tempErrorMessage = StringResolver.GetString(-280673147) + ex.ToString();
                    if (!IsWindowAlive()) return;
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280923912), () => ex, true);
                    global::DiagnosticLogger.WriteErrorLog(tempErrorMessage, null, StringResolver.GetString(-280667327), false);
                    healthCheckFailed = true;
                }

                if (!IsWindowAlive()) return;

                try
                {
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280673232) + Environment.NewLine;
                    if (UpdateConnector != null)
                    {
                        // The update check runs off the UI thread. An exception in it reaches the
                        // catch below through the await.
                        await Task.Run(() =>
                        {
                            UpdateConnector.ExecuteCheckForUpdates();
                        });
                    }
                    if (!IsWindowAlive()) return;
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280673251) + Environment.NewLine;
                }
                catch (Exception ex)
                {
                    tempErrorMessage = StringResolver.GetString(-280673159) + ex.ToString();
                    global::DiagnosticLogger.WriteErrorLog(tempErrorMessage, null, StringResolver.GetString(-280667327), false);
                    healthCheckFailed = true;
                }

                if (!IsWindowAlive()) return;

                bool pendingRestore = false;
                // Restore and beta prompts are skipped on the first-run views and for
                // congregations exported for CO.
                if (SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel
                    && NWSDataObject?.Congregation?.ExportedForCO == false)
                {
                    if (ProgramConstants.IS_BETA && NWSDataObject.Settings.LastBetaReportSent != ProgramConstants.MAJOR_VERSION)
                    {
                        new DraggableWindow2() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    if (!IsWindowAlive()) return;

                    if (NWSDataObject.PasswordValid)
                    {
                        try
                        {
                            pendingRestore = SettingsViewModel.ShouldShowBackupReminder();
                            if (pendingRestore)
                            {
                                // ShowDialog returns bool?, and only true confirms. False or null
                                // means the pending restore is not run.
                                bool passwordConfirmed = new PasswordPromptWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true;
                                if (!IsWindowAlive()) return;
                                if (passwordConfirmed)
                                {
                                    BackupRestoreViewModel.BackupAllDataClick();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            tempErrorMessage = StringResolver.GetString(-280672355) + ex.ToString();
                            global::DiagnosticLogger.WriteErrorLog(tempErrorMessage, null, StringResolver.GetString(-280667327), false);
                            healthCheckFailed = true;
                        }
                    }
                    else
                    {
                        // With an invalid password, only a log entry is written. No restore is
                        // offered.
                        global::DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280672477), null, StringResolver.GetString(-280667327), false);
                    }
                }

                if (!IsWindowAlive()) return;

                // Any failure above shows the error log. That replaces both the feedback request
                // and the tip.
                if (healthCheckFailed == true)
                {
                    Application.Current.Dispatcher.Invoke(ShowErrorLog);
                }
                else
                {
                    // TimeSpan.Days truncates, so the feedback request appears only with 31 to 209
                    // whole days left. For example, 100 days shows it. 30.9 days becomes 30 and
                    // 209.9 days becomes 209, so the first is excluded and the second included.
                    if (NWSDataObject.RegistrationProcessor.ProgramStatus != default(ProgramStatusTypes) &&
                       NWSDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial &&
                       (NWSDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days < 210 &&
                       (NWSDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days > 30
                        && NWSDataObject.Settings.FeedbackProvided == false && SelectedViewModel != null && SelectedViewModel != WelcomeViewModel
                        && SelectedViewModel != GettingStartedViewModel && SelectedViewModel != UpdatesViewModel
                        && NWSDataObject.ProgramUpdateAvailable == false && NWSDataObject.BetaUpdateAvailable == false
                        && ProgramConstants.IS_BETA == false && pendingRestore == false
                        )
                    {
                        NWSDataObject.FeedbackSelectedCountryCode = NWSDataObject.Congregation.CountryCode;
                        // The flag is set before the dialog opens. The request is therefore not
                        // repeated however the dialog is closed.
                        NWSDataObject.Settings.FeedbackProvided = true;
                        new ConfirmationDialog4() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else if (NWSDataObject.Settings.ShowTipsOnStartup == true && NWSDataObject.Tips.Count > 0 && SelectedViewModel != null 
                        && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel 
                        && SelectedViewModel != UpdatesViewModel &&
                        NWSDataObject.ProgramUpdateAvailable == false && NWSDataObject.BetaUpdateAvailable == false &&
                        ProgramConstants.IS_BETA == false && pendingRestore == false)
                    {
                        // Next(Count) yields 0 to Count - 1. Count is known to be above zero here,
                        // so the index is always in range.
                        NWSDataObject.SelectedTip = NWSDataObject.Tips.ElementAtOrDefault(CongregationDataViewModel.RandomSource.Next(NWSDataObject.Tips.Count));

                        new DraggableWindow6() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                }

                if (!IsWindowAlive()) return;
                #region Start Timers for Data/Connectors

                // The timers are created only after every startup dialog has returned.
                watcherTimer4 = new DispatcherTimer();
                watcherTimer4.Interval = TimeSpan.FromMinutes(1);
                watcherTimer4.Tick += OnInactivityTick;
                watcherTimer4.Start();
                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "WatcherTimer Started: " + Environment.NewLine;

                watcherTimer5 = new DispatcherTimer();
                watcherTimer5.Interval = TimeSpan.FromMinutes(1);
                watcherTimer5.Tick += OnRefreshTick;
                watcherTimer5.Start();
                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + "WatcherTimer Started: " + Environment.NewLine;

                // This timer is created with its tick handler but is not started here.
                closeWarningTimer = new DispatcherTimer();
                closeWarningTimer.Interval = TimeSpan.FromSeconds(1);
                closeWarningTimer.Tick += OnCloseWarningTick;
                // Any mouse press in the main window resets the inactivity tracking.
                Application.Current.MainWindow.PreviewMouseDown += ResetInactivity;
                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280672601) + Environment.NewLine + Environment.NewLine;

                #endregion

                LoadingLog += StringResolver.GetString(-280672634) + Environment.NewLine;
                // The date is formatted with the invariant culture, so the log text does not
                // depend on the user's locale.
                LoadingLog += DateTime.Now.ToString(StringResolver.GetString(-280912521), CultureInfo.InvariantCulture);
                // Stop the startup stopwatch only after the last timed entry. The whole log is
                // then written in one call.
                MainWindow.stopwatch.Stop();
                global::DiagnosticLogger.WriteLogFile(LoadingLog);
            }
        }
    }
}
