using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// The state of one KHS congregation import (ImportCongregationData): the KHS data file
        /// (LookupKey) and the data types chosen.
        /// </summary>
        private sealed class ImportAssignmentsContext
        {
            public ImportExportViewModel ViewModel;
            public string LookupKey;
            public List<ImportDataType> DataTypes;
            public string CongregationName;

            /// <summary>
            /// Reads the congregation's name from the KHS congregation export (JSON, as the program's
            /// KHS reader reads it); not found when the file is missing or is no such export.
            /// </summary>
            internal (bool, string) LookupCongregation()
            {
                if (!File.Exists(LookupKey))
                    return (false, null);
                try
                {
                    return (true, JsonConvert.DeserializeObject<CongregationInfo2>(File.ReadAllText(LookupKey))?.name);
                }
                catch (JsonException)
                {
                    return (false, null);
                }
            }

            /// <summary>Empties the congregation's data before the imported congregation takes its place.</summary>
            internal Task RefreshProgram() => ViewModel.ClearAllTables();

            /// <summary>Imports the chosen data types from the KHS data file, as the KHS import does, into one log.</summary>
            internal string BuildAssignmentsExport() => ViewModel.ImportKhsDataTypes(LookupKey, DataTypes);

            /// <summary>The KHS data file could not be read.</summary>
            internal void ShowError() => ViewModel.ShowCannotOpenFile(LookupKey);
        }

        /// <summary>The month a congregation report is looked for.</summary>
        private sealed class ReportDateClosure
        {
            public DateTime ReportDate;

            internal bool MatchesReportDate(CongregationFieldServiceReport report) => report.Date.Year == ReportDate.Year && report.Date.Month == ReportDate.Month;
        }

        /// <summary>
        /// An old congregation report kept after a congregation import. The program keeps no
        /// separate archive: the report stays in the congregation's data, which is saved.
        /// </summary>
        private sealed class FieldServiceReportClosure
        {
            public ImportAssignmentsContext Context;
            public CongregationFieldServiceReport Report;

            internal Task SaveReport() => Context.ViewModel.congregationData.UpdateRepository(CommonDataSetTypes.PublisherReports);
        }
    }
}
