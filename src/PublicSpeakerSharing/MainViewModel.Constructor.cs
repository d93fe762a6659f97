/*
 * Builds the main window's view model and runs the program's startup in its constructor. The
 * startup creates the program folders and copies the shipped meeting data. It then loads program
 * data and user data into NWSDataObject, starts background clean-up, creates the child view models
 * and the update checker, and finally selects MeViewModel. Each step appends a stopwatch-stamped
 * line to LoadingLog. Fatal failures go through ShowLoadError, which shows ErrorLoadingViewModel
 * once and ends the constructor; non-fatal failures are only added to LoadingErrorMessage and
 * written to the error log at the end. Timer handlers count inactivity, refresh received app data
 * and count down a close warning that ends by closing the main window, and most bindable
 * properties notify only on a real change.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Filled together by RequestRestart just before it closes the main window; both stay empty
        /// otherwise.
        /// </summary>
        private string restartOperation = string.Empty;
        private string restartMessage = string.Empty;
        /// <summary>
        /// Startup trace built by the constructor, one line per step, most prefixed with the
        /// elapsed time of MainWindow.stopwatch; the program-file failure path copies the whole
        /// trace into LoadingErrorMessage.
        /// </summary>
        private string LoadingLog = string.Empty;
        /// <summary>
        /// The initializer creates one CongregationDataViewModel and stores it both in
        /// CurrentAppViewModel.Instance.CurrentUser and in this field, because an assignment
        /// expression yields the assigned object, so both names refer to the same instance.
        /// </summary>
        private CongregationDataViewModel nwsDataObject = NWS_Desktop.ViewModels.CurrentAppViewModel.Instance.CurrentUser = new CongregationDataViewModel();
        private string mainHeading = string.Empty;
        /// <summary>
        /// Starts true; each load step overwrites it with its own result, and ShowLoadError forces
        /// it to false.
        /// </summary>
        private bool loadedSuccesfully = true;
        private string loadingErrorMessage = string.Empty;
        private string loadingErrorOperation = string.Empty;
        public List<MainHeadingIndex> MainHeadingIndexes = new List<MainHeadingIndex>();
        private int mainHeadingLimit = 4;
        private string firstNameText = string.Empty;
        private string emailText = string.Empty;
        /// <summary>
        /// These collections start empty rather than null, so code that enumerates them right after
        /// construction, such as AttachmentsText, has something to walk.
        /// </summary>
        private ObservableCollection<ExportItem> attachments = new ObservableCollection<ExportItem>();
        private ObservableCollection<ReportMonth> monthsList = new ObservableCollection<ReportMonth>();
        private ObservableCollection<ServiceWeek> quickStepWeeks = new ObservableCollection<ServiceWeek>();
        /// <summary>
        /// Placeholder view shown while startup is still running and after any fatal load error.
        /// </summary>
        private PlaceholderViewModel errorLoadingViewModel = new PlaceholderViewModel();
        private int GlobalLanguageGroupID = -2;

        #region Constructor
        public MainViewModel()
        {
            // Selecting the error placeholder first means any early return below leaves that view
            // on screen instead of no view at all.
            SelectedViewModel = ErrorLoadingViewModel;

            // The first log line is the current time, formatted with a pattern read from the
            // resource table under the invariant culture, so the text does not depend on the
            // machine's locale.
            LoadingLog = DateTime.Now.ToString(ResourceStrings.GetString(-280912521), System.Globalization.CultureInfo.InvariantCulture) + System.Environment.NewLine;
            LoadingLog += "Setting up view model" + System.Environment.NewLine + System.Environment.NewLine;

            // The Closing handler receives the CancelEventArgs, so MainWindowClosing is able to
            // cancel the close; OnLoaded runs when the window raises Loaded.
            Application.Current.MainWindow.Closing += (sender, e) => MainWindowClosing(e);
            Application.Current.MainWindow.Loaded += OnLoaded;

            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " Setting EM" + Environment.NewLine;

            // FileWriter is built on the same NWSDataObject instance that the rest of startup
            // loads data into.
            fileWriter = new FileWriter(NWSDataObject);

            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " EM set" + Environment.NewLine;

            #region Events used for connecting to other viewmodels.
            // Only the handler delegates are stored here; in this constructor
            // fileWriterChangedHandler and progressChangedHandler are attached to connectors
            // further down, after the data they watch exists.
            fileWriterChangedHandler = OnSharingStatusChanged;
            saveAndPrintChangedHandler = OnCreateNewEmailChanged;
            progressChangedHandler = OnProgramUpdateAvailableChanged;
            importExportChangedHandler = OnTerritoryPropertyChanged;
            publicTalksLocalChangedHandler = OnPublicTalkSelectionChanged;

            // Forwards a selection change in the away public talks view to the sharing view,
            // reacting only to the one property whose name is read from the resource table.
            publicTalksAwayChangedHandler = (object sender, PropertyChangedEventArgs e) =>
            {
                // Changes are ignored while the program has not loaded successfully, so a failed
                // start never drives the sharing view.
                if (!LoadedSuccesfully) { return; }

                if (e.PropertyName == ResourceStrings.GetString(-280659830))
                {
                    // 0 is passed on when no request is selected; with a selected request whose ID
                    // is 12 the call becomes SelectPublicSpeakerRequest(12, true).
                    int requestId = 0;
                    if (PublicTalksAwayViewModel.SelectedPublicSpeakerRequest != null)
                    {
                        requestId = PublicTalksAwayViewModel.SelectedPublicSpeakerRequest.ID;
                    }
                    PublicSpeakerSharingViewModel.SelectPublicSpeakerRequest(requestId, true);
                }
            };
            #endregion

            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ResourceStrings.GetString(-280674100) + Environment.NewLine;

            #region Create all folders that the program requires.
            // Only IOException and UnauthorizedAccessException are caught here; any other
            // exception type leaves the constructor.
            try
            {

                // Make all folders that the program requires for normal running incase they do not exist.
                _ = Directory.CreateDirectory(ProgramConstants.NW_SCHEDULER_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.MY_DATA_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.ATTACHMENTS_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.AUTOMATIC_BACKUP_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.MAP_CACHE_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.UPDATES_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.MINOR_UPDATES_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.TEMP_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.DATA_ADD_UPDATE_DELETE_LOGS_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.DATA_EXPIRED_LOGS_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.ERROR_LOGS_FOLDER);
                _ = Directory.CreateDirectory(ProgramConstants.LOGS_FOLDER + @"\Diagnostics\");
                // Meeting data comes with the updates; until one has come, the weeks shipped with the program are used.
                if (!Directory.Exists(ProgramConstants.MEETING_DATA_FOLDER))
                    foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "MeetingData", "*.json", SearchOption.AllDirectories))
                        File.Copy(file, Path.Combine(Directory.CreateDirectory(Path.Combine(ProgramConstants.MEETING_DATA_FOLDER, Path.GetFileName(Path.GetDirectoryName(file)))).FullName, Path.GetFileName(file)));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Reached when creating a folder or copying the shipped meeting data fails. The
                // copy runs only while MEETING_DATA_FOLDER is absent and puts each .json file
                // found at any depth under the program's MeetingData folder into a subfolder named
                // after its own parent directory, so MeetingData\a\b\x.json becomes
                // MEETING_DATA_FOLDER\b\x.json. File.Copy does not overwrite, so two sources with
                // the same target raise IOException, as does a missing MeetingData folder; either
                // one ends startup here.
                ShowLoadError("Failed to Create Folders", e);
                return;
            }
            #endregion



            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " Finished creating folders" + Environment.NewLine;


            // Holds the step's log text between the call and its append to LoadingLog.
            string file_setup_log = String.Empty;
            (bool, string, string) loading = (false, String.Empty, String.Empty);
            #region Set all of the files ready for the NWAppData object.
            try
            {
                file_setup_log = String.Empty;
                // LoadProgramData returns (success, log text, error message); the error message
                // replaces whatever LoadingErrorMessage held before.
                loading = NWSDataObject.LoadProgramData(MainWindow.stopwatch);
                // Assigning false here already runs the setter's side effects, collapsing
                // MeExpanded and selecting the error view, before ShowLoadError is called.
                LoadedSuccesfully = loading.Item1;
                file_setup_log = loading.Item2;
                LoadingErrorMessage = loading.Item3;
                LoadingLog += file_setup_log;

                if (LoadedSuccesfully)
                {
                    // The sharing connector is subscribed only after a successful load, and only
                    // if the load created one.
                    if (NWSDataObject.SharingConnector1 != null)
                    {
                        NWSDataObject.SharingConnector1.PropertyChanged += fileWriterChangedHandler;
                    }
                }
                else
                {
                    // Reached when LoadProgramData reports failure without throwing; its message
                    // is already in LoadingErrorMessage, so no exception is passed.
                    ShowLoadError("Failed Opening Program Files", null); return;
                }

                // The single most important action the program does is Setting Up the Program Files, otherwise the program will 
                // not be able to function at all.
            }
            catch (Exception e)
            {
                // The whole LoadingLog so far is appended, so the error view and the error log
                // show how far startup got before the exception.
                LoadingErrorMessage += Environment.NewLine + "Error importing program files.  Please make sure you have logged in and have "
                    + "permission to access the data." + Environment.NewLine + "SetupException:" + LoadingLog + Environment.NewLine + "Exception: " + e.ToString();

                ShowLoadError("Failed Opening Program Files", e);
                return;
            }
            #endregion

            string error_logs_setup_log;
            if (LoadedSuccesfully)
            {
                #region Clean up unneeded files after the program files are set up.  If the program files did not open correctly, at least we don't destroy anything.
                try
                {
                    error_logs_setup_log = string.Empty;
                    // Second load step, for the user's own data; it again returns (success, log,
                    // message), and its message replaces the one left by LoadProgramData.
                    loading = NWSDataObject.LoadMyData(MainWindow.stopwatch, false);
                    LoadedSuccesfully = loading.Item1;
                    error_logs_setup_log = loading.Item2;
                    LoadingErrorMessage = loading.Item3;
                    LoadingLog += error_logs_setup_log;

                    if (!LoadedSuccesfully)
                    {
                        // As with program files, a reported failure without an exception ends
                        // startup with the error view.
                        ShowLoadError("Fail Opening Error Logs", null);
                        return;
                    }
                }
                catch (Exception e)
                {
                    LoadingErrorMessage += Environment.NewLine + "Error importing program files.  Please make sure you have logged in and have "
                        + "permission to access the data." + Environment.NewLine + "Exception: " + e.ToString();

                    ShowLoadError("Fail Opening Error Logs", e);
                    return;
                }

                try
                {
                    // Started without waiting, so startup does not block on it. The continuation
                    // reads t.Exception when the task faults, which marks the exception as
                    // observed. Only an exception thrown synchronously by the call itself reaches
                    // the catch below, and that is logged without stopping startup.
                    _ = NWSDataObject.InitializeAsync().ContinueWith(t => { if (t.IsFaulted) { _ = t.Exception; } }, TaskScheduler.Default);
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " Started clean up" + Environment.NewLine;
                }
                catch (Exception e)
                {
                    DiagnosticLogger.WriteErrorLog("Failed calling NWSDataObject.CleanUpFilesAsync()." + e?.ToString(), e, "Exception", false);
                }

                try
                {
                    // A failure here is logged as a diagnostic error and startup carries on.
                    NWSDataObject.LoadConnections();
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " Finish clean up" + Environment.NewLine;
                }
                catch (Exception e)
                {
                    DiagnosticLogger.WriteErrorLog("Failed clearing old log files." + e?.ToString(), e, "Exception", false);
                }
                #endregion

                try
                {
                    // Old backups are deleted on a thread-pool thread and the task is discarded,
                    // so exceptions inside DeleteOldBackups are not seen here; the catch only sees
                    // a failure to start the task, which is recorded but not fatal.
                    _ = Task.Run(DeleteOldBackups);
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ResourceStrings.GetString(-280673436) + Environment.NewLine;
                }
                catch (Exception e)
                {
                    LoadingErrorMessage += ResourceStrings.GetString(-280673470) + e.ToString();
                }

                try
                {
                    // Creating the child view models is the last fatal step: a failure adds to
                    // LoadingErrorMessage and shows the error view with an operation built from a
                    // resource string followed by the current LoadingErrorOperation.
                    CreateViewModels();
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ResourceStrings.GetString(-280673661) + Environment.NewLine;
                }
                catch (Exception e)
                {
                    LoadingErrorMessage = LoadingErrorMessage + ResourceStrings.GetString(-280673564) + e.ToString();
                    ShowLoadError(ResourceStrings.GetString(-280673754) + LoadingErrorOperation, e);
                    return;
                }

                #region Change Update Stuff

                try
                {
                    // The checker is handed to UpdatesViewModel when CreateViewModels made one, so
                    // both share one instance, and its property changes go to
                    // OnProgramUpdateAvailableChanged; failures here are only recorded in the
                    // message.
                    UpdateConnector = new UpdateChecker(NWSDataObject);
                    if (UpdatesViewModel != null) UpdatesViewModel.UpdateConnector = UpdateConnector;
                    UpdateConnector.PropertyChanged += progressChangedHandler;
                    LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " Update Connector" + Environment.NewLine;
                }
                catch (Exception e)
                {
                    LoadingErrorMessage = LoadingErrorMessage + "Error creating update connector. " + e.ToString();
                }

                #endregion

                // set the page to display to the default first page
                SelectedViewModel = MeViewModel;

                // Reached only when every fatal step succeeded and MeViewModel is now the selected
                // view.
                LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " Done setting up MainWindow" + Environment.NewLine;
            }
            else // not signed in succesfully.
            {
                // Shows the login failure view; since ShowLoadError acts only on its first call,
                // this does nothing if an earlier step already showed an error.
                ShowLoadError("Failed Logging In", null);
            }

            // Non-fatal errors gathered above are written to the error log here; the fatal paths
            // returned earlier, after ShowLoadError had logged them.
            if (!String.IsNullOrWhiteSpace(LoadingErrorMessage))
            {
                DiagnosticLogger.WriteErrorLog(LoadingErrorMessage, null, "Exception", false);
            }

            LoadingLog += MainWindow.stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ResourceStrings.GetString(-280670837) + Environment.NewLine;

            LoadingLog += Environment.NewLine + "Done" + Environment.NewLine + Environment.NewLine;
        }
        #endregion

        #region Private Methods.
        /// <summary>
        /// This method is a summary of what to do when the app needs to display an error view.  It also includes procedures for displaying several 
        /// different error messages.  Gives the user options to report the error, upload the logs, retry opening it, or restore a backup.
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="exception"></param>
        private void ShowLoadError(string operation, Exception exception)
        {
            // Only the first error is shown: later calls return at once, so the operation and
            // message of the first failure are what the user sees.
            if (loadErrorShown) return;
            loadErrorShown = true;

            // Kept so that later code can include the failed operation in its own text.
            LoadingErrorOperation = operation;

            // If Exception variable is not empty, and the LoadingErrorMessage does not already contain the exception
            // add the exception to the LoadingErrorMessage.
            if (exception != null) if (!(LoadingErrorMessage ?? String.Empty).Contains(exception.ToString())) LoadingErrorMessage += Environment.NewLine + exception?.ToString();

            // Builds the final text as operation, then version, then details. For example, "Failed
            // Opening Program Files" comes first, ProgramVersion next, then the accumulated
            // message, with the exception text appended above only if it was not already in it.
            LoadingErrorMessage = operation + Environment.NewLine + ProgramVersion + Environment.NewLine + LoadingErrorMessage;
            // Tells the view to re-read ProgramLoadingPicturesVisibility now that loading has
            // ended in an error.
            base.RaisePropertyChanged("ProgramLoadingPicturesVisibility");

            try
            {
                // The exception text is passed as a Func, so it is built only if the logger asks
                // for it; any failure of the diagnostic log is swallowed so it cannot stop the
                // error view from showing.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operation, new Func<object>(() => HelperMethods.ConstructExceptionString(exception)), true);
            }
            catch
            {
                // Do nothing.
            }

            // Goes through the setter so MeExpanded collapses and commands requery; the explicit
            // notification after it fires even when the value was already false and the setter
            // stayed silent.
            LoadedSuccesfully = false;
            base.RaisePropertyChanged("LoadedSuccesfully");

            // Set again directly because the setter switches views only when the value changes,
            // and a load result may already have made it false.
            SelectedViewModel = ErrorLoadingViewModel;

            // The full text, with operation and version prefixed, goes to the error log under its
            // own category.
            DiagnosticLogger.WriteErrorLog(LoadingErrorMessage, null, "LoadingProgram Error", false);
        }

        /// <summary>
        /// Checks whether the program is still running and the main window has not been closed.
        /// </summary>
        /// <returns></returns>
        private bool IsWindowAlive()
        {
            // True only while this view model has not flagged the window closed, a main window
            // exists, and the dispatcher has neither begun nor finished shutting down.
            return (!mainWindowClosed && Application.Current?.MainWindow != null && !Application.Current.Dispatcher.HasShutdownStarted && !Application.Current.Dispatcher.HasShutdownFinished);
        }

        /// <summary>
        /// Resets the inactivity count.
        /// </summary>
        private void ResetInactivity(object sender, EventArgs e)
        {
            // Zero restarts the count that OnInactivityTick compares with
            // INACTIVITY_CLOSE_MINUTES.
            inactiveMinutes = 0;
        }

        /// <summary>
        /// Counts the inactive minutes, and once the limit is reached it displays a warning that the program is about to close.
        /// </summary>
        private void OnInactivityTick(object sender, EventArgs e)
        {
            // Each tick adds one; with a limit of 30, the 30th tick without a ResetInactivity call
            // opens the warning.
            inactiveMinutes++;
            if (inactiveMinutes >= ProgramConstants.INACTIVITY_CLOSE_MINUTES)
            {
                try
                {
                    // The countdown timer starts before the dialog opens, and CloseWarningSeconds
                    // is set to the full limit so the dialog, bound to this view model, starts
                    // counting from it.
                    closeWarningTimer.Start();
                    CloseWarningSeconds = ProgramConstants.CLOSE_WARNING_SECONDS;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ProgramInactivityWarningView programInactivityWarningView = new ProgramInactivityWarningView
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };

                        // ShowDialog blocks until the dialog closes; a false or null result
                        // (GetValueOrDefault turns null into false) stops the countdown and sets
                        // both counters back to zero so the program keeps running.
                        if (!programInactivityWarningView.ShowDialog().GetValueOrDefault())
                        {
                            closeWarningTimer.Stop();
                            inactiveMinutes = 0;
                            closeWarningElapsedSeconds = 0;
                            return;
                        }

                        // A true result sets the elapsed count to the limit, so the next
                        // OnCloseWarningTick adds one, finds it past the limit and closes the main
                        // window.
                        closeWarningElapsedSeconds = ProgramConstants.CLOSE_WARNING_SECONDS;
                    }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Event handler that periodically refreshes the data received from the app.
        /// </summary>
        private void OnRefreshTick(object sender, EventArgs e)
        {
            // Once the program has been running longer than one hour, ConfirmExit is run on the UI
            // thread on every tick; any exception it throws is ignored.
            if (HelperMethods.HasProgramBeenRunningLongerThan(TimeSpan.FromHours(1)))
            {
                try { Application.Current.Dispatcher.Invoke(new Action(ConfirmExit)); } catch { }
            }

            // refreshTicks counts every tick, and the modulo makes the refresh run on every Nth
            // tick; with N = 15 that is ticks 15, 30, 45 and so on.
            refreshTicks++;
            if (refreshTicks % ProgramConstants.AUTOMATICALLY_REFRESH_RECEIVE_APP_DATA_MINUTES == 0)
            {
                // The refresh needs the app connector connected, at least one of the two
                // permissions, and the sharing connector connected or syncing; a null connector
                // makes its comparison false and skips the refresh.
                if (NWSDataObject.AppConnector?.AppStatus == AppStatus.Connected)
                {
                    if (NWSDataObject.UserAccess.CanReceiveAppData || NWSDataObject.CanAppReceiveAuxiliaryPioneerRequests)
                    {
                        if (NWSDataObject.SharingConnector1?.SharingStatus == SharingStatusTypes.Connected || NWSDataObject.SharingConnector1?.SharingStatus == SharingStatusTypes.Syncing)
                        {
                            // Runs on the thread pool and does not wait for either call; each call
                            // is made only when its own permission is set.
                            _ = Task.Run(async () =>
                            {
                                if (NWSDataObject.UserAccess.CanReceiveAppData)
                                        _ = NWSDataObject.AppConnector.ReceiveNWPAppData(false);
                                if (NWSDataObject.CanAppReceiveAuxiliaryPioneerRequests)
                                        _ = NWSDataObject.AppConnector.AutomaticallyImportAppData();
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts down the close warning and closes the main window when it runs out.
        /// </summary>
        private void OnCloseWarningTick(object sender, EventArgs e)
        {
            // Once the window is closed or missing, or the dispatcher is shutting down, the
            // countdown is stopped and nothing else happens.
            if (mainWindowClosed || Application.Current.Dispatcher.HasShutdownStarted || Application.Current.Dispatcher.HasShutdownFinished || Application.Current.MainWindow == null)
            {
                closeWarningTimer?.Stop();
                return;
            }

            // With a limit of 60, the first tick shows 59 and the 60th shows 0 and triggers the
            // close.
            closeWarningElapsedSeconds += 1;
            CloseWarningSeconds = ProgramConstants.CLOSE_WARNING_SECONDS - closeWarningElapsedSeconds;

            if (closeWarningElapsedSeconds >= ProgramConstants.CLOSE_WARNING_SECONDS)
            {
                // Prevents crashing at close
                try
                {
                    // Set the dialog view to be Cancel (Do not continue to use the program)
                    ProgramInactivityWarningViewDialogResult = System.Windows.Forms.DialogResult.Cancel;

                    // Mark the close warning as expired and close the main window
                    closeWarningExpired = true;
                    // The Cancel result and closeWarningExpired are set before Close, so they are
                    // already in place when the window's Closing event runs MainWindowClosing.
                    if (Application.Current.MainWindow != null)
                        Application.Current.MainWindow.Close();
                }
                catch (System.InvalidOperationException)
                {
                    // Window.Close throws InvalidOperationException when it is called while the
                    // window is already closing; the countdown is then stopped so it does not try
                    // again.
                    closeWarningTimer?.Stop();
                }
            }
        }
        #endregion

        /// <summary>
        /// Closes the main window so that the program can be restarted.
        /// </summary>
        public void RequestRestart(string operation, string message)
        {
            // Ignored once the main window has been closed.
            if (mainWindowClosed) return;

            restartOperation = operation;
            restartMessage = message;
            // Close raises the Closing event synchronously, so the two fields above are already
            // set when MainWindowClosing runs.
            Application.Current.MainWindow.Close();
        }

        public CongregationDataViewModel NWSDataObject
        {
            get { return nwsDataObject; }
            set { nwsDataObject = value; }
        }

        public bool DeveloperAccess
        {
            // Exact, case-sensitive comparison of the settings email with a string from the
            // resource table; it is evaluated on each read.
            get { return NWSDataObject.Settings.Email == ResourceStrings.GetString(-280670946); }
        }

        public Brush SharingIconColor
        {
            get
            {
                // The icon is white on every main view except MeView, where it uses the main brush
                // from settings.
                if (SelectedMainView != MainViews.MeView) return Brushes.White;
                return NWSDataObject.Settings.BRUSH_MAIN;
            }
        }

        public string MainHeading
        {
            get { return mainHeading; }
            set
            {
                // Like most setters below, this raises PropertyChanged only when the value
                // differs, using a property name read from the resource table.
                if (mainHeading != value)
                {
                    mainHeading = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280670864));
                }
            }
        }

        public bool LoadedSuccesfully
        {
            get { return loadedSuccesfully; }
            set
            {
                // Going to false collapses the Me section and shows the error view.
                // InvalidateRequerySuggested makes WPF re-evaluate CanExecute for commands tied to
                // CommandManager, so commands that depend on a successful load update their
                // enabled state.
                if (loadedSuccesfully != value)
                {
                    loadedSuccesfully = value;
                    if (!value)
                    {
                        MeExpanded = false;
                        SelectedViewModel = ErrorLoadingViewModel;
                    }
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280670910));
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public string LoadingErrorMessage
        {
            get { return loadingErrorMessage; }
            // Plain setter with no notification; startup both appends to it and replaces it, and
            // ShowLoadError puts the operation and version in front of it.
            set { loadingErrorMessage = value; }
        }

        public string LoadingErrorOperation
        {
            get { return loadingErrorOperation; }
            // Only code inside this class can assign it; in this file that is ShowLoadError.
            private set { loadingErrorOperation = value; }
        }

        public string ProgramVersion
        {
            get
            {
                // Both branches join MAJOR_VERSION and MINOR_VERSION with the same resource
                // separator; beta builds add one more resource suffix.
                if (!ProgramConstants.IS_BETA)
                {
                    return ProgramConstants.MAJOR_VERSION + ResourceStrings.GetString(-280921816) + ProgramConstants.MINOR_VERSION.ToString();
                }
                return ProgramConstants.MAJOR_VERSION + ResourceStrings.GetString(-280921816) + ProgramConstants.MINOR_VERSION.ToString() + ResourceStrings.GetString(-280670886);
            }
        }

        /// <summary>
        /// The properties from here to ProgramInactivityWarningViewDialogResult store values
        /// without raising PropertyChanged, so a bound control sees a new value only when it reads
        /// the property again.
        /// </summary>
        public string ConnectCloudMessage
        {
            get { return connectCloudMessage; }
            set { connectCloudMessage = value; }
        }

        public string DisplayMessageText
        {
            get { return displayMessageText; }
            set { displayMessageText = value; }
        }

        public UpdateChecker UpdateConnector
        {
            get { return updateConnector; }
            set { updateConnector = value; }
        }

        public bool AlsoDeleteFromSharing
        {
            get { return alsoDeleteFromSharing; }
            set { alsoDeleteFromSharing = value; }
        }

        public bool AlsoDisableNWPApp
        {
            get { return alsoDisableNWPApp; }
            set { alsoDisableNWPApp = value; }
        }

        public System.Windows.Forms.DialogResult ProgramInactivityWarningViewDialogResult
        {
            get { return programInactivityWarningViewDialogResult; }
            set { programInactivityWarningViewDialogResult = value; }
        }

        public int CloseWarningSeconds
        {
            get { return closeSeconds; }
            set
            {
                // Bound by the warning dialog; notifying only on change lets the shown countdown
                // update on each tick of the close warning timer.
                if (closeSeconds != value)
                {
                    closeSeconds = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671059));
                }
            }
        }

        public int ProgramOpenTimeMinutes
        {
            // Computed from HelperMethods on every read and never announced, so a binding shows
            // the uptime from the moment it last read it.
            get { return HelperMethods.GetUptimeMinutes(); }
        }

        public string ClosingViewMessage
        {
            get { return closingMessage; }
            set
            {
                if (closingMessage != value)
                {
                    closingMessage = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671097));
                }
            }
        }

        public bool MeExpanded
        {
            get { return hasChanges; }
            set
            {
                // Expanding is refused while the program is not loaded; collapsing is always
                // allowed, which the LoadedSuccesfully setter relies on when it forces the section
                // shut.
                if (!LoadedSuccesfully & value) return;

                if (hasChanges != value)
                {
                    hasChanges = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671074));
                }
            }
        }

        public string GettingStartedMessage
        {
            get { return gettingStartedText; }
            set
            {
                if (gettingStartedText != value)
                {
                    gettingStartedText = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280670999));
                }
            }
        }

        public string Password
        {
            get { return congregationName; }
            set
            {
                if (congregationName != value)
                {
                    congregationName = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280998084));
                }
            }
        }

        public bool ShowPassword
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671027));
                }
            }
        }

        public bool Updating
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280759238));
                }
            }
        }

        public bool IsProcessingOpenCongregation
        {
            get { return congregationBusyFlag; }
            set
            {
                if (congregationBusyFlag != value)
                {
                    congregationBusyFlag = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671010));
                }
            }
        }

        public string FirstName
        {
            get { return firstNameText; }
            set
            {
                if (firstNameText != value)
                {
                    firstNameText = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280933504));
                }
            }
        }

        public string Email
        {
            get { return emailText; }
            set
            {
                if (emailText != value)
                {
                    emailText = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280922866));
                }
            }
        }

        public string BetaProblemsFoundText
        {
            get { return betaProblemsText; }
            set
            {
                if (betaProblemsText != value)
                {
                    betaProblemsText = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671173));
                }
            }
        }

        public string BetaCommentsText
        {
            get { return betaCommentsText; }
            set
            {
                if (betaCommentsText != value)
                {
                    betaCommentsText = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671201));
                }
            }
        }

        public ObservableCollection<ExportItem> EmailAttachments
        {
            get { return attachments; }
            set
            {
                if (attachments != value)
                {
                    attachments = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671116));
                }
            }
        }

        public ExportItem SelectedEmailAttachment
        {
            get { return exportOptions; }
            set
            {
                if (exportOptions != value)
                {
                    exportOptions = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280671155));
                }
            }
        }

        public string AttachmentsText
        {
            get
            {
                string text = string.Empty;
                // Adds each attachment's name followed by a separator from the resource table,
                // then trims commas and spaces from both ends, which removes a trailing separator
                // made of those characters; an empty list yields an empty string. The text is
                // rebuilt on every read.
                foreach (ExportItem attachment in EmailAttachments)
                {
                    text = text + attachment.Name + ResourceStrings.GetString(-280914452);
                }
                return text.Trim(',', ' ');
            }
        }

        /// <summary>
        /// This and the following plain QuickStep properties hold the dialog's choices without
        /// notification; the two coordinator copy flags are stored in canImport and canExport.
        /// </summary>
        public PrintoutTypes QuickStepOption
        {
            get { return currentStage; }
            set { currentStage = value; }
        }

        public ObservableCollection<ReportMonth> QuickStepMonthsList
        {
            get { return monthsList; }
            set { monthsList = value; }
        }

        public bool QuickStepEmergencyContactListCondensed
        {
            get { return condensedContactListFlag; }
            set { condensedContactListFlag = value; }
        }

        public int QuickStepSelectedQuickStepCLMReminderType
        {
            get { return reminderTypeIndex; }
            set { reminderTypeIndex = value; }
        }

        public bool QuickStepCopyTheirPublicTalkCoordinator
        {
            get { return canImport; }
            set { canImport = value; }
        }

        public bool QuickStepCopyYourPublicTalkCoordinator
        {
            get { return canExport; }
            set { canExport = value; }
        }

        public int QuickStepSelectedPublicTalkEmailType
        {
            get { return quickStepSelectedPublicTalkEmailType; }
            set { quickStepSelectedPublicTalkEmailType = value; }
        }

        public ReportMonth QuickStepSelectedStartMonth
        {
            get { return quickStepSelectedStartMonth; }
            set
            {
                // Raises two notifications because more than one bound value depends on the start
                // month; QuickStepEndMonthsList, for one, is computed from it on each read.
                if (quickStepSelectedStartMonth != value)
                {
                    quickStepSelectedStartMonth = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280670301));
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280670323));
                }
            }
        }

        public List<ReportMonth> QuickStepEndMonthsList
        {
            get
            {
                // Returns a new list on every read: empty until a start month is chosen, otherwise
                // the months IsInQuickStepRange accepts, kept in QuickStepMonthsList order.
                if (QuickStepSelectedStartMonth == null) return new List<ReportMonth>();
                return QuickStepMonthsList.Where(IsInQuickStepRange).ToList();
            }
        }

        public ReportMonth QuickStepSelectedEndMonth
        {
            get { return quickStepSelectedEndMonth; }
            // No notification and no check against the start month; any ReportMonth is accepted.
            set { quickStepSelectedEndMonth = value; }
        }

        public ReportMonth QuickStepSelectedMonth
        {
            get { return quickStepSelectedMonth; }
            set
            {
                if (quickStepSelectedMonth != value)
                {
                    quickStepSelectedMonth = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280670240));
                    // The weeks are rebuilt after the notification and only on a real change, so
                    // setting the same month again keeps the current weeks.
                    RebuildQuickStepWeeks();
                }
            }
        }

        public ObservableCollection<ServiceWeek> QuickStepWeeks
        {
            get { return quickStepWeeks; }
            set
            {
                // The notification fires only when a different collection is assigned; additions
                // and removals inside the collection are reported by the ObservableCollection
                // itself.
                if (quickStepWeeks != value)
                {
                    quickStepWeeks = value;
                    base.RaisePropertyChanged(ResourceStrings.GetString(-280670265));
                }
            }
        }
    }
}
