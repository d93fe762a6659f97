using ClosedXML.Excel;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// The members the congregation file, backup, TS-Win, phone number, KHS and CLM schedule commands
    /// call: the file writers and readers they hand on to and the small state they share.
    /// </summary>
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// The extension of the program data file that holds the away speakers.
        /// </summary>
        private const string NdtFileExtropt = "ndt";

        private int selectedAutomaticBackupIndex;

        /// <summary>
        /// The position of the automatic backup chosen for a restore in congregationData.AutomaticBackups.
        /// </summary>
        public int SelectedAutomaticBackupIndex
        {
            get => selectedAutomaticBackupIndex;
            set { if (selectedAutomaticBackupIndex != value) { selectedAutomaticBackupIndex = value; RaisePropertyChanged(nameof(SelectedAutomaticBackupIndex)); } }
        }

        /// <summary>
        /// The import log cannot be opened while an import or export runs.
        /// </summary>
        public bool ImportExportLogLocked => ProcessingImportExport;

        /// <summary>
        /// True once territory assignments have been imported (OpenSourceMaterial).
        /// </summary>
        public bool SourceMaterialImported => congregationData.TerritoryAssignmentsList.Count > 0;

        /// <summary>
        /// True once the congregation created from a file has its name (CreateCongregationFromFile).
        /// </summary>
        public bool CongregationImported => !string.IsNullOrWhiteSpace(congregationData.Congregation?.Name);

        private void ExceptionMessage(Exception ex)
        {
            new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        /// <summary>
        /// Opens the file with the program the computer has for its type.
        /// </summary>
        private void OpenImportExportFile(string fileName)
        {
            try
            {
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
            }
            catch (Exception)
            {
                Application.Current.Dispatcher.Invoke(ShowCannotOpenFileWarning);
            }
        }

        /// <summary>
        /// A '|' would end the pattern part of a file dialog filter, so it is taken out.
        /// </summary>
        private static string EscapeOpenFileDialogFilter(string filter) => filter.Replace("|", string.Empty);

        /// <summary>
        /// Empties the congregation's data lists before another program's data is imported in their
        /// place; the congregation record itself stays.
        /// </summary>
        private Task ClearAllTables() => congregationData.ClearLocalDataAsync(false);

        private string ExportTerritory(Territory territory, string fileName) => ExportTerritoriesToCSVExecute(fileName, territory, -1);

        private string RunTsWinImport(string folder) => DataImporterTSWin.ImportFromTSWin(congregationData, folder);

        /// <summary>
        /// Writes the persons, and with PersonsIncludePublisherReports their publisher reports, as CSV
        /// files into the folder. Returns an empty log on success.
        /// </summary>
        private string ExportPersonsToPath(string folder, List<Person> persons)
        {
            string log = WritePersonsCsvFile(Path.Combine(folder, $"{congregationData.Congregation.Name} {congregationData.ProgramUI.Persons}.csv"), persons);
            if (PersonsIncludePublisherReports)
                log += WritePublisherReportsCsv(Path.Combine(folder, $"{congregationData.Congregation.Name} {congregationData.ProgramUI.Reports}.csv"), congregationData.PublisherReportsList.Where(r => persons.Any(p => p.ID == r.PersonID)).ToList());
            return log;
        }

        /// <summary>
        /// Writes the phone numbers of the phone witnessing territories with the columns the phone
        /// number import reads back.
        /// </summary>
        private string ExportPhoneNumbersToCsv(string fileName)
        {
            return HelperMethods.ExportToCsv(congregationData.TerritoriesList.Where(t => t.Type == TerritoryTypes.Phone).SelectMany(t => congregationData.TerritoryAddressesList.Where(a => a.TerritoryID == t.ID).Select(a => new
            {
                TerritoryID = t.ID,
                CategoryCode = congregationData.GetCategoryCode(t.CategoryID),
                TerritoryNumber = t.Number,
                a.Name,
                a.Phone,
                a.Suburb
            })), fileName);
        }

        /// <summary>
        /// Writes the congregation and its away speakers in the layout the KHS congregation import
        /// reads (DataImporterKHS), as the zipped file of FileWriter.WriteExportedKHSData.
        /// </summary>
        private string ExportCongregationForKhs(string fileName)
        {
            PublicSpeakerCongregation congregation = HelperMethods.CreatePublicSpeakerCongregation(congregationData);
            ExpandoObject data = new ExpandoObject();
            IDictionary<string, object> fields = data;
            fields["name"] = congregation.Name;
            fields["kh_address"] = congregation.KingdomHallAddress;
            fields["weekend_day"] = congregation.WeekendMeetingDay.ToString();
            fields["weekend_time"] = congregation.WeekendMeetingTime.ToString("HH':'mm", CultureInfo.InvariantCulture);
            fields["neigboring_congregations"] = new List<CongregationRecord>
            {
                new CongregationRecord
                {
                    Name = congregation.Name,
                    is_my_congregation = true,
                    ptc_name = $"{congregation.PTCFirstName} {congregation.PTCLastName}".Trim(),
                    ptc_mobile = congregation.PTCPhone,
                    ptc_email = congregation.PTCEmail,
                    CoordinatorOfBodyOfElders = $"{congregation.COBEFirstName} {congregation.COBELastName}".Trim(),
                    speakers = congregationData.PersonsListHere.Where(a => a.UseForPublicTalksAway).Select(a => new SpeakerRecord
                    {
                        firstname = a.FirstName,
                        lastname = a.LastName,
                        phone = a.PhoneHome,
                        mobile = a.PhoneMobile,
                        email = a.Email,
                        is_elder = a.Privilege == Privilege.E,
                        is_approved_out = a.UseForPublicTalksAway,
                        notes = a.Notes,
                        outlines = (a.PublicTalksCanGive ?? string.Empty).Split(',').Select(o => int.TryParse(o, out int outline) ? outline : 0).Where(o => o > 0).ToList()
                    }).ToList()
                }
            };
            return fileWriter.WriteExportedKHSData(data, fileName);
        }

        /// <summary>
        /// Writes the CLM schedule's parts (date, part, school and person) as a workbook.
        /// </summary>
        private string ExportCLMScheduleAndParts(string fileName) => WriteCLMAssignmentsWorkbook(fileName, congregationData.CLMAssignmentsList);

        /// <summary>
        /// Writes the parts held before today into a workbook in the folder. The log names the file
        /// and the number of parts, or holds the error.
        /// </summary>
        private string ExportCLMScheduleHistory(string folder)
        {
            string fileName = Path.Combine(folder, congregationData.Congregation.Name + Properties.Settings.Default.ItemSeparator + congregationData.ProgramUI.CLMSchedule + Properties.Settings.Default.XlsxFileExtension);
            List<CLMAssignment> history = congregationData.CLMAssignmentsList.Where(a => a.Date.Date < DateTime.Today).ToList();
            string error = WriteCLMAssignmentsWorkbook(fileName, history);
            return string.IsNullOrEmpty(error) ? $"{fileName}: {history.Count}" : error;
        }

        private string WriteCLMAssignmentsWorkbook(string fileName, IEnumerable<CLMAssignment> assignments)
        {
            try
            {
                using XLWorkbook workbook = new XLWorkbook();
                IXLWorksheet sheet = workbook.Worksheets.Add(congregationData.ProgramUI.CLMSchedule.Length > 31 ? congregationData.ProgramUI.CLMSchedule.Substring(0, 31) : congregationData.ProgramUI.CLMSchedule);
                string[] header = { nameof(CLMAssignment.Date), nameof(CLMAssignment.PartType), nameof(CLMAssignment.School), nameof(CLMAssignment.PersonID), congregationData.ProgramUI.Persons };
                for (int column = 0; column < header.Length; column++)
                    sheet.Cell(1, column + 1).Value = header[column];
                int row = 2;
                foreach (CLMAssignment assignment in assignments.OrderBy(a => a.Date).ThenBy(a => a.PartType).ThenBy(a => a.School))
                {
                    sheet.Cell(row, 1).Value = assignment.Date.ToString(congregationData.Settings.ShortDateFormat);
                    sheet.Cell(row, 2).Value = assignment.PartType.ToString();
                    sheet.Cell(row, 3).Value = assignment.School;
                    sheet.Cell(row, 4).Value = assignment.PersonID;
                    sheet.Cell(row, 5).Value = congregationData.GetPersonLabel(assignment.PersonID, NameFormat.FullName, false);
                    row++;
                }
                workbook.SaveAs(fileName);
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
        /// Fills the congregation created for the file with the congregation record of a file that
        /// the congregation export wrote; the new congregation keeps its own ID.
        /// </summary>
        private string ImportCongregationFile(string fileName)
        {
            string congregationID = congregationData.Congregation.ID;
            Newtonsoft.Json.JsonConvert.PopulateObject(File.ReadAllText(fileName), congregationData.Congregation);
            congregationData.Congregation.ID = congregationID;
            congregationData.SetCongregation(congregationData.Congregation, false);
            return string.Empty;
        }
    }
}
