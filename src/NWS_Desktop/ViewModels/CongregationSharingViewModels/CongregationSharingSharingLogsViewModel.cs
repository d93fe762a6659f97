/*
 * Shows the sharing logs for the shared data type picked by index in a combo, downloading them on
 * request and caching them per type so switching back does not download again. Selecting an index
 * refreshes the dependent properties and rebuilds the displayed text from the cache;
 * LoadSharingLogs fills the cache and then triggers the same rebuild. The displayed text is capped
 * in length, while the full text is kept separately so OpenFullLogs can write it to a timestamped
 * file and open it. Access rights and program expiry gate both commands.
 */
using Microsoft.WindowsAPICodePack.Shell;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WPF.EventCalendar.Business_Objects;

namespace NWS_Desktop.ViewModels.CongregationSharingViewModels
{
    internal class CongregationSharingSharingLogsViewModel : ObservableObject
    {
        private readonly NWSDataObject _nwsDataObject;

        private int _selectedSharedDataTypeIndex;
        private string _selectedSharingDataLogsText;
        private bool _isLoading;
        private string _fullLogText = "";  // holds the full untruncated text

        // Cache downloaded logs per type so switching back doesn't re-request
        private readonly Dictionary<SharedDataTypes, List<SharingLog1>> _logsByType = new();
        /// <summary>
        /// A type is added here in the same step that stores its list in _logsByType, even when
        /// that list is empty, so "fetched but nothing found" stays distinct from "never fetched".
        /// </summary>
        private readonly HashSet<SharedDataTypes> _downloadedTypes = new();

        public CongregationSharingSharingLogsViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        // ----------------------------------------------------------------
        // Properties
        // ----------------------------------------------------------------

        public int SelectedSharedDataTypeIndex
        {
            get => _selectedSharedDataTypeIndex;
            set
            {
                // Setting the same index again returns before any notification or text rebuild.
                if (_selectedSharedDataTypeIndex == value) return;
                _selectedSharedDataTypeIndex = value;
                RaisePropertyChanged(nameof(SelectedSharedDataTypeIndex));
                RaisePropertyChanged(nameof(SelectedSharedDataType));
                RaisePropertyChanged(nameof(HasDownloadedSharingLogsThisType));
                RaisePropertyChanged(nameof(HasSharingLogsThisType));
                // Rebuilds the text from the cache only; changing selection never starts a
                // download.
                UpdateSelectedLogsText();
            }
        }

        /// <summary>
        /// An index outside the combo's range gives the enum's default value rather than throwing.
        /// </summary>
        public SharedDataTypes SelectedSharedDataType =>
            CongregationSharingHelpers.SharedDataTypesCombo.ElementAtOrDefault(SelectedSharedDataTypeIndex);

