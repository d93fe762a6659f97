/*
 * Downloads a program update file in the background and reports its progress through bindable
 * properties. The DownloadNow command runs StartDownload, which makes sure the updates folder
 * exists, chooses the beta or regular URL, and calls DownloadUpdate with a path from
 * GetUpdateFilePath. DownloadUpdate starts an asynchronous WebClient download plus a one-second
 * countdown timer; the first progress event stops the timer, while UpdateCountdown cancels the
 * download if about fifteen ticks pass without progress. The completion handler accepts only an
 * existing file over 1,000,000 bytes and hands it to MainViewModel.RequestRestart; otherwise it
 * sets failure text and DownloadFailed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Timers;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using PublicSpeakerSharing;

internal sealed class UpdateViewModel : ObservableObject
{
    /// <summary>
    /// Supplies the ProgramUI message texts, the beta flag and the online version strings used
    /// throughout.
    /// </summary>
    private readonly CongregationDataViewModel dataViewModel;

    /// <summary>
    /// Measures elapsed transfer time for the remaining-time estimate; the completion handler
    /// resets it so the next download starts from zero.
    /// </summary>
    private readonly Stopwatch downloadStopwatch = new Stopwatch();

    /// <summary>
    /// One timer shared by DownloadUpdate, the progress handler and UpdateCountdown; enabling and
    /// disabling it is how the countdown is started and stopped.
    /// </summary>
    private readonly System.Timers.Timer countdownTimer = new System.Timers.Timer();

    /// <summary>
    /// Kept in a field so the completion handler checks the same file that DownloadFileAsync wrote.
    /// </summary>
    private string updateFilePath = string.Empty;

    private string updateProgressText = string.Empty;

    private int updateProgressPercent;

    private WebClient webClient;

    /// <summary>
    /// Starts true; StartDownload clears it, and the cancel, failure and successful-restart paths
    /// set it back.
    /// </summary>
    private bool canUpdateNow = true;

    private bool downloadFailed;

    public UpdateViewModel(CongregationDataViewModel UpdateWindow)
    {
        dataViewModel = UpdateWindow;
    }

    public string UpdateProgressText
    {
        get
        {
            return updateProgressText;
        }
        set
        {
            // The change event fires only when the value actually differs, so reassigning the same
            // text raises nothing.
            if (updateProgressText != value)
            {
                updateProgressText = value;
                RaisePropertyChanged(StringResolver.GetString(-280702611));
            }
        }
    }

    public int UpdateProgressPercent
    {
        get
        {
            return updateProgressPercent;
        }
        set
        {
            if (updateProgressPercent != value)
            {
                updateProgressPercent = value;
                RaisePropertyChanged(StringResolver.GetString(-280702652));
            }
        }
    }

    public bool CanUpdateNow
    {
        get
        {
            return canUpdateNow;
        }
        set
        {
            if (canUpdateNow != value)
            {
                canUpdateNow = value;
                RaisePropertyChanged(StringResolver.GetString(-280702632));
            }
        }
    }

    public bool DownloadFailed
    {
        get
        {
            return downloadFailed;
        }
        set
        {
            if (downloadFailed != value)
            {
                downloadFailed = value;
                RaisePropertyChanged(StringResolver.GetString(-280702795));
            }
        }
    }

    private void DownloadUpdate(string url, string filePath)
    {
        UpdateCountdown countdown = new UpdateCountdown();
        countdown.owner = this;
        updateFilePath = filePath;
        webClient = new WebClient();
        webClient.Encoding = System.Text.Encoding.UTF8;
        // Runs once per download, whether it finished, failed or was cancelled.
        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(delegate(object sender, AsyncCompletedEventArgs args)
        {
            downloadStopwatch.Reset();
            webClient.Dispose();
            // Stops the countdown so it cannot cancel or overwrite the text of a download that has
            // already ended.
            countdownTimer.Enabled = false;
            // Cancellation comes from UpdateCountdown, which has already set the failure text and
            // flag.
            if (args.Cancelled)
            {
                CanUpdateNow = true;
            }
            else if (args.Error == null && System.IO.File.Exists(updateFilePath) && new FileInfo(updateFilePath).Length > 1000000L)
            {
                // Reached only with no error and a file larger than 1,000,000 bytes; a file of
                // exactly 1,000,000 bytes takes the failure branch.
                try
                {
                    ((MainViewModel)Application.Current.MainWindow.DataContext).RequestRestart(updateFilePath, string.Empty);
                    // Set only when RequestRestart returns normally; the catch branch leaves
                    // CanUpdateNow unchanged.
                    CanUpdateNow = true;
                }
                catch (Exception)
                {
                    // ShowDialog runs through the application dispatcher so the dialog is created
                    // on the UI thread.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        new MessageDialog(dataViewModel.ProgramUI.CannotOpenUpdateFile, string.Empty)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                }
            }
            else
            {
                UpdateProgressText = dataViewModel.ProgramUI.DownloadFailedPleaseTryAgain;
                DownloadFailed = true;
                CanUpdateNow = true;
            }
        });
        webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnDownloadProgressChanged);
        // Started before DownloadFileAsync so elapsed time covers the whole transfer.
        downloadStopwatch.Start();
        try
        {
            // Allows 15 seconds for the first progress event before UpdateCountdown gives up.
            countdown.secondsRemaining = 15;
            UpdateProgressText = dataViewModel.ProgramUI.GettingDownload + StringResolver.GetString(-280816346) + countdown.secondsRemaining.ToString();
            countdownTimer.Elapsed += new ElapsedEventHandler(countdown.OnCountdownElapsed);
            countdownTimer.Interval = 1000.0;
            countdownTimer.Enabled = true;
            // A malformed url throws here and falls into the catch below, giving the same failure
            // state as a failed download.
            Uri address = new Uri(url);
            webClient.DownloadFileAsync(address, filePath);
        }
        catch (Exception)
        {
            UpdateProgressText = dataViewModel.ProgramUI.DownloadFailedPleaseTryAgain;
            DownloadFailed = true;
            CanUpdateNow = true;
        }
    }

    private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs evt)
    {
        countdownTimer.Enabled = false;
        // Defaults to 1 so a 0 percent report cannot divide by zero.
        int num = 1;
        if (evt.ProgressPercentage > 0)
        {
            num = evt.ProgressPercentage;
        }
        // Projects total time as elapsed × 100 / percent, subtracts elapsed and truncates to
        // minutes: at 25% after 60 s, 240 − 60 = 180 s gives 3.
        int num2 = (int)((100.0 / num * downloadStopwatch.Elapsed.TotalSeconds - downloadStopwatch.Elapsed.TotalSeconds) / 60.0);
        string text;
        // Truncation means any estimate under 60 s, such as 59 s, yields 0 and takes the else
        // branch.
        if (num2 > 0)
        {
            text = num2.ToString() + StringResolver.GetString(-280913476) + dataViewModel.ProgramUI.MinutesLeft;
        }
        else
        {
            text = dataViewModel.ProgramUI.LessThan1MinuteLeft;
        }
        UpdateProgressPercent = evt.ProgressPercentage;
        // Converts bytes to mebibytes, e.g. 5,242,880 bytes becomes 5.0 before formatting.
        UpdateProgressText = (evt.BytesReceived / 1024.0 / 1024.0).ToString(StringResolver.GetString(-280678742)) + StringResolver.GetString(-280702848) + text;
    }

    public System.Windows.Input.ICommand DownloadNow
    {
        get
        {
            Action parameter = new Action(StartDownload);
            // A new RelayCommand is built on every read, with no can-execute condition given here.
            return new RelayCommand(parameter);
        }
    }

    private void StartDownload()
    {
        CanUpdateNow = false;
        DownloadFailed = false;
        try
        {
            // Only IOException and UnauthorizedAccessException are caught; any other exception
            // propagates.
            if (!Directory.Exists(ProgramConstants.UPDATES_FOLDER))
            {
                Directory.CreateDirectory(ProgramConstants.UPDATES_FOLDER);
            }
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            UpdateProgressText = dataViewModel.ProgramUI.DownloadFailedPleaseTryAgain;
            DownloadFailed = true;
            CanUpdateNow = true;
            HelperMethods.ReportException(ex, dataViewModel.ProgramUI);
            return;
        }
        // The beta URL takes precedence whenever BetaUpdateAvailable is true.
        if (dataViewModel.BetaUpdateAvailable)
        {
            DownloadUpdate(ProgramConstants.BETA_UPDATE_FILE_URL, GetUpdateFilePath());
            return;
        }
        DownloadUpdate(ProgramConstants.UPDATE_FILE_URL, GetUpdateFilePath());
    }

    private string GetUpdateFilePath()
    {
        // Falls back to the built-in version when the online value is null or whitespace.
        string text = string.IsNullOrWhiteSpace(dataViewModel.OnlineNWSDesktopMajorVersion) ? ProgramConstants.MAJOR_VERSION : dataViewModel.OnlineNWSDesktopMajorVersion;
        string text2 = string.IsNullOrWhiteSpace(dataViewModel.OnlineNWSDesktopMinorVersion) ? ProgramConstants.MINOR_VERSION.ToString() : dataViewModel.OnlineNWSDesktopMinorVersion.Replace(StringResolver.GetString(-280758471), string.Empty);
        // Builds folder / prefix + major + separator + minor + suffix, with separator and suffix
        // resolved at run time.
        return Path.Combine(ProgramConstants.UPDATES_FOLDER, ProgramConstants.NEW_UPDATE_FILENAME_PREFIX + text + StringResolver.GetString(-280919788) + text2 + StringResolver.GetString(-281012525));
    }

    private sealed class UpdateCountdown
    {
        public UpdateViewModel owner;

        public int secondsRemaining;

        public UpdateCountdown()
        {
        }

        internal void OnCountdownElapsed(object obj, ElapsedEventArgs evt)
        {
            // Counting from 15, fourteen ticks bring the count to 1 and the fifteenth triggers
            // cancellation, roughly 15 seconds.
            if (secondsRemaining <= 1)
            {
                // A new delegate over the same method and target compares equal, so this removes
                // the subscription added in DownloadUpdate.
                owner.countdownTimer.Elapsed -= new ElapsedEventHandler(OnCountdownElapsed);
                owner.UpdateProgressText = owner.dataViewModel.ProgramUI.DownloadFailedPleaseTryAgain;
                owner.DownloadFailed = true;
                owner.CanUpdateNow = true;
                // Leads to the completion handler with Cancelled set, which disables the timer and
                // resets CanUpdateNow.
                owner.webClient.CancelAsync();
            }
            else
            {
                int num = secondsRemaining;
                secondsRemaining = num - 1;
                owner.UpdateProgressText = owner.dataViewModel.ProgramUI.GettingDownload + StringResolver.GetString(-280816346) + secondsRemaining.ToString();
            }
        }
    }
}
