/*
 * Exports congregation data to disk in several forms: persons for Kingdom Hall Scheduler as a
 * folder, persons as one vCard each, person addresses or coordinates as CSV, field service reports
 * as a folder, emergency contacts and public speakers as CSV, and public speakers to NW Scheduler.
 * Each public ICommand property builds a new RelayCommand on every read, and some pass a
 * CanExecute check on the user's access level. The Execute methods share one path: confirm, show a
 * save dialog, normalize the chosen path, load data through fileWriter, then call a Write helper.
 * The helpers return an empty string on success or error text, which the caller shows in a message
 * box. Mouse.OverrideCursor is set to the wait cursor around the slow steps and cleared before the
 * closing message boxes.
 */
using CsvHelper;
using Ionic.Zip;
using MicroMvvm;
using Microsoft.Identity.Client;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Maps every person through BuildPersonRow before the file is opened, so a mapping failure
        /// throws to the caller rather than reaching the catch blocks below. The file is written as
        /// UTF-8 with invariant culture and replaces any existing file, since append is false.
        /// CsvHelper takes the header row from the row type's properties.
        /// </summary>
        private string WritePersonsCsvFile(string path, List<Person> personsToExport)
        {
            var persons = personsToExport.Select(BuildPersonRow).ToList();

            try
            {
                using (var writer = new StreamWriter(path, false, Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(persons);
                }
            }
            catch (IOException)
            {
                // The IOException clause covers a file held open by another program and must come
                // before the general Exception clause, because a base-type catch ahead of a
                // derived one does not compile.
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }

            // An empty string is the success signal every caller tests with IsNullOrWhiteSpace.
            return string.Empty;
        }

        public ICommand ExportPersonsForKHS
        {
            get
            {
                // No CanExecute delegate is passed here, unlike the access-gated commands further
                // down.
                return new RelayCommand<List<Person>>(ExportPersonsForKHSExecute);
            }
        }

        /// <summary>
        /// Writes the given persons into a folder for Kingdom Hall Scheduler through
        /// WritePersonsToFolder, and continues only when the user answers Yes to the warning. The
        /// parameter must be a non-null list because Any() is called on it. An empty list means
        /// every person in the congregation is exported.
        /// </summary>
        public async void ExportPersonsForKHSExecute(List<Person> specificPersonsToExport)
        {
            var exportAllPeople = MessageBox.Show(messageBoxText: "Are you sure you want to export all persons? This file is only intended to be used with the Kingdom Hall Scheduler application version 3.12.25 or later. This CSV will contain sensitive information about your congregation that should not be shared with other congregations. The KHS file will not contain all of the same fields as the current NWS CSV, and will not be compatible to allow migration between the two.",
                caption: "Export for Kingdom Hall Scheduler",
                button: MessageBoxButton.YesNo,
                icon: MessageBoxImage.Warning);

            if (exportAllPeople == MessageBoxResult.Yes)
            {
                // The filter only suggests an extension; the name the user picks becomes a folder,
                // not a file.
                var dialog = new CommonSaveFileDialog
                {
                    Filters =
                {
                    new CommonFileDialogFilter("Export Folder", "*.KHSPersons"),
                },
                    Title = "Export persons for Kingdom Hall Scheduler",
                    DefaultFileName = "KHSPersons"
                };

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    string folderpath = dialog.FileName;

                    // ChangeExtension with null drops the last extension, and the check below
                    // strips one more trailing .KHSPersons. For example, Export.KHSPersons.txt
                    // loses .txt, then .KHSPersons, leaving the folder name Export.
                    folderpath = Path.ChangeExtension(folderpath, null);

                    if (folderpath.EndsWith(".KHSPersons"))
                    {
                        // Remove at LastIndexOf cuts only the final occurrence, so the same text
                        // earlier in the path is kept.
                        folderpath = folderpath.Remove(folderpath.LastIndexOf(".KHSPersons"));
                    }

                    if (!Directory.Exists(folderpath))
                    {
                        Directory.CreateDirectory(folderpath);
                    }
                    else
                    {
                        // Only Yes goes on; No and Cancel both produce the cancel text. The choice
                        // is carried forward as a string and tested by exact equality below, so
                        // the two literals must stay identical.
                        string message = MessageBox.Show(messageBoxText: "There is already an export with the given name.\nDo you want to overwrite it?", caption: "Overwrite previous save?", button: MessageBoxButton.YesNoCancel, icon: MessageBoxImage.Warning) == MessageBoxResult.Yes ?
                            "Overwriting old file succeeded." + System.Environment.NewLine + "Unlike other applications, NWS save files are saved as an folder which contains all of the data."
                            : "Export Canceled.";

                        if (message == "Export Canceled.")
                        {
                            // The wait cursor must be cleared on this early return, or it stays on
                            // after the method ends.
                            Mouse.OverrideCursor = null;
                            MessageBox.Show("Export canceled. If you export again, you may select which Persons specifically should be exported from the previous screen by selecting them in the 'Publisher' or 'At a Glance' views.", "Export Cancelled", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }

                        // Overwriting removes the whole existing folder recursively, including any
                        // files the user added, then recreates it empty so nothing from an earlier
                        // export is left behind.
                        Directory.Delete(folderpath, true);
                        Directory.CreateDirectory(folderpath);
                    }

                    // Persons are loaded only after the folder is ready, so a canceled overwrite
                    // never triggers a load.
                    var congregation = await fileWriter.GetCongregation(LoadCongregationTypes.LoadCongregationPersons);
                    if (!specificPersonsToExport.Any())
                        specificPersonsToExport = congregation.Persons;

                    // WritePersonsToFolder returns text; anything non-blank is shown to the user
                    // as-is.
                    var rtn = this.WritePersonsToFolder(congregation, specificPersonsToExport, folderpath);

                    if (!string.IsNullOrWhiteSpace(rtn))
                    {
                        MessageBox.Show(rtn);
                    }

                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Export Successful", "Export Persons Complete", MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
        }

        public ICommand ExportPersonsTovCard
        {
            get
            {
                // Like the KHS command, this one has no access check.
                return new RelayCommand<List<Person>>(ExportPersonsAsVCardExecute);
            }
        }

        /// <summary>
        /// Writes one .vcf file per person into a folder chosen the same way as the KHS export. The
        /// first prompt offers Yes, No and Cancel, and only Cancel stops, so both Yes and No lead
        /// to the save dialog. An empty list again means all persons in the congregation.
        /// </summary>
        private async void ExportPersonsAsVCardExecute(List<Person> specificPersonsToExport)
        {
            var exportAllPeople = MessageBox.Show(messageBoxText: "Are you sure you want to export all persons' data as individual vCards? Exporting your data this way will allow you migrate your records to other applications outside of NWS-Desktop. " + System.Environment.NewLine + "These vCards are meant to be used for specific records and to interact with other applications outside of NWS-Desktop. " + System.Environment.NewLine + "If performing a transfer to a new device, we recommend exporting to vCards.",
                caption: "Export to v-Card",
                button: MessageBoxButton.YesNoCancel,
                icon: MessageBoxImage.Information);

            if (exportAllPeople != MessageBoxResult.Cancel)
            {
                var dialog = new CommonSaveFileDialog
                {
                    Filters =
                {
                    new CommonFileDialogFilter("Export Folder", "*.Persons"),
                },
                    Title = "v-Card export zip file name",
                    DefaultFileName = "Persons"
                };

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    string folderpath = dialog.FileName;

                    // Same folder normalization as the KHS export, this time stripping a trailing
                    // .Persons after the last extension is removed.
                    folderpath = Path.ChangeExtension(folderpath, null);

                    if (folderpath.EndsWith(".Persons"))
                    {
                        folderpath = folderpath.Remove(folderpath.LastIndexOf(".Persons"));
                    }

                    if (!Directory.Exists(folderpath))
                    {
                        Directory.CreateDirectory(folderpath);
                    }
                    else
                    {
                        // Here the cancel text has a second line, so the test below uses
                        // StartsWith instead of equality. The text serves only that test; the user
                        // sees the shorter Export canceled box.
                        string message = MessageBox.Show(messageBoxText: "There is already an export with the given name.\nDo you want to overwrite it?", caption: "Overwrite previous save?", button: MessageBoxButton.YesNoCancel, icon: MessageBoxImage.Warning) == MessageBoxResult.Yes ?
                            $"Overwriting old file succeeded.{System.Environment.NewLine}Unlike other applications, NWS save files are saved as an folder which contains all of the data."
                            : $"Export Canceled.{System.Environment.NewLine}If you export again, you may select which Persons specifically should be exported from the previous screen by selecting them in the 'Publisher' or 'At a Glance' views.";

                        if (message.StartsWith("Export Canceled."))
                        {
                            Mouse.OverrideCursor = null;
                            MessageBox.Show(messageBoxText: "Export canceled.", caption: "Export Cancelled", button: MessageBoxButton.OK, icon: MessageBoxImage.Information);
                            return;
                        }

                        Directory.Delete(folderpath, true);
                        Directory.CreateDirectory(folderpath);
                    }

                    var congregation = await fileWriter.GetCongregation(LoadCongregationTypes.LoadCongregationPersons);
                    if (!specificPersonsToExport.Any())
                        specificPersonsToExport = congregation.Persons;

                    // Unlike the KHS export, the success box appears only when the helper returns
                    // an empty string.
                    var rtn = this.WritePersonFiles(folderpath, specificPersonsToExport);

                    if (!string.IsNullOrWhiteSpace(rtn))
                    {
                        MessageBox.Show(rtn);
                    }
                    else
                    {
                        MessageBox.Show("Export Persons to v-Card Complete", "Success", MessageBoxButton.OK, MessageBoxImage.None);
                    }

                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Builds each card's text with HelperMethods.BuildPersonInfoText and names the file after
        /// the cleaned display name. File.WriteAllText replaces existing files, so two persons
        /// whose names clean to the same text leave only the later person's card. The loop stops at
        /// the first failure and keeps the files already written.
        /// </summary>
        private string WritePersonFiles(string folderpath, List<Person> personsToExport)
        {
            // Holds the last path attempted, so the general error text can name the file that
            // failed.
            string filename = string.Empty;

            try
            {
                foreach (var person in personsToExport)
                {
                    string vCard = HelperMethods.BuildPersonInfoText(person);

                    // Windows file APIs accept the forward slash here as a path separator
                    // alongside the backslashes in folderpath.
                    filename = $"{folderpath}/{HelperMethods.CleanFileName(person.DisplayName)}.vcf";

                    File.WriteAllText(filename, vCard);
                }

                return string.Empty;
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return $"Error con file<{filename}{System.Environment.NewLine}{ex.ToString()}";
            }
        }

        public ICommand ExportPersonLocationData
        {
            get
            {
                // Opens the location export dialog modally, owned by the main window and bound to
                // this view model, so the dialog's bindings read and write properties on this
                // instance. The command is disabled when PersonInformationAccess is None.
                return new RelayCommand(
                    () =>
                    {
                        new ExportPersonLocationDataDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    },
                    () => congregationData.UserAccess.PersonInformationAccess != ViewAccessTypes.None);
            }
        }

        public ICommand ExportPersonsLocationData
        {
            get
            {
                return new RelayCommand(ExportPersonsLocationDataExecute);
            }
        }

        /// <summary>
        /// Exports every person in the congregation, ignoring any selection, as either addresses or
        /// coordinates. ExportAddressType[0] selects the address form. In that form the export is
        /// refused, with a message, when the loaded record of work has a NextTerritoryNumber.
        /// </summary>
        private async void ExportPersonsLocationDataExecute()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            RecordOfWork recordOfWork = await fileWriter.LoadRecordOfWork();
            Mouse.OverrideCursor = null;

            if (this.ExportAddressType[0])
            {
                if (recordOfWork.NextTerritoryNumber != null)
                {
                    // The ForCongregationName placeholder in the localized text is replaced with
                    // the current congregation's name.
                    string youHaveUsedTCode = congregationData.ProgramUI.YouHaveUsedTCode1.Replace("ForCongregationName", fileWriter.CurrentCongregation);

                    MessageBox.Show(youHaveUsedTCode, congregationData.ProgramUI.ExportPersonsAddresses, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }

            var dialog = new CommonSaveFileDialog
            {
                Filters =
                {
                    new CommonFileDialogFilter("CSV file", "*.csv"),
                    new CommonFileDialogFilter("Any Type", "*"),
                },
                Title = "Export person addresses",
                DefaultFileName = "Persons_Address"
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                string filepath = dialog.FileName;

                // The extension is forced to .csv: Persons_Address.txt becomes
                // Persons_Address.csv, and a name with no extension gains .csv.
                filepath = Path.ChangeExtension(filepath, ".csv");

                // Persons are loaded only after the dialog is accepted.
                var congregation = await fileWriter.GetCongregation(LoadCongregationTypes.LoadCongregationPersons);

                var rtn = this.WriteAddressListCsv(filepath, congregation.Persons);

                if (!string.IsNullOrWhiteSpace(rtn))
                {
                    MessageBox.Show(rtn);
                }

                Mouse.OverrideCursor = null;
                MessageBox.Show(congregationData.ProgramUI.Success, congregationData.ProgramUI.PersonAddressesExportedSuccess, MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        private string WriteAddressListCsv(string path, List<Person> personsToExport)
        {
            // persons is dynamic because the two branches build lists of different element types.
            // The WriteRecords call below is therefore bound at run time to the actual list type,
            // and CsvHelper takes the header row from that type, giving Name and Address columns
            // in address mode.
            dynamic persons;

            if (this.ExportAddressType[0])
            {
                // With PersonsExportFamilyHeadsOnly set, the Name column holds the family name
                // looked up by FamilyID, yet each person still gets a row; the flag changes only
                // the Name value.
                persons = personsToExport.Select(p => new
                {
                    Name = this.PersonsExportFamilyHeadsOnly ? congregationData.GetFamilyName(p.FamilyID) : p.DisplayName,
                    Address = congregationData.GetPersonAddress(p),
                }).ToList();
            }
            else
            {
                // The coordinate columns come from whatever properties BuildPersonCoordinatesRow
                // returns.
                persons = personsToExport.Select(BuildPersonCoordinatesRow).ToList();
            }

            try
            {
                using (var writer = new StreamWriter(path, false, Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(persons);
                }
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }

            return string.Empty;
        }

        public ICommand ExportFieldServiceReports
        {
            get
            {
                // The command parameter is the report date, and null is allowed. The command is
                // disabled when CongregationFieldServiceReportAccess is None.
                return new RelayCommand<DateTime?>(ExportFieldServiceReportsExecute, (exportDate) => congregationData.UserAccess.CongregationFieldServiceReportAccess != ViewAccessTypes.None);
            }
        }

        /// <summary>
        /// Loads the record of work for the given date and does nothing further, without a message,
        /// when the result is null. The default name is FSRS followed by the first day of
        /// exportDate's month in yyyy-MM-dd form, using the current month when no date is given.
        /// </summary>
        private async void ExportFieldServiceReportsExecute(DateTime? exportDate)
        {
            RecordOfWork rtn = await fileWriter.LoadRecordOfWork(exportDate);

            if (rtn != null)
            {
                var dialog = new CommonSaveFileDialog
                {
                    Filters =
                {
                    new CommonFileDialogFilter("Export File", "*.fsrs"),
                },
                    Title = congregationData.ProgramUI.PleaseFindTheBestPlaceToStoreYourFSRSExport,
                    DefaultFileName = $"FSRS {new DateTime((exportDate ?? DateTime.Now).Year, (exportDate ?? DateTime.Now).Month, 1):yyyy-MM-dd}"
                };

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    string folderpath = dialog.FileName;

                    // Same folder normalization as the person exports, stripping a trailing .fsrs.
                    folderpath = Path.ChangeExtension(folderpath, null);

                    if (folderpath.EndsWith(".fsrs"))
                    {
                        folderpath = folderpath.Remove(folderpath.LastIndexOf(".fsrs"));
                    }

                    if (!Directory.Exists(folderpath))
                    {
                        Directory.CreateDirectory(folderpath);
                    }
                    else
                    {
                        string message;
                        // Here the choice is resolved with if/else into localized strings. The
                        // cancel test compares against the same ExportCanceled property, so it
                        // matches in every UI language.
                        if (MessageBox.Show(congregationData.ProgramUI.ThereIsAlreadyAnExportWithTheGivenNameDoYouWantToOverwriteIt, congregationData.ProgramUI.OverwritePreviousSave, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            message = $"{congregationData.ProgramUI.OverwritingOldFileSucceeded}{Environment.NewLine}{congregationData.ProgramUI.UnlikeOtherApplicationsNWSSaveFilesAreSavedAsAFolder}";
                        }
                        else
                        {
                            message = congregationData.ProgramUI.ExportCanceled;
                        }

                        if (message == congregationData.ProgramUI.ExportCanceled)
                        {
                            Mouse.OverrideCursor = null;
                            MessageBox.Show(congregationData.ProgramUI.ExportCanceled + Environment.NewLine + congregationData.ProgramUI.IfYouExportAgainYouMayChooseHardCopyOrMonthlyFormatWhichMakesAHARDCOPYThatAFamilyMemberCanPlaceUnderTheDoorOrAMONTHLYreportWhichHasAMonthlyFormatWhereFamilyMembersAreMeantToSaveTheirData, congregationData.ProgramUI.ExportCanceled, MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }

                        // The existing folder and everything in it is deleted before being
                        // recreated empty.
                        Directory.Delete(folderpath, true);
                        Directory.CreateDirectory(folderpath);
                    }

                    // The write runs synchronously on the UI thread while the wait cursor is
                    // shown.
                    var rtnStr = this.WriteFSRSDataToFolder(folderpath);
                    if (!string.IsNullOrWhiteSpace(rtnStr))
                    {
                        MessageBox.Show(rtnStr);
                    }

                    Mouse.OverrideCursor = null;
                    MessageBox.Show(congregationData.ProgramUI.ExportSuccessful, congregationData.ProgramUI.ExportFieldServiceReportsComplete, MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
        }

        /// <summary>
        /// Hands the whole folder write to fileWriter.ExportFieldServiceReportsToFixedFormat and
        /// turns exceptions into text, like the other helpers.
        /// </summary>
        private string WriteFSRSDataToFolder(string path)
        {
            string filename = string.Empty;

            try
            {
                fileWriter.ExportFieldServiceReportsToFixedFormat(path);

                return string.Empty;
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return $"{congregationData.ProgramUI.ErrorWithFile} <{filename}>{System.Environment.NewLine}{ex.ToString()}";
            }
        }

        private string WritePublisherReportsCsv(string path, List<PublisherReport> publisherReports)
        {
            // Drops reports for which HasPersonForReport is false before sorting, so
            // GetPersonLabel is called only for reports that pass that check. Rows are ordered by
            // the person's last-name-first label, then newest date first within one person; a
            // person's May report is written before their March report.
            var reports = publisherReports
                .Where(HasPersonForReport)
                .OrderBy(report => congregationData.GetPersonLabel(report.PersonID, NameFormat.LastNameFirstName, false))
                .ThenByDescending(report => report.Date)
                .Select(BuildPublisherReportRow)
                .ToList();

            try
            {
                using (var writer = new StreamWriter(path, false, Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(reports);
                }
                // Success is returned inside the try, after the using blocks have flushed and
                // closed the file.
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

        public ICommand ExportEmergencyContacts
        {
            get
            {
                // Disabled when PersonInformationAccess is None.
                return new RelayCommand(ExportEmergencyContactsExecute, () => congregationData.UserAccess.PersonInformationAccess != ViewAccessTypes.None);
            }
        }

        /// <summary>
        /// Sets the wait cursor before the contacts load and keeps it through the save dialog. Each
        /// branch below clears it: after writing, after a canceled dialog, and when there is
        /// nothing to export. With no contacts, a box with only a caption appears and no file
        /// dialog opens.
        /// </summary>
        private async void ExportEmergencyContactsExecute()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            List<EmergencyContact> ecotrsToExport = await fileWriter.LoadEmergencyContacts();

            if (ecotrsToExport.Any())
            {
                var dialog = new CommonSaveFileDialog
                {
                    Filters =
                {
                    new CommonFileDialogFilter("EmergencyContacts", "*.csv"),
                },
                    Title = congregationData.ProgramUI.ExportEmergencyContacts,
                    DefaultFileName = "EmergencyContacts"
                };

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    string filepath = dialog.FileName;

                    // The chosen name is forced to a .csv extension, whatever the user typed.
                    filepath = $"{Path.ChangeExtension(filepath, ".csv")}";

                    // This helper takes the contacts first and the path second, the reverse of the
                    // other Write helpers.
                    var rtn = this.WriteEmergencyContactsCsv(ecotrsToExport, filepath);

                    Mouse.OverrideCursor = null;

                    if (!string.IsNullOrWhiteSpace(rtn))
                    {
                        MessageBox.Show(rtn);
                    }
                    else
                    {
                        // The success message includes the full path so the user can find the
                        // file.
                        MessageBox.Show($"{congregationData.ProgramUI.EmergencyContactsCSVFile}: {filepath} {congregationData.ProgramUI.SHasBeenSavedSuccess}", congregationData.ProgramUI.Success, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else
                {
                    Mouse.OverrideCursor = null;
                }
            }
            else
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show(null, "No emergency contacts data", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private string WriteEmergencyContactsCsv(List<EmergencyContact> ecotrsToExport, string path)
        {
            // Rows are built before the file is opened, with the same write and error pattern as
            // the other CSV helpers.
            var ecotrs = ecotrsToExport.Select(BuildEmergencyContactRow).ToList();

            try
            {
                using (var writer = new StreamWriter(path, false, Encoding.UTF8))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(ecotrs);
                }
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

        public ICommand ExportNeighborCongregations
        {
            get
            {
                // Disabled when SchedulePublicTalksAccess is None; on execute it opens the
                // confirmation dialog below.
                return new RelayCommand(ShowNeighborCongregationsDialog2, () => congregationData.UserAccess.SchedulePublicTalksAccess != ViewAccessTypes.None);
            }
        }

        /// <summary>
        /// Shows a modal ConfirmationDialog owned by the main window with this view model as its
        /// data context, so the dialog's bindings can reach the export commands on this instance.
        /// </summary>
        private void ShowNeighborCongregationsDialog2()
        {
            ConfirmationDialog exportNeighborCongregationsAndSpeakersDialog = new ConfirmationDialog();

            exportNeighborCongregationsAndSpeakersDialog.Owner = Application.Current.MainWindow;
            exportNeighborCongregationsAndSpeakersDialog.DataContext = this;

            exportNeighborCongregationsAndSpeakersDialog.ShowDialog();
        }

        public ICommand ExportNeighborCongregationsAndPublicSpeakersToNWScheduler
        {
            get
            {
                // The async lambda awaits the Task-returning method, so the export runs on the UI
                // context and that method can show its own errors.
                return new RelayCommand<PublicSpeakerCongregation>(async (neighborCongregationForContacts) => await this.ExportNeighborCongregationsAndPublicSpeakersToNWSchedulerExecute(neighborCongregationForContacts));
            }
        }

        /// <summary>
        /// Copies each neighbor congregation and each speaker into new objects that carry only the
        /// listed fields. Any other data on the source objects stays out of the file, and the
        /// source objects are not modified. Every copied speaker gets UseForPublicTalksAway set to
        /// true whatever the source value. The copies go to fileWriter.ExportPublicSpeakers, which
        /// writes to path.
        /// </summary>
        private string WritePublicSpeakersExport(string path, List<PublicSpeakerCongregation> publicOutspeakerCongregations, List<Person> congregationSpeakersThatCanSpeakOutTalks)
        {
            try
            {
                var outspeakersToExport = new List<PublicSpeakerCongregation>();
                foreach (var outCongregation in publicOutspeakerCongregations)
                {
                    outspeakersToExport.Add(new PublicSpeakerCongregation()
                    {
                        ID = outCongregation.ID,
                        Name = outCongregation.Name,
                        CircuitID = outCongregation.CircuitID,
                        CircuitName = outCongregation.CircuitName,
                        KingdomHallAddress = outCongregation.KingdomHallAddress,
                        WeekendMeetingDay = outCongregation.WeekendMeetingDay,
                        WeekendMeetingTime = outCongregation.WeekendMeetingTime,
                        COBEFirstName = outCongregation.COBEFirstName,
                        COBELastName = outCongregation.COBELastName,
                        COBEPhone = outCongregation.COBEPhone,
                        COBEEmail = outCongregation.COBEEmail,
                        PTCFirstName = outCongregation.PTCFirstName,
                        PTCLastName = outCongregation.PTCLastName,
                        PTCPhone = outCongregation.PTCPhone,
                        PTCEmail = outCongregation.PTCEmail,
                        Notes = outCongregation.Notes,
                    });
                }

                var speakersToExport = new List<Person>();
                {
                    foreach (var speaker in congregationSpeakersThatCanSpeakOutTalks)
                    {
                        speakersToExport.Add(new Person()
                        {
                            CongregationID = speaker.CongregationID,
                            ID = speaker.ID,
                            FirstName = speaker.FirstName,
                            LastName = speaker.LastName,
                            PhoneHome = speaker.PhoneHome,
                            PhoneMobile = speaker.PhoneMobile,
                            Email = speaker.Email,
                            Privilege = speaker.Privilege,
                            PublicTalksCanGive = speaker.PublicTalksCanGive,
                            AwayFrequencyPeriod = speaker.AwayFrequencyPeriod,
                            AwayFrequencyType = speaker.AwayFrequencyType,
                            UseForPublicTalksAway = true,
                            PublicNotes = speaker.PublicNotes,
                        });
                    }
                }

                // Only copies are passed on, so the writer never sees fields that were not listed
                // above.
                fileWriter.ExportPublicSpeakers(outspeakersToExport, speakersToExport, path);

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

        public ICommand ExportNeighborCongregationsAndPublicSpeakersToCSV
        {
            get
            {
                return new RelayCommand<PublicSpeakerCongregation>(ExportSpeakersCsvExecute);
            }
        }

        /// <summary>
        /// Loads the neighbor congregations and this congregation's speakers, and stops without a
        /// message when there are no neighbor congregations. The dialog offers .nc, but the
        /// extension is replaced with .csv before writing, so NeighborCongregations.nc is saved as
        /// NeighborCongregations.csv. The speakers written are SpeakersInCongregation exactly as
        /// loaded.
        /// </summary>
        private async void ExportSpeakersCsvExecute(PublicSpeakerCongregation neighborCongregationsToExport)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            PublicSpeakerInfo publicContacts = await fileWriter.GetPublicCongregationContactsInfo();

            // The cursor is cleared before the save dialog opens so the user gets a normal pointer
            // while choosing a name.
            Mouse.OverrideCursor = null;

            if (publicContacts.OutspeakerCongregations.Any())
            {
                var dialog = new CommonSaveFileDialog
                {
                    Filters =
                    {
                    new CommonFileDialogFilter("Neighbor congregations", "*.nc"),
                },
                    Title = "Export neighbor congregations",
                    DefaultFileName = "NeighborCongregations"
                };

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    string filepath = dialog.FileName;

                    filepath = Path.ChangeExtension(filepath, ".csv");

                    // IOException here means the target file is open elsewhere, and the localized
                    // text tells the user so.
                    string rtn = this.WritePublicSpeakersExport(filepath, publicContacts.OutspeakerCongregations, publicContacts.SpeakersInCongregation);

                    Mouse.OverrideCursor = null;

                    if (!string.IsNullOrWhiteSpace(rtn))
                    {
                        MessageBox.Show(rtn);
                    }
                    else
                    {
                        MessageBox.Show(congregationData.ProgramUI.PublicContactsCSVFile + ": " + filepath + congregationData.ProgramUI.HasBeenSaved, congregationData.ProgramUI.SuccessfulSave, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Task so the command lambda can await it. Stops silently when there are no
        /// neighbor congregations. The speakers sent to NW Scheduler are the congregation's persons
        /// marked UseForPublicTalksAway who have at least one talk number they can give;
        /// neighborCongregationsToExport is passed on to the writer unchanged.
        /// </summary>
        private async Task ExportNeighborCongregationsAndPublicSpeakersToNWSchedulerExecute(PublicSpeakerCongregation neighborCongregationsToExport)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            PublicSpeakerInfo publicContacts = await fileWriter.GetPublicCongregationContactsInfo();

            Mouse.OverrideCursor = null;

            if (publicContacts.OutspeakerCongregations.Any())
            {
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    // The NW Scheduler writer is built from the shared congregationData.
                    NWSchedulerFileWriter nwSchedulerFileWriter = new NWSchedulerFileWriter(congregationData);

                    var congregation = await fileWriter.GetCongregation(LoadCongregationTypes.LoadCongregationPersons);

                    // These four talk values count as able to speak away; the program keeps the
                    // talks a person can give as their numbers, so a person with at least one counts.
                    var publicTalkCanGiveValuesToExport = new List<PublicTalkType>() { PublicTalkType.Yes, PublicTalkType.IfAsked, PublicTalkType.YesInCongregationServiceTalks, PublicTalkType.IfAskedInCongregationServiceTalks, };
                    var congregationSpeakersThatCanSpeakOutTalks = congregation.Persons.Where(p => p.UseForPublicTalksAway == true && p.PublicTalkNumbersCanGive.Any()).ToList();

                    // The export is refused when the loaded contacts info lists no speakers in
                    // this congregation, and the message asks the user to check public talk
                    // scheduling for persons.
                    if (!publicContacts.SpeakersInCongregation.Any())
                    {
                        var dialogResult = MessageBox.Show(congregationData.ProgramUI.ThereAreNoPersonsInThisCongregationTheyCanGiveTalkAwayBeforeExportingPleaseCheckSchedulingPublicTalksForPersons, congregationData.ProgramUI.ExportAllCongregationsPublicTalksToNWSchedulerFailed, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        // The cursor is cleared before the early return inside the try, since the
                        // catch block does not run on this path.
                        Mouse.OverrideCursor = null;
                        return;
                    }

                    await nwSchedulerFileWriter.ExportPublicSpeakers(publicContacts.OutspeakerCongregations, congregationSpeakersThatCanSpeakOutTalks, neighborCongregationsToExport);

                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Export Successful", "Export Complete", MessageBoxButton.OK, MessageBoxImage.None);
                }
                catch (Exception ex)
                {
                    // Clears the cursor and shows the full exception text for failures inside the
                    // try, including loading the congregation and writing the export. A failure in
                    // GetPublicCongregationContactsInfo happens before the try and is not caught
                    // here.
                    Mouse.OverrideCursor = null;
                    MessageBox.Show(ex.ToString());
                }
            }
        }
    }
}
