/*
 * Runs the congregation's Excel exports and the schedule, student and student-photo imports as
 * command handlers on the import/export view model. Each handler first asks for a file or folder
 * on the UI thread. It sets ProcessingImportExport while a HelperMethods or CongregationImporter
 * routine runs on a background task, clears it afterwards, and stores the returned string in
 * ImportLog. The export handlers treat a non-blank log as errors and offer a show-log window;
 * otherwise they offer to open the result. The schedule, student and photo handlers pass the log
 * and a label to HelperMethods.SaveOpenImportLog.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using MicroMvvm;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Task = System.Threading.Tasks.Task;


namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Exports persons to one workbook, and can write publisher-report and emergency-contact
        /// workbooks into the same folder. A non-empty personList limits the export to those
        /// persons; null or empty exports the whole congregation list.
        /// </summary>
        async private void _ExportPersonsCommand(List<Person> personList)
        {
            // If publisher reports are requested but the user has no access to publisher records,
            // the whole export stops here, including the persons workbook, and a request-access
            // message is shown.
            if (PersonsIncludePublisherReports && congregationData.UserAccess.PersonPublisherRecordsAccess == Enums.ViewAccessTypes.None)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    var personsPublisherRecordsAccessMessageBox = new MessageDialog(congregationData.ProgramUI.PersonsPublisherRecordsAccess, congregationData.ProgramUI.RequestAccess)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };
                    personsPublisherRecordsAccessMessageBox.ShowDialog();
                }));

                return;
            }

            // Copy the full list so the family-head filter below builds a new list and never
            // changes congregationData.PersonsList.
            var personsExportList = congregationData.PersonsList.ToList();

            // For example, a selection of 3 persons replaces the copied full list. A null or
            // 0-count list keeps all persons.
            if (personList != null && personList.Count > 0)
            {
                // This uses the caller's list itself. The family-head filter below still builds a
                // new list, so the caller's list is not changed by it.
                personsExportList = personList;
            }

            if (PersonsExportFamilyHeadsOnly)
            {
                // Only persons whose FamilyHead is true stay in the list. The count shown and used
                // in the file name below is taken after this filter.
                personsExportList = personsExportList.Where(p => p.FamilyHead == true).ToList();
            }

            // The "(0)" token in the confirmation text becomes the final count. For example, 12
            // family heads turns it into "12". Declining ends the command without any file dialog.
            var importMessageBox = new MessageDialog5(congregationData.ProgramUI.ExportPersonsMessage.Replace("(0)", personsExportList.Count.ToString()), congregationData.ProgramUI.AreYouSure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };

            if (importMessageBox.ShowDialog() == true)
            {
                // The suggested name is congregation name, Persons label and count, each followed
                // by a space. For example, 12 persons gives "Name Persons 12 " before the
                // extension is added.
                var saveFileDialog = new SaveFileDialog()
                {
                    FileName = congregationData.Congregation.Name + " " + congregationData.ProgramUI.Persons + " " + personsExportList.Count.ToString() + " ",
                    DefaultExt = Settings.ExcelXLSXDefaultExtension,
                    Filter = Settings.ExcelXLSXFileFilter
                };
                var result = saveFileDialog.ShowDialog();

                if (result == true)
                {
                    try
                    {
                        // This flag is cleared after both optional exports finish, not after the
                        // first one. An exception thrown inside the try skips the reset below, so
                        // the catch clears it.
                        ProcessingImportExport = true;

                        // ImportLog is replaced by the persons export result. The optional exports
                        // below append their own results to it.
                        ImportLog = await Task.Run(() => HelperMethods.ExportPersonsXLSX(congregationData, personsExportList, saveFileDialog, congregationData.ProgramUI.Persons));

                        if (PersonsIncludePublisherReports)
                        {
                            // The IDs are collected once so the report filter only checks
                            // membership in a plain list of IDs.
                            var personIds = personsExportList.Select(w => w.ID).ToList();
                            var directoryName = Path.GetDirectoryName(saveFileDialog.FileName);
                            // The reports file goes into the folder chosen for the persons file.
                            // Its name is built from the congregation name and the
                            // PublisherReports label, and it has no count.
                            var filePath = directoryName + Settings.BackSlash + congregationData.Congregation.Name + " " + congregationData.ProgramUI.PublisherReports + Settings.ExcelXLSXDefaultExtension;
                            var reportsList = congregationData.PublisherReportsList.Where(w => personIds.Contains(w.PersonID)).ToList();

                            // The log is saved before the await and then joined with the new
                            // result, with no separator between them.
                            var currentUserImportLog = ImportLog;

                            var result2 = await Task.Run(() => HelperMethods.ExportPersonReportsXLSX(congregationData, reportsList, filePath));
                            
                            ImportLog = currentUserImportLog + result2;
                        }

                        if (PersonsIncludeEmergencyContacts)
                        {
                            var directoryName = Path.GetDirectoryName(saveFileDialog.FileName);
                            var filePath = directoryName + Settings.BackSlash + congregationData.Congregation.Name + " " + congregationData.ProgramUI.EmergencyContacts + Settings.ExcelXLSXDefaultExtension;
                            // A contact is kept when its PersonID matches the ID of any exported
                            // person. Contacts of persons removed by the family-head filter are
                            // left out.
                            var emergencyContactsList = congregationData.EmergencyContactsList.Where(w => personsExportList.Any(p => p.ID == w.PersonID)).ToList();

                            var currentUserImportLog = ImportLog;

                            var result2 = await Task.Run(() => HelperMethods.ExportEmergencyContactsXLSX(congregationData, emergencyContactsList, filePath));

                            ImportLog = currentUserImportLog + result2;
                        }

                        // This line runs only when all requested exports returned without
                        // throwing.
                        ProcessingImportExport = false;

                        // Any non-blank text from the persons, reports or contacts export counts
                        // as errors. The success prompt appears only when all of them returned
                        // blank.
                        if (!string.IsNullOrWhiteSpace(ImportLog))
                        {
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                var importCompletedWIthErrorsMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.ExportCompletedWithErrors, congregationData.ProgramUI.ShowLog)
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this,
                                };
                                importCompletedWIthErrorsMessageBox.ShowDialog();
                            }));
                        }
                        else
                        {
                            var importMessageBox2 = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this,
                            };

                            if (importMessageBox2.ShowDialog() == true)
                            {
                                // This opens the folder, not the workbook, because up to three
                                // files may have been written there. UseShellExecute lets the
                                // shell open a folder path.
                                var process = new Process();
                                process.StartInfo.FileName = Path.GetDirectoryName(saveFileDialog.FileName);
                                process.StartInfo.UseShellExecute = true;
                                process.StartInfo.Verb = string.Empty;
                                try
                                {
                                    process.Start();
                                }
                                catch (Exception)
                                {
                                    // The export has already finished at this point. A failed
                                    // launch only shows a message and does not touch ImportLog.
                                    Application.Current.Dispatcher.Invoke((Action)(() =>
                                    {
                                        var cantOpenFileModalWindow = new MessageDialog3(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
                                        {
                                            Owner = Application.Current.MainWindow,
                                            DataContext = this,
                                        };
                                        cantOpenFileModalWindow.ShowDialog();
                                    }));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Clears the busy flag even when the exception came partway through the
                        // optional exports.
                        ProcessingImportExport = false;
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // The full exception text, including the stack trace, is shown as the
                            // second line of the window.
                            var exportModalWindow = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString())
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this,
                            };
                            exportModalWindow.ShowDialog();
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Imports a congregation JSON file chosen by the user. The resulting log is passed to
        /// SaveOpenImportLog, labelled with the Maintenance and CategoriesAndTasks texts.
        /// </summary>
        async private void _ImportScheduleCommand()
        {
            // A using declaration disposes at the end of the method, after the await, so the
            // operation spans the whole import.
            using var diagnosticOperation = DiagnosticLogHelper.BeginOperation("Schedule Import");

            var openFileDialog = new OpenFileDialog()
            {
                Filter = Settings.JsonFileFilter
            };

            if (openFileDialog.ShowDialog() == true)
            {
                ProcessingImportExport = true;

                // The import runs on a background task so the window stays responsive while
                // ProcessingImportExport is set.
                ImportLog = await Task.Run(() => CongregationImporter.ImportCongregationJson(congregationData, openFileDialog.FileName));

                ProcessingImportExport = false;

                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.CategoriesAndTasks);
            }
        }

        /// <summary>
        /// Exports territory addresses to a workbook, optionally in a chosen address language, then
        /// reports errors or offers to open the file.
        /// </summary>
        async private void _ExportCongregationsAddressCommand()
        {
            var saveFileDialog = new SaveFileDialog()
            {
                FileName = congregationData.Congregation.Name + " " + congregationData.CongregationLanguageUI.TerritoryAddresses,
                DefaultExt = Settings.ExcelXLSXDefaultExtension,
                Filter = Settings.ExcelXLSXFileFilter
            };
            var result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                // When the language choice is not shown, -1 is passed instead of
                // SelectedExportAddressLanguageID.
                var addressLanguageID = ShowExportAddressLanguage ? SelectedExportAddressLanguageID : -1;

                ProcessingImportExport = true;

                // The TerritoryAddresses label comes from the congregation-language UI texts, as
                // does the file name above, not from the program UI texts.
                ImportLog = await Task.Run(() => HelperMethods.ExportAddressesXLSX(congregationData, saveFileDialog, congregationData.CongregationLanguageUI.TerritoryAddresses, addressLanguageID));

                ProcessingImportExport = false;

                // A non-blank returned log means errors. The error window is shown instead of the
                // open-file prompt.
                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        var importCompletedWIthErrorsMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.ExportCompletedWithErrors, congregationData.ProgramUI.ShowLog)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this,
                        };
                        importCompletedWIthErrorsMessageBox.ShowDialog();
                    }));
                }
                else
                {
                    var importMessageBox = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };

                    if (importMessageBox.ShowDialog() == true)
                    {
                        var process = new Process();
                        // Unlike the persons export, this opens the saved workbook itself, since
                        // only one file is written.
                        process.StartInfo.FileName = saveFileDialog.FileName;
                        process.StartInfo.Verb = string.Empty;
                        try
                        {
                            process.Start();
                        }
                        catch (Exception)
                        {
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                var cantOpenFileModalWindow = new MessageDialog3(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this,
                                };
                                cantOpenFileModalWindow.ShowDialog();
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports territories to one workbook, using the same flow as the address export but with
        /// no language choice.
        /// </summary>
        async private void _ExportTerritoriesCommand()
        {
            var saveFileDialog = new SaveFileDialog()
            {
                FileName = congregationData.Congregation.Name + " " + congregationData.CongregationLanguageUI.Territories,
                DefaultExt = Settings.ExcelXLSXDefaultExtension,
                Filter = Settings.ExcelXLSXFileFilter
            };
            var result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                ProcessingImportExport = true;

                // ExportTerritoriesXLSX receives the dialog and reads the chosen path from it.
                ImportLog = await Task.Run(() => HelperMethods.ExportTerritoriesXLSX(congregationData, saveFileDialog));

                ProcessingImportExport = false;

                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        var importCompletedWIthErrorsMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.ExportCompletedWithErrors, congregationData.ProgramUI.ShowLog)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this,
                        };
                        importCompletedWIthErrorsMessageBox.ShowDialog();
                    }));
                }
                else
                {
                    var importMessageBox = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };

                    // Only an affirmative answer launches the file. Any other answer leaves the
                    // export done with nothing opened.
                    if (importMessageBox.ShowDialog() == true)
                    {
                        var process = new Process();
                        process.StartInfo.FileName = saveFileDialog.FileName;
                        process.StartInfo.Verb = string.Empty;
                        try
                        {
                            process.Start();
                        }
                        catch (Exception)
                        {
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                var cantOpenFileModalWindow = new MessageDialog3(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this,
                                };
                                cantOpenFileModalWindow.ShowDialog();
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports neighbor congregations to a workbook whose suggested name starts with the
        /// current date.
        /// </summary>
        async private void _ExportNeighborCongregationsCommand()
        {
            var saveFileDialog = new SaveFileDialog()
            {
                FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + Settings.SPACECHAR + congregationData.Congregation.Name + Settings.SPACECHAR + congregationData.ProgramUI.NeighborCongregations,
                DefaultExt = Settings.ExcelXLSXDefaultExtension,
                Filter = Settings.ExcelXLSXFileFilter
            };

            var result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                ProcessingImportExport = true;

                // ExportNeighborCongregationsXLSX receives the dialog and reads the chosen path
                // from it.
                ImportLog = await Task.Run(() => HelperMethods.ExportNeighborCongregationsXLSX(congregationData, saveFileDialog));

                ProcessingImportExport = false;

                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        var importCompletedWIthErrorsMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.ExportCompletedWithErrors, congregationData.ProgramUI.ShowLog)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this,
                        };
                        importCompletedWIthErrorsMessageBox.ShowDialog();
                    }));
                }
                else
                {
                    var importMessageBox = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };

                    if (importMessageBox.ShowDialog() == true)
                    {
                        var process = new Process();
                        process.StartInfo.FileName = saveFileDialog.FileName;
                        process.StartInfo.Verb = string.Empty;
                        try
                        {
                            process.Start();
                        }
                        catch (Exception)
                        {
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                var cantOpenFileModalWindow = new MessageDialog3(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this,
                                };
                                cantOpenFileModalWindow.ShowDialog();
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks an existing xlsx file with an open dialog, not a save dialog, and passes it to
        /// ExportStudents. The log is saved and opened under the Maintenance and Assignments label.
        /// </summary>
        async private void _ExportStudentsCommand()
        {
            using var diagnosticOperation = DiagnosticLogHelper.BeginOperation("Students Export");

            var openFileDialog = new OpenFileDialog()
            {
                Filter = Settings.ExcelXLSXFileFilter
            };

            if (openFileDialog.ShowDialog() == true)
            {
                ProcessingImportExport = true;

                // ExportStudents receives the open dialog itself, and the file it reads comes from
                // that dialog.
                ImportLog = await Task.Run(() => HelperMethods.ExportStudents(congregationData, openFileDialog));

                ProcessingImportExport = false;

                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Assignments);
            }
        }

        /// <summary>
        /// Imports student photos from a folder chosen with the folder picker. The log is labelled
        /// with the Reports text.
        /// </summary>
        async private void _ImportStudentsPhotosCommand()
        {
            using var diagnosticOperation = DiagnosticLogHelper.BeginOperation("Students Photos Import");

            var openFileDialog = new CommonOpenFileDialog()
            {
                IsFolderPicker = true
            };

            // Only an Ok result starts the import. Cancelling leaves ProcessingImportExport and
            // ImportLog as they were.
            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                ProcessingImportExport = true;

                // ImportStudentsPhotos receives the dialog and reads the chosen folder from it.
                ImportLog = await Task.Run(() => HelperMethods.ImportStudentsPhotos(congregationData, openFileDialog));

                ProcessingImportExport = false;

                // The log is handed to SaveOpenImportLog, which decides how to save and open it.
                HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.Reports);
            }
        }
    }
}
