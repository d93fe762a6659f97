using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// The members the export commands of the other pieces call: the circuit overseer and
    /// congregation file exports, the cells of the persons CSV and the Zoom Decks files.
    /// </summary>
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Import and export are shown to a user who may edit the congregation's administration,
        /// so an import that unlocks all access shows them.
        /// </summary>
        public Visibility ImportExportVisibility => congregationData.UserAccess?.CongregationAdministration == ViewAccessTypes.Edit ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The territory screen's exports of the territory chosen there (its command parameter): the
        /// territory's addresses, to any file or to a CSV file. Like the screen's address exports, they are
        /// closed while the program is Expired and to a user who may not edit territories.
        /// </summary>
        public ICommand ExportSelectedTerritory => new RelayCommand<Territory>(Export_Territory, CanExportTerritory);

        public ICommand ExportAddresses => new RelayCommand<Territory>(ExportTerritoryAddresses, CanExportTerritory);

        private bool CanExportTerritory(Territory territory) => territory != null && congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;

        private void ExportForCircuitOverseerCircuitAssistantCommandAction() => RunExportWithFlag(false);

        private void ExportForCircuitOverseerCircuitManagerCommandAction() => RunExportWithFlag(true);

        /// <summary>
        /// The circuit overseer's file is the congregation's encrypted backup marked as exported
        /// for the CO. The flag only chose the folder the picker started in.
        /// </summary>
        private string ExportForCircuitOverseerGeneral(string filePath, bool exportWithPin) => ExportEncryptedBackup(filePath);

        /// <summary>
        /// The congregation file for the Kingdom Hall committee is the persons transfer file of every
        /// person, with the reports and emergency contacts the options include.
        /// </summary>
        private string ExportCongregationToNWSConCommand(string filePath) => WriteNWSchedulerFile(filePath, congregationData.PersonsList.ToList());

        /// <summary>
        /// The persons an export of the persons chooser writes: those picked, or with none picked
        /// the persons the screen lists.
        /// </summary>
        private List<Person> PickedOrListedPersons(List<Person> picked) => picked?.Count > 0 ? picked : congregationData.PersonsList;

        /// <summary>
        /// Gives every person a publisher report for each month of the record-keeping range that
        /// lacks one, so the exported data holds a cell for every month.
        /// </summary>
        private void LoadMonthDynamicCELLS(IEnumerable<Person> persons, int serviceYearStartMonth)
        {
            foreach (var xPerson in persons.ToList())
            {
                congregationData.AddMissingPublisherReportMonths(xPerson);
            }
        }

        private string ExportPersonsMiscToCsvReturnDataGender(Gender gender) => ExportPersonsMiscToCsvReturnDataOnlyTrueValue(gender == Gender.Male, congregationData.ProgramUI.Miscellaneous_Male);

        private static string ExportPersonsMiscToCsvReturnDataOnlyTrueValue(bool value, string caption) => value ? caption : string.Empty;

        /// <summary>
        /// Adds the trimmed entries of a list kept as one text, separated by semicolons, to the
        /// values; true when there is any.
        /// </summary>
        private static bool CSVExportFromList(string list, List<string> values)
        {
            values.AddRange(list.Split(ProgramConstants.L_CHR_SEM).Select(a => a.Trim()).Where(a => a.Length > 0));
            return values.Count > 0;
        }

        /// <summary>
        /// Writes the maintenance categories and tasks files into the folder, creating it.
        /// </summary>
        private string ExportForZoomDecksMaintenance(string folder, string categoriesFile, string tasksFile)
        {
            Directory.CreateDirectory(folder);
            return ExportMaintenanceCategoriesAndTasksToCSVExecute(folder + Path.DirectorySeparatorChar, categoriesFile, tasksFile);
        }

        /// <summary>
        /// Writes the congregation's public speakers: for the own congregation its persons who give
        /// talks away, for a neighbour congregation the public speakers filed under it.
        /// </summary>
        private string ExportCSVForZoomDecksSpeakers(string fileName, PublicSpeakerCongregation congregation)
        {
            var xSpeakers = congregation.ID == congregationData.Congregation.ID ? congregationData.PersonsListHere.Where(a => a.UseForPublicTalksAway) : congregationData.PublicSpeakersList.Where(a => a.CongregationID == congregation.ID);
            return WritePublicSpeakersCsv(fileName, xSpeakers.OrderBy(a => a.LastName).ToList(), congregation);
        }
    }
}
