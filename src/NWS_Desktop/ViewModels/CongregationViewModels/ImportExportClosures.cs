using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// The state the export commands of ImportExportViewModel.ParticipantsAndTalksExport.cs share with the work they run off the UI thread
    /// and with their message dialogs; each hands on to the view model's own method for the job.
    /// </summary>
    public partial class ImportExportViewModel
    {
        private sealed class KhsExportClosure
        {
            public ImportExportViewModel ViewModel;
            public List<Person> Persons;
            public Microsoft.Win32.SaveFileDialog SaveDialog;

            public string ExportKhsCongregation() => ViewModel.ExportCongregationForKhs(SaveDialog.FileName);

            public void ShowCannotOpenError() => ViewModel.ShowCannotOpenFileWarningForExport();
        }

        private sealed class ErrorLogClosure
        {
            public KhsExportClosure KhsExport;
            public string Log;

            public void ShowErrorMessage()
            {
                new TwoLineMessageWindow(KhsExport.ViewModel.congregationData.ProgramUI.Error, Log) { Owner = Application.Current.MainWindow, DataContext = KhsExport.ViewModel }.ShowDialog();
            }
        }

        /// <summary>
        /// The congregation's file for the circuit overseer. IncludeAll is the export with a PIN.
        /// </summary>
        private sealed class CircuitArchiveClosure
        {
            public ImportExportViewModel ViewModel;
            public bool IncludeAll;
            public string ArchiveLabel;
            public Microsoft.Win32.SaveFileDialog SaveDialog;

            public string ExportArchive() => ViewModel.ExportForCircuitOverseerGeneral(SaveDialog.FileName, IncludeAll);

            public void ShowErrorLog() => ViewModel.ShowImportLogErrorFromExport();

            public void ShowOpenError() => ViewModel.ShowCannotOpenFileWarningForExport();
        }

        /// <summary>
        /// A click on the PIN dialog's cancel button closes it as cancelled.
        /// </summary>
        private sealed class DialogCancelHandler
        {
            public PinMessageWindow Dialog;

            public void HandleCancelClick(object sender, RoutedEventArgs e)
            {
                if (e.OriginalSource is Button { IsCancel: true })
                    Dialog.DialogResult = false;
            }
        }

        /// <summary>
        /// Writes the public speakers of the congregation into the chosen folder.
        /// </summary>
        private sealed class SpeakerImportContext
        {
            public ImportExportViewModel ViewModel;
            public PublicSpeakerCongregation Speaker;
            public CommonOpenFileDialog FolderDialog;

            public string ImportSpeakers() => ViewModel.ExportCSVForZoomDecksSpeakers(Path.Combine(FolderDialog.FileName, Speaker.Name + ".csv"), Speaker);

            public void ShowErrorDialog() => ViewModel.ShowImportLogErrorFromExport();

            public void ShowCannotOpenFileDialog() => ViewModel.ShowCannotOpenFileWarningForSave();
        }
    }
}
