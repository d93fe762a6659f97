using System;
using System.Collections.ObjectModel;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// The state the import and export commands of the other pieces share: the program data they
    /// read and write, the log of the last run, the busy flag and the user's selections.
    /// </summary>
    public partial class ImportExportViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel congregationData;
        private readonly FileWriter fileWriter;
        private readonly FieldServiceReportViewModel congregationFieldServiceReportViewModel;
        private string importLog = string.Empty;
        private bool processingImportExport;
        private Territory selectedTerritory;
        private PublicSpeakerCongregation selectedPublicSpeakerCongregation;
        private FieldServiceGroup selectedFieldServiceGroup;

        internal ImportExportViewModel(CongregationDataViewModel nwsDataObject, FieldServiceReportViewModel congregationFieldServiceReportViewModel)
        {
            congregationData = nwsDataObject;
            fileWriter = new FileWriter(nwsDataObject);
            this.congregationFieldServiceReportViewModel = congregationFieldServiceReportViewModel;
        }

        /// <summary>
        /// The log of the last import or export, shown to the user and saved with the import logs.
        /// </summary>
        public string ImportLog
        {
            get => importLog;
            set { if (importLog != value) { importLog = value; RaisePropertyChanged(nameof(ImportLog)); } }
        }

        /// <summary>
        /// True while an import or export runs; the commands stay disabled meanwhile.
        /// </summary>
        public bool ProcessingImportExport
        {
            get => processingImportExport;
            set { if (processingImportExport != value) { processingImportExport = value; RaisePropertyChanged(nameof(ProcessingImportExport)); } }
        }

        public Territory SelectedTerritory
        {
            get => selectedTerritory;
            set { if (selectedTerritory != value) { selectedTerritory = value; RaisePropertyChanged(nameof(SelectedTerritory)); } }
        }

        public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
        {
            get => selectedPublicSpeakerCongregation;
            set { if (selectedPublicSpeakerCongregation != value) { selectedPublicSpeakerCongregation = value; RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation)); } }
        }

        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get => selectedFieldServiceGroup;
            set { if (selectedFieldServiceGroup != value) { selectedFieldServiceGroup = value; RaisePropertyChanged(nameof(SelectedFieldServiceGroup)); } }
        }

        public ObservableCollection<string> SelectedImportKHSDataTypes { get; } = new ObservableCollection<string>();
        public string SelectedKHSDataFileName { get; set; } = string.Empty;
        public string SelectedDeckhandPersonsDataFileName { get; set; } = string.Empty;
        public string SelectedDeckhandReportsDataFileName { get; set; } = string.Empty;
        public string SelectedDateFormat { get; set; } = string.Empty;
        public DateTime? SelectedDateTime { get; set; }
        public bool PersonsExportFamilyHeadsOnly { get; set; }
        public bool PersonsIncludePublisherReports { get; set; }
        public bool PersonsIncludeEmergencyContacts { get; set; }
        public bool ImportPersonInformation { get; set; } = true;
        public bool ImportPersonSpiritual { get; set; } = true;
        public bool ImportPersonAssign { get; set; } = true;
    }
}