        public string SelectedSharingDataLogsText
        {
            get => _selectedSharingDataLogsText;
            set
            {
                if (_selectedSharingDataLogsText == value) return;
                _selectedSharingDataLogsText = value;
                RaisePropertyChanged(nameof(SelectedSharingDataLogsText));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        // Returns logs for the currently selected type (downloaded or not)
        private List<SharingLog1> SelectedLogs =>
            _logsByType.TryGetValue(SelectedSharedDataType, out var logs) ? logs : new List<SharingLog1>();

        // True if we've already fetched logs for this type
        public bool HasDownloadedSharingLogsThisType =>
            _downloadedTypes.Contains(SelectedSharedDataType);

        // True only if the fetched list for this type is non-empty
        public bool HasSharingLogsThisType =>
            _logsByType.TryGetValue(SelectedSharedDataType, out var logs) && logs.Count > 0;

        // ----------------------------------------------------------------
        // Commands
        // ----------------------------------------------------------------

        public ICommand DownloadSharingLogs =>
    new RelayCommand(DownloadSharingLogsExecute, CanDownloadSharingLogsExecute);

        /// <summary>
        /// Download needs a non-expired program and edit or view access to the selected type; it
        /// does not require that the type is not yet downloaded, so pressing it again refreshes the
        /// cache.
        /// </summary>
        private bool CanDownloadSharingLogsExecute() =>
            _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
            && CongregationSharingHelpers.HasEditOrViewUserAccessToThisSharedData(_nwsDataObject, SelectedSharedDataType);

        private void DownloadSharingLogsExecute()
        {
            LoadSharingLogs();
        }

        public ICommand OpenFullLogs =>
            new RelayCommand(OpenFullLogsExecute, CanOpenFullLogsExecute);

        private bool CanOpenFullLogsExecute() =>
            _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
            && HasDownloadedSharingLogsThisType
            && HasSharingLogsThisType;

        private void OpenFullLogsExecute()
        {
            // Access is checked again here because CanOpenFullLogsExecute does not check it.
            if (!CongregationSharingHelpers.HasEditOrViewUserAccessToThisSharedData(_nwsDataObject, SelectedSharedDataType))
            {
                var dialog = new CustomErrorSmallView(_nwsDataObject.ProgramUI.UserAccessSorryNoAccess, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                dialog.ShowDialog();
                return;
            }

            if (!_logsByType.TryGetValue(SelectedSharedDataType, out var logs) || logs.Count == 0)
                return;

            // The timestamp uses the invariant culture so its digits do not depend on local
            // settings; it has one-second resolution, so a second save within the same second
            // reuses the name.
            string filePath = ProgramConstants.UPDATES_FOLDER
                + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture)
                + ".txt";

            // Writes _fullLogText, the untruncated text built by UpdateSelectedLogsText, not the
            // possibly shortened display text.
            File.WriteAllText(filePath, _fullLogText);
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }

        // ----------------------------------------------------------------
        // Data Loading
        // ----------------------------------------------------------------

        public async void LoadSharingLogs()
        {
            // The type is captured before the await, so if the user picks another type while the
            // request runs, the result is still stored under the type that was requested.
            IsLoading = true;
            var typeToDownload = SelectedSharedDataType;
            try
            {
                // On the old servers only a message is shown; the type is not marked as
                // downloaded, and the finally block still clears IsLoading.
                if (!_nwsDataObject.Settings.IsNewSharingServer)
                {
                    SelectedSharingDataLogsText = "Logs are not available on the OLD Sharing Servers. Please update to the new Sharing Servers.";
                    return;
                }

                // Maps the connector's records into SharingLog1 items; a null response stays null
                // and is treated as an empty list below.
                List<SharingLog1> result = (await _nwsDataObject.SharingConnector1.DownloadSharingLogs(typeToDownload))?.Select(x => new SharingLog1 { SharedDataType = x.DataType, Date = x.DateAndTime, SharingLogText = x.LogText, PersonAndVersion = x.PersonAndVersion, ServerDataNotExist = x.ServerDataNotExist }).ToList();

                // Marked as downloaded even when the result was null or empty, so the text becomes
                // the "none" label rather than staying blank.
                _downloadedTypes.Add(typeToDownload);
                // Newest entries first, so they head the text and survive truncation.
                var sorted = (result ?? new List<SharingLog1>()).OrderByDescending(x => x.Date).ToList();
                _logsByType[typeToDownload] = sorted;

                RaisePropertyChanged(nameof(HasDownloadedSharingLogsThisType));
                RaisePropertyChanged(nameof(HasSharingLogsThisType));

                // Skipped when the selection changed during the download, so the displayed text
                // stays that of the newly selected type.
                if (SelectedSharedDataType == typeToDownload)
                    UpdateSelectedLogsText();
            }
            finally
            {
                // Runs on every exit path, including the early return for old servers and any
                // exception from the download.
                IsLoading = false;
            }
        }

        private void UpdateSelectedLogsText()
        {
            // The checks run in order: no access, then not downloaded (blank), then downloaded but
            // empty (the "none" label); each sets both texts so OpenFullLogs never writes stale
            // content.
            if (!CongregationSharingHelpers.HasEditOrViewUserAccessToThisSharedData(_nwsDataObject, SelectedSharedDataType))
            {
                SelectedSharingDataLogsText = _nwsDataObject.ProgramUI.UserAccessSorryNoAccess;
                _fullLogText = _nwsDataObject.ProgramUI.UserAccessSorryNoAccess;
                return;
            }

            if (!_downloadedTypes.Contains(SelectedSharedDataType))
            {
                SelectedSharingDataLogsText = "";
                _fullLogText = "";
                return;
            }

            if (SelectedLogs.Count == 0)
            {
                SelectedSharingDataLogsText = _nwsDataObject.ProgramUI.None;
                _fullLogText = _nwsDataObject.ProgramUI.None;
                return;
            }

            // Each log becomes one block of text followed by a newline, in the newest-first order
            // of the cached list.
            var fullText = "";
            foreach (var item in SelectedLogs)
                fullText += DataLogCreator.CreateTextFromSharingLog(_nwsDataObject, item) + Environment.NewLine;

            // Example: a 60,000-character text displays its first 50,000 characters, then "... "
            // and the upper-cased OpenFullLogs label; a 40,000-character text displays unchanged.
            SelectedSharingDataLogsText = fullText.Length > 50000
                ? fullText.Substring(0, 50000) + "... " + _nwsDataObject.ProgramUI.OpenFullLogs.ToUpper()
                : fullText;

            _fullLogText = fullText;
        }
    }
}
