/*
 * Runs the one-time startup sequence once the main window has loaded, and only when startup
 * succeeded. It starts clearing the working folders in the background, then sets the current user
 * and the first view. Unless the data was exported for CO, it connects congregation sharing, the
 * publisher app and public speaker sharing in turn. It then runs data maintenance, offers backup
 * and update checks, shows at most one follow-up dialog, and starts the timers. Each step is
 * guarded on its own, and any failure sets hadInitialErrors, which later replaces the feedback and
 * tips dialogs with an error notice. Every step appends a timestamped line to _startupLog, which
 * is written out at the end.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection.FileTransfers;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.Properties;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.AdministrationViewModels;
using NWS_Desktop.ViewModels.AssignmentViewModels;
using NWS_Desktop.ViewModels.FieldServiceViewModels;
using NWS_Desktop.ViewModels.LookupsViewModels;
using NWS_Desktop.ViewModels.LookupViewModels;
using NWS_Desktop.ViewModels.MeetingViewModels;
using NWS_Desktop.ViewModels.PublicTalkViewModels;
using NWS_Desktop.ViewModels.ReminderViewModels;
using NWS_Desktop.ViewModels.ReportViewModels;
using NWS_Desktop.ViewModels.SpeakersLookupsViewModels;
using NWS_Desktop.ViewModels.TerritoriesViewModels;
using NWS_Desktop.ViewModels.VisitsViewModels;
using NWS_Desktop.Views.AdministrationViews;
using NWS_Desktop.Views.AssignmentViews;
using NWS_Desktop.Views.FieldServiceViews;
using NWS_Desktop.Views.LookupViews;
using NWS_Desktop.Views.LookupsViews;
using NWS_Desktop.Views.MeetingViews;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.PublicTalkViews;
using NWS_Desktop.Views.ReminderViews;
using NWS_Desktop.Views.ReportViews;
using NWS_Desktop.Views.SpeakersLookupsViews;
using NWS_Desktop.Views.TerritoriesViews;
using NWS_Desktop.Views.VisitsViews;
using System;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NWS_Desktop.DataConnection.Google;
using System.Threading;
using NWS_Desktop.UI_Objects.MassEmail;
using NWS_Desktop.DataConnection;
using Syncfusion.XlsIO;
using NWS_Desktop.Activities;
using ThinkGeo.UI.Wpf;
using ThinkGeo.Core;
using NWS_Desktop.ViewModels.CartValetViewModels;
using NWS_Desktop.Views.CartValetViews;

namespace NWS_Desktop.ViewModels
{
    internal partial class MainViewModel : ObservableObject
    {

        private async void MainWindow_LoadedAsync(object sender, RoutedEventArgs e)
        {
            // Detaching first makes the handler run once only, even if the window raises Loaded
            // again later.
            Application.Current.MainWindow.Loaded -= MainWindow_LoadedAsync;

            // When this is false, none of the steps below run: no timers are created and no
            // startup log is written, only an error log line.
            if (LoadedSuccesfully)
            {
                #region Initial Loading
                bool hadInitialErrors = false;
                // This starts as Connected, so steps that need a Connected status still run when
                // the sharing connect is skipped; only a connect that returns another status holds
                // them back.
                SharingStatusTypes initialStatus = SharingStatusTypes.Connected;

                    // These tasks are started but not awaited, so the log line below records that
                    // the clearing was started, not that it finished.
                    _ = Task.Run(() => FileWriter.ClearUpdatesFolder(false));
                    _ = Task.Run(() => FileWriter.ClearAttachmentsFolder(false));
                    _ = Task.Run(() => FileWriter.ClearTempFolder(true));

                    _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Cleared Updates, Attachments, Temp Folders{Environment.NewLine}";

                    try
                    {
                        // Each early step has its own try block, so a failure here is logged and
                        // flagged but does not stop the steps after it.
                        MeViewModel.SetMe();

                        _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: MeViewModel 'Me' Set{Environment.NewLine}";
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteErrorLog("=> MainViewModel MainWindow_LoadedAsync - MeViewModel.SetMe() - Error: " + ex.ToString());
                        hadInitialErrors = true;
                    }

                    try
                    {
                        SelectInitialViewModel();

                        _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Initial ViewModel Selected{Environment.NewLine}";
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteErrorLog("=> MainViewModel MainWindow_LoadedAsync - SelectInitialViewModel() - Error: " + ex.ToString());
                        hadInitialErrors = true;
                    }
                #endregion

                    try
                    {
                        // With the null-conditional chain, a null data object or congregation
                        // gives null rather than false, so the whole sharing block is skipped. It
                        // is also skipped when the data was exported for CO.
                        if (NWSDataObject?.Congregation?.ExportedForCO == false)
                        {
                            // An Individual licence has its keys wiped and sharing switched off.
                            // Because of this, the CongregationSharingEnabled test below fails and
                            // no sharing connect is tried.
                            if (NWSDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual)
                            {
                                NWSDataObject.Settings.AuthenticationKey = "";
                                NWSDataObject.Settings.TransferKey = "";
                                NWSDataObject.Settings.VerificationToken = "";

                                NWSDataObject.Congregation.CongregationSharingEnabled = false;

                                NWSDataObject.SharingConnector.UpdateSharingStatus();
                                NWSDataObject.SharingConnector1.UpdateSharingStatus();

                                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Individual License - Sharing DISABLED{Environment.NewLine}";
                            }

                #region Auto Connect to Sharing and App
                            // Connecting needs three things: sharing enabled, a congregation ID
                            // that passes validation and a non-blank email.
                            if (NWSDataObject?.Congregation?.CongregationSharingEnabled == true
                            && HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID)
                            && !string.IsNullOrWhiteSpace(NWSDataObject.Settings.Email))
                            {
                                PublicSpeakerSharingViewModel.ConnectingMessage = NWSDataObject.ProgramUI.WaitingForSharingToConnect;

                                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Congregation Sharing - CONNECTING{Environment.NewLine}";

                                // The returned status replaces the default. Any status other than
                                // Connected skips the app connect, public speaker sharing and data
                                // maintenance. The CONNECTED log line below is written whatever
                                // status came back.
                                initialStatus = await CongregationSharingViewModel.ProcessConnectAndSyncAllSharedData(NWSDataObject?.Congregation?.ID, false);

                                NWSDataObject.InitialSharingConnectCompleted = true;

                                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Congregation Sharing - CONNECTED{Environment.NewLine}";
                            }

                            // This needs the app to be enabled and the status to still be
                            // Connected, which includes the case where the sharing connect above
                            // never ran.
                            if (NWSDataObject?.CongregationApp.AppEnabled == true && initialStatus == SharingStatusTypes.Connected)
                            {
                                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: NW Publisher app - CONNECTING{Environment.NewLine}";

                                PublicSpeakerSharingViewModel.ConnectingMessage = NWSDataObject.ProgramUI.WaitingForNWPToConnect;

                                await AppViewModel.ProcessConnect(NWSDataObject?.Settings.CongregationPIN);

                                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: NW Publisher app - CONNECTED{Environment.NewLine}";
                            }

                            // Needs public speaker sharing enabled, Edit access to public talk
                            // scheduling and a Connected status. The incoming schedule is set
                            // before the circuits are synced.
                            if (NWSDataObject?.CongregationSchedule.PublicSpeakerSharingEnabled == true
                                && NWSDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit
                                && initialStatus == SharingStatusTypes.Connected)
                            {
                                PublicTalksLocalViewModel.SetPublicTalkIncomingSchedule(false);

                                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: PublicSpeakerSharing - CONNECTING{Environment.NewLine}";

                                // The circuit sync runs on a thread-pool thread, and the handler
                                // waits for it before going on.
                                await Task.Run(() => PublicSpeakerSharingViewModel.ConnectAndInitialSyncMyConnectedCircuits());

                                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: PublicSpeakerSharing - CONNECTED{Environment.NewLine}";
                            }
                #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here ends the remaining connection steps. initialStatus
                        // keeps whatever value it had reached, and that value still decides
                        // whether maintenance runs.
                        LogWriter.WriteErrorLog("=> MainViewModel MainWindow_LoadedAsync - Start Sharing and Connect to App - Error: " + ex.ToString());
                        hadInitialErrors = true;
                    }

                #region Automatic Data Maintenance
                    if (initialStatus == SharingStatusTypes.Connected)
                    {
                        // Maintenance runs on a background thread and is awaited, so it finishes
                        // before any dialog below is shown.
                        await Task.Run(() => { AutomaticDataMaintenance.PerformAutomaticDataMaintenance(NWSDataObject); });
                    }
                    #endregion

                // This is set from CheckBackupReminder. When true, it later suppresses both the
                // feedback dialog and the tips dialog, so only one prompt appears per startup.
                var isPasswordCreated = false;

                // The reminders and the update check are skipped on the welcome and
                // getting-started screens, for data exported for CO, and when the congregation is
                // null.
                if (SelectedViewModel != null
                    && SelectedViewModel != WelcomeViewModel
                    && SelectedViewModel != GettingStartedViewModel
                    && NWSDataObject?.Congregation?.ExportedForCO == false)
                {
                    #region Beta Report
                    // In a beta build, the feedback dialog appears until the recorded
                    // last-reported version matches the current major version.
                    if (ProgramConstants.IS_BETA
                        && NWSDataObject.Settings.LastBetaReportSent != ProgramConstants.MAJOR_VERSION)
                    {
                        new BetaVersionTestingOnLoadView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    #endregion

                    if (NWSDataObject.PasswordValid)
                    {
                        #region Backup Reminder
                        try
                        {
                            // When this returns true, the backup reminder is shown. A dialog
                            // result of true starts a full backup before the update check.
                            isPasswordCreated = SettingsViewModel.CheckBackupReminder();

                            if (isPasswordCreated)
                            {
                                if (new BackupReminderView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                                {
                                    BackupRestoreViewModel.BackupAllDataExecute();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogWriter.WriteErrorLog("=> MainViewModel MainWindow_LoadedAsync - CheckBackupReminder - Error: " + ex.ToString());
                            hadInitialErrors = true;
                        }
                        #endregion

                        #region Update Connector Check
                        try
                        {
                            _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Program Updates - CHECKING{Environment.NewLine}";

                            // A null UpdateConnector skips the check, but the COMPLETED line is
                            // still logged.
                            if (UpdateConnector != null) await Task.Run(() => UpdateConnector.CheckForUpdatesExecute());

                            _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Program Updates - COMPLETED{Environment.NewLine}";
                        }
                        catch (Exception ex)
                        {
                            LogWriter.WriteErrorLog("=> MainViewModel MainWindow_LoadedAsync - UpdateConnector.CheckForUpdates() - Error: " + ex.ToString());
                            hadInitialErrors = true;
                        }
                        #endregion
                    }
                    else
                    {
                        // An invalid password skips both the backup reminder and the update check,
                        // and writes only this log line.
                        LogWriter.WriteErrorLog("MainWindow_LoadedAsync() PASSWORD INVALID");
                    }
                }

                // WHICH WINDOW TO SHOW AFTER startup - Errors, Beta Feedback, Registration Feedback, or Tips
                if (hadInitialErrors)
                {
                    // The error notice takes priority: when any guarded step failed, neither the
                    // feedback dialog nor the tips dialog is shown.
                    Application.Current.Dispatcher.Invoke(new Action(() => new CustomErrorSmallView($"Warning: There were non-critical errors while loading NWS Desktop." + Environment.NewLine + Environment.NewLine +
                    "If you often see this message, please check your Error Logs and Contact Us for assistance." + Environment.NewLine + Environment.NewLine +
                    $"Error Logs are located in: {ProgramConstants.ERROR_LOGS_FOLDER}", "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()));
                }
                else
                {
                    // .Days gives whole days, truncated. An expiry 45.7 days away gives 45, which
                    // is within range. One 30.9 days away gives 30, which fails the "> 30" test.
                    // So paid licences are asked for feedback only when 31 to 209 whole days
                    // remain, and only when no update, beta build or backup prompt is pending.
                    if (NWSDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Free && NWSDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial
                        && (NWSDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days < 210
                        && (NWSDataObject.RegistrationProcessor.RegistrationExpiryDate - DateTime.Now).Days > 30
                        && !NWSDataObject.Settings.FeedbackProvided
                        && SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && SelectedViewModel != UpdatesViewModel
                        && !NWSDataObject.ProgramUpdateAvailable
                        && !NWSDataObject.BetaUpdateAvailable
                        && !ProgramConstants.IS_BETA
                        && !isPasswordCreated)
                    {
                        NWSDataObject.FeedbackSelectedCountryCode = NWSDataObject.Congregation.CountryCode;
                        // FeedbackProvided is set before the dialog opens, so the request is made
                        // once even if the user closes the dialog without answering.
                        NWSDataObject.Settings.FeedbackProvided = true;
                        new FeedbackView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else if (NWSDataObject.Settings.ShowTipsOnStartup && NWSDataObject.Tips.Count > 0 && SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && SelectedViewModel != UpdatesViewModel
                        && !NWSDataObject.ProgramUpdateAvailable
                        && !NWSDataObject.BetaUpdateAvailable
                        && !ProgramConstants.IS_BETA
                        && !isPasswordCreated)
                    {
                        // Next(Count) returns a value from 0 to Count - 1, and Count was checked
                        // to be above zero, so a tip is always found.
                        NWSDataObject.SelectedTip = NWSDataObject.Tips.ElementAtOrDefault(NWSDataObject.Random.Next(NWSDataObject.Tips.Count));
                        new TipsView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                }

                #region Timers
                // DispatcherTimer ticks on the UI thread, so the tick handlers can touch bound
                // properties directly.
                _inactivityTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMinutes(1)
                };
                _inactivityTimer.Tick += InactivityTimerTick;
                _inactivityTimer.Start();

                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Created Program Inactivity Timer{Environment.NewLine}";

                _uptimeTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMinutes(1)
                };
                _uptimeTimer.Tick += UptimeTimer_Tick;
                _uptimeTimer.Start();

                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Created Program Open Timer{Environment.NewLine}";

                // The close timer is created and wired here but not started.
                _closeTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromSeconds(1)
                };
                _closeTimer.Tick += CloseTimerTick;

                Application.Current.MainWindow.PreviewMouseDown += MainWindow_PreviewMouseDown;

                _startupLog += $"{MainWindow.StartupStopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: Stopping Startup Logging{Environment.NewLine}{Environment.NewLine}";

                #endregion
                #region End Startup logging
                _startupLog += $"=== NWS Desktop Loading complete ==={Environment.NewLine}";
                // This is the last entry, so it has no trailing newline. The invariant culture
                // keeps the timestamp format the same on every system locale.
                _startupLog += $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}"; // <- NO NEW LINE THIS IS LAST        
                // The stopwatch is stopped and the accumulated log is written only once, after
                // every startup step above has finished.
                MainWindow.StartupStopwatch.Stop();
                LogWriter.WriteStartupLog(_startupLog);
                #endregion
            }
            else
            {
                LogWriter.WriteErrorLog("MainWindow_LoadedAsync() NOT LOADED SUCCESFULLY");
            }
        }
    }
}
