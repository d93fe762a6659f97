using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Reads the Life and Ministry Meeting schedule of a CLM Explorer export.
    /// </summary>
    internal static class ImportStudentAssignmentScheduleClassCLMExplorer
    {
        /// <summary>
        /// Asks for the export folder and imports its schedule into the current congregation through
        /// DataImporterCLMExplorer, reading the week dates with the format given (else the short date
        /// format); the import log is saved and opened. Returns the export as one month stamped with
        /// the time its files were written, or none when no folder is chosen.
        /// </summary>
        public static List<Theocraticmonth> im2018(string dateFormat)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog { IsFolderPicker = true };
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                return new List<Theocraticmonth>();

            CongregationDataViewModel data = CurrentAppViewModel.Instance.CurrentUser;
            string log = DataImporterCLMExplorer.ImportFromCLMExplorer(data, dialog.FileName, DataImportMode.Schedule, string.IsNullOrEmpty(dateFormat) ? data.Settings.ShortDateFormat : dateFormat);
            HelperMethods.SaveOpenImportLog(data, log, nameof(ImportStudentAssignmentScheduleClassCLMExplorer));
            return new List<Theocraticmonth> { new Theocraticmonth { LastModifiedTime = Directory.GetFiles(dialog.FileName).Select(File.GetLastWriteTime).DefaultIfEmpty(DateTime.Now).Max() } };
        }
    }
}
