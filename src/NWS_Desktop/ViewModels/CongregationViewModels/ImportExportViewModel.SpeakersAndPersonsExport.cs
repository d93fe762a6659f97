using Ionic.Zip;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// The members the person, public speaker, schedule, maintenance and workbook export commands
    /// call.
    /// </summary>
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// The layout of the person address export: index 0 writes names and addresses, index 1
        /// names and coordinates.
        /// </summary>
        public bool[] ExportAddressType { get; } = { true, false };

        /// <summary>
        /// The address language can be chosen when the congregation keeps a language on its
        /// addresses.
        /// </summary>
        public bool ShowExportAddressLanguage => congregationData.CongregationTerritory.EnableAddressLanguageNWScheduler;

        /// <summary>
        /// The language of the addresses to export; -1 exports every language.
        /// </summary>
        public int SelectedExportAddressLanguageID { get; set; } = -1;

        /// <summary>
        /// The data the weekend schedule export reads.
        /// </summary>
        private CongregationDataViewModel CongregationsWrapper => congregationData;

        /// <summary>
        /// Weekend assignments are kept by the Saturday of their week.
        /// </summary>
        private static DateTime SaturdayDateToIncludeCalculation(DateTime date) => HelperMethods.GetSaturdayOfWeek(date);

        /// <summary>
        /// Writes the persons for the Kingdom Hall Scheduler into the export folder.
        /// </summary>
        private string WritePersonsToFolder(object congregation, List<Person> persons, string folderPath) => ExportPersonsToPath(folderPath, persons);

        /// <summary>
        /// Writes the given persons, speakers or not, as this congregation's away speakers in the
        /// public speaker file that NW Scheduler reads.
        /// </summary>
        private async void sPublicSpeakerswithNonSpeakers(List<Person> persons)
        {
            PublicSpeakerCongregation congregation = congregationData.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == congregationData.Congregation.ID);
            string fileName = Path.ChangeExtension(congregationData.PublicSpeakerFileDestination(congregationData.PublicSpeakersFilepathReport, congregationData.PublicSpeakersFilenameReport, congregationData.Congregation.Name), ".nws");
            if (await congregationData.HasOverwrittenFile(a => SavePublicSpeakersCopy(a, persons, congregation), fileName, ".nws", congregationData.ProgramUI.ExportPublicSpeakers, 43))
                congregationData.PublicSpeakersFilepathReport = Path.GetDirectoryName(fileName);
        }

        /// <summary>
        /// Writes the weekend schedule with its public talks and assignments as CSV, named after the
        /// chosen congregation.
        /// </summary>
        private async void sPublicTalkSchedule(PublicSpeakerCongregation congregation)
        {
            string fileName = congregationData.PublicSpeakerFileDestination(congregationData.PublicSpeakersFilepathReport, string.Empty, (congregation?.Name ?? congregationData.Congregation.Name) + " " + congregationData.ProgramUI.PublicTalkSchedule);
            await congregationData.HasOverwrittenFile(ExportSchedulingAndAssignmentHistory, fileName, ".csv", congregationData.ProgramUI.ExportCSV, 43);
        }

        /// <summary>
        /// Writes the maintenance categories and tasks for NW Scheduler as its import reads them: the
        /// CSV export's two files, named by the import's constants, in a zip under the backup password.
        /// </summary>
        private string ExportMaintenanceCategoriesAndTasksToNWSchedulerFile(string filePath)
        {
            try
            {
                fileWriter.ClearTempFolder(true);
                string message = ExportMaintenanceCategoriesAndTasksToCSVExecute(ProgramConstants.TEMP_FOLDER, ProgramConstants.EXPORT_MAINTENANCE_CATEGORIES_FILENAME, ProgramConstants.EXPORT_MAINTENANCE_TASKS_FILENAME);
                if (!string.IsNullOrEmpty(message))
                    return message;
                using ZipFile zip = new ZipFile { Password = EncryptionHelper.Sha256Hex(congregationData.Config.ZIP_KEY), Encryption = EncryptionAlgorithm.WinZipAes256 };
                zip.AddDirectory(ProgramConstants.TEMP_FOLDER);
                zip.Save(filePath);
                return string.Empty;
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

        private string ExportMaintenanceAssignmentsToNWSchedulerFile(string filePath) => WriteMaintenanceAssignmentsToCSV(filePath, string.Empty);
    }
}
