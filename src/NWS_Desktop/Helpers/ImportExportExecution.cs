using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// The person imports of other programs' files the import/export screen runs; each hands on to
    /// the program's importer of that file and returns its log.
    /// </summary>
    internal static class ImportExportExecution
    {
        /// <summary>
        /// Reads the persons of a Deckhand persons file into the congregation.
        /// </summary>
        public static string ImportPersonsFromDeckhand(Congregation congregation, string fileName, CongregationDataViewModel data)
        {
            return PersonImporter.BuildImportReport(data, fileName, string.Empty, DataImportMode.NWS_Database, data.Settings.ShortDateFormat);
        }

        /// <summary>
        /// Reads the persons of a Hourglass workbook into the congregation.
        /// </summary>
        public static string ImportPersonsFromExcelHourglass(string fileName, Congregation congregation, CongregationDataViewModel data)
        {
            return DataImporterHourglass.ImportFromHourglass(DataScopes.Persons, data, fileName);
        }
    }
}
