/*
 * Downloads server log entries for one log group at a time, caches them per group and shows them
 * filtered by a sync category. DownloadAppLogsAsync stores each result, sorted newest first, in
 * downloadedLogs and marks the group in downloadedGroups. Changing the selected group or category
 * re-renders the text through RefreshDisplayedLogs. That method fills both the on-screen text,
 * which may be shortened, and fullLogsText. OpenFullLogsFile writes fullLogsText to a file and
 * opens it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Globalization;
using NWS_Desktop.Helpers;
using System.Windows.Input;

namespace PublicSpeakerSharing;

internal sealed class AppLogViewModel : ObservableObject
{
    private readonly CongregationDataViewModel congregationData;
    private AppLogDataGroups selectedAppLogDataGroup;
    private AppLogCategories selectedAppLogCategory;
    private string selectedAppDataLogsText = string.Empty;
    private bool isLoading;

    public List<AppLogDataGroups> AppLogDataGroupValues => appLogDataGroupValues;
    private readonly List<AppLogDataGroups> appLogDataGroupValues = new List<AppLogDataGroups>();
    private string fullLogsText = string.Empty;
    /// <summary>
    /// Cached entries per group, newest first; a later download of the same group replaces its
    /// list.
    /// </summary>
    private readonly Dictionary<AppLogDataGroups, List<ServerLog>> downloadedLogs = new Dictionary<AppLogDataGroups, List<ServerLog>>();

    public List<string> AppLogDataGroupTexts => AppLogDataGroupValues.Select(a => UiLabelResolver.GetAppLogDataGroupLabel(congregationData.ProgramUI, a)).ToList();

    public int SelectedAppLogDataGroupIndex
    {
        // Gives -1 if the current group is not in the list.
        get => AppLogDataGroupValues.IndexOf(SelectedAppLogDataGroup);
        set
        {
            // Out-of-range indices such as -1 are ignored, so the selection keeps its last group.
            if (value < 0 || value >= AppLogDataGroupValues.Count)
                return;

            // The group setter does nothing for an unchanged group, but the index change is still
            // raised.
            SelectedAppLogDataGroup = AppLogDataGroupValues[value];
            RaisePropertyChanged(nameof(SelectedAppLogDataGroupIndex));
        }
    }

    public AppLogDataGroups SelectedAppLogDataGroup
    {
        get => selectedAppLogDataGroup;
        set
        {
            if (selectedAppLogDataGroup == value)
                return;

            selectedAppLogDataGroup = value;
            RaisePropertyChanged(nameof(SelectedAppLogDataGroup));
            RaisePropertyChanged(nameof(HasAppLogsThisGroup));
            RaisePropertyChanged(nameof(HasDownloadedAppLogsThisGroup));
            RefreshDisplayedLogs();
        }
    }

    public AppLogCategories SelectedAppLogCategory
    {
        get => selectedAppLogCategory;
        set
        {
            if (selectedAppLogCategory == value)
                return;

            selectedAppLogCategory = value;
            RaisePropertyChanged(nameof(SelectedAppLogCategory));
            RaisePropertyChanged(nameof(HasAppLogsThisGroup));
            RaisePropertyChanged(nameof(HasDownloadedAppLogsThisGroup));
            RefreshDisplayedLogs();
        }
    }

    public string SelectedAppDataLogsText
    {
        get => selectedAppDataLogsText;
        set
        {
            if (selectedAppDataLogsText == value)
                return;

            selectedAppDataLogsText = value;
            RaisePropertyChanged(nameof(SelectedAppDataLogsText));
        }
    }
    /// <summary>
    /// Tells a group downloaded with no entries apart from one never downloaded, so the text can
    /// show "none" rather than staying empty.
    /// </summary>
    private readonly HashSet<AppLogDataGroups> downloadedGroups = new HashSet<AppLogDataGroups>();

    public AppLogViewModel(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
        // Every log group can be chosen, in the order the enum declares them.
        appLogDataGroupValues.AddRange(Enum.GetValues<AppLogDataGroups>());
    }

    public bool IsLoading
    {
        get => isLoading;
        set
        {
            if (isLoading == value)
                return;

            isLoading = value;
            RaisePropertyChanged(nameof(IsLoading));
        }
    }

    // Returns the downloaded entries of the selected group that match the selected category.
    private List<ServerLog> GetLogsForSelectedCategory()
    {
        if (!downloadedLogs.TryGetValue(SelectedAppLogDataGroup, out List<ServerLog>? all))
            return new List<ServerLog>();

        // Synced takes only sent entries; every other category, Received or Imported, takes only
        // unsent ones.
        IEnumerable<ServerLog> filtered = SelectedAppLogCategory == AppLogCategories.Synced
            ? all.Where(a => a.Sent)
            : all.Where(a => !a.Sent);

        return filtered.ToList();
    }

    public bool HasDownloadedAppLogsThisGroup => downloadedGroups.Contains(SelectedAppLogDataGroup);

    /// <summary>
    /// False for a group never downloaded, since there is then no cached list.
    /// </summary>
    public bool HasAppLogsThisGroup => GetLogsForSelectedCategory().Count > 0;

    /// <summary>
    /// A new command is built on each read; the download may run while the program is not expired,
    /// and the async call is not awaited.
    /// </summary>
    public ICommand DownloadAppLogs => new RelayCommand(() => DownloadAppLogsAsync(), () => congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired);

    public ICommand OpenFullLogs => new RelayCommand(() => OpenFullLogsFile(), CanOpenFullLogs);

    /// <summary>
    /// Opening needs the group downloaded and at least one entry in the selected category.
    /// </summary>
    private bool CanOpenFullLogs() => congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && HasDownloadedAppLogsThisGroup && HasAppLogsThisGroup;

    private void OpenFullLogsFile()
    {
        List<ServerLog> entries;
        if (!downloadedLogs.TryGetValue(SelectedAppLogDataGroup, out entries!) || entries.Count == 0)
            return;

        // Write the full log text to a file and open it with the default application
        string tempFile = ProgramConstants.UPDATES_FOLDER + DateTime.Now.ToString(@"dd.MM.yyy_HH.mm.ss", CultureInfo.InvariantCulture) + ".txt";

        try
        {
            // Only IO and access errors are reported here and stop the open; other exceptions
            // propagate.
            File.WriteAllText(tempFile, fullLogsText);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            HelperMethods.ReportException(ex, congregationData.ProgramUI);
            return;
        }

        try
        {
            // Shell execution lets the system pick the application associated with .txt files.
            Process.Start(new ProcessStartInfo(tempFile) { UseShellExecute = true });
        }
        catch (Exception)
        {
            new MessageDialog(congregationData.ProgramUI.ComputerCannotOpenFile, "") { Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }

    /// <summary>
    /// Only the texts are cleared; the cache stays, so the next selection change renders again from
    /// it.
    /// </summary>
    public void ClearLogs()
    {
        SelectedAppDataLogsText = string.Empty;
        fullLogsText = string.Empty;
    }

    public async void DownloadAppLogsAsync()
    {
        // Set before the request and reset in finally, so it turns off on success and on failure.
        IsLoading = true;
        var requestedGroup = SelectedAppLogDataGroup; // capture — result applies to this group even if user switches mid-request

        try
        {
            var downloaded = await congregationData.AppConnector.DownloadAppLogs(requestedGroup);
            // The group counts as downloaded even when the connector returns null, which is
            // treated as an empty list.
            downloadedGroups.Add(requestedGroup);
            var sorted = (downloaded ?? new List<ServerLog>()).OrderByDescending(a => a.DateAndTime).ToList();
            downloadedLogs[requestedGroup] = sorted;

            // Raised for any selection, since both properties read the group selected now.
            RaisePropertyChanged(nameof(HasAppLogsThisGroup));
            RaisePropertyChanged(nameof(HasDownloadedAppLogsThisGroup));

            if (SelectedAppLogDataGroup == requestedGroup)
                RefreshDisplayedLogs(); // Refresh display only if the user is still viewing the same group that was just downloaded
        }
        catch (Exception ex)
        {
            // The dialog is shown through the dispatcher so the window is created on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                new MessageWindow2("Exception", ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            });
        }
        finally
        {
            IsLoading = false;
        }
    }

    // Renders the combined log text for the currently selected group and category.
    private void RefreshDisplayedLogs()
    {
        // Nothing downloaded for this group yet, so both texts are blanked.
        if (!downloadedGroups.Contains(SelectedAppLogDataGroup))
        {
            SelectedAppDataLogsText = string.Empty;
            fullLogsText = string.Empty;
            return;
        }

        var entries = GetLogsForSelectedCategory();
        // Downloaded but no entries in this category: both texts show the localized "none" label.
        if (entries.Count == 0)
        {
            SelectedAppDataLogsText = congregationData.ProgramUI.None;
            fullLogsText = congregationData.ProgramUI.None;
            return;
        }

        string display = string.Empty;
        string full = string.Empty;
        foreach (var entry in entries)
        {
            // Each entry ends with a newline; the display text and the full text are built
            // identically.
            string entryText = SharingLogBuilder.FormatReceivedLog(congregationData, entry) + Environment.NewLine;
            display += entryText;
            full += entryText;
        }

        // Only the display is capped: 25,000 characters show the first 20,000, a CRLF and the
        // open-full-logs notice in upper case, while fullLogsText keeps all 25,000.
        SelectedAppDataLogsText = display.Length > 20000
            ? display.Substring(0, 20000) + "\r\n" + congregationData.ProgramUI.OpenFullLogs.ToUpper()
            : display;
        fullLogsText = full;
    }
}

/// <summary>
/// Categories used to filter downloaded entries; Received and Imported select the same unsent
/// entries.
/// </summary>
public enum AppLogCategories
{
    Synced,
    Received,
    Imported
}
