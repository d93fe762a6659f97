/*
 * Implements WPF commands that move congregation data in and out: CSV imports of maintenance tasks
 * and duty assignments that merge into the in-memory lists of congregationData, exports for a
 * circuit overseer as an AES-encrypted zip or as JSON person records, congregation and person
 * exports to scheduler files, per-person PDFs, and a two-table CSV of persons and their reports.
 * Most handlers run the same sequence: show a busy BackgroundWindow, sometimes show the modal
 * AdditionalInfo dialog and stop unless OK was pressed, run a file or folder picker, call a
 * private worker, close the busy window, then report in an information dialog or a toast. The
 * workers return an empty string on success and exception text on failure instead of throwing, and
 * the callers test that string. The BackgroundWindow field is shared and reassigned by each
 * handler, so each handler has to close it on every exit path it takes.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System.Data;
using MicroMvvm;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        #region Methods
        /// <summary>
        /// Each read of the property builds a new RelayCommand around the handler; no can-execute
        /// predicate is passed here, unlike the export commands further down that check the user's
        /// access.
        /// </summary>
        public ICommand ImportMaintenanceTasksFromCSV => new RelayCommand(ImportMaintenanceTasksFromCSVExecute);
        /// <summary>
        /// The busy window is opened first and stays up while the picker and the import run; the
        /// import itself runs synchronously between the awaits, so the dialog only reports once
        /// every task has been merged.
        /// </summary>
        public async void ImportMaintenanceTasksFromCSVExecute()
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            // Opens exactly one CSV file: the extension is required and the file must already
            // exist, so a mistyped name fails validation instead of reaching the importer.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForOpen().WithExtension(congregationData.ProgramUI.EXT_CSV, AddFileExtension.Required, FileExistsValidate.YesMustExist, 1).Show();
            // On a failed pick only the first error message is shown, so ErrorMessages is expected
            // to hold at least one entry whenever IsValid is false; the busy window must be closed
            // before returning or it would stay on screen.
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Maintenance} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Tasks} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            // This header becomes the dialog's message, while the import log goes into the
            // dialog's Text field below; the version numbers let a reader of the log tell which
            // build did the import.
            var xMsg = $"{congregationData.ProgramUI.Import} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Maintenance} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Tasks}! {ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}" + Environment.NewLine;

            // The file name is passed straight through; parsing, merging and error capture all
            // happen inside ImportMaintenanceTasks, which reports failures in the returned text
            // rather than throwing.
            var xErrorLog = ImportMaintenanceTasks(xValidFiles.Files[0].FileName);
            // A null or empty log is replaced by a localized fallback text so the dialog never
            // shows an empty body.
            if (string.IsNullOrEmpty(xErrorLog) == true) { xErrorLog = congregationData.ProgramUI.Data_MaintenanceTasks_NoDataForExport; }
            // The busy window is closed before the information dialog is awaited, so the two never
            // sit on top of each other.
            await BackgroundWindow.CloseAsync();
            // TrimEnd removes the trailing newline added to the header; the dialog is fixed at 600
            // by 600 and centered on screen.
            await ProgramDialogs.ShowInformation(xMsg.TrimEnd(), this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Import} {congregationData.ProgramUI.Maintenance} {congregationData.ProgramUI.Tasks} {congregationData.ProgramUI.Log}", Text = xErrorLog, StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
        }

        /// <summary>
        /// Merges tasks from a CSV into MaintenanceTasksList by name and returns a log with one
        /// line per task. Parsing is done by DynamicCallSites2.ImportMaintenanceTasks, which
        /// returns a message and the parsed list together; the message is copied into the log
        /// first. Each imported task is then either copied onto an existing task with the same
        /// trimmed name or saved as a new task. The log always starts with a header line, so the
        /// returned string is not empty even when the file held no tasks.
        /// </summary>
        private string ImportMaintenanceTasks(string filePath)
        {
            var xMsg = $"{congregationData.ProgramUI.Import}{congregationData.ProgramUI.SPACECHAR}{congregationData.ProgramUI.Maintenance}{congregationData.ProgramUI.SPACECHAR}{congregationData.ProgramUI.Tasks}: {ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}" + Environment.NewLine;
            // Starts as an empty list so the foreach has something valid to walk if the tuple
            // assignment below is the only thing that fills it.
            List<MaintenanceTask> xMaintenanceTasks = new List<MaintenanceTask>();
            string xErrorMsg = string.Empty;
            // One try covers parsing and the whole merge loop, so an exception on any task stops
            // the loop, and the tasks handled before it keep their changes because updates are
            // made in place.
            try
            {
                (xErrorMsg, xMaintenanceTasks) = DynamicCallSites2.ImportMaintenanceTasks(filePath, congregationData);
                // The parser's message is logged even when it is empty, which adds a blank line
                // after the header.
                xMsg += xErrorMsg + Environment.NewLine;
                // Tasks are processed in file order; when two imported rows match the same
                // existing task, the later row's values win because each overwrites the same
                // object.
                foreach (var xImported in xMaintenanceTasks)
                {
                    // Matching compares trimmed names with ordinary string equality, so " Roof "
                    // in the file matches an existing "Roof", while "roof" does not. A null Name
                    // on either side throws here, and the catch below then ends the whole import.
                    var xDataDB = congregationData.MaintenanceTasksList.FirstOrDefault(p => p.Name.Trim() == xImported.Name.Trim());
                    // FirstOrDefault returns null for reference types when nothing matches, which
                    // is what default stands for in this comparison.
                    if (xDataDB != default)
                    {
                        // The existing name is logged, not the imported one, so surrounding spaces
                        // from the file do not show in the log.
                        xMsg += $"{congregationData.ProgramUI.Update}: {xDataDB.Name} " + Environment.NewLine;
                        // Only these four fields are taken from the file; the existing task keeps
                        // its own ID and name, so references to it by ID stay valid after the
                        // update.
                        xDataDB.CategoryID = xImported.CategoryID;
                        xDataDB.Link = xImported.Link;
                        xDataDB.Description = xImported.Description;
                        // The imported DatesCompleted value replaces the existing one outright
                        // rather than being merged with it.
                        xDataDB.DatesCompleted = xImported.DatesCompleted;
                    }
                    else
                    {
                        // The name is logged as it appears in the file, untrimmed.
                        xMsg += $"{congregationData.ProgramUI.New}: {xImported.Name} " + Environment.NewLine;
                        // Unmatched tasks are handed to SaveTask as they came from the parser,
                        // without a new ID being generated here, unlike the duty import below.
                        congregationData.SaveTask(xImported, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is appended so the user sees
                // how far the import got before it failed.
                xMsg += ex.ToString();
            }
            return xMsg;
        }
        /// <summary>
        /// Same wiring as the task import: a fresh RelayCommand on every read and no can-execute
        /// predicate.
        /// </summary>
        public ICommand ImportMaintenanceAssignmentsFromCSV => new RelayCommand(ImportMaintenanceAssignmentsFromCSVExecute);
        /// <summary>
        /// Follows the same busy-window, picker and log-dialog order as the task import, but the
        /// log is appended to the header and shown as the dialog's message rather than as its Text.
        /// </summary>
        public async void ImportMaintenanceAssignmentsFromCSVExecute()
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            // Only the extension is passed here, so whether the file must exist and how many files
            // may be picked follow WithExtension's default arguments rather than the explicit
            // values used for the task import.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForOpen().WithExtension(congregationData.ProgramUI.EXT_CSV).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Maintenance} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Assignments} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            var xMsg = $"{congregationData.ProgramUI.Import} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Maintenance} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Assignments}: {ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}" + Environment.NewLine;
            // ImportMaintenanceAssignments2 also starts its log with a header line, so the shown
            // message repeats the import title twice: once from xMsg and once from the worker.
            var xErrorLog = ImportMaintenanceAssignments2(xValidFiles.Files[0].FileName);
            // The fallback only applies if the worker returns null or empty text.
            if (string.IsNullOrEmpty(xErrorLog) == true) { xErrorLog = congregationData.ProgramUI.Data_MaintenanceTasksAssignments_NoDataForExport; }
            await BackgroundWindow.CloseAsync();
            // The combined text is trimmed at the end so the last newline from the log does not
            // leave a blank line in the dialog.
            await ProgramDialogs.ShowInformation((xMsg + xErrorLog).TrimEnd(), this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Import} {congregationData.ProgramUI.Maintenance} {congregationData.ProgramUI.Tasks} {congregationData.ProgramUI.Log}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
        }
        /// <summary>
        /// Merges duty assignments from a CSV into DutiesList and returns a log with one line per
        /// duty. A duty matches an existing one when the calendar day, the Type and the
        /// MaintenanceTaskID are all equal; the time of day is ignored because both sides use
        /// .Date. Example: an imported duty at 18:00 matches an existing one at 09:00 on the same
        /// day with the same type and task, and its assignee fields overwrite the old ones.
        /// </summary>
        private string ImportMaintenanceAssignments2(string filePath)
        {
            var xMsg = $"{congregationData.ProgramUI.Import}{congregationData.ProgramUI.SPACECHAR}{congregationData.ProgramUI.Maintenance}{congregationData.ProgramUI.SPACECHAR}{congregationData.ProgramUI.Assignments}! {ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}" + Environment.NewLine;
            // Starts as null: if the parser returns a null list, the foreach throws and the catch
            // below records the exception in the log.
            List<Duty> xAssignments = null;
            string xErrorMsg = string.Empty;
            try
            {
                (xErrorMsg, xAssignments) = DynamicCallSites2.ImportDuties(filePath, congregationData);
                xMsg += xErrorMsg + Environment.NewLine;
                foreach (var xImported in xAssignments)
                {
                    // All three keys must match; two duties on the same day for the same task but
                    // with different Types are kept as separate entries.
                    var xAssignmentsDB = congregationData.DutiesList.FirstOrDefault(dt => dt.Date.Date == xImported.Date.Date && dt.Type == xImported.Type && dt.MaintenanceTaskID == xImported.MaintenanceTaskID);
                    if (xAssignmentsDB != default)
                    {
                        // The log line names the task through GetTaskName and formats the date
                        // with the congregation's short date format setting, so the text follows
                        // the user's settings rather than the file's format.
                        xMsg += $"{congregationData.ProgramUI.Update}: {congregationData.GetTaskName(xAssignmentsDB.MaintenanceTaskID)} -  {xAssignmentsDB.Date.ToString(congregationData.Settings.ShortDateFormat)}" + Environment.NewLine;
                        // Only who is assigned changes on a match; the date, type and task of the
                        // existing duty are left as they are, because they are the keys that
                        // matched.
                        xAssignmentsDB.NeighborCongregationID = xImported.NeighborCongregationID;
                        xAssignmentsDB.AssignTo = xImported.AssignTo;
                        xAssignmentsDB.UserID = xImported.UserID;
                    }
                    else
                    {
                        // The date for new duties is formatted the same way as for updates so both
                        // kinds of line read alike.
                        xMsg += $"{congregationData.ProgramUI.New}: {congregationData.GetTaskName(xImported.MaintenanceTaskID)} -  {xImported.Date.ToString(congregationData.Settings.ShortDateFormat)}" + Environment.NewLine;
                        // Any ID coming from the file is replaced with a fresh one from
                        // GenerateUniqueDutyId before saving, so an imported duty cannot take over
                        // the ID of a duty already in the list.
                        xImported.ID = congregationData.GenerateUniqueDutyId();
                        congregationData.SaveDuty(xImported, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the task import, duties handled before the exception keep their changes
                // and the exception text is appended.
                xMsg += ex.ToString();
            }
            return xMsg;
        }
        /// <summary>
        /// The command is enabled only through CanExportForCircuitOverseer, which WPF queries to
        /// enable or disable the bound control.
        /// </summary>
        public ICommand ExportForCircuitOverseer => new RelayCommand(OpenExportForCircuitOverseerDialog, CanExportForCircuitOverseer);
        private bool CanExportForCircuitOverseer()
        {
            // Only Edit access on congregation administration enables the export; any other access
            // level, including view-only, disables it.
            return congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }
        private void OpenExportForCircuitOverseerDialog()
        {
            // The choice window is modal, owned by the main window, and gets this view model as
            // its DataContext, so it shares this instance's commands and state.
            new ChoiceWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }
        public ICommand ExportForCircuitOverseerNWScheduler => new RelayCommand(ExportForCircuitOverseerNWSchedulerExecute);
        /// <summary>
        /// Builds an encrypted backup for the circuit overseer. The order is fixed: busy window,
        /// AdditionalInfo confirmation, backup directory lookup, save picker, close busy window,
        /// LoadMonthDynamicCELLS, then the zip export; a cancel at either dialog closes the busy
        /// window and returns before anything is written.
        /// </summary>
        public async void ExportForCircuitOverseerNWSchedulerExecute()
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            var xAdditionalInfo = new AdditionalInfo();
            // ShowDialog blocks until the user closes the AdditionalInfo window; only OKPressed is
            // read from it afterwards.
            xAdditionalInfo.ShowDialog();

            if (xAdditionalInfo.OKPressed == false)
            {
                await BackgroundWindow.CloseAsync();
                return;
            }

            string xValidDirectoryCool;
            (xValidDirectoryCool, _) = FileSystemExtensions.GetBackupDirectory(congregationData, true);

            // Saves exactly one file with the required scheduler extension, and the file must not
            // exist yet, so an earlier export cannot be overwritten through this path.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForSave().WithExtension(ProgramConstants.CONST_DOT_NWSCHEDULER, AddFileExtension.Required, FileExistsValidate.NoFileCanExist, 1, true, xValidDirectoryCool).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.MeetingAssignments} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            // Here the busy window closes before the export runs, so the encryption and zip work
            // happens with no busy indicator on screen.
            await BackgroundWindow.CloseAsync();
            // LoadMonthDynamicCELLS is called with the full Persons collection and the
            // service-year start month before every export that writes backup data in this file,
            // and here it must come before ExportEncryptedBackup.
            LoadMonthDynamicCELLS(congregationData.Persons, congregationData.Congregation.ServiceYearStartMonth);
            var xErrorLog = ExportEncryptedBackup(xValidFiles.Files[0].FileName);
            // A successful export returns an empty string, so the dialog then shows the localized
            // fallback text rather than a success message.
            if (string.IsNullOrEmpty(xErrorLog) == true) { xErrorLog = congregationData.ProgramUI.Data_MeetingAssign_NoDataForExport; }
            await ProgramDialogs.ShowInformation(xErrorLog, this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.MeetingAssignments} {congregationData.ProgramUI.Log}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
        }
        /// <summary>
        /// Packs the application's backup data into a password-protected zip at filePath and
        /// returns an empty string on success or the exception text on failure. The congregation's
        /// ExportedForCO flag is set before the backup data is written and cleared after the zip is
        /// saved, so only this export runs with the flag set.
        /// </summary>
        private string ExportEncryptedBackup(string filePath)
        {
            try
            {
                congregationData.Congregation.ExportedForCO = true;
                // The backup data has to be written before the zip is built, because the zip only
                // picks up files that already exist in TEMP_FOLDER.
                fileWriter.EncryptWriteAllBackupData(false, null);
                using (var xZipFile = new ZipFile())
                {
                    // The zip password is the SHA-256 hex digest of congregationData.Config.bjjs,
                    // so whoever opens the file has to derive the password the same way from the
                    // same value.
                    xZipFile.Password = EncryptionHelper.Sha256Hex(congregationData.Config.bjjs);
                    // WinZip AES-256 encrypts each entry's contents; the entry names inside the
                    // zip stay readable.
                    xZipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
                    // Every file present in TEMP_FOLDER at this moment is added, so files left
                    // over from earlier work in that folder also end up in the archive.
                    xZipFile.AddDirectory(ProgramConstants.TEMP_FOLDER);
                    // Save writes the archive to the chosen path, and the using block disposes the
                    // ZipFile afterwards.
                    xZipFile.Save(filePath);
                }
                congregationData.Congregation.ExportedForCO = false;
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Returning the exception text lets the caller show it in its information dialog.
                return ex.ToString();
            }
        }

        /// <summary>
        /// Exports person records as JSON, using the same confirmation, directory and picker steps
        /// as the encrypted export but with the JSON extension, and without calling
        /// LoadMonthDynamicCELLS first.
        /// </summary>
        public ICommand ExportForCircuitOverseerTimothy => new RelayCommand(ExportForCircuitOverseerTimothyExecute);
        public async void ExportForCircuitOverseerTimothyExecute()
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            var xAdditionalInfo = new AdditionalInfo();
            xAdditionalInfo.ShowDialog();

            if (xAdditionalInfo.OKPressed == false)
            {
                await BackgroundWindow.CloseAsync();
                return;
            }

            string xValidDirectoryCool;
            (xValidDirectoryCool, _) = FileSystemExtensions.GetBackupDirectory(congregationData, true);

            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForSave().WithExtension(ProgramConstants.CONST_DOT_JSON, AddFileExtension.Required, FileExistsValidate.NoFileCanExist, 1, true, xValidDirectoryCool).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.MeetingAssignments} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            // The busy window closes before the JSON is built, as in the encrypted export.
            await BackgroundWindow.CloseAsync();

            // The export writes one JSON array for the whole congregation; no person selection is
            // involved on this path.
            var xErrorLog = ExportPersonsToJson(xValidFiles.Files[0].FileName);
            if (string.IsNullOrEmpty(xErrorLog) == true) { xErrorLog = congregationData.ProgramUI.Data_MeetingAssign_NoDataForExport; }
            await ProgramDialogs.ShowInformation(xErrorLog, this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.MeetingAssignments} {congregationData.ProgramUI.Log}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
        }
        /// <summary>
        /// Maps each entry of PersonsListHere to a PersonRecord4, collects them in a list and
        /// writes the list as indented JSON, returning an empty string on success or the exception
        /// text. Dates are written in the CELL_DATEFORMAT_YYYYMMDD pattern with the invariant
        /// culture, so the output does not depend on the user's locale; a missing date becomes an
        /// empty string rather than null.
        /// </summary>
        private string ExportPersonsToJson(string filePath)
        {
            try
            {
                var xList = new List<PersonRecord4>();
                foreach (var xPerson in congregationData.PersonsListHere)
                {
                    // DOB, baptism date and pioneer start date all use the same null-to-empty
                    // rule, so every record carries all three fields.
                    var xDateBirth = xPerson.DOB.HasValue == true ? xPerson.DOB.Value.ToString(ProgramConstants.CELL_DATEFORMAT_YYYYMMDD, CultureInfo.InvariantCulture) : string.Empty;
                    var xDateBaptism = xPerson.DateOfBaptism.HasValue == true ? xPerson.DateOfBaptism.Value.ToString(ProgramConstants.CELL_DATEFORMAT_YYYYMMDD, CultureInfo.InvariantCulture) : string.Empty;
                    var xDateStartPio = xPerson.DateOfRP.HasValue == true ? xPerson.DateOfRP.Value.ToString(ProgramConstants.CELL_DATEFORMAT_YYYYMMDD, CultureInfo.InvariantCulture) : string.Empty;

                    // The record is filled field by field; the pioneer flags come from one
                    // PioneerStatus value, so at most one of privilegePioneer,
                    // privilegePioneerSpecial and privilegeFieldMissionary is true for a person.
                    xList.Add(new PersonRecord4
                    {
                        uniqueId = xPerson.ID,
                                nameFirst = xPerson.FirstName,
                                nameMiddle = xPerson.MiddleName,
                                nameLast = xPerson.LastName,
                                phoneHome = xPerson.PhoneHome,
                                phoneMobile = xPerson.PhoneMobile,
                                emailMain = xPerson.Email,
                                gender = xPerson.Gender == Gender.Male ? TimothyConstants.MALE : TimothyConstants.FEMALE,

                                privilegePioneer = xPerson.PioneerStatus == PioneerStatusTypes.RegularPioneer,
                                privilegePioneerSpecial = xPerson.PioneerStatus == PioneerStatusTypes.SpecialPioneer,
                                privilegeFieldMissionary = xPerson.PioneerStatus == PioneerStatusTypes.FieldMissionary,
                                moved = xPerson.Moved,
                                elderlyInfirm = xPerson.ElderlyInfirm,
                                pioneerStartDate = xDateStartPio,

                                inactive = !xPerson.Active,
                                dateBirth = xDateBirth,
                                hope = xPerson.Anointed == true ? TimothyConstants.CHRISTIAN : TimothyConstants.OTHER_SHEEP,
                                dateBaptism = xDateBaptism,
                                isBaptized = xPerson.Privilege != Privilege.No && xPerson.Privilege != Privilege.UBP,

                                privilegeElder = xPerson.Privilege == Privilege.E,
                                privilegeMS = xPerson.Privilege == Privilege.MS,
                                                                
                                elderCBOE = xPerson.ID == congregationData.Congregation.COBEPersonID,
                                elderSec = xPerson.ID == congregationData.Congregation.SecretaryPersonID,
                                elderSO = xPerson.ID == congregationData.Congregation.ServiceOverseerPersonID,
                                elderWTSC = xPerson.ID == congregationData.Congregation.WatchtowerStudyConductorPersonID,
                                elderLMMO = xPerson.ID == congregationData.Congregation.LMMOPersonID,
                                elderAuxCounselor = xPerson.ID == congregationData.Congregation.AuxiliaryCounselorPersonID,
                                servantAccounts = xPerson.ID == congregationData.Congregation.AccountsServantPersonID,
                                servantTerritory = xPerson.ID == congregationData.Congregation.TerritoryServantPersonID,
                                talkCoordinator = xPerson.ID == congregationData.Congregation.PublicTalkCoordinatorPersonID,
                                addressHomeFull = xPerson.Address,
                    });
                }
                // File.WriteAllText creates or overwrites the file; the picker has already
                // required that the file not exist.
                File.WriteAllText(filePath, JsonConvert.SerializeObject(xList, Formatting.Indented));
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Any failure in the mapping or the write, such as an unreadable property or a
                // locked path, is returned as text and nothing is rethrown.
                return ex.ToString();
            }
        }

        /// <summary>
        /// These two commands point to their own action methods; RunExportWithFlag below holds the
        /// export flow that takes a pin flag.
        /// </summary>
        public ICommand ExportForCircuitOverseerCircuitAssistant => new RelayCommand(ExportForCircuitOverseerCircuitAssistantCommandAction);
        public ICommand ExportForCircuitOverseerCircuitManager => new RelayCommand(ExportForCircuitOverseerCircuitManagerCommandAction);

        /// <summary>
        /// Runs the backup-style circuit overseer export. exportWithPin decides which
        /// GetBackupDirectory call supplies the picker's starting folder: the one-argument form
        /// when false, the form with true when true. The same flag is passed on to
        /// ExportForCircuitOverseerGeneral, and the busy window stays open while the export runs,
        /// unlike the encrypted export above.
        /// </summary>
        private async void RunExportWithFlag(bool exportWithPin)
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            var xAdditionalInfo = new AdditionalInfo();
            xAdditionalInfo.ShowDialog();

            if (xAdditionalInfo.OKPressed == false)
            {
                await BackgroundWindow.CloseAsync();
                return;
            }

            // xBackupLocation is filled by both branches but not read later in this method.
            string xValidDirectoryCool, xBackupLocation;
            if (exportWithPin == false)
            {
                (xValidDirectoryCool, xBackupLocation) = FileSystemExtensions.GetBackupDirectory(congregationData);
            }
            else
            {
                (xValidDirectoryCool, xBackupLocation) = FileSystemExtensions.GetBackupDirectory(congregationData, true);
            }

            // One file with the required backup extension, which must not exist yet.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForSave().WithExtension(ProgramConstants.CONST_DOT_NWSBACKUP, AddFileExtension.Required, FileExistsValidate.NoFileCanExist, 1, true, xValidDirectoryCool).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.AllData} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            // LoadMonthDynamicCELLS runs before ExportForCircuitOverseerGeneral, in the same order
            // as the other backup-style exports.
            LoadMonthDynamicCELLS(congregationData.Persons, congregationData.Congregation.ServiceYearStartMonth);
            var xErrorLog = ExportForCircuitOverseerGeneral(xValidFiles.Files[0].FileName, exportWithPin);
            // The busy window closes only after the export finishes, so it covers the whole write.
            await BackgroundWindow.CloseAsync();
            // Only whether the log is empty is checked; the dialog shows a fixed done or error
            // message and not the log text itself.
            if (string.IsNullOrEmpty(xErrorLog) == true)
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CircuitOverseer} {congregationData.ProgramUI.Done}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CircuitOverseer}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
            else
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CircuitOverseer} {congregationData.ProgramUI.Error}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CircuitOverseer} {congregationData.ProgramUI.Error}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
        }

        /// <summary>
        /// Enabled whenever the user has any access to person information, not only edit access.
        /// </summary>
        public ICommand ExportCongregation => new RelayCommand(OpenExportCongregationDialog, CanExportCongregation);
        private bool CanExportCongregation()
        {
            // ViewAccessTypes.None is the only level that disables this command; every other level
            // enables it.
            return congregationData.UserAccess.PersonInformationAccess != ViewAccessTypes.None;
        }
        private void OpenExportCongregationDialog()
        {
            // Opens the congregation export options as a modal window owned by the main window,
            // sharing this view model as its DataContext.
            new CongregationExportOptionsDialog { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }
        public ICommand ExportCongregationForKHS => new RelayCommand(ExportCongregationForKHSExecute);
        /// <summary>
        /// Exports the congregation to a congregation file through
        /// ExportCongregationToNWSConCommand. It follows the same order as RunExportWithFlag with
        /// its flag set: confirmation, GetBackupDirectory with true, save picker,
        /// LoadMonthDynamicCELLS, export, then a fixed done or error dialog.
        /// </summary>
        public async void ExportCongregationForKHSExecute()
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            var xAdditionalInfo = new AdditionalInfo();
            xAdditionalInfo.ShowDialog();

            if (xAdditionalInfo.OKPressed == false)
            {
                await BackgroundWindow.CloseAsync();
                return;
            }

            string xValidDirectoryCool, xBackupLocation;

            (xValidDirectoryCool, xBackupLocation) = FileSystemExtensions.GetBackupDirectory(congregationData, true);
            
            // The congregation extension is required and the file must not exist; the starting
            // folder comes from the backup directory lookup above.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForSave().WithExtension(ProgramConstants.CONST_DOT_NWSCONGREGATION, AddFileExtension.Required, FileExistsValidate.NoFileCanExist, 1, true, xValidDirectoryCool).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.KHSCommittee} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            LoadMonthDynamicCELLS(congregationData.Persons, congregationData.Congregation.ServiceYearStartMonth);
            // The busy window is still open while this runs and closes right after it.
            var xErrorLog = ExportCongregationToNWSConCommand(xValidFiles.Files[0].FileName);
            await BackgroundWindow.CloseAsync();
            // As in the other exports, the error text is not shown; only its presence decides
            // between the done and error messages.
            if (string.IsNullOrEmpty(xErrorLog) == true)
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Done}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
            else
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Error}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Error}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
        }

        public ICommand ExportPublicSpeakersForKHS => new RelayCommand(ExportPublicSpeakersForKHSExecute);
        /// <summary>
        /// Runs the same steps as ExportCongregationForKHSExecute, down to the same extension, the
        /// same worker ExportCongregationToNWSConCommand and the same messages, so both commands
        /// produce the same kind of file.
        /// </summary>
        public async void ExportPublicSpeakersForKHSExecute()
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            var xAdditionalInfo = new AdditionalInfo();
            xAdditionalInfo.ShowDialog();

            if (xAdditionalInfo.OKPressed == false)
            {
                await BackgroundWindow.CloseAsync();
                return;
            }

            string xValidDirectoryCool, xBackupLocation;

            (xValidDirectoryCool, xBackupLocation) = FileSystemExtensions.GetBackupDirectory(congregationData, true);

            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForSave().WithExtension(ProgramConstants.CONST_DOT_NWSCONGREGATION, AddFileExtension.Required, FileExistsValidate.NoFileCanExist, 1, true, xValidDirectoryCool).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.KHSCommittee} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            // LoadMonthDynamicCELLS again runs before the export, keeping the same order as the
            // congregation export.
            LoadMonthDynamicCELLS(congregationData.Persons, congregationData.Congregation.ServiceYearStartMonth);
            var xErrorLog = ExportCongregationToNWSConCommand(xValidFiles.Files[0].FileName);
            await BackgroundWindow.CloseAsync();
            if (string.IsNullOrEmpty(xErrorLog) == true)
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Done}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
            else
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Error}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Error}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
        }

        /// <summary>
        /// The command takes a nullable bool as its parameter; it decides whether selections are
        /// cleared before the persons dialog opens.
        /// </summary>
        public ICommand ExportPersons => new RelayCommand<bool?>(OpenExportPersonsDialog, CanExportPersons);
        /// <summary>
        /// The parameter is ignored here; only the person-information access level enables the
        /// command.
        /// </summary>
        private bool CanExportPersons(bool? clearSelection)
        {
            return congregationData.UserAccess.PersonInformationAccess != ViewAccessTypes.None;
        }
        /// <summary>
        /// Only an explicit true clears the selection; null and false keep whatever persons are
        /// already selected.
        /// </summary>
        private void OpenExportPersonsDialog(bool? clearSelection)
        {
            if (clearSelection == true)
            {
                // Every person's IsSelected is reset, so the dialog opens with nothing selected.
                foreach (var xPerson in congregationData.Persons) { xPerson.IsSelected = false; }
            }
            // The multi-button dialog is modal and shares this view model, so its export choices
            // run against the selection state set here.
            new MultiButtonDialog { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }
        /// <summary>
        /// The command parameter is the list of persons to export; it may be null, in which case
        /// WriteNWSchedulerFile resolves the persons through PickedOrListedPersons.
        /// </summary>
        public ICommand ExportPersonsToNWSchedulerFile => new RelayCommand<List<Person>>(ExportPersonsToNWSchedulerFileExecute);
        /// <summary>
        /// Writes the chosen persons to a congregation-type scheduler file. Unlike the congregation
        /// exports, there is no AdditionalInfo step and no backup directory lookup; the picker gets
        /// an empty starting folder.
        /// </summary>
        public async void ExportPersonsToNWSchedulerFileExecute(List<Person> persons = null)
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            // Exactly one file with the required congregation extension, which must not exist yet.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForSave().WithExtension(ProgramConstants.CONST_DOT_NWSCONGREGATION, AddFileExtension.Required, FileExistsValidate.NoFileCanExist, 1, true, string.Empty).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.KHSCommittee} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }
            // The persons list is passed through unchanged, including null.
            var xErrorLog = WriteNWSchedulerFile(xValidFiles.Files[0].FileName, persons);
            await BackgroundWindow.CloseAsync();
            if (string.IsNullOrEmpty(xErrorLog) == true)
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Done}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
            else
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Error}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.KHSCommittee} {congregationData.ProgramUI.Error}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
        }
        /// <summary>
        /// Builds copies of the persons, and optionally of their publisher reports and emergency
        /// contacts, then hands all three lists to fileWriter.TransferPersonsToNWScheduler. Each
        /// object is copied by serializing it to JSON and deserializing it with
        /// UnderlyingNameContractResolver, so the changes made to the copies below never reach the
        /// live objects in congregationData. An IOException returns the localized file-open
        /// message; any other exception returns its full text.
        /// </summary>
        private string WriteNWSchedulerFile(string filePath, List<Person> persons)
        {
            try
            {
                List<Person> xPersons = new List<Person>();
                List<PublisherReport> xPublisherReports = new List<PublisherReport>();
                List<EmergencyContact> xEmergencyContacts = new List<EmergencyContact>();

                // The same settings are used for serializing and deserializing, so property names
                // written by the resolver are read back by the same resolver.
                JsonSerializerSettings xjsonSettings = new JsonSerializerSettings() { ContractResolver = new UnderlyingNameContractResolver() };

                // PickedOrListedPersons resolves which persons to export from the list that was
                // passed in, which may be null.
                foreach (var xPerson in PickedOrListedPersons(persons))
                {
                    // Reports are included only when PersonsIncludePublisherReports is true; the
                    // whole list is filtered by PersonID once for each person.
                    if (PersonsIncludePublisherReports == true)
                    {
                        foreach (var xItem in congregationData.PublisherReportsList.Where(record => record.PersonID == xPerson.ID))
                        {
                            var xItemTxT = JsonConvert.SerializeObject(xItem, xjsonSettings);
                            var xItemNew = JsonConvert.DeserializeObject<PublisherReport>(xItemTxT, xjsonSettings);
                            // PersonID is set on the copy explicitly, so the copy carries its
                            // owner's ID whatever the resolver wrote for that property.
                            xItemNew.PersonID = xPerson.ID;
                            xPublisherReports.Add(xItemNew);
                        }
                    }
                    // Emergency contacts follow the same filter, copy and PersonID rule as the
                    // reports.
                    if (PersonsIncludeEmergencyContacts == true)
                    {
                        foreach (var xItem in congregationData.EmergencyContactsList.Where(record => record.PersonID == xPerson.ID))
                        {
                            var xItemTxT = JsonConvert.SerializeObject(xItem, xjsonSettings);
                            var xItemNew = JsonConvert.DeserializeObject<EmergencyContact>(xItemTxT, xjsonSettings);
                            xItemNew.PersonID = xPerson.ID;
                            xEmergencyContacts.Add(xItemNew);
                        }
                    }
                    var xPersonText = JsonConvert.SerializeObject(xPerson, xjsonSettings);
                    var xPersonNew = JsonConvert.DeserializeObject<Person>(xPersonText, xjsonSettings);
                    // The copied person is reset before export: Moved is cleared, ExpiryDate
                    // becomes DateTime.MinValue and LegacyPersonID becomes 0, while the original
                    // person keeps its values.
                    xPersonNew.Moved = false;
                    xPersonNew.ExpiryDate = DateTime.MinValue;
                    xPersonNew.LegacyPersonID = 0; //no legacy id
                    xPersons.Add(xPersonNew);
                }

                // Reports and contacts are passed as separate lists and are linked to persons only
                // through PersonID.
                fileWriter.TransferPersonsToNWScheduler(xPersons, xPublisherReports, xEmergencyContacts, filePath);
                return string.Empty;
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// Exports one PDF per person, plus optional publisher report documents, into a chosen
        /// folder.
        /// </summary>
        public ICommand ExportPersonsToPDFFiles => new RelayCommand<List<Person>>(ExportPersonsToPdfFilesExecute);
        /// <summary>
        /// After the AdditionalInfo confirmation, the person list is resolved, a folder picker is
        /// shown, and GeneratePersonPdfs runs for each returned target until one reports errors.
        /// The busy window closes before the final done or error dialog, which does not show the
        /// error text.
        /// </summary>
        private async void ExportPersonsToPdfFilesExecute(List<Person> persons)
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            var xAdditionalInfo = new AdditionalInfo();
            xAdditionalInfo.ShowDialog();

            if (xAdditionalInfo.OKPressed == false)
            {
                await BackgroundWindow.CloseAsync();
                return;
            }

            // One target is requested per selected person, and the extension may be added or left
            // to the user.
            persons = PickedOrListedPersons(persons);
            // Passing persons.Count as the file count ties the picker's validation to the number
            // of persons; with an empty list the count passed is zero.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForFolder().WithExtension(ProgramConstants.CONST_DOT_PDF, AddFileExtension.Optional, FileExistsValidate.NoFileCanExist, persons.Count).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.CircuitOverseer} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }

            // Holds only the text of the latest run, because each iteration assigns it rather than
            // appending.
            string xErrorLog = string.Empty;
            foreach (var xItem in xValidFiles.Files)
            {
                // Each target's FileName is used as the prefix for every person's PDF, and the
                // loop stops at the first run that returns a non-empty log.
                xErrorLog = GeneratePersonPdfs(xItem.FileName, persons);
                if (string.IsNullOrEmpty(xErrorLog) == false) { break; }
            }

            await BackgroundWindow.CloseAsync();

            if (string.IsNullOrEmpty(xErrorLog) == true)
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CongregationPeople} {congregationData.ProgramUI.Done}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CongregationPeople}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
            else
            {
                await ProgramDialogs.ShowInformation($"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CongregationPeople} {congregationData.ProgramUI.Error}", this, new ControlInfoData() { Title = $"{congregationData.ProgramUI.Export} : {congregationData.ProgramUI.CongregationPeople} {congregationData.ProgramUI.Error}", StartupLocation = WindowStartupLocation.CenterScreen, Width = 600, Height = 600 });
            }
        }

        /// <summary>
        /// Creates the PDFs for a list of persons, using filePath as the prefix of each output
        /// name, and returns the collected error text or an empty string. Each person is handled in
        /// its own try, so one failure is logged and the next person is still exported. A publisher
        /// report document for all persons together is created afterwards when
        /// PersonsIncludePublisherReports is true.
        /// </summary>
        private string GeneratePersonPdfs(string filePath, List<Person> persons)
        {
            string xErrorLog = string.Empty;
            // The Year list is rebuilt from LookupViewModel.ReportYears on every call and is used
            // only for the publisher report documents.
            List<Year> xyears = new List<Year>();
            foreach (int year in LookupViewModel.ReportYears)
            {
                xyears.Add(new Year { Number = year });
            }

            foreach (var xPerson in persons)
            {
                try
                {
                    // The name is the prefix, then CONST_DOT, then the person's name
                    // last-name-first, a dash and the localized PersonInformation text, ending in
                    // .pdf; two persons with the same reversed full name get the same path.
                    var xTitle = $"{filePath}{ProgramConstants.CONST_DOT}{xPerson.FullNameReverseComma} - {congregationData.CongregationLanguageUI.PersonInformation}.pdf";
                    // The personinfo template is looked up once per person; when no template of
                    // that type exists the person is skipped without any error being logged.
                    var xTemplate = congregationData.Templates.FirstOrDefault(p => p.TemplateType == TemplateTypes.personinfo );
                    if (xTemplate != default)
                    {
                        // The exporter gets a one-person list, so every PDF holds exactly one
                        // person, with names formatted last name first.
                        new PersonDocumentExporter(congregationData).ExportPersons(new List<Person> { xPerson }, true, true, NameFormat.LastNameFirst, xTemplate.FilePath, xTitle, ExportFormat.Pdf);
                    }
                }
                catch (Exception ex)
                {
                    // Error entries are concatenated without any separator, so several failures
                    // run together in the returned text.
                    xErrorLog += $"{congregationData.ProgramUI.Person} : {xPerson.FullNameReverseComma} - {ex.ToString()}";
                }
            }

            {
                // Runs once after the person loop, with all persons at once and filePath as the
                // output location for the pr_detail template.
                if (PersonsIncludePublisherReports == true)
                {
                    try
                    {
                        // Without a pr_detail template nothing is created and nothing is logged,
                        // as with the personinfo template.
                        var xTemplate = congregationData.Templates.FirstOrDefault(p => p.TemplateType == TemplateTypes.pr_detail);
                        if (xTemplate != default)
                        {
                            new FieldServiceReportExporter(congregationData).GeneratePersonDocuments(persons, xyears, NameFormat.LastNameFirst, false, xTemplate.FilePath, filePath, ExportFormat.Pdf);
                        }
                    }
                    catch (Exception ex)
                    {
                        xErrorLog += $"{congregationData.ProgramUI.Person} : {congregationData.ProgramUI.PublisherReport} - {ex.ToString()}";
                    }
                }
                // An empty return means every person with a template was exported and the report
                // step, if it ran, raised nothing.
                return xErrorLog;
            }
        }

        /// <summary>
        /// Writes the selected persons and their publisher reports to one CSV. Two DataTables are
        /// built in a DataSet, a person table and a report table, with localized column names, and
        /// are then written to the same file one after the other: every person row first, then
        /// every report row. Neither table has a person key column, and no header record is
        /// written.
        /// </summary>
        public ICommand ExportPersonsToCSV => new RelayCommand<List<Person>>(async xListOfSelectedPersons =>
        {
            BackgroundWindow = await ProgramDialogs.ShowBackgroundDialog(congregationData.ProgramUI.Busy);
            // One file is picked, the CSV extension may be added or left out, and the file must
            // not exist yet.
            var xValidFiles = new IsPickerValid(congregationData.ProgramUI.File).ForSave().WithExtension(ProgramConstants.CONST_DOT_CSV, AddFileExtension.Optional, FileExistsValidate.NoFileCanExist, 1, true, string.Empty).Show();
            if (xValidFiles.IsValid == false)
            {
                NToast.NToast.Warning($"{congregationData.ProgramUI.Export} {congregationData.ProgramUI.SPACECHAR} {congregationData.ProgramUI.Person} - {congregationData.ProgramUI.Error}", xValidFiles.ErrorMessages[0]).Show(5);
                await BackgroundWindow.CloseAsync();
                return;
            }

            // DataSet.Tables.Add rejects a second table with the same name, so the localized
            // Person and Report texts have to differ.
            DataSet xDataSet = new DataSet();
            DataTable xMaster = new DataTable(congregationData.ProgramUI.Person);
            xDataSet.Tables.Add(xMaster);

            // Columns are addressed by their localized names below, and DataTable.Columns.Add
            // rejects a duplicate name, so every localized column text in one table has to be
            // unique.
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Name_First, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Name_Last, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Name_Middle, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Name_Nickname, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Section, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Phone_Home, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Phone_Mobile, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Email, typeof(string));

            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Male, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_FamilyHead, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Anointed, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_UnbaptisedPublisher, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_BaptisedPublisher, typeof(string));

            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_MinisterialServant, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Elder, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_PioneerRegular, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_PioneerSpecial, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_PioneerField, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Moved, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_LowElderlyInfirm, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_DivFooReportStartMonthDateYear, typeof(string));

            xMaster.Columns.Add(congregationData.ProgramUI.EmergencyContact_Name, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.EmergencyContact_Phone1, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.EmergencyContact_Phone2, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.EmergencyContact_Email, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.EmergencyContact_Other, typeof(string));

            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Other_Assignment_types, typeof(string));
            xMaster.Columns.Add(congregationData.ProgramUI.Miscellaneous_Unavailable, typeof(string));

            // The report table is filled alongside the person table and written after it in the
            // same file.
            DataTable xDetail = new DataTable(congregationData.ProgramUI.Report);
            xDataSet.Tables.Add(xDetail);

            // The report table reuses the date column text from the person table; this is allowed
            // because the two columns sit in different tables.
            xDetail.Columns.Add(congregationData.ProgramUI.Miscellaneous_DivFooReportStartMonthDateYear, typeof(string));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_FieldServiceMinutesComplete, typeof(decimal));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_ReturnVisits, typeof(decimal));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_VideoStudy, typeof(decimal));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_Studies, typeof(decimal));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_AuxiliaryPrivilegeRP, typeof(bool));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_RegularPrivilegePioneer, typeof(bool));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_SpecialPrivilegePioneer, typeof(bool));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_FieldMissionary, typeof(bool));
            xDetail.Columns.Add(congregationData.ProgramUI.PublisherReport_HoursCredited, typeof(decimal));

            // Rows follow the order of congregationData.Persons, not the order of the selection. The selection
            // acts only as a filter.
            xListOfSelectedPersons = PickedOrListedPersons(xListOfSelectedPersons);
            foreach (var xPerson in congregationData.Persons)
            {
                // Contains uses the Person's equality, so only instances that compare equal to
                // entries in congregationData.Persons are exported.
                if (xListOfSelectedPersons.Contains(xPerson) == false) { continue; }

                // NewRow only builds a row from the table's schema; the row joins the table at the
                // end of the loop body, after every cell has been filled.
                var xRow = xMaster.NewRow();
                xRow[congregationData.ProgramUI.Miscellaneous_Name_First] = xPerson.FirstName;
                xRow[congregationData.ProgramUI.Miscellaneous_Name_Last] = xPerson.LastName;
                xRow[congregationData.ProgramUI.Miscellaneous_Name_Middle] = xPerson.MiddleName;
                xRow[congregationData.ProgramUI.Miscellaneous_Name_Nickname] = xPerson.DisplayName;
                // Stores the field service group's name rather than its ID.
                xRow[congregationData.ProgramUI.Miscellaneous_Section] = congregationData.GetFieldServiceGroupName(xPerson.FieldServiceGroupID);
                xRow[congregationData.ProgramUI.Miscellaneous_Phone_Home] = xPerson.PhoneHome;
                xRow[congregationData.ProgramUI.Miscellaneous_Phone_Mobile] = xPerson.PhoneMobile;
                xRow[congregationData.ProgramUI.Miscellaneous_Email] = xPerson.Email;

                // Gender and the yes-or-no columns below are turned into text by helper methods;
                // each yes-or-no helper is passed the condition and the column's localized label.
                xRow[congregationData.ProgramUI.Miscellaneous_Male] = ExportPersonsMiscToCsvReturnDataGender(xPerson.Gender);
                xRow[congregationData.ProgramUI.Miscellaneous_FamilyHead] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.FamilyHead, congregationData.ProgramUI.Miscellaneous_FamilyHead);
                xRow[congregationData.ProgramUI.Miscellaneous_Anointed] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.Anointed, congregationData.ProgramUI.Miscellaneous_Anointed);
                // The publisher columns are read from Privilege: UBP fills the unbaptised column
                // and No fills the baptised column, so an elder or ministerial servant leaves both
                // empty and shows up in their own column instead.
                xRow[congregationData.ProgramUI.Miscellaneous_UnbaptisedPublisher] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.Privilege == Privilege.UBP, congregationData.ProgramUI.Miscellaneous_UnbaptisedPublisher);
                xRow[congregationData.ProgramUI.Miscellaneous_BaptisedPublisher] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.Privilege == Privilege.No, congregationData.ProgramUI.Miscellaneous_BaptisedPublisher);

                xRow[congregationData.ProgramUI.Miscellaneous_MinisterialServant] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.Privilege == Privilege.MS, congregationData.ProgramUI.Miscellaneous_MinisterialServant);
                xRow[congregationData.ProgramUI.Miscellaneous_Elder] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.Privilege == Privilege.E, congregationData.ProgramUI.Miscellaneous_Elder);
                // The three pioneer columns come from one PioneerStatus value, so a person can
                // show in at most one of them.
                xRow[congregationData.ProgramUI.Miscellaneous_PioneerRegular] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.PioneerStatus == PioneerStatusTypes.RegularPioneer, congregationData.ProgramUI.Miscellaneous_PioneerRegular);
                xRow[congregationData.ProgramUI.Miscellaneous_PioneerSpecial] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.PioneerStatus == PioneerStatusTypes.SpecialPioneer, congregationData.ProgramUI.Miscellaneous_PioneerSpecial);
                xRow[congregationData.ProgramUI.Miscellaneous_PioneerField] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.PioneerStatus == PioneerStatusTypes.FieldMissionary, congregationData.ProgramUI.Miscellaneous_PioneerField);
                xRow[congregationData.ProgramUI.Miscellaneous_Moved] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.Moved, congregationData.ProgramUI.Miscellaneous_Moved);
                xRow[congregationData.ProgramUI.Miscellaneous_LowElderlyInfirm] = ExportPersonsMiscToCsvReturnDataOnlyTrueValue(xPerson.ElderlyInfirm, congregationData.ProgramUI.Miscellaneous_LowElderlyInfirm);
                // The pioneer date is stored as the person's DateOfRP value, not formatted with
                // the invariant culture the way the report dates are.
                xRow[congregationData.ProgramUI.Miscellaneous_DivFooReportStartMonthDateYear] = xPerson.DateOfRP;

                // Only the first emergency contact found for the person is exported; any further
                // contacts are left out of the CSV.
                var xECItem = congregationData.EmergencyContactsList.FirstOrDefault(p => p.PersonID == xPerson.ID);
                if (xECItem != default)
                {
                    xRow[congregationData.ProgramUI.EmergencyContact_Name] = xECItem.Name;
                    xRow[congregationData.ProgramUI.EmergencyContact_Phone1] = xECItem.Mobile;
                    xRow[congregationData.ProgramUI.EmergencyContact_Phone2] = xECItem.Phone;
                    xRow[congregationData.ProgramUI.EmergencyContact_Email] = xECItem.Email;
                    xRow[congregationData.ProgramUI.EmergencyContact_Other] = xECItem.Notes;
                }

                // The whole report list is scanned once for each exported person, keeping the
                // reports in list order.
                foreach (var xItem in congregationData.PublisherReportsList)
                {
                    if (xItem.PersonID == xPerson.ID)
                    {
                        var xNew = xDetail.NewRow();
                        // Report dates use the CELL_DATEFORMAT_YYYYMMDD pattern with the invariant
                        // culture, so they are written the same way on every machine.
                        xNew[congregationData.ProgramUI.Miscellaneous_DivFooReportStartMonthDateYear] = xItem.Date.ToString(ProgramConstants.CELL_DATEFORMAT_YYYYMMDD, CultureInfo.InvariantCulture);
                        xNew[congregationData.ProgramUI.PublisherReport_FieldServiceMinutesComplete] = xItem.TimeInMinutes;
                        // Return visits and video studies are always written as empty cells.
                        xNew[congregationData.ProgramUI.PublisherReport_ReturnVisits] = DBNull.Value;
                        xNew[congregationData.ProgramUI.PublisherReport_VideoStudy] = DBNull.Value;
                        xNew[congregationData.ProgramUI.PublisherReport_Studies] = xItem.IWT_Studies;
                        xNew[congregationData.ProgramUI.PublisherReport_AuxiliaryPrivilegeRP] = xItem.AP;
                        // The three pioneer columns of a report row come from the person's current
                        // status, not from the report, so every report of a current regular
                        // pioneer is marked as regular pioneer; only the AP column comes from the
                        // report itself.
                        xNew[congregationData.ProgramUI.PublisherReport_RegularPrivilegePioneer] = xPerson.PioneerStatus == PioneerStatusTypes.RegularPioneer;
                        xNew[congregationData.ProgramUI.PublisherReport_SpecialPrivilegePioneer] = xPerson.PioneerStatus == PioneerStatusTypes.SpecialPioneer;
                        xNew[congregationData.ProgramUI.PublisherReport_FieldMissionary] = xPerson.PioneerStatus == PioneerStatusTypes.FieldMissionary;
                        xNew[congregationData.ProgramUI.PublisherReport_HoursCredited] = xItem.HoursCredited;
                        xDetail.Rows.Add(xNew);
                    }
                }

                // The stored commitments text is expanded by CSVExportFromList into xTempUnavail,
                // and the cell is filled only when that call returns true.
                if (string.IsNullOrEmpty(xPerson.Commitments) == false)
                {
                    List<string> xTempUnavail = new List<string>();
                    // Entries are joined with L_CHR_SEM followed by L_STR_SP into one cell, so the
                    // list stays inside a single CSV field.
                    if (CSVExportFromList(xPerson.Commitments, xTempUnavail) == true) { xRow[congregationData.ProgramUI.Miscellaneous_Unavailable] = string.Join(ProgramConstants.L_CHR_SEM + ProgramConstants.L_STR_SP, xTempUnavail); }
                }
                // Privileges are expanded and joined the same way into the other assignment types
                // column.
                if (string.IsNullOrEmpty(xPerson.Privileges) == false)
                {
                    List<string> xTempPriv = new List<string>();
                    if (CSVExportFromList(xPerson.Privileges, xTempPriv) == true) { xRow[congregationData.ProgramUI.Miscellaneous_Other_Assignment_types] = string.Join(ProgramConstants.L_CHR_SEM + ProgramConstants.L_STR_SP, xTempPriv); }
                }
                xMaster.Rows.Add(xRow);
            }

            // The StreamWriter creates or overwrites the file; CsvWriter uses the current culture,
            // so its delimiter and number formatting follow the user's locale.
            using (StreamWriter xstreamWriter = new StreamWriter(xValidFiles.Files[0].FileName))
            using (CsvHelper.CsvWriter xcsvHelper = new CsvHelper.CsvWriter(xstreamWriter, CultureInfo.CurrentCulture))
            {
                // Fields are written by column index, so their order in the file is the order in
                // which the columns were added above.
                foreach (DataRow xrow in xDataSet.Tables[congregationData.ProgramUI.Person].Rows)
                {
                    for (var i = 0; i < xDataSet.Tables[congregationData.ProgramUI.Person].Columns.Count; i++)
                    {
                        xcsvHelper.WriteField(xrow[i]);
                    }
                    // NextRecord ends the line; rows that differ in column count, such as person
                    // rows and report rows, still each take one line.
                    xcsvHelper.NextRecord();
                }
                // The report rows follow the person rows directly, with no separator line or
                // header in between.
                foreach (DataRow xrow in xDataSet.Tables[congregationData.ProgramUI.Report].Rows)
                {
                    for (var i = 0; i < xDataSet.Tables[congregationData.ProgramUI.Report].Columns.Count; i++)
                    {
                        xcsvHelper.WriteField(xrow[i]);
                    }
                    xcsvHelper.NextRecord();
                }
            }

            // The busy window closes after the using blocks have flushed and disposed the writers,
            // and no completion dialog is shown for this export.
            await BackgroundWindow.CloseAsync();
        }

        );

        #endregion
    }
}
