/*
 * Downloads a program update installer and runs it. DownloadNowExecute asks the user to confirm
 * when an update is flagged, starts an automatic backup on a worker thread, makes sure the updates
 * folder exists, and starts an asynchronous download from the beta or regular URL. Until progress
 * arrives, a one-second timer counts down from 15 and cancels the download when it runs out; the
 * first progress event stops that timer. On success the file is started as a process and the
 * application shuts down. Otherwise the failure text is shown and the update button is enabled
 * again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Views.OtherViews;
using Application = System.Windows.Application;

namespace LanbeRex.ViewModels.MeViewModels
{
    class UpdatesViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel _brilevioDataObject;
        private readonly Stopwatch sw = new Stopwatch();
        /// <summary>
        /// Shared across downloads. Each download sets its Interval and Enabled, and the first
        /// progress event or completion stops it.
        /// </summary>
        private readonly Timer downloadTimer = new Timer();
        /// <summary>
        /// Replaced by each download and disposed in Completed.
        /// </summary>
        private WebClient downloadUpdateWebClient;

        public UpdatesViewModel(CongregationDataViewModel brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        #region ViewModel Properties

        private string _updateProgressText = "";
        public string UpdateProgressText
        {
            get => _updateProgressText;
            set
            {
                if (_updateProgressText != value)
                {
                    _updateProgressText = value;
                    RaisePropertyChanged(nameof(UpdateProgressText));
                }
            }
        }

        private int _updateProgressPercent;
        public int UpdateProgressPercent
        {
            get => _updateProgressPercent;
            set
            {
                if (_updateProgressPercent != value)
                {
                    _updateProgressPercent = value;
                    RaisePropertyChanged(nameof(UpdateProgressPercent));
                }
            }
        }

        /// <summary>
        /// Starts true. It is set false while a download runs and back to true on any failure or
        /// cancellation.
        /// </summary>
        private bool _canUpdateNow = true;
        public bool CanUpdateNow
        {
            get => _canUpdateNow;
            set
            {
                if (_canUpdateNow != value)
                {
                    _canUpdateNow = value;
                    RaisePropertyChanged(nameof(CanUpdateNow));
                }
            }
        }

        private bool _downloadFailed;
        public bool DownloadFailed
        {
            get => _downloadFailed;
            set
            {
                if (_downloadFailed != value)
                {
                    _downloadFailed = value;
                    RaisePropertyChanged(nameof(DownloadFailed));
                }
            }
        }

        #endregion

        private void DownloadFile(string urlAddress, string location)
        {
            // The handlers are attached before the download starts, so no progress or completion
            // event is missed.
            downloadUpdateWebClient = new WebClient { Encoding = System.Text.Encoding.UTF8 };
            downloadUpdateWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
            downloadUpdateWebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);

            sw.Start();
            try
            {
                // Seconds countdown to show download is failing
                var countdown = 15;
                UpdateProgressText = _brilevioDataObject.ProgramUI.GettingDownload + "..." + countdown;
                downloadTimer.Elapsed += Elapsed;
                downloadTimer.Interval = 1000;
                downloadTimer.Enabled = true;
                // A local function that captures countdown, so each download gets its own counter.
                // It runs on each timer tick.
                void Elapsed(object sender, ElapsedEventArgs args)
                {
                    if (countdown <= 1)
                    {
                        // Unsubscribes itself before cancelling. The cancellation then reaches
                        // Completed with Cancelled set, which only re-enables CanUpdateNow and
                        // leaves this failure text in place.
                        downloadTimer.Elapsed -= Elapsed;
                        UpdateProgressText = _brilevioDataObject.ProgramUI.DownloadFailedPleaseTryAgain;
                        DownloadFailed = true;
                        CanUpdateNow = true;
                        downloadUpdateWebClient.CancelAsync();
                        return;
                    }
                    else
                    {
                        countdown--;
                        UpdateProgressText = _brilevioDataObject.ProgramUI.GettingDownload + "..." + countdown;
                    }
                }

                // Asynchronous
                var address = new Uri(urlAddress);
                // Returns at once; progress and completion arrive through the handlers.
                downloadUpdateWebClient.DownloadFileAsync(address, location);
            }
            catch (Exception)
            {
                // Reached if the address is not a valid URI or the asynchronous download fails to
                // start.
                UpdateProgressText = _brilevioDataObject.ProgramUI.DownloadFailedPleaseTryAgain;
                DownloadFailed = true;
                CanUpdateNow = true;
            }
        }

        void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Any progress shows the transfer is moving, so the countdown timer is stopped.
            downloadTimer.Enabled = false;
            UpdateProgressPercent = e.ProgressPercentage;
            // Bytes are shown in binary megabytes with two decimals, so 5,242,880 bytes gives 5.00
            // MB.
            UpdateProgressText = (e.BytesReceived / 1024d / 1024d).ToString("0.00") + " MB";
        }

        void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Runs for success, error and cancellation alike, so the stopwatch, client and timer
            // are cleaned up first.
            sw.Reset();
            downloadUpdateWebClient.Dispose();
            downloadTimer.Enabled = false;

            // Cancellation comes from the countdown, which has already set the failure text and
            // flag. Success further requires no error and an installer larger than 1,000,000
            // bytes, so a missing or smaller file counts as failure.
            if (e.Cancelled)
            {
                CanUpdateNow = true;
            }
            else if (e.Error == null && File.Exists(ProgramConstants.UPDATES_FOLDER + ProgramConstants.NEW_UPDATE_FILENAME) &&
                new FileInfo(ProgramConstants.UPDATES_FOLDER + ProgramConstants.NEW_UPDATE_FILENAME).Length > 1000000)
            {
                Task.Delay(200);

                // Starting the installer and shutting down go together: the application exits only
                // when the process starts without an exception.
                try
                {
                    // Execute the .exe
                    Process.Start(ProgramConstants.UPDATES_FOLDER + ProgramConstants.NEW_UPDATE_FILENAME);
                    // Close down of the program
                    Application.Current.Shutdown();
                }
                catch (Exception)
                {
                    // Error: Cannot open file.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Shown through the dispatcher, so the window is created on the UI thread.
                        var errorView = new CustomErrorSmallView(
                            "Cannot open Update file. Please close BRILEVIO Desktop and try again.",
                            ""
                            );
                        errorView.Owner = Application.Current.MainWindow;
                        errorView.DataContext = this;
                        errorView.ShowDialog();
                    }));
                }
            }
            else
            {
                // Covers a download error, or a file that is missing or not larger than 1,000,000
                // bytes.
                UpdateProgressText = _brilevioDataObject.ProgramUI.DownloadFailedPleaseTryAgain;
                DownloadFailed = true;
                CanUpdateNow = true;
            }
        }

        public System.Windows.Input.ICommand DownloadNow => new RelayCommand(DownloadNowExecute);

        private void DownloadNowExecute()
        {
            // Ask to update BRILEVIO Desktop, download update and run it
            if (_brilevioDataObject.ProgramUpdateAvailable)
            {
                // Warning, major changes
                var yes = new CustomWarningMediumView(
                    _brilevioDataObject.ProgramUI.UpdateMajorMessage,
                    _brilevioDataObject.ProgramUI.UpdateMajorQuestion)
                { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                // Anything but an explicit yes, including closing the dialog, aborts before any
                // state changes.
                if (yes != true)
                {
                    return;
                }
            }

            // Disables the button and clears any earlier failure before the new attempt.
            CanUpdateNow = false;
            DownloadFailed = false;

            // Automatic Backup, then download
            var fw = new FileWriter(_brilevioDataObject);
            // The backup is started and not awaited, so it runs alongside the download.
            Task.Run(() => fw.WriteAutomaticBackup(true));

            // Create folder if it doesn't exist
            if (!Directory.Exists(ProgramConstants.UPDATES_FOLDER))
            {
                Directory.CreateDirectory(ProgramConstants.UPDATES_FOLDER);
            }

            // The beta URL takes precedence whenever a beta update is flagged. Both URLs write to
            // the same file path.
            if (_brilevioDataObject.BetaUpdateAvailable)
            {
                DownloadFile(ProgramConstants.BETA_UPDATE_FILE_URL, ProgramConstants.UPDATES_FOLDER + ProgramConstants.NEW_UPDATE_FILENAME);
            }
            else
            {
                DownloadFile(ProgramConstants.UPDATE_FILE_URL, ProgramConstants.UPDATES_FOLDER + ProgramConstants.NEW_UPDATE_FILENAME);
            }
        }
    }
}
