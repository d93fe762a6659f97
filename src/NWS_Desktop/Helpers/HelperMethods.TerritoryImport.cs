using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// Imports territory assignments from a CSV written by the program's own territory
        /// assignment export.
        /// </summary>
        public static string ImportAssignmentsFromNWS(string fileName, CongregationDataViewModel data) => DataImporterCSV.ImportTerritoryAssignmentsFromCSV(fileName, data);

        /// <summary>
        /// Writes the public speakers of the given congregations through the chosen template,
        /// as a PDF. False when the list is empty or the export fails.
        /// </summary>
        public static bool AttachPSOArrangements(CongregationDataViewModel data, string fileName, IEnumerable<PublicSpeakerCongregation> congregations, TemplateFile template) =>
            new PublicSpeakerDocumentExporter(data).ExportSpeakerSchedule(congregations.ToList(), false, (NameFormat)data.Settings.SelectedNameFormatIndex, template.FilePath, fileName, ExportFormat.Pdf);
    }
}
