/*
 * Checks a remote versions list and uses it to flag newer program releases and to download and
 * install new meeting data, reporting progress through bindable status strings. Two commands start
 * the work: CheckForUpdates runs the full check and RefreshMeetingData forces meeting data to be
 * installed again, and each holds Updating true while it runs. Both paths first fetch the list
 * through GetOnlineDataVersions, which probes the server with CheckConnection and parses
 * "KEY:value" lines into a dictionary. That dictionary then drives SetLatestAppVersion,
 * CheckForProgramUpdates and CheckAndUpdateMeetingData, which write their results into the shared
 * NWSDataObject and its Settings.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NWS_Desktop.DataConnection
{
    class UpdateConnector : ObservableObject
    {
        private readonly FileWriter FileWriter;
        /// <summary>
        /// Shared model that receives online version strings, update flags and release text; its
        /// Settings hold MeetingVersion and LatestAppVersion, which decide whether meeting data is
        /// downloaded again.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        private bool _updating;
        private string _programVersionUpdateMessage;
        private string _meetingDataUpdateStatus;
        private bool _programUpdateAvailableTrigger;
        /// <summary>
        /// Removes each script element, tags and contents, from downloaded release text; [\s\S]*?
        /// spans line breaks and stops at the first closing tag, so two separate script blocks are
        /// removed one at a time without deleting the text between them.
        /// </summary>
        private readonly Regex removeScriptTags = new(@"<script[^>]*>[\s\S]*?</script>");

        public UpdateConnector(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
            FileWriter = new FileWriter(_nwsDataObject);
        }

        /// <summary>
        /// True while a check or refresh runs; both CanExecute methods return its negation.
        /// </summary>
        public bool Updating
        {
            get { return _updating; }
            set
            {
                // Each property here raises PropertyChanged only when the value differs, so
                // assigning the same status string twice does not notify bindings again.
                if (_updating != value)
                {
                    _updating = value;
                    RaisePropertyChanged("Updating");
                }
            }
        }

        public string ProgramVersionUpdateMessage
        {
            get { return _programVersionUpdateMessage; }
            set
            {
                if (_programVersionUpdateMessage != value)
                {
                    _programVersionUpdateMessage = value;
                    RaisePropertyChanged("ProgramVersionUpdateMessage");
                }
            }
        }

        public string MeetingDataUpdateStatus
        {
            get { return _meetingDataUpdateStatus; }
            set
            {
                if (_meetingDataUpdateStatus != value)
                {
                    _meetingDataUpdateStatus = value;
                    RaisePropertyChanged("MeetingDataUpdateStatus");
                }
            }
        }
        /// <summary>
        /// CheckForProgramUpdates resets this to false at the start of each check and sets it true
        /// only in the major-version branch.
        /// </summary>
        public bool ProgramUpdateAvailableTrigger
        {
            get { return _programUpdateAvailableTrigger; }

            set
            {
                if (_programUpdateAvailableTrigger != value)
                {
                    _programUpdateAvailableTrigger = value;
                    RaisePropertyChanged("ProgramUpdateAvailableTrigger");
                }

            }
        }

        public ICommand CheckForUpdates
        {
            // A new RelayCommand is built on every get, pairing the execute method with a guard
            // that refuses to run while Updating is true.
            get { return new RelayCommand(CheckForUpdatesExecute, CanCheckForUpdatesExecute); }
        }

        private bool CanCheckForUpdatesExecute()
        {
            return !Updating;
        }

        public async void CheckForUpdatesExecute()
        {
            // Updating is set before the work is queued and cleared only after the awaited task,
            // which wraps the whole async ProcessCheckForUpdates, completes.
            Updating = true;
            await Task.Run(() => ProcessCheckForUpdates());
            Updating = false;
        }

        public ICommand RefreshMeetingData
        {
            get { return new RelayCommand(RefreshMeetingDataExecute, CanRefreshMeetingDataExecute); }
        }
        private bool CanRefreshMeetingDataExecute()
        {
            return !Updating;
        }

        private async void RefreshMeetingDataExecute()
        {
            Updating = true;
            await Task.Run(() =>
            {
                return ProcessRefreshMeetingData();
            });
            Updating = false;
        }

        /// <summary>
        /// With a dictionary, the latest app version is stored, program versions are compared and
        /// meeting data is checked, in that order. A null dictionary together with a connection
        /// means the server returned an empty list. No connection, which also covers any error
        /// while fetching or parsing, puts the server error text into both messages.
        /// </summary>
        private async Task ProcessCheckForUpdates()
        {
            ProgramVersionUpdateMessage = _nwsDataObject.ProgramUI.CheckingForUpdates;
            MeetingDataUpdateStatus = _nwsDataObject.ProgramUI.CheckingForUpdates;

            (bool connectedToServer, Dictionary<string, string> onlineDataVersions) = await GetOnlineDataVersions();

            if (connectedToServer)
            {
                if (onlineDataVersions != null)
                {
                    SetLatestAppVersion(onlineDataVersions);
                    CheckForProgramUpdates(onlineDataVersions);
                    await CheckAndUpdateMeetingData(onlineDataVersions);
                }
                else
                {
                    ProgramVersionUpdateMessage = "Update Error. Data is null.";
                    MeetingDataUpdateStatus = "Update Error. Data is null.";
                }
            }
            else
            {
                ProgramVersionUpdateMessage = "Can't connect to Update Server. Please try again later or click Help > Installing or Updating Help";
                MeetingDataUpdateStatus = "Can't connect to Update Server. Please try again later or click Help > Installing or Updating Help";
            }
        }

        /// <summary>
        /// Task.Run awaits the returned Task, so Updating stays true until the download and
        /// install have finished.
        /// </summary>
        private async Task ProcessRefreshMeetingData()
        {
            MeetingDataUpdateStatus = _nwsDataObject.ProgramUI.RefreshingMeetingData;
            // Clearing the stored version makes CheckAndUpdateMeetingData treat any non-empty
            // MEETING_DATA value as new, so the current package is downloaded and installed again.
            // If the connection fails, the setting stays empty, so the next normal check also
            // downloads.
            _nwsDataObject.Settings.MeetingVersion = "";
            (bool connectedToServer, Dictionary<string, string> onlineDataVersions) = await GetOnlineDataVersions();

            if (connectedToServer)
            {
                if (onlineDataVersions != null)
                {
                    await CheckAndUpdateMeetingData(onlineDataVersions);
                }
                else
                {
                    MeetingDataUpdateStatus = "Update Error. Data is null.";
                }
            }
            else
            {
                MeetingDataUpdateStatus = "Can't connect to Update Server. Please try again later or click Help > Updating Help";
            }
        }

        /// <summary>
        /// Returns (true, dictionary) when the list was downloaded and parsed, (true, null) when
        /// the server answered but the body was empty, and (false, null) when the probe failed or
        /// any step threw, including parsing.
        /// </summary>
        private async Task<(bool, Dictionary<string, string>)> GetOnlineDataVersions()
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    // The blocking probe request runs on the thread pool; the list download below
                    // is a synchronous call.
                    var connectedToServer = await Task<bool>.Run(() =>
                    {
                        return CheckConnection(ProgramConstants.VERSIONS_URL);
                    });

                    if (connectedToServer)
                    {
                        Uri _versionsURL = new(ProgramConstants.VERSIONS_URL);
                        String versionsData = client.DownloadString(_versionsURL);

                        if (versionsData != "")
                        {
                            var onlineDataVersions = new Dictionary<string, string>();
                            // Lines are split on Environment.NewLine and blank lines are dropped.
                            string[] datalines = versionsData.Split(new[] { Environment.NewLine },
                                              StringSplitOptions.RemoveEmptyEntries);
                            // Each line is split on ':' and only the first two parts are kept, so
                            // "A:1:2" stores key "A" with value "1". A line with no colon throws
                            // IndexOutOfRangeException, and a repeated key makes Add throw; both
                            // end in the catch below.
                            foreach (string dataline in datalines)
                            {
                                // NWS_VERSION:5.1.3
                                onlineDataVersions.Add(dataline.Split(':')[0], dataline.Split(':')[1]);
                            }

                            return (connectedToServer, onlineDataVersions);
                        }
                    }

                    return (connectedToServer, null);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into (false, null), which callers show as the
                // can't-connect message.
                LogWriter.WriteErrorLog(ex.ToString());
                return (false, null);
            }

        }

        private void CheckForProgramUpdates(Dictionary<string, string> onlineDataVersions)
        {
            // All four flags are reset first, so a result from an earlier check does not carry
            // over into this one.
            ProgramUpdateAvailableTrigger = _nwsDataObject.ProgramUpdateAvailable = _nwsDataObject.MinorUpdateAvailable = _nwsDataObject.BetaUpdateAvailable = false;

            try
            {
                // Version parsing throws on malformed text, for example "5" with no dot or "5.x".
                // That lands in the catch below, which replaces the program message with the error
                // text.
                var currentNWPVersion = new Version(ProgramConstants.MAJOR_VERSION);
                Version latestNWPVersion = null;

                if (onlineDataVersions.ContainsKey("NWS_DESKTOP_MAJOR"))
                {
                    latestNWPVersion = new Version(onlineDataVersions["NWS_DESKTOP_MAJOR"]);
                    _nwsDataObject.OnlineNWSDesktopMajorVersion = onlineDataVersions["NWS_DESKTOP_MAJOR"];
                }

                // When the key is missing, or TryParse rejects the text, latestNWPMinorVersion
                // stays 0; the "#" display string is written only when the key exists.
                int latestNWPMinorVersion = 0;
                if (onlineDataVersions.ContainsKey("NWS_DESKTOP_MINOR"))
                {
                    int.TryParse(onlineDataVersions["NWS_DESKTOP_MINOR"], out latestNWPMinorVersion);
                    _nwsDataObject.OnlineNWSDesktopMinorVersion = "#" + latestNWPMinorVersion;
                }

                // The major check takes precedence. With current 5.1 and online 5.2, Version
                // comparison finds 5.2 greater and this branch runs even if the minor numbers also
                // differ. The minor number is compared only when the online major is equal, older
                // or absent; for example, built-in 3 against online 4 flags a minor update.
                if (latestNWPVersion != null && latestNWPVersion > currentNWPVersion)
                {
                    ProgramVersionUpdateMessage = _nwsDataObject.ProgramUI.ReminderPleaseUpdateMessage2;
                    ProgramUpdateAvailableTrigger = true;
                    _nwsDataObject.ProgramUpdateAvailable = true;
                    DownloadNewVersionInformation(_nwsDataObject.BetaUpdateAvailable);
                }
                else if (ProgramConstants.MINOR_VERSION < latestNWPMinorVersion)
                {
                    _nwsDataObject.MinorUpdateAvailable = true;
                    ProgramVersionUpdateMessage = _nwsDataObject.ProgramUI.UpdateMinorExplanation1;
                    DownloadNewVersionInformation(_nwsDataObject.BetaUpdateAvailable);
                }
                else
                {
                    ProgramVersionUpdateMessage = _nwsDataObject.ProgramUI.NoUpdates;
                }

                // Mobile versions are only parsed and stored for display and set no flag or
                // message. The NWS_MOBILE_MAJOR value is still parsed as a Version, so a malformed
                // one throws into the catch below.
                if (onlineDataVersions.ContainsKey("NWS_MOBILE_MAJOR"))
                {
                    latestNWPVersion = new Version(onlineDataVersions["NWS_MOBILE_MAJOR"]);
                    _nwsDataObject.OnlineNWSMobileMajorVersion = onlineDataVersions["NWS_MOBILE_MAJOR"];
                }

                latestNWPMinorVersion = 0;
                if (onlineDataVersions.ContainsKey("NWS_MOBILE_MINOR"))
                {
                    int.TryParse(onlineDataVersions["NWS_MOBILE_MINOR"], out latestNWPMinorVersion);
                    _nwsDataObject.OnlineNWSMobileMinorVersion = "#" + latestNWPMinorVersion;
                }

            }
            catch (Exception)
            {
                ProgramVersionUpdateMessage = "Error updating. Please close and re-opn NWS Desktop and try again.";
            }

        }

        /// <summary>
        /// Callers await the returned Task, so they wait for the install to finish.
        /// The catch below only sees exceptions thrown on this method's own continuation.
        /// </summary>
        private async Task CheckAndUpdateMeetingData(Dictionary<string, string> onlineDataVersions)
        {
            try
            {
                // Downloads only when the server names a meeting package whose name differs from
                // the installed MeetingVersion; any difference counts, not only a newer one. The
                // value names both the remote zip and the local file, so a value v fetches
                // MEETING_REMOTE_DATA_URL + v + ".zip" into UPDATES_FOLDER + v + ".zip".
                if (onlineDataVersions.ContainsKey("MEETING_DATA") && onlineDataVersions["MEETING_DATA"] != _nwsDataObject.Settings.MeetingVersion)
                {
                    MeetingDataUpdateStatus = "New Meeting Data Available. Downloading...";
                    FileWriter.ClearUpdatesFolder(true);

                    using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        string updateFile = ProgramConstants.UPDATES_FOLDER + onlineDataVersions["MEETING_DATA"] + ".zip";

                        Uri _URL = new(ProgramConstants.MEETING_REMOTE_DATA_URL
                                    + onlineDataVersions["MEETING_DATA"] + ".zip");
                        // DownloadFile blocks until the zip is fully written; a failure here lands
                        // in the catch before the existing meeting data is touched.
                        client.DownloadFile(_URL, updateFile);

                        MeetingDataUpdateStatus = "Download succesfull. Installing...";

                        // The old folder is removed before extraction so that files missing from
                        // the new package do not remain. If extraction then fails, the folder is
                        // left incomplete but MeetingVersion is not updated, so the next check
                        // still sees a difference and downloads again.
                        if (Directory.Exists(ProgramConstants.MEETING_DATA_FOLDER))
                        {
                            Directory.Delete(ProgramConstants.MEETING_DATA_FOLDER, true);
                        }

                        await Task.Delay(2000);
                        ExtractToDirectory(updateFile, ProgramConstants.MEETING_DATA_FOLDER);
                        // The zip is deleted only after a successful extraction; when
                        // ExtractToDirectory rethrows, it stays in the updates folder.
                        File.Delete(updateFile);

                        // Recording the version last means it is stored only after the download,
                        // the extraction and the zip deletion have all succeeded.
                        _nwsDataObject.Settings.MeetingVersion = onlineDataVersions["MEETING_DATA"];

                        MeetingDataUpdateStatus = "Meeting Data Updated.";
                    }
                }
                else
                {
                    MeetingDataUpdateStatus = _nwsDataObject.ProgramUI.NoUpdates;
                }
            }
            catch (Exception)
            {
                MeetingDataUpdateStatus = "Error updating. Please close and re-opn NWS Desktop and try again, or click Help > Updating";
            }

        }

        private void SetLatestAppVersion(Dictionary<string, string> onlineDataVersions)
        {
            // Writes only when the key exists and its value differs from the stored one; otherwise
            // the setting is left unchanged.
            if (onlineDataVersions.ContainsKey("NWP_VERSION") && onlineDataVersions["NWP_VERSION"] != _nwsDataObject.Settings.LatestAppVersion)
            {
                _nwsDataObject.Settings.LatestAppVersion = onlineDataVersions["NWP_VERSION"];
            };
        }

        /// <summary>
        /// Fetches release overview and notes text, strips script elements, and copies each
        /// non-blank result into NWSDataObject, keeping the earlier value when a download comes
        /// back blank. On the non-beta path, the "E" folder feeds the English properties and the
        /// folder named by Settings.ProgramLanguageCode feeds the Language ones; the beta path
        /// fills only the English pair.
        /// </summary>
        private void DownloadNewVersionInformation(bool isBetaUpdate)
        {
            // The downloads run one after another. The first failure ends the sequence through the
            // empty catch, so properties filled before it keep their new text and the rest keep
            // their old text.
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    if (isBetaUpdate)
                    {
                        Uri _URL = new(ProgramConstants.BETA_NEW_VERSION_OVERVIEW_URL);
                        string new_version_overview = client.DownloadString(_URL);
                        new_version_overview = removeScriptTags.Replace(new_version_overview, string.Empty);
                        if (!string.IsNullOrWhiteSpace(new_version_overview))
                        {
                            _nwsDataObject.OnlineNewVersionOverviewEnglish = new_version_overview;
                        }

                        _URL = new Uri(ProgramConstants.BETA_NEW_VERSION_INFORMATION_URL);
                        string new_version_release_notes = client.DownloadString(_URL);
                        new_version_release_notes = removeScriptTags.Replace(new_version_release_notes, string.Empty);
                        if (!string.IsNullOrWhiteSpace(new_version_release_notes))
                        {
                            _nwsDataObject.OnlineNewVersionReleaseNotesEnglish = new_version_release_notes;
                        }
                    }
                    else
                    {
                        Uri _URL = new(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + "E\\" + ProgramConstants.VERSION_OVERVIEW_FILENAME);
                        string new_version_overview = client.DownloadString(_URL);
                        new_version_overview = removeScriptTags.Replace(new_version_overview, string.Empty);
                        if (!string.IsNullOrWhiteSpace(new_version_overview))
                        {
                            _nwsDataObject.OnlineNewVersionOverviewEnglish = new_version_overview;
                        }

                        _URL = new(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + _nwsDataObject.Settings.ProgramLanguageCode + "\\" + ProgramConstants.VERSION_OVERVIEW_FILENAME);
                        string new_version_language = client.DownloadString(_URL);
                        new_version_language = removeScriptTags.Replace(new_version_language, string.Empty);
                        if (!string.IsNullOrWhiteSpace(new_version_language))
                        {
                            _nwsDataObject.OnlineNewVersionOverviewLanguage = new_version_language;
                        }


                        _URL = new(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + "E\\" + ProgramConstants.VERSION_RELEASE_NOTES_FILENAME);
                        string new_version_release_notes = client.DownloadString(_URL);
                        new_version_release_notes = removeScriptTags.Replace(new_version_release_notes, string.Empty);
                        if (!string.IsNullOrWhiteSpace(new_version_release_notes))
                        {
                            _nwsDataObject.OnlineNewVersionReleaseNotesEnglish = new_version_release_notes;
                        }

                        _URL = new(ProgramConstants.NEW_VERSION_RELEASE_NOTES_URL + _nwsDataObject.Settings.ProgramLanguageCode + "\\" + ProgramConstants.VERSION_RELEASE_NOTES_FILENAME);
                        string new_version_release_language = client.DownloadString(_URL);
                        new_version_release_language = removeScriptTags.Replace(new_version_release_language, string.Empty);
                        if (!string.IsNullOrWhiteSpace(new_version_release_language))
                        {

                            _nwsDataObject.OnlineNewVersionReleaseNotesLanguage = new_version_release_language;
                        }
                    }
                }

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Returns true only for a 200 OK response. Other success codes, error statuses that
        /// GetResponse raises as WebException, timeouts and network failures all give false.
        /// </summary>
        private bool CheckConnection(string URL)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(URL));
            request.Credentials = CredentialCache.DefaultNetworkCredentials;
            request.KeepAlive = false;
            // Limits the wait for a response to 5000 ms.
            request.Timeout = 5000;
            // A null Proxy sends the request directly instead of through the system-configured
            // proxy.
            request.Proxy = null;
            request.ServicePoint.ConnectionLeaseTimeout = 5000;
            request.ServicePoint.MaxIdleTime = 5000;

            var result = false;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                        result = true;
                }
            }

            catch
            {
                result = false;
            }
            finally
            {
                // Runs after both success and failure, once the response has been disposed.
                request.Abort();
            }

            return result;

        }

        private void ExtractToDirectory(string sourceArchiveFileName,
                                        string destinationDirectoryName)
        {
            // Every failure is logged and then rethrown, so the caller does not record the new
            // MeetingVersion when the extraction was incomplete.
            try
            {
                // The root is made absolute and given a trailing separator so that the prefix test
                // below matches only paths inside it. Without the separator, a sibling folder such
                // as Data2 would pass a test against Data.
                string destinationRoot = Path.GetFullPath(destinationDirectoryName);
                if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    destinationRoot += Path.DirectorySeparatorChar;
                }

                using (ZipArchive archive = ZipFile.OpenRead(sourceArchiveFileName))
                {
                    foreach (ZipArchiveEntry file in archive.Entries)
                    {
                        // Each entry path is resolved to an absolute path, and entries that
                        // resolve outside the root, such as "../x.txt", are skipped rather than
                        // written. The comparison ignores case.
                        string filePath = Path.GetFullPath(Path.Combine(destinationRoot, file.FullName));
                        if (!filePath.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        string outputDirectory = Path.GetDirectoryName(filePath);

                        if (!Directory.Exists(outputDirectory))
                        {
                            Directory.CreateDirectory(outputDirectory);
                        }

                        // Entries with an empty Name are directory entries such as "sub/", which
                        // need only the folder created above; file entries overwrite any existing
                        // file.
                        if (file.Name != "")
                        {
                            ZipFileExtensions.ExtractToFile(file, filePath, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                throw;
            }
        }

    }

}
