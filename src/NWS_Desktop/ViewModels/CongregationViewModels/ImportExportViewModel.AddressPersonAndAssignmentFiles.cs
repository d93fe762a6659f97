/*
 * Button handlers for moving congregation data in and out through CSV files, plus a PDF export of
 * public speaker arrangements. The import handlers confirm with dialogs, pick a file, run the
 * import on a worker thread, and then save and offer the resulting log. Most export handlers share
 * one pattern: pick a target file, run a writer on a worker thread, and treat a non-blank returned
 * string as error text. A blank string leads to a success dialog that can open the result through
 * the shell. ProcessingImportExport is set true around each worker run and reset afterwards, and
 * ImportLog holds both import logs and export error text.
 */
using Google.Cloud.Firestore;
using ImageResizer;
using Microsoft.Win32;
using MicroMvvm;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using NWS_Desktop.Views;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;
using Image = System.Drawing.Image;
using MemoryStream = System.IO.MemoryStream;


namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        private async void btnImportTerritoryAddresses_Click(object sender, RoutedEventArgs e)
        {
            // The trace scope is declared with using var, so it stays open across the await below
            // and closes only when the handler returns, on every path.
            using var territoryAddressImportTrace = DiagnosticLogHelper.BeginOperation("territory-address-import");

            try
            {
                // Confirmation is only asked when a territory is selected, because that import
                // targets an existing territory. The description shown comes from
                // GetTerritoryCodeAndName with 0 as its first argument.
                if (SelectedTerritory != null)
                {
                    // ShowDialog returns a nullable bool, so both false and null count as
                    // declining and end the handler before any file is chosen.
                    if (new MessageDialog4(congregationData.ProgramUI.ImportTerritoryAddressesMessage1 +
                            Environment.NewLine + congregationData.ProgramUI.Territory + ": " +
                            congregationData.GetTerritoryCodeAndName(0, SelectedTerritory) + Environment.NewLine + Environment.NewLine +
                            congregationData.ProgramUI.ImportTerritoryAddressesMessage2, congregationData.ProgramUI.AreYouSure, string.Empty)
                        { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
                    {
                        return;
                    }
                }

                // The filter restricts the dialog to .csv files. Closing the dialog without a file
                // skips the import, and control then falls through to clearing SelectedTerritory.
                OpenFileDialog dlg = new OpenFileDialog() { Filter = ".csv|*.csv" };
                if (dlg.ShowDialog() == true)
                {
                    ProcessingImportExport = true;
                    // The records are read on the calling thread, before the size check, so the
                    // count below is the number of parsed records rather than raw lines.
                    var records = HelperMethods.GetCSVRecords(dlg.FileName);
                    // The limit is strict: 5000 records import without this prompt, while 5001
                    // triggers the extra confirmation.
                    if (records.Count > 5000)
                    {
                        var message = new MessageDialog7(
                            congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage1,
                            congregationData.ProgramUI.ImportTerritoryAddressesTooManyMessage2,
                            congregationData.ProgramUI.AreYouAbsolutelySure, string.Empty, string.Empty, true)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog() == true;
                        // The busy flag was already set to true above, so it must be reset here
                        // before returning. Otherwise it would stay true after a declined import.
                        if (!message)
                        {
                            ProcessingImportExport = false;
                            return;
                        }
                    }
                    // SelectedTerritory is passed as it stands, including null when no territory
                    // was selected. The returned log text becomes ImportLog.
                    ImportLog = await Task.Run(() => TerritoryImporter.ImportTerritoryAddresses(records, congregationData, SelectedTerritory));
                    ProcessingImportExport = false;
                    // Bindings to these two properties are notified only after the worker has
                    // finished.
                    RaisePropertyChanged("BackstageVisibility");
                    RaisePropertyChanged("DataEntry");
                    // The caption for the saved log joins the TerritoryAddresses and
                    // FromOnlineTerritoryManager texts with a colon and a space.
                    HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.TerritoryAddresses + ": " + congregationData.ProgramUI.FromOnlineTerritoryManager);

                }
            }
            catch (Exception ex)
            {
                // The flag is reset here too, so a failure while reading or importing does not
                // leave it set.
                ProcessingImportExport = false;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // ex.ToString() includes the exception type, message and stack trace, not
                        // just the message.
                        TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.Error,
                            ex.ToString())
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        errorMessageBox.ShowDialog();
                    }));
            }

            // This runs after a finished import, after the file dialog is cancelled and after a
            // caught exception. It does not run when either confirmation is declined, because
            // those paths return early.
            SelectedTerritory = null;

        }

        /// <summary>
        /// Imports persons from a CSV chosen after the ApplyDialog is accepted. Cancelling either
        /// dialog leaves everything unchanged. Any exception ends in a dialog showing the full
        /// exception text.
        /// </summary>
        private async void btnImportPersons_Click(object sender, RoutedEventArgs e)
        {
            // As with the territory import, the trace scope closes only when the handler returns,
            // after the awaited import.
            using var personImportTrace = DiagnosticLogHelper.BeginOperation("person-import");

            try
            {
                // The dialog gets this view model as DataContext, so it binds directly to its
                // properties.
                if (new ApplyDialog()
                { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                {
                    OpenFileDialog dlg = new OpenFileDialog() { Filter = ".csv|*.csv" };
                    if (dlg.ShowDialog() == true)
                    {
                        ProcessingImportExport = true;
                        // The import reads the file on a worker thread. The returned log is then saved
                        // and offered to the user with the ImportPersons caption.
                        ImportLog = await (Task.Run(() => ImportCsvPersons(dlg.FileName)));
                        // This reset is reached only on success. The catch block below resets the
                        // flag when the import throws.
                        ProcessingImportExport = false;
                        HelperMethods.SaveOpenImportLog(congregationData, ImportLog, congregationData.ProgramUI.ImportPersons);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessingImportExport = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ExceptionMessage(ex);
                });
            }
        }

        private async void btnExportData_Click(object sender, RoutedEventArgs e)
        {
            // The default name joins the congregation name, the Maintenance text and the
            // Assignments text, with SPACECHAR between each part.
            SaveFileDialog dlg = new SaveFileDialog()
            {
                FileName = congregationData.Congregation.Name + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Assignments
            };
            // DefaultExt is appended when the user types a name without an extension. The filter
            // limits the listed files to .csv.
            dlg.DefaultExt = ".csv";
            dlg.Filter = ".csv|*.csv";

            if (dlg.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                // The writer's return value is stored in ImportLog, and here it is read as error
                // text. The second argument is an empty string.
                ImportLog = await (Task.Run(() => WriteMaintenanceAssignmentsToCSV(dlg.FileName, string.Empty)));
                ProcessingImportExport = false;

                // Null, empty and whitespace-only results all count as success.
                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.Error,
                                 ImportLog)
                             {
                                 Owner = Application.Current.MainWindow,
                                 DataContext = this
                             };
                             errorMessageBox.ShowDialog();
                         }));
                }
                else
                {
                    MessageDialog4 successMessageBox = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully,
                        congregationData.ProgramUI.OpenNow, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    if (successMessageBox.ShowDialog() == true)
                    {
                        Process prc = new Process();
                        // Unlike the other exports, this one opens the folder that contains the
                        // saved file, not the file itself. With UseShellExecute set, the shell
                        // opens the folder.
                        prc.StartInfo.FileName = System.IO.Path.GetDirectoryName(dlg.FileName);
                        prc.StartInfo.UseShellExecute = true;
                        prc.StartInfo.Verb = string.Empty;
                        try
                        {
                            // A failure to start the process is shown with the exception message
                            // as the title and the full exception text as the body.
                            prc.Start();
                        }
                        catch (Exception exa)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(exa.Message, exa.ToString())
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this
                                };
                                errorMessageBox.ShowDialog();
                            }));
                        }
                    }
                }
            }
        }

        private async void btnExportPersonLocationData_Click(object sender, RoutedEventArgs e)
        {
            // The list is a copy, so filtering it below leaves congregationData.PersonsList
            // untouched.
            List<Person> PersonsList = PersonsList = congregationData.PersonsList.ToList();


            // With the family-heads option set, only persons whose FamilyHead is exactly true are
            // kept. A null value counts as not a head.
            if (PersonsExportFamilyHeadsOnly)
            {
                PersonsList = PersonsList.Where(a => a.FamilyHead == true).ToList();
            }

            // The file name carries the number of persons actually exported, counted after
            // filtering. It also has today's date in the configured short format with every '/'
            // replaced by '-', because '/' cannot appear in a Windows file name; a format like
            // dd/MM/yyyy yields dd-MM-yyyy.
            string filename = congregationData.Congregation.Name + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.PersonLocationData + congregationData.ProgramUI.SPACECHAR + PersonsList.Count.ToString() + congregationData.ProgramUI.SPACECHAR + DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-');

            SaveFileDialog dlg = new SaveFileDialog()
            {
                FileName = filename
            };

            dlg.DefaultExt = ".csv";
            dlg.Filter = ".csv|*.csv";

            if (dlg.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                // The export writes the persons kept above to the chosen file.
                ImportLog = await (Task.Run(() => WriteAddressListCsv(dlg.FileName, PersonsList)));
                ProcessingImportExport = false;

                // As with the maintenance export, a non-blank result from the writer is error text
                // and is shown instead of the success dialog.
                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.Error,
                                ImportLog)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            errorMessageBox.ShowDialog();
                        }));
                }
                else
                {
                    MessageDialog4 successMessageBox = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully,
                        congregationData.ProgramUI.OpenNow, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    if (successMessageBox.ShowDialog() == true)
                    {
                        Process prc = new Process();
                        // Here the saved file itself is passed to Process.Start, so opening it
                        // depends on how the system handles that file type.
                        prc.StartInfo.FileName = dlg.FileName;
                        prc.StartInfo.Verb = string.Empty;
                        try
                        {
                            prc.Start();
                        }
                        catch (Exception exa)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(exa.Message, exa.ToString())
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this
                                };
                                errorMessageBox.ShowDialog();
                            }));
                        }
                    }
                }
            }
        }

        private async void btnExportTerritoryAssignments_Click(object sender, RoutedEventArgs e)
        {
            // The default name uses the territory-assignments text from CongregationLanguageUI
            // rather than ProgramUI.
            SaveFileDialog dlg = new SaveFileDialog()
            {
                FileName = congregationData.Congregation.Name + congregationData.ProgramUI.SPACECHAR + congregationData.CongregationLanguageUI.TerritoryAssignments
            };
            dlg.DefaultExt = ".csv";
            dlg.Filter = ".csv|*.csv";

            if (dlg.ShowDialog() == true)
            {
                ProcessingImportExport = true;
                // ExportTerritoryAssignmentsToCSVExecute returns a string that follows the same
                // convention: blank means saved and anything else is error text.
                ImportLog = await (Task.Run(() => ExportTerritoryAssignmentsToCSVExecute(dlg.FileName)));
                ProcessingImportExport = false;

                if (!string.IsNullOrWhiteSpace(ImportLog))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.Error,
                                ImportLog)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            errorMessageBox.ShowDialog();
                        }));
                }
                else
                {
                    MessageDialog4 successMessageBox = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully,
                        congregationData.ProgramUI.OpenNow, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    if (successMessageBox.ShowDialog() == true)
                    {
                        Process prc = new Process();
                        prc.StartInfo.FileName = dlg.FileName;
                        prc.StartInfo.Verb = string.Empty;
                        try
                        {
                            prc.Start();
                        }
                        catch (Exception exa)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(exa.Message, exa.ToString())
                                    {
                                        Owner = Application.Current.MainWindow,
                                        DataContext = this
                                    };
                                    errorMessageBox.ShowDialog();
                                }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The handler receives a congregation instead of the usual sender and event arguments.
        /// From it, the handler decides which congregations go into one PDF and picks the mode
        /// label used in the file name.
        /// </summary>
        private async void btnExportTerritoriesWithAssignments_Click(PublicSpeakerCongregation publicSpeakerCongregation)
        {
            string mode = string.Empty;
            IEnumerable<PublicSpeakerCongregation> publicSpeakerCongregations;

            if (publicSpeakerCongregation != null)
            {
                // A congregation whose ID equals this resolved string selects the same full set as
                // a null argument does.
                if (publicSpeakerCongregation.ID == StringResolver.GetString(-280824177))
                {
                    publicSpeakerCongregations = congregationData.PublicSpeakerCongregationsWithSelf;
                    mode = congregationData.ProgramUI.All + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.NeighborCongregations;
                }
                else if (publicSpeakerCongregation.ID != congregationData.Congregation.ID)
                {
                    // Any other congregation, the user's own or a neighbor, gives a one-element
                    // list, and its name becomes the mode label.
                    publicSpeakerCongregations = new List<PublicSpeakerCongregation>() { publicSpeakerCongregation };
                    mode = publicSpeakerCongregation.Name;
                }
                else
                {
                    publicSpeakerCongregations = new List<PublicSpeakerCongregation>() { publicSpeakerCongregation };
                    mode = publicSpeakerCongregation.Name;
                }
            }
            else
            {
                // With no argument, every entry in PublicSpeakerCongregationsWithSelf is exported
                // and the label is All followed by NeighborCongregations.
                publicSpeakerCongregations = congregationData.PublicSpeakerCongregationsWithSelf;
                mode = congregationData.ProgramUI.All + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.NeighborCongregations;
            }

            // This name starts with the date, with '/' replaced by '-', then the mode label and
            // the PublicSpeakers text, each part separated by SPACECHAR.
            SaveFileDialog dlg = new SaveFileDialog()
            {
                FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + congregationData.ProgramUI.SPACECHAR + mode + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.PublicSpeakers
            };
            dlg.DefaultExt = ".pdf";
            dlg.Filter = ".pdf|*.pdf";

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // The template chosen is the first one whose Type equals one resolved string
                    // and whose Name contains another. When none matches, no export runs.
                    var templates = congregationData.Templates.FirstOrDefault(a => a.Type == StringResolver.GetString(-280825593) && a.Name.Contains(StringResolver.GetString(-280885445)));

                    if (templates != null)
                    {
                        // The busy flag is raised only once a template has been found, so a
                        // missing template never shows the busy state.
                        ProcessingImportExport = true;

                        // AttachPSOArrangements returns a bool instead of log text. A false result
                        // leads to the ExportFailed dialog, not to the exception handlers.
                        var result = await (Task.Run(() => HelperMethods.AttachPSOArrangements(congregationData, dlg.FileName, publicSpeakerCongregations, templates)));

                        ProcessingImportExport = false;

                        if (result)
                        {
                            MessageDialog4 successMessageBox = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully,
                                congregationData.ProgramUI.OpenNow, string.Empty)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            if (successMessageBox.ShowDialog() == true)
                            {
                                Process prc = new Process();
                                prc.StartInfo.FileName = dlg.FileName;
                                prc.StartInfo.Verb = string.Empty;
                                try
                                {
                                    prc.Start();
                                }
                                catch (Exception exa)
                                {
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(exa.Message, exa.ToString())
                                        {
                                            Owner = Application.Current.MainWindow,
                                            DataContext = this
                                        };
                                        errorMessageBox.ShowDialog();
                                    }));
                                }
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.Error,
                                    congregationData.ProgramUI.ExportFailed)
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this
                                };
                                errorMessageBox.ShowDialog();
                            }));
                        }
                    }
                    else
                    {
                        // A missing template is reported with its own title and text rather than
                        // as a general error.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.TemplateNotExist,
                                congregationData.ProgramUI.SpeakersTerritoryMapTemplateNotProvided)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            errorMessageBox.ShowDialog();
                        }));
                    }
                }
                catch (System.IO.IOException)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        new TwoLineMessageWindow(congregationData.ProgramUI.Error, congregationData.ProgramUI.FileCurrentlyOpenPleaseClose)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    }));
                }
                catch (Exception ex)
                {
                    // Any other exception from template lookup, export or the dialogs is shown
                    // with its full text, including the stack trace.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            TwoLineMessageWindow errorMessageBox = new TwoLineMessageWindow(congregationData.ProgramUI.Error,
                                ex.ToString())
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            errorMessageBox.ShowDialog();
                        }));
                }
            }
        }
    }
}
