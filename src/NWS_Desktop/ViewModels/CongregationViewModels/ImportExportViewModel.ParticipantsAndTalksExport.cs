/*
 * Runs three user-started exports: a participants list, a congregation archive with an optional
 * PIN-derived label, and public talk speaker data written to a folder. Each one builds a small
 * state object, asks for a save file or folder, and sets ProcessingImportExport to true around an
 * awaited Task.Run of that object's worker method. Afterwards, a non-blank result string is shown
 * as an error through the dispatcher; otherwise a success dialog can open the output folder in the
 * shell. The nested classes below hold the state that their instance methods need, so those
 * methods can be passed as Action or Func delegates. DelegateCache holds static delegate slots and
 * simple predicates and selectors over reports, persons, templates, duties and territories.
 */
using Ionic.Zip;
using LiveCharts;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Windows;
using System.Drawing;
using static NWS_Desktop.Helpers.HelperMethods;
using Color = System.Drawing.Color;
using System.Security.Cryptography;
using System.Text;
using MicroMvvm;
using LiveCharts.Dtos;
using System.Windows.Documents;
using NWS_Desktop.UI_Objects;
using LiveCharts.Wpf.Charts.Base;
using Org.BouncyCastle.Security;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {

        async void ExportParticipantsList(List<Person> persons)
        {
            // The export state lives on one object so the worker method can reach the view model
            // and the person list from the thread pool without extra parameters.
            var khsExport = new KhsExportClosure { ViewModel = this, Persons = persons };
            // A null or empty selection shows a message and returns before any file dialog or busy
            // flag is touched.
            if (khsExport.Persons == null || khsExport.Persons.Count == 0)
            {
                new SingleMessageWindow(congregationData.ProgramUI.NoPersonsSelected) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // The file name puts the current date first, formatted with the configured short date
            // format and with '/' replaced by '-' because slashes cannot appear in a Windows file
            // name. Next come the congregation name and the number of persons, each joined by
            // resolved separator strings.
            khsExport.SaveDialog = new Microsoft.Win32.SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = string.Concat(
                    DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-'),
                    StringResolver.GetString(-280913476),
                    congregationData.Congregation.Name,
                    StringResolver.GetString(-280913476),
                    khsExport.Persons.Count.ToString(),
                    StringResolver.GetString(-280655686)),
                DefaultExt = StringResolver.GetString(-280759151),
                Filter = StringResolver.GetString(-280654263)
            };

            // ShowDialog returns bool?, so only an explicit true continues; cancelling or closing
            // the dialog leaves no state changed.
            if (khsExport.SaveDialog.ShowDialog() == true)
            {
                // The error holder keeps a reference to the export state, so the dispatcher
                // callback can later reach the dialog and the view model together.
                var errorLog = new ErrorLogClosure { KhsExport = khsExport };
                // The flag stays true only while the background export runs and is cleared right
                // after the await returns on the UI context.
                ProcessingImportExport = true;

                // ExportKhsCongregation runs off the UI thread and returns a log string, where any
                // non-whitespace text means the export reported problems.
                errorLog.Log = await Task.Run<string>(errorLog.KhsExport.ExportKhsCongregation);
                ProcessingImportExport = false;

                if (!string.IsNullOrWhiteSpace(errorLog.Log))
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(errorLog.ShowErrorMessage));
                else
                {
                    // Only the success path offers to open the output, and only when the user
                    // answers true.
                    if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                    {
                        var processStarter = new Process();
                        // The process target is the directory that holds the saved file, not the
                        // file itself, so the shell opens the folder.
                        processStarter.StartInfo.FileName = Path.GetDirectoryName(errorLog.KhsExport.SaveDialog.FileName);
                        processStarter.StartInfo.UseShellExecute = true;
                        // An empty verb asks the shell for its default action on the path.
                        processStarter.StartInfo.Verb = string.Empty;
                        try
                        {
                            processStarter.Start();
                        }
                        catch (Exception)
                        {
                            // Any failure to start the shell process becomes an error dialog, not
                            // an unhandled exception in this async void method.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(errorLog.KhsExport.ShowCannotOpenError));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When exportWithPin is true, an 8-digit PIN is generated and its HMAC becomes the archive
        /// label. When it is false, the configured ExportPassword is used as the label directly.
        /// </summary>
        async void ExportFile(bool exportWithPin)
        {
            var archive = new CircuitArchiveClosure { ViewModel = this, IncludeAll = exportWithPin };
            // The label text goes into the file name, and the PIN branch replaces it with the
            // circuit manager text.
            var label = congregationData.CongregationLanguageUI.CircuitAssistant;

            if (archive.IncludeAll)
            {
                var cancelHandler = new DialogCancelHandler();
                label = congregationData.ProgramUI.CircuitManager;

                byte[] key;
                try
                {
                    // Null is swapped for an empty string so decoding cannot throw on null. Any
                    // decoded key that is not 32 bytes is handled as a FormatException, so a bad
                    // or missing key shows ExportFailed and returns before any dialog.
                    key = Convert.FromBase64String(congregationData.Config.ExportKey ?? string.Empty);
                    if (key.Length != 32)
                        throw new FormatException();
                }
                catch (FormatException)
                {
                    new TwoLineMessageWindow(congregationData.ProgramUI.ExportFailed, label) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    return;
                }

                // The BouncyCastle SecureRandom is used through the Random API. Next(10000000,
                // 100000000) includes the lower bound and excludes the upper bound, so the PIN
                // always has exactly 8 digits, for example 10000000 through 99999999. Invariant
                // culture keeps the digits ASCII for the hashing step.
                var pin = ((Random)new SecureRandom()).Next(10000000, 100000000).ToString(CultureInfo.InvariantCulture);
                using (var hmac = new HMACSHA256(key))
                {
                    // The HMAC-SHA256 of the PIN's ASCII bytes gives 32 bytes, which
                    // BitConverter.ToString renders as uppercase hex pairs joined by hyphens. The
                    // resolved string is removed from that text, which is then lowercased. Only
                    // this derived label is kept in the archive state; the PIN exists only in the
                    // dialog text.
                    archive.ArchiveLabel = BitConverter.ToString(hmac.ComputeHash(Encoding.ASCII.GetBytes(pin))).Replace(StringResolver.GetString(-280913405), string.Empty).ToLowerInvariant();
                }

                var ui = congregationData.ProgramUI;
                // The PIN is shown with ui.SPACECHAR inserted after the fourth digit, so 12345678
                // is displayed as 1234, the separator, then 5678.
                cancelHandler.Dialog = new PinMessageWindow(
                    string.Concat(ui.Export, ui.SPACECHAR, ui.CongregationForCircuitOverseer),
                    string.Concat(ui.PIN, StringResolver.GetString(-280921364), ui.SPACECHAR, pin.Insert(4, ui.SPACECHAR)),
                    ui.YourCircuitOverseerNeedsExportPIN)
                { Owner = Application.Current.MainWindow, DataContext = this };
                // Registering for ButtonBase.ClickEvent on the window catches clicks that bubble
                // up from every button inside the dialog, not just one button.
                cancelHandler.Dialog.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(cancelHandler.HandleCancelClick));

                // Any result other than true ends the export before the save dialog, so no file is
                // written with an unseen PIN.
                if (cancelHandler.Dialog.ShowDialog() != true)
                    return;
            }
            else
            {
                archive.ArchiveLabel = congregationData.Config.ExportPassword;
            }

            // The extension and filter depend on IncludeAll, so the two variants are saved with
            // different file types.
            archive.SaveDialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = string.Concat(
                    DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-'),
                    StringResolver.GetString(-280913476),
                    congregationData.Congregation.Name,
                    StringResolver.GetString(-280916585),
                    label,
                    StringResolver.GetString(-280914433)),
                DefaultExt = archive.IncludeAll ? StringResolver.GetString(-280655446) : StringResolver.GetString(-280655450),
                Filter = archive.IncludeAll ? StringResolver.GetString(-280655472) : StringResolver.GetString(-280655426)
            };

            if (archive.SaveDialog.ShowDialog() == true)
            {
                ProcessingImportExport = true;

                // ExportArchive runs on the thread pool. Its returned log is stored in ImportLog,
                // and non-blank text there selects the error path.
                var log = await Task.Run<string>(archive.ExportArchive);

                ImportLog = log;
                ProcessingImportExport = false;

                if (!string.IsNullOrWhiteSpace(ImportLog))
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(archive.ShowErrorLog));
                else
                {
                    if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                    {
                        var processStarter = new Process();
                        // As in the participants export, the directory of the saved file is opened
                        // rather than the file.
                        processStarter.StartInfo.FileName = Path.GetDirectoryName(archive.SaveDialog.FileName);
                        processStarter.StartInfo.UseShellExecute = true;
                        processStarter.StartInfo.Verb = string.Empty;
                        try
                        {
                            processStarter.Start();
                        }
                        catch (Exception)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(archive.ShowOpenError));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A folder is picked, then speakerImport.ImportSpeakers runs in the background with the
        /// given congregation, and its log decides between the error dialog and the open prompt.
        /// </summary>
        async void ExportPublicTalkXML(PublicSpeakerCongregation congregation)
        {
            var speakerImport = new SpeakerImportContext { ViewModel = this, Speaker = congregation };
            speakerImport.FolderDialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true
            };

            // CommonOpenFileDialog returns CommonFileDialogResult, so only Ok continues; any other
            // result leaves everything unchanged.
            if (speakerImport.FolderDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                ProcessingImportExport = true;

                var log = await Task.Run<string>(speakerImport.ImportSpeakers);

                ImportLog = log;
                ProcessingImportExport = false;

                if (!string.IsNullOrWhiteSpace(ImportLog))
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(speakerImport.ShowErrorDialog));
                else
                {
                    if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                    {
                        var processStarter = new Process();
                        // Here the chosen folder path itself is the process target, because the
                        // folder picker's FileName holds the selected directory.
                        processStarter.StartInfo.FileName = speakerImport.FolderDialog.FileName;
                        processStarter.StartInfo.Verb = string.Empty;
                        try
                        {
                            processStarter.Start();
                        }
                        catch (Exception)
                        {
                            // A failed start is reported through the dispatcher with the
                            // cannot-open dialog.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(speakerImport.ShowCannotOpenFileDialog));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches a duty when its calendar day and type equal the stored ones, ignoring time of
        /// day. For example, a duty at 19:30 matches a Date at midnight of the same day if the
        /// types agree.
        /// </summary>
        private sealed class DutyDateFilter
        {
            public DateTime Date;
            public DutyTypes Type;

            internal bool MatchesDuty(Duty duty)
            {
                return duty.Date.Date == Date.Date && duty.Type == Type;
            }
        }

        /// <summary>
        /// Carries an exception and the view model so ShowError can be dispatched as a
        /// parameterless Action. The message shows Exception.ToString(), which includes the type,
        /// message and stack trace.
        /// </summary>
        private sealed class ErrorDisplay
        {
            public Exception Error;
            public ImportExportViewModel ViewModel;

            internal void ShowError()
            {
                new TwoLineMessageWindow(ViewModel.congregationData.ProgramUI.Error, Error.ToString()) { Owner = Application.Current.MainWindow, DataContext = ViewModel }.ShowDialog();
            }
        }

        /// <summary>
        /// BuildExportData passes the stored items, the congregation data and the currently
        /// selected territory to TerritoryImporter2.ImportAddressesFromCsv and returns its string
        /// result unchanged.
        /// </summary>
        private sealed class ExportDataBuilder
        {
            public List<object> Items;
            public ImportExportViewModel ViewModel;

            internal string BuildExportData()
            {
                return TerritoryImporter2.ImportAddressesFromCsv(Items, ViewModel.congregationData, ViewModel.SelectedTerritory);
            }
        }

        /// <summary>
        /// The static Func fields start out null. ReportGroupingHandlers is the single shared
        /// instance whose methods can be bound into them. Every method is a side-effect-free
        /// predicate or selector over its argument.
        /// </summary>
        private sealed class DelegateCache
        {
            public static Func<ZipEntry, bool> ZipEntryFilter;
            public static Func<CongregationFieldServiceReport, bool> OldServiceReportFilter;
            public static Func<CongregationFieldServiceReport, bool> OldServiceReportCleanupFilter;
            public static Func<CongregationFieldServiceReport, bool> OldServiceReportPurgeFilter;
            public static Func<PublisherReport, DateTime> PublisherReportDateSelector;
            public static Func<Person, bool> FamilyHeadFilter;
            public static Func<Person, string> PersonLastNameSelector;
            public static Func<Person, bool> PublicTalkAwayListFilter;
            public static Func<Person, bool> PublicTalkAwayReportFilter;
            public static Func<Person, string> PersonLastNameSortSelector;
            public static Func<Person, bool> PublicTalkAwayRosterFilter;
            public static Func<PublicSpeakerCongregation, string> PublicSpeakerNameLabelSelector;
            public static Func<Territory, int> TerritoryNumberSelector;
            public static Func<Territory, int> TerritoryNumberSortSelector;

            public static readonly DelegateCache ReportGroupingHandlers = new DelegateCache();

            /// <summary>
            /// The cutoff is recomputed from DateTime.Now on each call and keeps the current time
            /// of day. A report qualifies only when it is strictly earlier than exactly two months
            /// ago, so a report dated at the cutoff moment does not.
            /// </summary>
            internal bool IsArchiveCandidate(CongregationFieldServiceReport report) => report.Date < DateTime.Now.AddMonths(-2);

            internal bool IsPurgeCandidate(CongregationFieldServiceReport report) => report.Date < DateTime.Now.AddMonths(-2);

            internal bool IsCleanupCandidate(CongregationFieldServiceReport report) => report.Date < DateTime.Now.AddMonths(-2);

            /// <summary>
            /// Dropping the time part lets reports from the same day compare equal when grouped by
            /// date.
            /// </summary>
            internal DateTime GetPublisherReportDate(PublisherReport report) => report.Date.Date;

            /// <summary>
            /// First throws on an empty sequence, but groups produced by GroupBy always hold at
            /// least one element.
            /// </summary>
            internal PublisherReport GetFirstReport(IGrouping<DateTime, PublisherReport> group) => group.First();

            /// <summary>
            /// This is true for family heads and for anyone whose FamilyID is zero or negative. For
            /// example, FamilyID 0 with FamilyHead false gives true, while FamilyID 5 with
            /// FamilyHead false gives false.
            /// </summary>
            internal bool IsFamilyHeadOrSingle(Person person) => person.FamilyHead || !(person.FamilyID > 0);

            internal bool IsFamilyHeadOrSingleRoster(Person person) => person.FamilyHead || !(person.FamilyID > 0);

            /// <summary>
            /// These checks compare the template Type with a resolved string using ordinal,
            /// case-sensitive string equality.
            /// </summary>
            internal bool IsItemTypeOne(TemplateFile file) => file.Type == StringResolver.GetString(-280653999);

            internal bool IsItemTypeTwo(TemplateFile file) => file.Type == StringResolver.GetString(-280654159);

            internal bool IsFamilyHeadOrSingleEntry(Person person) => person.FamilyHead || !(person.FamilyID > 0);

            internal bool IsFamilyHeadOrSingleList(Person person) => person.FamilyHead || !(person.FamilyID > 0);

            internal bool IsFamilyHead(Person person) => person.FamilyHead;

            internal DateTime GetPublisherReportDay(PublisherReport report) => report.Date;

            internal string GetPersonLastName(Person person) => person.LastName;

            internal bool IsPublicTalkAway(Person person) => person.UseForPublicTalksAway;

            internal string GetPersonLastNameSort(Person person) => person.LastName;

            internal string GetPersonLastNameGroup(Person person) => person.LastName;

            internal bool IsPublicTalkAwayGroup(Person person) => person.UseForPublicTalksAway;

            internal string GetPersonLastNameList(Person person) => person.LastName;

            internal string GetPersonLastNameGrid(Person person) => person.LastName;

            internal bool IsPublicTalkAwayList(Person person) => person.UseForPublicTalksAway;

            internal string GetPersonLastNameSearch(Person person) => person.LastName;

            internal string GetPersonLastNamePrint(Person person) => person.LastName;

            internal bool IsPublicTalkAwayPrint(Person person) => person.UseForPublicTalksAway;

            internal string GetPersonLastNameExport(Person person) => person.LastName;

            internal string GetPersonLastNameReport(Person person) => person.LastName;

            internal bool IsPublicTalkAwayReport(Person person) => person.UseForPublicTalksAway;

            /// <summary>
            /// Both conditions must hold: the type must match exactly, and the name must contain
            /// the resolved text with an ordinal, case-sensitive match.
            /// </summary>
            internal bool IsNamedItemOfType(TemplateFile file) => file.Type == StringResolver.GetString(-280825593) && file.Name.Contains(StringResolver.GetString(-280885445));

            internal string GetCircuitId(PublicSpeakerCongregation congregation) => congregation.CircuitID;

            internal string GetPublicSpeakerName(PublicSpeakerCongregation congregation) => congregation.Name;

            internal bool IsPublicTalkAwayRoster(Person person) => person.UseForPublicTalksAway;

            internal string GetPersonLastNameLookup(Person person) => person.LastName;

            internal bool IsPublicTalkAwayCheck(Person person) => person.UseForPublicTalksAway;

            internal string GetPersonLastNameDisplay(Person person) => person.LastName;

            internal bool IsLanguageGroup(OtherGroup group) => group.IsLanguageGroup;

            internal DateTime GetClmDate(CLMAssignment assignment) => assignment.Date;

            internal DateTime GetClmAssignmentDate(CLMAssignment assignment) => assignment.Date;

            /// <summary>
            /// Casting the enum to int exposes its underlying numeric value, so ordering follows
            /// the enum's declared numbers.
            /// </summary>
            internal int GetClmPartType(CLMAssignment assignment) => (int)assignment.PartType;

            /// <summary>
            /// Whether a duty qualifies is decided entirely by HelperMethods.IsPlatformDuty on the
            /// duty type.
            /// </summary>
            internal bool IsDutyAssignable(Duty duty) => HelperMethods.IsPlatformDuty(duty.Type);

            internal DateTime GetDutyDate(Duty duty) => duty.Date;

            internal int GetTerritoryNumber(Territory territory) => territory.Number;

            internal bool IsPhoneTerritory(Territory territory) => territory.Type == TerritoryTypes.Phone;

            internal int GetTerritoryNumberSort(Territory territory) => territory.Number;

            /// <summary>
            /// This is the exact complement of IsPhoneTerritory, so every territory satisfies
            /// exactly one of the two.
            /// </summary>
            internal bool IsNotPhoneTerritory(Territory territory) => !(territory.Type == TerritoryTypes.Phone);

            /// <summary>
            /// The result stays nullable, so an assignment without a DateAssigned yields null
            /// instead of a default date.
            /// </summary>
            internal DateTime? GetTerritoryAssignedDate(TerritoryAssignment assignment) => assignment.DateAssigned;

            /// <summary>
            /// Visibility is decided by HelperMethods.IsMaintenanceDuty on the duty type alone.
            /// </summary>
            internal bool IsDutyVisible(Duty duty) => HelperMethods.IsMaintenanceDuty(duty.Type);
        }
    }
}
