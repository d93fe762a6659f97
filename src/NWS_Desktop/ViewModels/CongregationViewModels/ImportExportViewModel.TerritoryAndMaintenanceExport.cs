/*
 * Builds CSV exports of territory addresses, territory assignments, maintenance categories and
 * tasks, and upcoming maintenance duties from the in-memory congregationData collections. Each
 * export follows the same path: a LINQ projection turns the model objects into flat anonymous
 * records, CsvHelper writes them to a file created with FileMode.Create, and the method returns a
 * status string. An empty status string means success. Public ICommand properties wrap the
 * writers. Their handlers pick the target path, write an administration log entry on background
 * work only after a successful export, and then show a message dialog for both success and
 * failure.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

#nullable disable
namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : MicroMvvm.ObservableObject
    {
        #region Territory Import/Export

        #region Export
        /// <summary>
        /// Exports the listed territories to csv file.
        /// </summary>
        private string ExportTerritoriesToCSVExecute(string fileName, Territory territory, int languageID)
        {
            // Holds the territories to export, either the one territory passed in or the full list
            // built below.
            var territoriesList = new List<Territory>();

            // A specific territory is exported as given, without checking its Deleted flag. A null
            // territory means all territories.
            if (territory != null)
            {
                territoriesList = new List<Territory> { territory };
            }
            else
            {
                // Only non-deleted territories are used, ordered by Suffix and then Number, so the
                // rows for each territory stay together in the file.
                territoriesList = congregationData.TerritoriesList.Where(x => x.Deleted == false).OrderBy(x => x.Suffix).ThenBy(x => x.Number).ToList();
            }            

            // Typed as dynamic so that address rows and apartment rows, which are two separate
            // anonymous types with the same property names and order, can share one list for
            // WriteRecords.
            var territoryAddressesList = new List<dynamic>();

            foreach (var congregationTerritory in territoriesList)
            {
                // Takes the addresses whose TerritoryID matches and puts them in the order given
                // by the congregation's territory settings, so each address row comes just before
                // its own apartment rows.
                foreach (var territoryAddress in HelperMethods.OrderAddressesForTerritory(congregationData.TerritoryAddressesList.Where(x => x.TerritoryID == congregationTerritory.ID), congregationData.CongregationTerritory))
                {
                    // Coordinates are formatted with the invariant culture so the decimal
                    // separator is always a dot, whatever the user's locale.
                    var latitudeString = Convert.ToString(territoryAddress.Latitude, CultureInfo.InvariantCulture);
                    var longitudeString = Convert.ToString(territoryAddress.Longitude, CultureInfo.InvariantCulture);
                    // isNotCardType is true only for Apartment-type addresses. For those rows
                    // Status, NotHomeAttempt and Date1 to Date5 are written as empty strings,
                    // because each apartment row below carries its own visit data.
                    bool isNotCardType = territoryAddress.AddressType == (int)TerritoryAddressTypes.Apartment;

                    // The language filter applies to the address row and to its apartments. A
                    // languageID of -1 means every language. Apartments are written only when
                    // their parent address passes this filter.
                    if (languageID == -1 || territoryAddress.LanguageID == languageID)
                    {
                        // For non-apartment rows, NotHomeAttempt is written only while Status is
                        // NotHome and is 0 otherwise. Dates use the user's ShortDateFormat, and
                        // missing dates become empty fields. The language name column is filled
                        // only when address languages are enabled for the congregation territory.
                        // ApartmentID and ApartmentNumber stay empty so the row can be told apart
                        // from an apartment row.
                        territoryAddressesList.Add(new
                        {
                            TerritoryID = territoryAddress.TerritoryID,
                            TerritoryNumber = congregationData.GetTerritoryCodeAndName(0, congregationTerritory),
                            Suffix = congregationTerritory.Suffix,
                            TerritoryCategoryCode = congregationData.GetCategoryCode(congregationTerritory.CategoryID),
                            TerritoryCategory = congregationData.GetCategoryName(congregationTerritory.CategoryID),
                            TerritoryType = congregationTerritory.Type.ToString(),
                            AddressID = territoryAddress.ID.ToString(CultureInfo.InvariantCulture),
                            ApartmentID = string.Empty,
                            ApartmentNumber = string.Empty,
                            Number = territoryAddress.Number,
                            Street = territoryAddress.Street,
                            Suburb = territoryAddress.Suburb,
                            PostalCode = territoryAddress.PostalCode,
                            State = territoryAddress.State,
                            Name = territoryAddress.Name,
                            Phone = territoryAddress.Phone,
                            Type = (TerritoryAddressTypes)territoryAddress.AddressType,
                            Status = !isNotCardType ? ((AddressVisitStatuses)territoryAddress.Status).ToString() : string.Empty,
                            NotHomeAttempt = !isNotCardType ? (territoryAddress.Status == (int)AddressVisitStatuses.NotHome ? territoryAddress.NotHomeAttempt : 0).ToString(CultureInfo.InvariantCulture) : string.Empty,
                            Date1 = !isNotCardType ? territoryAddress.Date1.HasValue ? territoryAddress.Date1.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty : string.Empty,
                            Date2 = !isNotCardType ? territoryAddress.Date2.HasValue ? territoryAddress.Date2.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty : string.Empty,
                            Date3 = !isNotCardType ? territoryAddress.Date3.HasValue ? territoryAddress.Date3.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty : string.Empty,
                            Date4 = !isNotCardType ? territoryAddress.Date4.HasValue ? territoryAddress.Date4.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty : string.Empty,
                            Date5 = !isNotCardType ? territoryAddress.Date5.HasValue ? territoryAddress.Date5.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty : string.Empty,                            
                            AddressLocalLanguages = congregationData.CongregationTerritory.EnableAddressLanguageNWScheduler == true ? congregationData.GetAddressLanguageName(territoryAddress.LanguageID) : string.Empty,
                            Notes = territoryAddress.Notes,
                            NotesFromPublisher = territoryAddress.NotesFromPublisher,
                            PersonID = territoryAddress.PersonID,
                            PersonName = congregationData.GetPersonLabel(territoryAddress.PersonID, NameFormat.FullName, false),
                        });
                    }

                    // Example with languageID 3: an address in language 3 keeps only its
                    // apartments in language 3. An address in language 2 drops every apartment,
                    // even one in language 3. With -1, every apartment of the address is kept, in
                    // the order given by OrderApartments.
                    var filteredApartmentsList = HelperMethods.OrderApartments(congregationData.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == territoryAddress.ID && (languageID == -1 || (territoryAddress.LanguageID == languageID && x.LanguageID == languageID))));
                    foreach (var territoryAddressApartment in filteredApartmentsList)
                    {
                        // Apartment rows repeat the parent's street, suburb, postal code, state
                        // and address type, leave AddressID empty and fill ApartmentID. Status,
                        // attempts, dates, notes and person come from the apartment itself.
                        territoryAddressesList.Add(new
                        {
                            TerritoryID = territoryAddressApartment.TerritoryID,
                            TerritoryNumber = congregationData.GetTerritoryCodeAndName(0, congregationTerritory),
                            Suffix = congregationTerritory.Suffix,
                            TerritoryCategoryCode = congregationData.GetCategoryCode(congregationTerritory.CategoryID),
                            TerritoryCategory = congregationData.GetCategoryName(congregationTerritory.CategoryID),
                            TerritoryType = congregationTerritory.Type.ToString(),
                            AddressID = string.Empty,
                            ApartmentID = territoryAddressApartment.ID.ToString(CultureInfo.InvariantCulture),
                            ApartmentNumber = territoryAddressApartment.Number,
                            Number = territoryAddress.Number,
                            Street = territoryAddress.Street,
                            Suburb = territoryAddress.Suburb,
                            PostalCode = territoryAddress.PostalCode,
                            State = territoryAddress.State,
                            Name = territoryAddressApartment.Name,
                            Phone = territoryAddressApartment.Phone,
                            Type = (TerritoryAddressTypes)territoryAddress.AddressType,
                            Status = ((AddressVisitStatuses)territoryAddressApartment.Status).ToString(),
                            NotHomeAttempt = (territoryAddressApartment.Status == (int)AddressVisitStatuses.NotHome ? territoryAddressApartment.NotHomeAttempt : 0).ToString(CultureInfo.InvariantCulture),
                            Date1 = territoryAddressApartment.Date1.HasValue ? territoryAddressApartment.Date1.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty,
                            Date2 = territoryAddressApartment.Date2.HasValue ? territoryAddressApartment.Date2.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty,
                            Date3 = territoryAddressApartment.Date3.HasValue ? territoryAddressApartment.Date3.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty,
                            Date4 = territoryAddressApartment.Date4.HasValue ? territoryAddressApartment.Date4.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty,
                            Date5 = territoryAddressApartment.Date5.HasValue ? territoryAddressApartment.Date5.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty,                        
                            AddressLocalLanguages = congregationData.CongregationTerritory.EnableAddressLanguageNWScheduler == true ? congregationData.GetAddressLanguageName(territoryAddressApartment.LanguageID) : string.Empty,
                            Notes = territoryAddressApartment.Notes,
                            NotesFromPublisher = territoryAddressApartment.NotesFromPublisher,
                            PersonID = territoryAddressApartment.PersonID,
                            PersonName = congregationData.GetPersonLabel(territoryAddressApartment.PersonID, NameFormat.FullName, false),
                        });
                    }
                }
            }

            // Returns empty on success. A file locked by another program raises IOException and is
            // reported with the localized "please close" text. Any other failure returns the full
            // exception text.
            try
            {
                // FileMode.Create overwrites an existing file at the path. The file is written as
                // UTF-8.
                using (var streamWriter = new StreamWriter(new FileStream(fileName, FileMode.Create), Encoding.UTF8))
                {
                    // The false argument is CsvHelper's leaveOpen, so disposing the CSV writer
                    // also closes the stream writer and the file.
                    using (var csv = new CsvHelper.CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
                    {
                        // Column headers come from the record properties. If no territory produced
                        // a row, the file is still created.
                        csv.WriteRecords(territoryAddressesList);
                        return string.Empty;
                    }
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
        }

        /// <summary>
        /// Each read builds a new RelayCommand. No can-execute check is given, so the command is
        /// always enabled.
        /// </summary>
        public ICommand ExportTerritoryAssignmentsToCSV
        {
            get { return new MicroMvvm.RelayCommand(ExportTerritoryAssignmentsToCSVExecute); }
        }

        /// <summary>
        /// async void event-style handler. The CSV is written on the calling UI thread. Only the
        /// administration log call runs through Task.Run, and the dialog appears once that
        /// finishes.
        /// </summary>
        private async void ExportTerritoryAssignmentsToCSVExecute()
        {
            // The chosen export path is passed straight to the writer overload below. Only an
            // empty or whitespace status string counts as success.
            string csvMessageError = ExportTerritoryAssignmentsToCSVExecute(congregationData.GetFilePathToExportTo(string.Empty, "csv"));
            if (string.IsNullOrWhiteSpace(csvMessageError))
            {
                await Task.Run(() => congregationData.AdministrationViewModel.CreateAdministrationLog(congregationData.AdministrationViewModel.Administration_Log_TerritoryText, AdministrationViewModel.LogMessage_UserExportedData(congregationData, congregationData.User, "Territory Address(es)")));
            }

            // The status string, empty or an error text, is handed to CreateReportSuccessMessage,
            // so one dialog reports both outcomes.
            new PublicSpeakerSharing.MessageDialog(congregationData.ProgramUI.CreateReportSuccessMessage(csvMessageError), string.Empty){Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
        }

        private string ExportTerritoryAssignmentsToCSVExecute(string fileName)
        {
            // Collects the assignment records of every territory in display order before anything
            // is written to disk.
            var assignments = new List<object>();

            // Unlike the address export, this includes deleted territories. They are ordered by
            // category code and then Number.
            var territories = congregationData.TerritoriesList.OrderBy(x => congregationData.GetCategoryCode(x.CategoryID)).ThenBy(x => x.Number);
            foreach (var congregationTerritory in territories)
            {
                // Within a territory, assignments are ordered by DateAssigned. A PublisherID of 0
                // marks a group assignment: PersonID then holds the FieldServiceGroupID,
                // AssignmentType is 1 and PersonName is the group name. Any other PublisherID
                // gives AssignmentType 0 and the person's name in comma form. Example: PublisherID
                // 0 with group 4 gives PersonID 4 and AssignmentType 1. A missing DateAssigned
                // leaves StartDate null, and a missing DateCompleted gives an empty EndDate.
                assignments.AddRange(congregationData.TerritoryAssignmentsList.Where(x => x.TerritoryID == congregationTerritory.ID).OrderBy(x => x.DateAssigned).Select(territoryAssignment => new
                {
                    TerritoryID = congregationTerritory.ID,
                    TerritoryNumber = congregationData.GetTerritoryCodeAndName(0, congregationTerritory),
                    TerritoryCategory = congregationData.GetCategoryCode(congregationTerritory.CategoryID),
                    PersonID = territoryAssignment.PublisherID == 0 ? territoryAssignment.FieldServiceGroupID : territoryAssignment.PublisherID,
                    AssignmentType = territoryAssignment.PublisherID == 0 ?  1 : 0,
                    PersonName = territoryAssignment.PublisherID == 0 ? congregationData.GetFieldServiceGroupName(territoryAssignment.FieldServiceGroupID) : congregationData.GetPersonLabel(territoryAssignment.PublisherID, NameFormat.FullNameComma, false),
                    StartDate = territoryAssignment.DateAssigned?.ToString(congregationData.Settings.ShortDateFormat),
                    EndDate = territoryAssignment.DateCompleted == null ? string.Empty : territoryAssignment.DateCompleted.Value.ToString(congregationData.Settings.ShortDateFormat),
                    NoCoverage = territoryAssignment.NoCoverage,
                    PrintCard = territoryAssignment.PrintPhysicalCard,
                    Notes = territoryAssignment.NotesForTerritoryServant,
                    ShowOutForServiceReport = territoryAssignment.ShowOutForServiceReport,
                    HasOtherDate = territoryAssignment.HasOtherDate,
                    NotificationSent = territoryAssignment.NotificationSent,
                    HighlightOnDevice = territoryAssignment.HighlightOnDevice,
                }).ToList());
            }

            // Uses the same write-and-report pattern as the address export: empty on success, a
            // localized message for IOException, and the exception text otherwise.
            try
            {
                using (var streamWriter = new StreamWriter(new FileStream(fileName, FileMode.Create), Encoding.UTF8))
                {
                    using (var csv = new CsvHelper.CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
                    {
                        csv.WriteRecords(assignments);
                        return string.Empty;
                    }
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
        }

        #endregion

        #endregion

        #region Maintenance Import/Export

        /// <summary>
        /// The command is enabled only when the user's ScheduleMaintenanceAccess is non-zero, and
        /// WPF buttons bound to it reflect that.
        /// </summary>
        public ICommand ExportMaintenance
        {
            get { return new MicroMvvm.RelayCommand(ExportMaintenanceExecute, () => congregationData.UserAccess.ScheduleMaintenanceAccess != 0); }
        }

        /// <summary>
        /// Opens a modal window that uses this view model as its DataContext, so the window's
        /// buttons can bind to the export commands defined here.
        /// </summary>
        private void ExportMaintenanceExecute()
        {
            var dialog = new PublicSpeakerSharing.ExportMaintenanceAssignmentsWindow(){Owner = Application.Current.MainWindow, DataContext = this};
            dialog.ShowDialog();
        }

        public ICommand ExportMaintenanceCategoriesAndTasksToNWScheduler
        {
            get { return new MicroMvvm.RelayCommand(ExportMaintenanceCategoriesAndTasksToNWSchedulerExecute); }
        }

        public async void ExportMaintenanceCategoriesAndTasksToNWSchedulerExecute()
        {
            // The file name is made of "CongregationID_", the congregation ID and a fixed suffix,
            // with the "nwp" extension. The writer's status string drives the logging and the
            // dialog, as in the other handlers.
            string message = ExportMaintenanceCategoriesAndTasksToNWSchedulerFile(congregationData.GetFilePathToExportTo("CongregationID_" + congregationData.Congregation.ID + "_MaintenanceCategoriesAndTasks", "nwp"));
            if (string.IsNullOrWhiteSpace(message))
            {
                await Task.Run(() => congregationData.AdministrationViewModel.CreateAdministrationLog(congregationData.AdministrationViewModel.Administration_Log_TerritoryText, AdministrationViewModel.LogMessage_UserExportedData(congregationData, congregationData.User, "Maintenance Categories And Tasks to NWScheduler")));
            }

            new PublicSpeakerSharing.MessageDialog(congregationData.ProgramUI.CreateReportSuccessMessage(message), string.Empty){Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
        }

        public ICommand ExportMaintenanceAssignmentsToNWScheduler
        {
            get { return new MicroMvvm.RelayCommand(ExportMaintenanceAssignmentsToNWSchedulerExecute); }
        }

        public async void ExportMaintenanceAssignmentsToNWSchedulerExecute()
        {
            // The suggested name carries the congregation ID, and the file gets a csv extension.
            string message = ExportMaintenanceAssignmentsToNWSchedulerFile(congregationData.GetFilePathToExportTo("CongregationID_" + congregationData.Congregation.ID + "_MaintenanceAssignments", "csv"));
            if (string.IsNullOrWhiteSpace(message))
            {
                await Task.Run(() => congregationData.AdministrationViewModel.CreateAdministrationLog(congregationData.AdministrationViewModel.Administration_Log_TerritoryText, AdministrationViewModel.LogMessage_UserExportedData(congregationData, congregationData.User, "Maintenance Assignments to NWScheduler")));
            }

            new PublicSpeakerSharing.MessageDialog(congregationData.ProgramUI.CreateReportSuccessMessage(message), string.Empty){Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
        }

        /// <summary>
        /// Exports the maintenance categories and tasks to csv files.
        /// </summary>
        public ICommand ExportMaintenanceCategoriesAndTasksToCSV
        {
            // Each access returns a fresh command with no can-execute condition.
            get { return new MicroMvvm.RelayCommand(ExportMaintenanceCategoriesAndTasksToCSVExecute); }
        }

        /// <summary>
        /// Writes two files from one chosen base path. The log entry is written only when both
        /// writes succeed.
        /// </summary>
        private async void ExportMaintenanceCategoriesAndTasksToCSVExecute()
        {
            // An empty extension is requested because the writer adds the suffixes itself.
            // Example: base path P becomes "P-Categories.csv" and "P-Tasks.csv".
            string message = ExportMaintenanceCategoriesAndTasksToCSVExecute(congregationData.GetFilePathToExportTo(string.Empty, string.Empty), "-Categories.csv", "-Tasks.csv");
            if (string.IsNullOrWhiteSpace(message))
            {
                await Task.Run(() => congregationData.AdministrationViewModel.CreateAdministrationLog(congregationData.AdministrationViewModel.Administration_Log_TerritoryText, AdministrationViewModel.LogMessage_UserExportedData(congregationData, congregationData.User, "Maintenance Category and Task(s)")));
            }

            new PublicSpeakerSharing.MessageDialog(congregationData.ProgramUI.CreateReportSuccessMessage(message), string.Empty){Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
        }

        /// <summary>
        /// Categories are exported by name only. Tasks carry their category's name, their
        /// description as Notes, their link, and every completion date.
        /// </summary>
        private string ExportMaintenanceCategoriesAndTasksToCSVExecute(string filePath, string categoriesFileSuffix, string tasksFileSuffix)
        {
            var congregationMaintenanceCategoriesList = congregationData.MaintenanceTaskCategoriesList.Select(ex => new
            {
                CategoryName = ex.Name
            }).ToList();

            // Completion dates are written in invariant M/d/yy form and joined with "|" into a
            // single CSV field. A task with no completions gets an empty field.
            var congregationMaintenanceTasksList = congregationData.MaintenanceTasksList.Select(id => new
            {
                Title = id.Name,
                Category = congregationData.GetCategoryName(id.CategoryID, 0),
                Notes = id.Description,
                Link = id.Link,
                Date_Completed = string.Join("|", id.DatesCompleted.Select(date => date.ToString("M/d/yy", CultureInfo.InvariantCulture)))
            }).ToList();

            // The categories file is written and closed before the tasks file is opened. If the
            // second write fails, the first file stays on disk, and the status returned is the
            // failure.
            try
            {
                using (var streamWriter = new StreamWriter(new FileStream(filePath + categoriesFileSuffix, FileMode.Create), Encoding.UTF8))
                {
                    using (var csv = new CsvHelper.CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
                    {
                        csv.WriteRecords(congregationMaintenanceCategoriesList);
                    }
                }

                using (var streamWriter = new StreamWriter(new FileStream(filePath + tasksFileSuffix, FileMode.Create), Encoding.UTF8))
                {
                    using (var csv = new CsvHelper.CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
                    {
                        csv.WriteRecords(congregationMaintenanceTasksList);
                    }
                }

                return string.Empty;
            }
            catch (IOException)
            {
                // Error strings from this writer and the duty writer end with two line breaks.
                // They are still non-empty, so callers treat them as failures.
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose + Environment.NewLine + Environment.NewLine;
            }
            catch (Exception ex)
            {
                return ex + Environment.NewLine + Environment.NewLine;
            }
        }

        public ICommand ExportMaintenanceAssignmentsToCSV
        {
            get { return new MicroMvvm.RelayCommand(ExportMaintenanceAssignmentToCSVExecute); }
        }

        /// <summary>
        /// Same flow as the other handlers: write, log on success, then show the result dialog.
        /// </summary>
        private async void ExportMaintenanceAssignmentToCSVExecute()
        {
            // An empty suffix means the chosen path is used exactly as returned.
            string message = WriteMaintenanceAssignmentsToCSV(congregationData.GetFilePathToExportTo(string.Empty, "csv"), string.Empty);
            if (string.IsNullOrWhiteSpace(message))
            {
                await Task.Run(() => congregationData.AdministrationViewModel.CreateAdministrationLog(congregationData.AdministrationViewModel.Administration_Log_TerritoryText, AdministrationViewModel.LogMessage_UserExportedData(congregationData, congregationData.User, "Maintenance Assignment(s)")));
            }

            new PublicSpeakerSharing.MessageDialog(congregationData.ProgramUI.CreateReportSuccessMessage(message), string.Empty){Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
        }

        /// <summary>
        /// Only duties whose DateAssigned falls strictly after today's local date are exported.
        /// Duties with no date, or dated today or earlier, are left out. The email columns hold the
        /// publisher's email for Publisher assignments and the group's email string for Group
        /// assignments, and are empty for any other AssignToType. Dates use the user's
        /// ShortDateFormat, and missing completion dates are blank.
        /// </summary>
        private string WriteMaintenanceAssignmentsToCSV(string filePath, string fileSuffix)
        {
            var maintenanceAssignmentsList = congregationData.DutiesList.Where(x => x.DateAssigned != null && x.DateAssigned.Value.Date > DateTime.Now.Date).Select(id => new
            {
                TaskName = congregationData.GetTaskName(id.MaintenanceTaskID),
                AssignToType = id.AssignToType,
                AssignToTypePublisherEmailString = id.AssignToType == AssignToTypes.Publisher ? congregationData.GetPersonDetail(id.assignToID, PersonDetailTypes.Email) : string.Empty,
                AssignToTypeGroupsEmailsString = id.AssignToType == AssignToTypes.Group ? congregationData.GetNWDMGroupEmailsString(id.assignToID, true) : string.Empty,
                DutyType = id.DutyType,
                DateAssignedString = id.DateAssigned == null ? string.Empty : id.DateAssigned.Value.ToString(congregationData.Settings.ShortDateFormat),
                DateCompletedString = id.DateCompleted == null ? string.Empty : id.DateCompleted.Value.ToString(congregationData.Settings.ShortDateFormat),
                NotificationSent = id.NotificationSent,
            }).ToList();

            // Returns empty on success. When the file is open elsewhere, it returns the localized
            // message followed by two line breaks.
            try
            {
                // The suffix is appended directly to the path, and an existing file is replaced.
                using (var streamWriter = new StreamWriter(new FileStream(filePath + fileSuffix, FileMode.Create), Encoding.UTF8))
                {
                    using (var csv = new CsvHelper.CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
                    {
                        // Returning from inside both using blocks still disposes the CSV writer,
                        // and through it the file, before the caller sees the result.
                        csv.WriteRecords(maintenanceAssignmentsList);
                        return string.Empty;
                    }
                }
            }
            catch (IOException)
            {
                return congregationData.ProgramUI.FileCurrentlyOpenPleaseClose + Environment.NewLine + Environment.NewLine;
            }
            catch (Exception ex)
            {
                return ex + Environment.NewLine + Environment.NewLine;
            }
        }

        #endregion
    }
}
