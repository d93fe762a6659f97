/*
 * Fetches sharing logs and a separate security log from the sharing connector, caches them per
 * data type and turns the selected one into display text for the view. Index 0 of the selection
 * means the security log; higher indices map to the synchronized data types. A download stores its
 * entries and a header in the caches, and RefreshLogText then rebuilds two strings from them: a
 * display copy capped at 50000 characters and an uncapped copy. OpenFullLogsFile writes the
 * uncapped copy to a timestamped text file and opens it. Access rules and program status are
 * checked both in command availability and again inside the actions.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Holds downloaded logs only in memory, so each data type must be downloaded again after a new
    /// instance is created.
    /// </summary>
    internal sealed class SharingLogsViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel congregationData;

        private int selectedSharedDataTypeIndex;
        private string selectedSharingDataLogsText;
        private bool isLoading;
        private bool hasDownloadedSecurityLogs;
        /// <summary>
        /// Untruncated text of the current selection without the publisher-report warning; rebuilt
        /// by every RefreshLogText call and read only when writing the full-logs file.
        /// </summary>
        private string fullLogsText = string.Empty;

        /// <summary>
        /// Server logs per data type, stored newest first; an entry exists only after a download
        /// for that type finished.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<
            NWS_Desktop.UI_Objects.Enums.DataTypes,
            List<NWS_Desktop.Models.ServerLog>> sharingLogsByType =
                new();

        /// <summary>
        /// Header (title, retrieval time, person line) captured at download time for each type, so
        /// the retrieval time shown stays that of the download.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<
            NWS_Desktop.UI_Objects.Enums.DataTypes,
            string> sharingLogsHeaderByType =
                new();

        private string securityLogsHeader = string.Empty;

        /// <summary>
        /// Records types whose download completed, even if it returned no entries, so "not
        /// downloaded" and "downloaded but empty" can be shown differently.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<
            NWS_Desktop.UI_Objects.Enums.DataTypes> downloadedDataTypes =
                new();

        /// <summary>
        /// Raw security log entries; each entry can hold several lines joined by the
        /// administration-log delimiter.
        /// </summary>
        private readonly System.Collections.Generic.List<string> securityLogEntries = new();

        public SharingLogsViewModel(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;
        }

        public int SelectedSharedDataTypeIndex
        {
            get => selectedSharedDataTypeIndex;
            set
            {
                // Returning early on an unchanged value avoids redundant notifications and a
                // needless text rebuild.
                if (selectedSharedDataTypeIndex == value) return;

                selectedSharedDataTypeIndex = value;

                RaisePropertyChanged("SelectedSharedDataTypeIndex");
                RaisePropertyChanged("SelectedSharedDataType");
                RaisePropertyChanged("HasSharingLogsThisType");
                RaisePropertyChanged("HasDownloadedSharingLogsThisType");

                // The text is rebuilt after the notifications so the view gets logs for the newly
                // selected type, or a prompt state if it has not been downloaded yet.
                RefreshLogText();
            }
        }

        /// <summary>
        /// Position 0 is the security-log label, so the positions of this list line up with
        /// SelectedSharedDataTypeIndex.
        /// </summary>
        public List<string> SharingLogDataTypes =>
            new System.Collections.Generic.List<string>
            {
                congregationData.ProgramUI.SharingSecurityLog
            }
            .Concat(congregationData.ProgramUI.NewDataTypes)
            .ToList();

        /// <summary>
        /// Shifts the index down by one because 0 is the security log. Index 0 or any index past
        /// the end falls back to Congregation; for example index 1 gives SyncDataTypes[0].
        /// </summary>
        public NWS_Desktop.UI_Objects.Enums.DataTypes SelectedSharedDataType =>
            SelectedSharedDataTypeIndex <= 0 ||
            SelectedSharedDataTypeIndex > AccessRules.SyncDataTypes.Count
                ? NWS_Desktop.UI_Objects.Enums.DataTypes.Congregation
                : AccessRules.SyncDataTypes[SelectedSharedDataTypeIndex - 1];

        public string SelectedSharingDataLogsText
        {
            get => selectedSharingDataLogsText;
            set
            {
                if (selectedSharingDataLogsText == value) return;

                selectedSharingDataLogsText = value;
                RaisePropertyChanged("SelectedSharingDataLogsText");
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value) return;

                isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// All security-log branches below test this rather than SelectedSharedDataType, because
        /// index 0 also yields Congregation there.
        /// </summary>
        private bool IsSecurityLogSelected() => SelectedSharedDataTypeIndex == 0;

        private bool CanEditCongregationAdministration() =>
            congregationData.UserAccess != null &&
            congregationData.UserAccess.CongregationAdministration ==
            NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.Edit;

        /// <summary>
        /// Returns a fresh empty list for types never downloaded, so callers can enumerate without
        /// a null or key check.
        /// </summary>
        private List<NWS_Desktop.Models.ServerLog> GetSelectedSharingLogs()
        {
            if (!sharingLogsByType.TryGetValue(SelectedSharedDataType, out var item))
                return new System.Collections.Generic.List<NWS_Desktop.Models.ServerLog>();

            return item;
        }

        public bool HasDownloadedSharingLogsThisType =>
            IsSecurityLogSelected() ? hasDownloadedSecurityLogs : downloadedDataTypes.Contains(SelectedSharedDataType);

        /// <summary>
        /// Checks entry count, not download state; a type that was downloaded but returned nothing
        /// is false here and true in HasDownloadedSharingLogsThisType.
        /// </summary>
        public bool HasSharingLogsThisType =>
            IsSecurityLogSelected()
                ? securityLogEntries.Count > 0
                : sharingLogsByType.TryGetValue(SelectedSharedDataType, out var item) &&
                  item.Count > 0;

        /// <summary>
        /// Downloading is blocked while another download runs, when the program status is Expired,
        /// and when the user lacks edit rights for the selected type, or for congregation
        /// administration when the security log is selected.
        /// </summary>
        public ICommand DownloadSharingLogs =>
            new RelayCommand(
                ExecuteDownloadSharingLogs,
                () =>
                    !IsLoading &&
                    congregationData.RegistrationProcessor.ProgramStatus !=
                    NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                    (IsSecurityLogSelected()
                        ? CanEditCongregationAdministration()
                        : AccessRules.CanUserEdit(congregationData, SelectedSharedDataType))
            );

        /// <summary>
        /// The async method handles its own exceptions and resets IsLoading, so calling it without
        /// awaiting leaves no unobserved failure from the download itself.
        /// </summary>
        private void ExecuteDownloadSharingLogs()
        {
            DownloadSharingLogsAsync();
        }

        /// <summary>
        /// Enabled only after a download for the selected type produced at least one entry.
        /// </summary>
        public ICommand OpenFullLogs =>
            new RelayCommand(
                OpenFullLogsFile,
                () =>
                    congregationData.RegistrationProcessor.ProgramStatus !=
                    NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                    HasDownloadedSharingLogsThisType &&
                    HasSharingLogsThisType
            );

        private void OpenFullLogsFile()
        {
            // Access is checked again because rights may have changed since the text was built.
            if (IsSecurityLogSelected() ? !CanEditCongregationAdministration() : !AccessRules.CanUserEdit(congregationData, SelectedSharedDataType))
            {
                new MessageDialog(
                    congregationData.ProgramUI.UserAccessSorryNoAccess,
                    string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                return;
            }

            // Stops quietly when there is nothing to export, mirroring the command's availability
            // check.
            if (IsSecurityLogSelected())
            {
                if (securityLogEntries.Count == 0) return;
            }
            else if (!sharingLogsByType.TryGetValue(SelectedSharedDataType, out var item) ||
                     item.Count == 0)
            {
                return;
            }

            // The timestamp uses the invariant culture so the name is stable across locales; at
            // 14:05:09 the time part becomes "14-05-09--PM" under the "H-mm-ss--tt" pattern.
            var filePath = NWS_Desktop.UI_Objects.ProgramConstants.UPDATES_FOLDER +
                           DateTime.Now.ToString(
                               "yyyy-MM-dd--H-mm-ss--tt",
                               System.Globalization.CultureInfo.InvariantCulture) +
                           ".txt";

            try
            {
                // Writes the untruncated text, so the file holds everything the capped display cut
                // off.
                File.WriteAllText(filePath, fullLogsText);
            }
            catch (Exception ex) when (
                ex is IOException or
                UnauthorizedAccessException)
            {
                DiagnosticLogger.WriteErrorLog(
                    "Error creating or writing to file:"
                    + ex,
                    ex,
                    "",
                    false);

                NWS_Desktop.Helpers.HelperMethods.ReportException(
                    ex,
                    congregationData.ProgramUI);

                return;
            }

            // UseShellExecute lets the system open the .txt file with its associated application;
            // any failure here only shows a message, because the file has already been written.
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(
                    "Error opening view-only file:"
                    + ex,
                    ex,
                    "",
                    false);

                new MessageDialog(
                    congregationData.ProgramUI.ComputerCannotOpenFile,
                    string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
        }

        /// <summary>
        /// IsLoading is set before the first await and reset in the outer finally, so a second call
        /// is ignored until the first one completes, whether it succeeds or fails.
        /// </summary>
        public async void DownloadSharingLogsAsync()
        {
            if (IsLoading) return;
            IsLoading = true;

            try
            {
                bool securityLogs = IsSecurityLogSelected();
                // The type is captured before awaiting so the result is stored under the type that
                // was requested, even if the user changes the selection during the download.
                var selectedDataType = SelectedSharedDataType;

                try
                {
                    string headerText =
                        securityLogs
                            ? congregationData.ProgramUI.SharingSecurityLog
                            : congregationData.ProgramUI.SharingLogs +
                              " " +
                              SharingLogDataTypes[
                                  SelectedSharedDataTypeIndex];

                    // The header is built before the download starts, so its retrieval time marks
                    // when the request began.
                    string newLogsText =
                        $"{headerText}\n" +
                        $"{congregationData.ProgramUI.RetrievedOn}: " +
                        $"{DateTime.Now.ToString(congregationData.Settings.LogDateFormat, System.Globalization.CultureInfo.CurrentCulture)}\n" +
                        $"{congregationData.GetPersonLabel(congregationData.Settings.SharedPersonID, NWS_Desktop.UI_Objects.Enums.NameFormat.FullName, false)} access\n" +
                        $"{Environment.NewLine}{Environment.NewLine}";

                    if (securityLogs)
                    {
                        // A null result from the connector is treated as an empty list, which
                        // still marks the security log as downloaded.
                        List<string> downloadedSecurityLogs =
                            await congregationData.SharingConnector1.DownloadSharingSecurityLogs()
                            ?? new System.Collections.Generic.List<string>();

                        hasDownloadedSecurityLogs = true;
                        securityLogEntries.Clear();
                        securityLogEntries.AddRange(downloadedSecurityLogs);

                        securityLogsHeader = newLogsText;

                        RaisePropertyChanged("HasSharingLogsThisType");
                        RaisePropertyChanged("HasDownloadedSharingLogsThisType");

                        // The selection may have changed while awaiting, so the text is refreshed
                        // only if the security log is still selected.
                        if (IsSecurityLogSelected())
                            RefreshLogText();
                    }
                    else
                    {
                        List<NWS_Desktop.Models.ServerLog> serverLogs =
                            await congregationData.SharingConnector1.DownloadSharingLogs(selectedDataType)
                            ?? new System.Collections.Generic.List<NWS_Desktop.Models.ServerLog>();

                        // The type is marked as downloaded before its header is stored. Both steps
                        // run without an await between them, so RefreshLogText never sees the mark
                        // without the header.
                        downloadedDataTypes.Add(selectedDataType);

                        // Sorting by DateAndTime descending puts the newest entries at the top of
                        // the display text.
                        var serverLogsList =
                            serverLogs
                                .OrderByDescending(item => item.DateAndTime)
                                .ToList();

                        sharingLogsByType[selectedDataType] = serverLogsList;
                        sharingLogsHeaderByType[selectedDataType] = newLogsText;

                        RaisePropertyChanged("HasSharingLogsThisType");
                        RaisePropertyChanged("HasDownloadedSharingLogsThisType");

                        // Refreshes only when the captured type is still the visible one;
                        // otherwise the cached result is shown when the user selects that type
                        // again.
                        if (!IsSecurityLogSelected() && SelectedSharedDataType == selectedDataType)
                            RefreshLogText();
                    }
                }
                catch (Exception ex)
                {
                    DiagnosticLogger.WriteErrorLog(
                        "Error downloading sharing logs:"
                        + ex,
                        ex,
                        "",
                        false);

                    // Shows the exception message directly to the user after logging the full
                    // exception.
                    new TwoLineMessageWindow(
                        congregationData.ProgramUI.Error,
                        ex.Message)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }
            }
            finally
            {
                // Runs even when the error dialog path is taken, so the download command becomes
                // available again.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Builds the text in stages, each ending the method: no access, not downloaded, downloaded
        /// but empty, then security or server log content.
        /// </summary>
        internal void RefreshLogText()
        {
            if (IsSecurityLogSelected() ? !CanEditCongregationAdministration() : !AccessRules.CanUserEdit(congregationData, SelectedSharedDataType))
            {
                SelectedSharingDataLogsText =
                    congregationData.ProgramUI.UserAccessSorryNoAccess;

                fullLogsText = congregationData.ProgramUI.UserAccessSorryNoAccess;
                return;
            }

            // The warning appears only for publisher reports when sharing of them is disabled; it
            // goes into the displayed text but never into fullLogsText.
            var warningPublisherReportsSharingDisabledText =
                SelectedSharedDataType ==
                    NWS_Desktop.UI_Objects.Enums.DataTypes.PublisherReport &&
                congregationData.Congregation.DisablePublisherReportsSharing
                    ? congregationData.ProgramUI.WarningPublisherReportsSharingDisabled +
                      Environment.NewLine + Environment.NewLine
                    : string.Empty;

            // Before a download only the warning (possibly empty) is shown, and the export text is
            // cleared.
            if (!HasDownloadedSharingLogsThisType)
            {
                SelectedSharingDataLogsText =
                    warningPublisherReportsSharingDisabledText;

                fullLogsText = string.Empty;
                return;
            }

            // Indexing the header map directly is only reached after a download, which always
            // stores a header together with the downloaded mark.
            var logsText =
                IsSecurityLogSelected()
                    ? securityLogsHeader
                    : sharingLogsHeaderByType[SelectedSharedDataType];

            // A downloaded but empty result shows the header followed by the "None" label.
            if (!HasSharingLogsThisType)
            {
                SelectedSharingDataLogsText =
                    warningPublisherReportsSharingDisabledText +
                    logsText +
                    congregationData.ProgramUI.None;

                fullLogsText = logsText + congregationData.ProgramUI.None;
                return;
            }

            if (IsSecurityLogSelected())
            {
                var combinedLogsText = logsText;

                foreach (var log in securityLogEntries)
                {
                    // Each entry is split on the delimiter, each part is trimmed and the parts are
                    // rejoined with "\n"; a blank line separates entries.
                    combinedLogsText +=
                        string.Join(
                            "\n",
                            log.Split(
                                new[]
                                {
                                    NWS_Desktop.UI_Objects.ProgramConstants
                                        .CONGREGATION_ADMINISTRATION_LOG_DELIMITER
                                },
                                StringSplitOptions.None
                            )
                            .Select(line => line.Trim())
                        ) +
                        Environment.NewLine + Environment.NewLine;
                }

                // Output is capped at 50000 characters with an "open full logs" marker appended; a
                // 60000-character text shows its first 50000 characters plus the marker.
                SelectedSharingDataLogsText =
                    combinedLogsText.Length > 50000
                        ? combinedLogsText.Substring(0, 50000) +
                          "... [" + congregationData.ProgramUI.OpenFullLogs.ToUpper()
                        : combinedLogsText;

                fullLogsText = combinedLogsText;
                return;
            }

            var sharingLogsText = logsText;

            foreach (var serverLog in GetSelectedSharingLogs())
            {
                // Formatting of each entry is left to SharingLogBuilder; entries are listed one
                // per line, newest first.
                sharingLogsText +=
                    SharingLogBuilder.FormatServerLog(congregationData, serverLog) + Environment.NewLine;
            }

            // The warning is added before truncation, so the shown text can exceed 50000
            // characters by the warning's length.
            SelectedSharingDataLogsText =
                warningPublisherReportsSharingDisabledText +
                (sharingLogsText.Length > 50000
                    ? sharingLogsText.Substring(0, 50000) +
                      "... [" + congregationData.ProgramUI.OpenFullLogs.ToUpper()
                    : sharingLogsText);

            // Stores the full text without the warning, which is what OpenFullLogsFile writes to
            // disk.
            fullLogsText = sharingLogsText;
        }
    }
}
