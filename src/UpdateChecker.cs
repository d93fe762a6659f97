/*
 * Checks a remote version list for program and meeting-data updates, and publishes the results as
 * bindable properties for the UI. Both commands run their work on a background task and share the
 * Updating flag, so neither can start while the other runs. The version list comes back from
 * GetVersions as key/value pairs and is then passed on in order: to ReadLatestAppVersionConfig, to
 * ProcessVersions (which may start a hash-checked minor update download), and to
 * UpdateMeetingData. UpdateMeetingData replaces the local meeting data folder with a downloaded
 * zip.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using MicroMvvm;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

internal sealed class UpdateChecker : ObservableObject
{
    private readonly FileWriter FW;
    private readonly CongregationDataViewModel AWP;
    /// <summary>
    /// Strips U+FEFF (byte order mark) and U+200B (zero-width space) from downloaded text, so a
    /// note file holding only these characters counts as blank.
    /// </summary>
    private readonly Regex garbageReplacer = new Regex(@"[\uFEFF\u200B]");

    public UpdateChecker(CongregationDataViewModel awp)
    {
        AWP = awp;
        // The file writer shares the same view model; UpdateMeetingData uses it to empty the
        // updates folder before each download.
        FW = new FileWriter(AWP);
    }

    #region Properties

    private bool updating;

    /// <summary>
    /// Both command CanExecute checks read this flag, so while a check or refresh is running the
    /// other command is disabled too.
    /// </summary>
    public bool Updating
    {
        get => updating;

        set
        {
            if (updating != value)
            {
                updating = value;
                RaisePropertyChanged("Updating");
            }
        }
    }

    private string programVersionUpdateMessage;

    public string ProgramVersionUpdateMessage
    {
        get => programVersionUpdateMessage;

        set
        {
            if (programVersionUpdateMessage != value)
            {
                programVersionUpdateMessage = value;
                RaisePropertyChanged("ProgramVersionUpdateMessage");
            }
        }
    }

    private string meetingDataUpdateStatus;

    public string MeetingDataUpdateStatus
    {
        get => meetingDataUpdateStatus;

        set
        {
            if (meetingDataUpdateStatus != value)
            {
                meetingDataUpdateStatus = value;
                RaisePropertyChanged("MeetingDataUpdateStatus");
            }
        }
    }

    private bool programUpdateAvailableTrigger;
    public bool ProgramUpdateAvailableTrigger
    {
        get => programUpdateAvailableTrigger;

        set
        {
            if (programUpdateAvailableTrigger != value)
            {
                programUpdateAvailableTrigger = value;
                RaisePropertyChanged("ProgramUpdateAvailableTrigger");
            }
        }
    }

    private bool minorUpdateDownloadedSuccessfully;

    /// <summary>
    /// MinorUpdateReadyToInstall is computed from this value, so a change also raises a change
    /// notification for that property.
    /// </summary>
    public bool MinorUpdateDownloadedSuccessfully
    {
        get => minorUpdateDownloadedSuccessfully;

        set
        {
            if (minorUpdateDownloadedSuccessfully != value)
            {
                minorUpdateDownloadedSuccessfully = value;
                RaisePropertyChanged("MinorUpdateDownloadedSuccessfully");
                RaisePropertyChanged("MinorUpdateReadyToInstall");
            }
        }
    }

    private string minorUpdateDownloadFilePath = string.Empty;

    /// <summary>
    /// Also raises MinorUpdateReadyToInstall, because the readiness check hashes the file at this
    /// path.
    /// </summary>
    public string MinorUpdateDownloadFilePath
    {
        get => minorUpdateDownloadFilePath;

        set
        {
            if (minorUpdateDownloadFilePath != value)
            {
                minorUpdateDownloadFilePath = value;
                RaisePropertyChanged("MinorUpdateDownloadFilePath");
                RaisePropertyChanged("MinorUpdateReadyToInstall");
            }
        }
    }

    private bool minorUpdateInstallStarted;

    public bool MinorUpdateInstallStarted
    {
        get => minorUpdateInstallStarted;

        set
        {
            if (minorUpdateInstallStarted != value)
            {
                minorUpdateInstallStarted = value;
                RaisePropertyChanged("MinorUpdateInstallStarted");
            }
        }
    }

    private bool minorUpdateDownloadInProgress;
    /// <summary>
    /// Has no change notification of its own. GetMinorUpdateSigned sets it before the path, so the
    /// readiness notification raised by the path setter already sees the new hash.
    /// </summary>
    private string ExpectedMinorUpdateSha256 = string.Empty;

    /// <summary>
    /// Hashes the whole file with SHA-256 and compares the hex text without dashes and ignoring
    /// case, so an expected "AB-CD..." matches a computed "abcd...". A blank expected hash, a
    /// missing file, or any read error gives false; errors are also logged.
    /// </summary>
    private bool MinorUpdateIntegrityValid(string filePath, string expectedSha256)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(expectedSha256) || !File.Exists(filePath))
            {
                return false;
            }

            using FileStream fileStream = File.OpenRead(filePath);
            using SHA256 sha256 = SHA256.Create();
            string actualSha256 = BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace("-", string.Empty);
            return actualSha256.Equals(expectedSha256.Trim().Replace("-", string.Empty), StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception exception)
        {
            DiagnosticLogger.WriteErrorLog(exception.ToString(), null, nameof(MinorUpdateIntegrityValid), false);
            return false;
        }
    }

    /// <summary>
    /// Recomputed on every read, so each binding refresh reads and hashes the file on disk again.
    /// </summary>
    public bool MinorUpdateReadyToInstall => MinorUpdateDownloadedSuccessfully &&
        MinorUpdateIntegrityValid(MinorUpdateDownloadFilePath, ExpectedMinorUpdateSha256);
    #endregion

    #region Commands

    /// <summary>
    /// A new RelayCommand is built on each get; the guard lives in the shared Updating flag, not in
    /// the command instance.
    /// </summary>
    public ICommand CheckForUpdates =>
        new RelayCommand(ExecuteCheckForUpdates, CanCheckForUpdatesExecute);
    private bool CanCheckForUpdatesExecute() => !Updating;

    /// <summary>
    /// The finally block clears Updating even if the background check throws, so the commands
    /// become usable again.
    /// </summary>
    public async void ExecuteCheckForUpdates()
    {
        Updating = true;

        try
        {
            await Task.Run(CheckForUpdatesExecute);
        }
        finally
        {
            Updating = false;
        }
    }

    /// <summary>
    /// Same pattern as CheckForUpdates, but it only reloads meeting data and leaves program version
    /// results as they are.
    /// </summary>
    public ICommand RefreshMeetingData => new RelayCommand(async () =>
    {
        Updating = true;

        try
        {
            await Task.Run(RefreshMeetingDataExecute);
        }
        finally
        {
            Updating = false;
        }
    }, () => { return !Updating; });

    #endregion

    #region Commands Code

    // Refresh Meeting Data
    private async Task RefreshMeetingDataExecute()
    {
        MeetingDataUpdateStatus = AWP.ProgramUI.RefreshingMeetingData;
        // Clearing the stored meeting version makes UpdateMeetingData see a mismatch whenever the
        // list has a meeting data key, which forces a fresh download.
        AWP.Settings.MeetingVersion = string.Empty;

        (bool valid, Dictionary<string, string> versionsDownload) = await GetVersions();
        // GetVersions returns valid with null data when the server sent an empty body; that case
        // gets its own message, separate from a failed connection.
        if (valid)
        {
            if (versionsDownload != null)
            {
                await UpdateMeetingData(versionsDownload);
            }
            else
            {
                MeetingDataUpdateStatus = AWP.ProgramUI.UpdateErrorDataIsNull;
            }
        }
        else
        {
            MeetingDataUpdateStatus = AWP.ProgramUI.CantConnectToUpdateServerUpdatingHelp;
        }

    }


    // See if any updates are available.
    private async Task CheckForUpdatesExecute()
    {
        ProgramVersionUpdateMessage = AWP.ProgramUI.CheckingForUpdates;
        MeetingDataUpdateStatus = AWP.ProgramUI.CheckingForUpdates;

        (bool valid, Dictionary<string, string> versionsDownload) = await GetVersions();
        if (valid)
        {
            if (versionsDownload != null)
            {
                // Order matters only loosely: settings and program flags are updated first, then
                // meeting data is downloaded last because it is the slowest step and ends with a
                // delay.
                ReadLatestAppVersionConfig(versionsDownload);
                ProcessVersions(versionsDownload);

                await UpdateMeetingData(versionsDownload);
            }
            else
            {
                ProgramVersionUpdateMessage = AWP.ProgramUI.UpdateErrorDataIsNull;
                MeetingDataUpdateStatus = AWP.ProgramUI.UpdateErrorDataIsNull;
            }
        }
        else
        {
            ProgramVersionUpdateMessage = AWP.ProgramUI.CantConnectToUpdateServerInstallingOrUpdatingHelp;
            MeetingDataUpdateStatus = AWP.ProgramUI.CantConnectToUpdateServerInstallingOrUpdatingHelp;
        }
    }

    // Process the versions.
    private void ProcessVersions(Dictionary<string, string> download)
    {
        // The chained assignment sets all four flags to false, and the lines below reset the
        // minor-download state, so nothing from an earlier check survives if this one finds no
        // update or throws.
        ProgramUpdateAvailableTrigger = AWP.ProgramUpdateAvailable = AWP.MinorUpdateAvailable = AWP.BetaUpdateAvailable = false;
        MinorUpdateDownloadedSuccessfully = false;
        MinorUpdateDownloadFilePath = string.Empty;
        MinorUpdateInstallStarted = false;
        ExpectedMinorUpdateSha256 = string.Empty;

        try
        {
            // Program Updates
            System.Version currentVersion = new System.Version(ProgramConstants.MAJOR_VERSION);
            System.Version? newVersion = null;

            if (download.ContainsKey(ProgramConstants.VERSION_KEY_NWS_DESKTOP_MAJOR))
            {
                newVersion = new System.Version(download[ProgramConstants.VERSION_KEY_NWS_DESKTOP_MAJOR]);
                AWP.OnlineNWSDesktopMajorVersion = download[ProgramConstants.VERSION_KEY_NWS_DESKTOP_MAJOR];
            }

            int newMinorVersion = 0;

            if (download.ContainsKey(ProgramConstants.VERSION_KEY_NWS_DESKTOP_MINOR))
            {
                // If parsing fails, newMinorVersion stays 0, so no minor update is reported for
                // that value.
                int.TryParse(download[ProgramConstants.VERSION_KEY_NWS_DESKTOP_MINOR], out newMinorVersion);
                AWP.OnlineNWSDesktopMinorVersion = "v" + newMinorVersion.ToString();
            }

            // A major update takes priority. The minor branch is reached only when the online
            // major version is missing or not newer. Example: the major versions are equal, the
            // local minor is 3 and the online minor is 5, so the minor path runs.
            if (newVersion != null && newVersion > currentVersion)
            {
                ProgramVersionUpdateMessage = AWP.ProgramUI.ReminderPleaseUpdateMessage2;
                ProgramUpdateAvailableTrigger = true;
                AWP.ProgramUpdateAvailable = true;
                // Passes the beta flag as it stands after the reset at the top of this method.
                UpdateNewVersionReleaseNotesAndOverview(AWP.BetaUpdateAvailable);
            }
            else if (ProgramConstants.MINOR_VERSION < newMinorVersion) // check if minor version needs updating
            {
                AWP.MinorUpdateAvailable = true;
                ProgramVersionUpdateMessage = AWP.ProgramUI.UpdateMinorExplanation1;
                UpdateNewVersionReleaseNotesAndOverview(AWP.BetaUpdateAvailable);
                // Runs after the minor flag is set. The download it may start continues in the
                // background after this method returns.
                GetMinorUpdateSigned(download, newMinorVersion);
            }
            else
            {
                ProgramVersionUpdateMessage = AWP.ProgramUI.NoUpdates;
            }

            // Mobile Updates
            if (download.ContainsKey(ProgramConstants.VERSION_KEY_NWS_MOBILE_MAJOR))
            {
                newVersion = new System.Version(download[ProgramConstants.VERSION_KEY_NWS_MOBILE_MAJOR]);
                AWP.OnlineNWSMobileMajorVersion = download[ProgramConstants.VERSION_KEY_NWS_MOBILE_MAJOR];
            }

            newMinorVersion = 0;

            if (download.ContainsKey(ProgramConstants.VERSION_KEY_NWS_MOBILE_MINOR))
            {
                int.TryParse(download[ProgramConstants.VERSION_KEY_NWS_MOBILE_MINOR], out newMinorVersion);
                AWP.OnlineNWSMobileMinorVersion = newMinorVersion.ToString();
            }
        }
        catch (Exception)
        {
            ProgramVersionUpdateMessage = AWP.ProgramUI.ErrorUpdatingRestartNWSDesktopTryAgain;
        }
    }

    private void ReadLatestAppVersionConfig(Dictionary<string, string> download)
    {
        // Writes the setting only when the key exists and its value differs, so an unchanged value
        // causes no settings write.
        if (download.ContainsKey(ProgramConstants.VERSION_KEY_NWP_VERSION) &&
            download[ProgramConstants.VERSION_KEY_NWP_VERSION] != AWP.Settings.LatestAppVersion)
        {
            AWP.Settings.LatestAppVersion = download[ProgramConstants.VERSION_KEY_NWP_VERSION];
        }
    }

    private void GetMinorUpdateSigned(Dictionary<string, string> download, int newMinorVersion)
    {
        // Without a published hash, no path is set and nothing is downloaded, so
        // MinorUpdateReadyToInstall stays false for this check.
        if (!download.ContainsKey(ProgramConstants.VERSION_KEY_NWS_DESKTOP_UPDATE_SHA256) ||
            string.IsNullOrWhiteSpace(download[ProgramConstants.VERSION_KEY_NWS_DESKTOP_UPDATE_SHA256]))
        {
            return;
        }

        ExpectedMinorUpdateSha256 = download[ProgramConstants.VERSION_KEY_NWS_DESKTOP_UPDATE_SHA256];

        // The file name is built from the online minor number. Example: prefix plus 5 gives
        // "<prefix>5.exe" inside the minor updates folder.
        string minorFileName = ProgramConstants.MINOR_UPDATE_FILENAME_PREFIX + newMinorVersion.ToString() + ".exe";
        MinorUpdateDownloadFilePath = System.IO.Path.Combine(ProgramConstants.MINOR_UPDATES_FOLDER, minorFileName);

        // A file already downloaded that matches the hash is reused without downloading it again.
        if (MinorUpdateIntegrityValid(MinorUpdateDownloadFilePath, ExpectedMinorUpdateSha256))
        {
            MinorUpdateDownloadedSuccessfully = true;
            return;
        }

        // Stops a second download from starting while an earlier check's download is still
        // running.
        if (minorUpdateDownloadInProgress)
        {
            return;
        }

        minorUpdateDownloadInProgress = true;
        // The task is not awaited on purpose; it reports success through
        // MinorUpdateDownloadedSuccessfully and clears the in-progress flag itself.
        _ = DownloadMinorUpdateSigned(ExpectedMinorUpdateSha256, MinorUpdateDownloadFilePath);
    }
    private async Task DownloadMinorUpdateSigned(string expectedSha256, string downloadFilePath)
    {
        try
        {
            // The download goes to a ".download" side file, so this method writes the final path
            // only after the hash has matched.
            string tempFilePath = downloadFilePath + ".download";

            try
            {
                if (!Directory.Exists(ProgramConstants.MINOR_UPDATES_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.MINOR_UPDATES_FOLDER);
                }

                // Removes a leftover partial file from an earlier failed attempt before
                // downloading again.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }

                using WebClient client = new WebClient();
                client.Encoding = System.Text.Encoding.UTF8;

                await client.DownloadFileTaskAsync(new Uri(ProgramConstants.UPDATE_FILE_URL), tempFilePath);

                if (MinorUpdateIntegrityValid(tempFilePath, expectedSha256))
                {
                    // File.Move fails if the destination exists, so an older file at the final
                    // path is deleted first.
                    if (File.Exists(downloadFilePath))
                    {
                        File.Delete(downloadFilePath);
                    }

                    File.Move(tempFilePath, downloadFilePath);
                    MinorUpdateDownloadedSuccessfully = true;
                }
                else if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
            catch (Exception exception)
            {
                DiagnosticLogger.WriteErrorLog(exception.ToString(), null, nameof(DownloadMinorUpdateSigned), false);

                // Cleanup errors are ignored so that the logged original exception is the only one
                // reported.
                try
                {
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                }
                catch
                {
                }
            }
        }
        finally
        {
            // Runs on every path, including failures, so a later check can try the download again.
            minorUpdateDownloadInProgress = false;
        }
    }

    // Gets the current remoteVersions.
    private async Task<(bool, Dictionary<string, string>)> GetVersions()
    {
        try
        {
            using WebClient client = new WebClient();
            client.Encoding = System.Text.Encoding.UTF8;

            // The probe runs on a worker thread with a 5-second timeout; the download below
            // happens only if the server answered with OK.
            bool connection = await Task.Run(() => CheckForInternetConnection(ProgramConstants.VERSIONS_URL));

            if (connection)
            {
                // Get everything.
                Uri dataFileUrl = new Uri(ProgramConstants.VERSIONS_URL);

                // This is a synchronous download, which is why both callers run on Task.Run.
                string downloadString = client.DownloadString(dataFileUrl);

                if (downloadString != string.Empty)
                {
                    Dictionary<string, string> download = new Dictionary<string, string>();

                    // Each non-empty line is split on ':' and keeps only the first two parts.
                    // "key:1.2.0" gives key "key" and value "1.2.0", and "a:b:c" stores "b". A
                    // line with no colon or a repeated key throws, and the catch below returns
                    // (false, null).
                    foreach (string detail in downloadString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        download.Add(detail.Split(':')[0], detail.Split(':')[1]);
                    }

                    // Returns (true, data) on success, (true, null) for an empty body, and (false,
                    // null) when there is no connection or any error.
                    return (connection, download);
                }
                else
                {
                    return (connection, null);
                }
            }
            else
            {
                return (false, null);
            }
        }
        catch(Exception exception)
        {
            DiagnosticLogger.WriteErrorLog(exception.ToString(), null, nameof(GetVersions), false);
            return (false, null);
        }
    }

    private async Task UpdateMeetingData(Dictionary<string, string> download)
    {
        try
        {
            // The download runs only when the online meeting version differs from the stored one,
            // including when the stored value was cleared by a refresh.
            if (download.ContainsKey(ProgramConstants.VERSION_KEY_MEETING_DATA) &&
                download[ProgramConstants.VERSION_KEY_MEETING_DATA] != AWP.Settings.MeetingVersion)
            {

                MeetingDataUpdateStatus = AWP.ProgramUI.NewMeetingDataAvailableDownloading;

                // Empties the updates folder so that only the zip downloaded next is in it.
                FW.ClearUpdatesFolder(true);

                using WebClient client = new WebClient();
                client.Encoding = System.Text.Encoding.UTF8;

                // Download meeting data zip file.
                string filepath = ProgramConstants.UPDATES_FOLDER + download[ProgramConstants.VERSION_KEY_MEETING_DATA] + ".zip";
                Uri meetingZipFile = new Uri(ProgramConstants.MEETING_REMOTE_DATA_URL + download[ProgramConstants.VERSION_KEY_MEETING_DATA] + ".zip");

                client.DownloadFile(meetingZipFile, filepath);

                // Update UI
                MeetingDataUpdateStatus = AWP.ProgramUI.DownloadSuccessfulInstalling;

                // Remove the old meeting data.
                if (Directory.Exists(ProgramConstants.MEETING_DATA_FOLDER))
                {
                    // The old data is deleted before extraction. If extraction fails after this
                    // point, the folder may be missing or partly filled until a later update
                    // succeeds.
                    Directory.Delete(ProgramConstants.MEETING_DATA_FOLDER, true);
                }

                // Delay to give time to read message on UI
                await Task.Delay(2000);

                // Extract data
                ExtractMeetingZipFile(filepath, ProgramConstants.MEETING_DATA_FOLDER);

                // Set the version on the local machine.
                File.Delete(filepath);
                // The stored version is written only after a successful extraction. A failure
                // anywhere above leaves the old version, so the next check tries again.
                AWP.Settings.MeetingVersion = download[ProgramConstants.VERSION_KEY_MEETING_DATA];
                MeetingDataUpdateStatus = AWP.ProgramUI.MeetingDataUpdatedPleaseRestart;
            }
            else
            {
                MeetingDataUpdateStatus = AWP.ProgramUI.NoUpdates;
            }
        }
        catch (Exception)
        {
            MeetingDataUpdateStatus = AWP.ProgramUI.ErrorUpdatingRestartNWSDesktopTryAgainOrClickHelpUpdating;
        }
    }
    #endregion

    #region Support Methods
    private void UpdateNewVersionReleaseNotesAndOverview(bool betaUpdateAvailable)
    {
        try
        {
            using WebClient client = new WebClient()
            {
                Encoding = System.Text.Encoding.UTF8
            };

            Uri downloadUri;

            // The beta path fetches only the English overview and English release notes. The
            // normal path also fetches both files for the user's language.
            if (betaUpdateAvailable)
            {
                Uri downloadNotesUri = new Uri(ProgramConstants.BETA_NEW_VERSION_OVERVIEW_URL);
                string downloadNotesString = client.DownloadString(downloadNotesUri);

                // Remove BOM and other invisible download markers.
                downloadNotesString = garbageReplacer.Replace(downloadNotesString, string.Empty);

                // Blank downloads leave the earlier value in place instead of clearing it.
                if (!string.IsNullOrWhiteSpace(downloadNotesString))
                {
                    AWP.OnlineNewVersionOverviewEnglish = downloadNotesString;
                }


                downloadUri = new Uri(ProgramConstants.BETA_NEW_VERSION_INFORMATION_URL);
                string downloadFileString = client.DownloadString(downloadUri);
                downloadFileString = garbageReplacer.Replace(downloadFileString, string.Empty);
                

                if (!string.IsNullOrWhiteSpace(downloadFileString))
                {
                    AWP.OnlineNewVersionReleaseNotesEnglish = downloadFileString;
                }


            }
            else
            {
                // First get the notes in English.
                downloadUri = new Uri(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + "/" + ProgramConstants.VERSION_OVERVIEW_FILENAME);
                string downloadNotesString = client.DownloadString(downloadUri);

                // Remove BOM and other invisible download markers.
                downloadNotesString = garbageReplacer.Replace(downloadNotesString, string.Empty);

                if (!string.IsNullOrWhiteSpace(downloadNotesString))
                {
                    AWP.OnlineNewVersionOverviewEnglish = downloadNotesString;
                }

                // Notes in the local language
                downloadUri = new Uri(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + AWP.Settings.ProgramLanguageCode + "/" + ProgramConstants.VERSION_OVERVIEW_FILENAME);
                string downloadLanguageNotesString = client.DownloadString(downloadUri);
                downloadLanguageNotesString = garbageReplacer.Replace(downloadLanguageNotesString, string.Empty);


                if (!string.IsNullOrWhiteSpace(downloadLanguageNotesString))
                {
                    AWP.OnlineNewVersionOverviewLanguage = downloadLanguageNotesString;
                }

                // Now get the file in English
                downloadUri = new Uri(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + "/" + ProgramConstants.VERSION_RELEASE_NOTES_FILENAME);
                string downloadFileString = client.DownloadString(downloadUri);
                downloadFileString = garbageReplacer.Replace(downloadFileString, string.Empty);

                if (!string.IsNullOrWhiteSpace(downloadFileString))
                {
                    AWP.OnlineNewVersionReleaseNotesEnglish = downloadFileString;
                }

                // Version notes file in the chosen language.
                downloadUri = new Uri(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + AWP.Settings.ProgramLanguageCode + "/" + ProgramConstants.VERSION_RELEASE_NOTES_FILENAME);
                string downloadLanguageFileString = client.DownloadString(downloadUri);
                downloadLanguageFileString = garbageReplacer.Replace(downloadLanguageFileString, string.Empty);

                if (!string.IsNullOrWhiteSpace(downloadLanguageFileString))
                {
                    AWP.OnlineNewVersionReleaseNotesLanguage = downloadLanguageFileString;
                }
            }
        }
        catch (Exception)
        {

        }
    }

    // Checks for an internet connection.
    private bool CheckForInternetConnection(string url)
    {
        Uri checkUri = new Uri(url);
        // The probe sends a normal request, not a HEAD request, and only the status code is read.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(checkUri);
        request.Credentials = CredentialCache.DefaultNetworkCredentials;
        request.KeepAlive = false;
        request.Timeout = 5000;
        // A null proxy means the request goes straight to the server and does not use the system
        // proxy.
        request.Proxy = null;
        // The short lease and idle times stop the service point from keeping the probe connection
        // open for reuse.
        request.ServicePoint.ConnectionLeaseTimeout = 5000;
        request.ServicePoint.MaxIdleTime = 5000;

        bool connectionValid = false;

        try
        {
            using var response = (HttpWebResponse)request.GetResponse();

            if (response.StatusCode == HttpStatusCode.OK)
            {
                connectionValid = true;
            }
        }
        catch
        {
            connectionValid = false;
        }
        finally
        {
            // Abort runs on every path, so the request is released even after a successful
            // response.
            request.Abort();
        }

        return connectionValid;
    }

    // Extracts zip file to specified directory. Use for retrieving new meeting data.
    private void ExtractMeetingZipFile(string filePath, string extractPath)
    {
        try
        {
            // We are going to extract all contents of the downloaded zip file.
            using ZipArchive archive = ZipFile.OpenRead(filePath);

            // The base path is made absolute and given a trailing separator, so the prefix check
            // below does not treat a sibling folder such as "data2" as being inside "data".
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(extractPath) ? "." : extractPath);

            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                // Entry names such as "../x" resolve outside the base path and are skipped by the
                // check below.
                string filePathSave = Path.GetFullPath(Path.Combine(basePath, entry.FullName));

                // Only extract entries that stay inside the extraction folder.
                if (!filePathSave.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Directories are created even for directory-only entries, so empty folders in the
                // archive are kept.
                string? fileDirectory = Path.GetDirectoryName(filePathSave);

                if (!Directory.Exists(fileDirectory))
                {
                    Directory.CreateDirectory(fileDirectory);
                }

                // Skip any entries that are added as file.
                if (entry.Name != string.Empty)
                {
                    entry.ExtractToFile(filePathSave, true);
                }
            }
        }
        catch (Exception exception)
        {
            DiagnosticLogger.WriteErrorLog(exception.ToString(), null, nameof(ExtractMeetingZipFile), false);
            // The exception is logged and then rethrown so that UpdateMeetingData reports the
            // failure and does not store the new version.
            throw;
        }
    }
    #endregion
}
