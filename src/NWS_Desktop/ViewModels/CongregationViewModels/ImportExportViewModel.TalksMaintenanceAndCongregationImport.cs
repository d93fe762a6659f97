/*
 * Exports people to CSV, exports territories through a separate export routine, exports
 * maintenance categories and tasks to CSV, and imports congregation data found by a lookup key.
 * The CSV exports follow the same path: the user picks a save path, ProcessingImportExport is set
 * while the writer runs on a background task, and the returned log is shown if it has text;
 * otherwise the user is offered to open the containing folder. The import checks for blocking
 * settings and asks for confirmation, then looks up the congregation and, when congregation data
 * is requested, saves, refreshes, adds missing monthly reports and unlocks user access. It then
 * builds the log, archives matching reports and saves the log. ImportLog and
 * ProcessingImportExport are state shared by all of these methods.
 */
using Microsoft.Win32;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Writes people to CSV. By default these are active persons who are neither removed nor
        /// moved. If another congregation is selected, that congregation's public speakers, sorted
        /// by last name, are used instead. Otherwise a congregation is created from local data so
        /// the file name has a name to use.
        /// </summary>
        private async void ImportPublicTalks()
        {
            var persons = congregationData.PersonsListHere.Where(a => a.Active && !a.Removed && !a.Moved).ToList();
            if (SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.ID != congregationData.Congregation.ID)
                persons = congregationData.PublicSpeakersList.Where(a => a.CongregationID == SelectedPublicSpeakerCongregation.ID).OrderBy(a => a.LastName).ToList();
            else
                SelectedPublicSpeakerCongregation = HelperMethods.CreatePublicSpeakerCongregation(congregationData);

            // The default name is built from the date, the congregation name and the speakers
            // label. Slashes in the date format become hyphens because slashes cannot appear in
            // file names, so a d/M/yyyy pattern yields hyphen-separated parts.
            Microsoft.Win32.SaveFileDialog sfd = new()
            {
                FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + "-" + SelectedPublicSpeakerCongregation.Name + "-" + congregationData.ProgramUI.PublicSpeakers,
                DefaultExt = ".csv",
                Filter = "Comma Separated Values (.*csv)|*.csv"
            };

            // ShowDialog returns a nullable bool, so cancel or close gives false or null and skips
            // the export, but the selection is still cleared at the end.
            if (sfd.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                // The CSV writer runs off the UI thread. The await resumes on the caller's
                // context, so the log and the flag are set where the UI can observe them.
                ImportLog = await Task.Run(() => HelperMethods.ExportToCsv(persons, sfd.FileName));
                ProcessingImportExport = false;
                // Any non-whitespace log text is treated as messages to show, in a non-modal
                // window as wide as the main window.
                if (!string.IsNullOrWhiteSpace(ImportLog))
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate { new ImportLogWindow(ImportLog) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this, Width = System.Windows.Application.Current.MainWindow.ActualWidth }.Show(); });
                else
                {
                    // An empty log means the write succeeded, and this asks whether to open the
                    // result now.
                    var dialogExport = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
                    if (dialogExport.ShowDialog() == true)
                    {
                        Process p = new();
                        // The folder containing the file is opened, not the file itself. Shell
                        // execute with an empty verb hands the folder path to the default shell
                        // handler.
                        p.StartInfo.FileName = Path.GetDirectoryName(sfd.FileName);
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.Verb = string.Empty;
                        // A start failure shows the not-found window so the exception never leaves
                        // this async void method.
                        try { p.Start(); }
                        catch (Exception) { System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate { new SavedSuccessfullyNotFoundWindow() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this, Width = System.Windows.Application.Current.MainWindow.ActualWidth }.Show(); }); }
                    }
                }
            }
            // Cleared on every path, including cancel, so the next export starts without a
            // selection and recreates the default if needed.
            SelectedPublicSpeakerCongregation = null;
        }

        /// <summary>
        /// Passes the territory list and a name built from congregation name plus the territories
        /// label. The await lets exceptions surface here.
        /// </summary>
        private async void ImportOutgoingTalks()
        {
            await ExportTerritoryAssignmentsAsJWPUB(congregationData.TerritoriesList, congregationData.Congregation.Name + "-" + congregationData.CongregationLanguageUI.Territories);
        }

        private async void ImportMaintenanceAsync()
        {
            // The file name is built from the congregation name, the maintenance label, a space
            // character and the categories-and-tasks label.
            var database = congregationData.Congregation.Name + "-" + congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.CategoriesAndTasks;
            Microsoft.Win32.SaveFileDialog sfd = new()
            {
                FileName = database,
                DefaultExt = ".csv",
                Filter = "Comma Separated Values (.*csv)|*.csv"
            };

            if (sfd.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                // Categories are written first, sorted by name.
                ImportLog = await Task.Run(() => HelperMethods.ExportToCsv(congregationData.CategoriesKeepingList.OrderBy(a => a.Name).ToList(), sfd.FileName));

                // Keeps the first log, because ImportLog is rebuilt from both parts below.
                var log = ImportLog;

                // Tasks, sorted by name, go to the same chosen path, and their log is appended
                // after the categories log.
                var tasksLog = await Task.Run(() => HelperMethods.ExportToCsv(congregationData.TasksKeepingList.OrderBy(a => a.Name).ToList(), sfd.FileName));

                ImportLog = log + tasksLog;
                ProcessingImportExport = false;

                if (!string.IsNullOrWhiteSpace(ImportLog))
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate { new ImportLogWindow(ImportLog) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this, Width = System.Windows.Application.Current.MainWindow.ActualWidth }.Show(); });
                else
                {
                    var dialogExport = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
                    if (dialogExport.ShowDialog() == true)
                    {
                        Process p = new();
                        p.StartInfo.FileName = Path.GetDirectoryName(sfd.FileName);
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.Verb = string.Empty;
                        try { p.Start(); }
                        catch (Exception) { System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate { new SavedSuccessfullyNotFoundWindow() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this, Width = System.Windows.Application.Current.MainWindow.ActualWidth }.Show(); }); }
                    }
                }
            }
        }

        private async void ImportCongregationData(string lookupKey, List<ImportDataType> dataTypes)
        {
            // The context carries the view model, key and data types to the background steps
            // below.
            var context = new ImportAssignmentsContext { ViewModel = this, LookupKey = lookupKey, DataTypes = dataTypes };

            // These guards apply only when congregation data itself is imported. Sharing is
            // checked before the app, so if both are on, the sharing message wins. They return
            // before the busy flag is set.
            if (context.DataTypes.Contains(ImportDataType.Congregation))
            {
                if (congregationData.Congregation.CongregationSharingEnabled)
                {
                    new InfoDialog(congregationData.ProgramUI.ImportingKHSCongregationAppEnabled1 + Environment.NewLine + Environment.NewLine + congregationData.ProgramUI.ImportingKHSCongregationSharingOrAppEnabled + Environment.NewLine + Environment.NewLine + congregationData.ProgramUI.ImportingKHSCongregationSharingEnabled2, string.Empty, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    return;
                }
                if (congregationData.CongregationApp.AppEnabled)
                {
                    new InfoDialog(congregationData.ProgramUI.ImportingKHSCongregationAppEnabled1 + Environment.NewLine + Environment.NewLine + congregationData.ProgramUI.ImportingKHSCongregationSharingOrAppEnabled + Environment.NewLine + Environment.NewLine + congregationData.ProgramUI.ImportingKHSCongregationAppEnabled2, string.Empty, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    return;
                }
                // Anything other than an explicit true aborts before any data changes.
                if (new MessageDialog5(congregationData.ProgramUI.ImportingCongregationOverwriteExisting, congregationData.ProgramUI.AreYouAbsolutelySure) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
                    return;
            }

            ProcessingImportExport = true;
            // Both a found result and a non-blank name are required to continue.
            var (found, congregationName) = await Task.Run(() => context.LookupCongregation());
            context.CongregationName = congregationName;

            if (found && !string.IsNullOrWhiteSpace(context.CongregationName))
            {
                if (context.DataTypes.Contains(ImportDataType.Congregation))
                {
                    var congregationId = congregationData.Congregation.ID;
                    // An existing ID is kept; a blank one is replaced by a generated unique ID.
                    if (string.IsNullOrWhiteSpace(congregationId))
                    {
                        try
                        {
                            congregationId = await HelperMethods.GenerateUniqueCongregationID(congregationData, false);
                        }
                        catch (Exception ex)
                        {
                            // On failure the flag is cleared, the exception text becomes the log
                            // and is shown modally, and the import stops.
                            ProcessingImportExport = false;
                            ImportLog = ex.ToString();
                            new MessageWindow2(congregationData.ProgramUI.Error, ImportLog) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            return;
                        }
                    }

                    // Current data is saved before the refresh. The ID, import flag and date are
                    // set only after the refresh completes.
                    await congregationData.SaveCongregationDataAsync(false);
                    await Task.Run(() => context.RefreshProgram());

                    congregationData.Congregation.ID = congregationId;
                    congregationData.Congregation.ImportedFromKHS = true;
                    congregationData.Congregation.ImportedDate = DateTime.Now;

                    // Walks month by month from the start constant while the date is before one
                    // month from now. For example, a start on day 1 checked on day 15 of month M
                    // also covers month M+1, because its day 1 is earlier than M+1 day 15.
                    var reportDate = new ReportDateClosure { ReportDate = ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE };
                    while (reportDate.ReportDate < DateTime.Now.AddMonths(1))
                    {
                        // A report is added only for months without one, so reruns create no
                        // duplicates. Expiry is derived from the report date.
                        if (!congregationData.CongregationFieldServiceReports.Any(reportDate.MatchesReportDate))
                            congregationData.SaveFieldServiceReport(new CongregationFieldServiceReport() { Date = reportDate.ReportDate, ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(reportDate.ReportDate) }, true);
                        reportDate.ReportDate = reportDate.ReportDate.AddMonths(1);
                    }

                    // Replaces access settings with a fresh object that has everything unlocked.
                    var userAccess = new UserAccess();
                    userAccess.UnlockAll();
                    congregationData.UpdateUserAccess(userAccess);
                }

                // The log is built after the congregation steps, so it reflects the refreshed
                // data.
                ImportLog = await Task.Run(() => context.BuildAssignmentsExport());

                // Archiving runs only for congregation or publisher record imports with more than
                // 20 publisher reports; exactly 20 skips it.
                if ((context.DataTypes.Contains(ImportDataType.Congregation) || context.DataTypes.Contains(ImportDataType.PublisherRecords)) && congregationData.PublisherReportsList.Count > 20)
                {
                    foreach (var report in congregationData.CongregationFieldServiceReports.Where(DelegateCache.ReportGroupingHandlers.IsArchiveCandidate))
                    {
                        // Reports are saved one at a time, each awaited before the next.
                        var reportClosure = new FieldServiceReportClosure { Context = context, Report = report };
                        await Task.Run(() => reportClosure.SaveReport());
                    }
                }

                ProcessingImportExport = false;
                RaisePropertyChanged(StringResolver.GetString(-280654987));
                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, StringResolver.GetString(-280641701));
            }
            else
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(context.ShowError));

            // Also clears the flag on the lookup-failure path, where the earlier reset is not
            // reached.
            ProcessingImportExport = false;
        }
    }
}
