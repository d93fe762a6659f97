/*
 * Runs the congregation import and export commands. It imports from a TSWin folder or a .nws file,
 * and exports a .nws file, Zoom Decks maintenance CSVs or a public speaker CSV. Each command first
 * gets a path from a dialog. It sets ProcessingImportExport while the work runs through Task.Run,
 * stores the returned text in ImportLog and then clears the flag. The export commands treat a
 * non-blank ImportLog as an error to show; otherwise they offer to open the result and report when
 * it cannot be opened.
 */
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
	public partial class ImportExportViewModel : MicroMvvm.ObservableObject
	{
		#region Import

		/// <summary>
		/// Replaces the current congregation with TSWin data. It asks for two confirmations and a
		/// folder, keeps or creates an ID, saves and clears the database, resets metadata and
		/// access, imports, then fills older months.
		/// </summary>
		public async void ImportTSWinKeysAction()
		{
			// The operation log is disposed in the finally block, so it also ends on every early
			// return.
			var lo = DiagnosticLogHelper.BeginOperation("ImportingTSWin");
			try
			{
				var result = new MessageDialog5(congregationData.ProgramUI.ImportingCongregationOverwriteExisting, congregationData.ProgramUI.AreYouSure)
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();

				if (result == true)
				{
					// Only an explicit true from this second dialog continues; closing it counts
					// as a cancel.
					var areYouSure = new ConfirmationDialog5
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog();
					if (areYouSure != true)
						return;

					var openFilesDlg = new CommonOpenFileDialog
					{
						IsFolderPicker = true
					};
					var res = openFilesDlg.ShowDialog();
					// With IsFolderPicker set, FileName is the chosen folder path that is later
					// passed to the TSWin importer.
					if (res == CommonFileDialogResult.Ok)
					{
						ProcessingImportExport = true;

						// The ID is read before ClearDatabase and written back afterwards, so the
						// imported congregation keeps its existing ID or gets a newly generated
						// one.
						string uniqueID = congregationData.Congregation.ID;
						if (string.IsNullOrWhiteSpace(uniqueID))
						{
							try
							{
								uniqueID = await HelperMethods.GenerateUniqueCongregationID(congregationData);
							}
							catch (Exception ex)
							{
								// If ID generation fails, the method shows the exception text and
								// returns before any data is saved or cleared, leaving the
								// database untouched.
								ProcessingImportExport = false;
								ImportLog = ex.ToString();
								new MessageWindow2(congregationData.ProgramUI.Error, ImportLog)
								{
									Owner = Application.Current.MainWindow,
									DataContext = this
								}.ShowDialog();
								return;
							}
						}

						// Open range tables are saved before the database is cleared, and
						// ClearDatabase runs on a worker thread.
						await congregationData.SaveOpenRangeDataTablesAsync(false);
						await Task.Run(congregationData.ClearDatabase);

						congregationData.Congregation.ID = uniqueID;
						congregationData.Congregation.ImportedFromTSWin = true;
						congregationData.Congregation.ImportedDate = DateTime.Now;

						// New congregations have all fields unlocked when imported.
						UserAccess v = new UserAccess();
						// An imported congregation starts with every field unlocked, so the access
						// set by earlier use is discarded.
						v.UnlockAll();
						congregationData.SetUserAccess(v);

						ImportLog = await Task.Run(() => DataImporterTSWin.ImportFromTSWin(congregationData, openFilesDlg.FileName));

						// The fill step runs only with more than 20 publisher reports, for example
						// 21. It then fills each congregation report dated more than two months
						// before now, awaiting one at a time.
						if (congregationData.PublisherReportsList.Count > 20)
						{
							foreach (CongregationFieldServiceReport t in congregationData.CongregationFieldServiceReports.Where(a => a.Date < DateTime.Now.AddMonths(-2)))
								await Task.Run(() => KeysImporter.FillMonth(congregationData, t));
						}

						ProcessingImportExport = false;
						// Raised because the import changes the data that ImportExportVisibility
						// depends on.
						RaisePropertyChanged(nameof(ImportExportVisibility));

						HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "ImportTSWin");
					}
				}
			}
			finally { lo?.Dispose(); }
		}

		/// <summary>
		/// Imports a chosen .nws file. Unlike the TSWin import, this method asks for no
		/// confirmation and does not clear the database itself.
		/// </summary>
		public async void ImportAction()
		{
			var lo = DiagnosticLogHelper.BeginOperation("ImportCongregationFromFile");
			try
			{
				Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog()
				{
					Filter = "NWS Files|*.nws"
				};

				if (openFileDlg.ShowDialog() == true)
				{
					ProcessingImportExport = true;
					ImportLog = await Task.Run(() => HelperMethods.ImportXML(openFileDlg.FileName, congregationData));
					ProcessingImportExport = false;
					HelperMethods.SaveOpenImportLog(congregationData, ImportLog, "ImportFile");
				}
			}
			finally { lo?.Dispose(); }
		}

		#endregion


		#region Export

		/// <summary>
		/// Export NWS file (.nws)
		/// </summary>
		public async void ExportAction()
		{
			// The default name puts the date in ShortDateFormat first, with '/' replaced by '-'
			// because slashes cannot appear in file names. For example, a dd/MM/yyyy date becomes
			// dd-MM-yyyy, followed by " - Name - Duties".
			SaveFileDialog saveFileDialog1 = new SaveFileDialog()
			{
				FileName = $"{DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-')} - {congregationData.Congregation.Name} - {congregationData.ProgramUI.Duties}",
				DefaultExt = ".nws",
				Filter = "NWS Files|*.nws"
			};

			var res = saveFileDialog1.ShowDialog();
			if (res == true)
			{
				ProcessingImportExport = true;
				string log = await Task.Run(() => HelperMethods.ExportFile(saveFileDialog1.FileName, congregationData));
				ImportLog = log;
				ProcessingImportExport = false;

				// The exporter returns an empty or blank log on success, so any text here is shown
				// as an error and no open prompt follows.
				if (!string.IsNullOrWhiteSpace(ImportLog))
					Application.Current.Dispatcher.Invoke(() =>
					{
						var toOpenNow = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog)
						{
							Owner = Application.Current.MainWindow,
							DataContext = this
						}.ShowDialog();
					});
				else if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog() == true)
				{
					// Starts the saved file by its path with no verb. Any exception from Start is
					// caught and shown as a cannot-open message instead of escaping the async void
					// method.
					Process process = new Process();
					process.StartInfo.FileName = saveFileDialog1.FileName;
					process.StartInfo.Verb = string.Empty;

					try
					{
						process.Start();
					}
					catch (Exception)
					{
						Application.Current.Dispatcher.Invoke(() =>
						{
							new ThreeLineMessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
							{
								Owner = Application.Current.MainWindow,
								DataContext = this
							}.ShowDialog();
						});
					}
				}
			}
		}



		/// <summary>
		/// Export file for importing in "Maintenance" section in Zoom Decks Setup App.
		/// </summary>
		public async void ExportForZoomDecksAction()
		{
			var folderDialog = new CommonOpenFileDialog
			{
				IsFolderPicker = true
			};

			if (folderDialog.ShowDialog() == CommonFileDialogResult.Ok)
			{
				// The CSVs go to a Congregation subfolder of the picked folder, and that
				// subfolder, not a file, is what the open prompt later starts.
				string zoomDecks_CongregationFolder = folderDialog.FileName + @"\Congregation";
				// Both CSV names begin with the congregation name and are passed to the exporter
				// in this order after the folder.
				string csvTaskFile = congregationData.Congregation.Name + " - " + congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Categories + ".csv";
				string csvCategoryFile = congregationData.Congregation.Name + " - " + congregationData.ProgramUI.MaintenanceTasks + ".csv";

				ProcessingImportExport = true;
				ImportLog = await Task.Run(() => ExportForZoomDecksMaintenance(zoomDecks_CongregationFolder, csvTaskFile, csvCategoryFile));

				ProcessingImportExport = false;

				// A non-blank log is shown as an error, the same as in ExportAction.
				if (!string.IsNullOrWhiteSpace(ImportLog))
					Application.Current.Dispatcher.Invoke(() =>
					{
						var toOpenNow = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog)
						{
							Owner = Application.Current.MainWindow,
							DataContext = this
						}.ShowDialog();
					});
				else
				{
					if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog() == true)
					{
						Process process = new Process();
						process.StartInfo.FileName = zoomDecks_CongregationFolder;
						process.StartInfo.Verb = string.Empty;

						try
						{
							process.Start();
						}
						catch (Exception)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								new ThreeLineMessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
								{
									Owner = Application.Current.MainWindow,
									DataContext = this
								}.ShowDialog();
							});
						}
					}
				}
			}
		}

		public async void ExportPublicSpeakersForZoomDecksAction()
		{
			// With no congregation selected, a public speaker congregation is built from the
			// current congregation data, so the file name and export below always have one.
			if (SelectedPublicSpeakerCongregation == null)
			{
				SelectedPublicSpeakerCongregation = HelperMethods.CreatePublicSpeakerCongregation(congregationData);
			}
			
			// The default file name uses the same date pattern as ExportAction, but with the
			// speaker congregation's name and a .csv extension.
			Microsoft.Win32.SaveFileDialog saveFileDialog1 = new()
			{
				FileName = $"{DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-')} - {SelectedPublicSpeakerCongregation.Name} - {congregationData.ProgramUI.PublicSpeakers}",
				DefaultExt = ".csv",
				Filter = "CSV Files|*.csv"
			};

			if (saveFileDialog1.ShowDialog() == true)
			{
				ProcessingImportExport = true;
				ImportLog = await Task.Run(() => ExportCSVForZoomDecksSpeakers(saveFileDialog1.FileName, SelectedPublicSpeakerCongregation));

				ProcessingImportExport = false;

				if (!string.IsNullOrWhiteSpace(ImportLog))
					Application.Current.Dispatcher.Invoke(() =>
					{
						var toOpenNow = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog)
						{
							Owner = Application.Current.MainWindow,
							DataContext = this
						}.ShowDialog();
					});
				else if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog() == true)
				{
					Process process = new Process();
					process.StartInfo.FileName = saveFileDialog1.FileName;
					process.StartInfo.Verb = string.Empty;

					try
					{
						process.Start();
					}
					catch (Exception)
					{
						Application.Current.Dispatcher.Invoke(() =>
						{
							new ThreeLineMessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
							{
								Owner = Application.Current.MainWindow,
								DataContext = this
							}.ShowDialog();
						});
					}
				}
			}

			// The selection is cleared whether or not a file was saved, so the next call without a
			// new selection rebuilds it from the current congregation data.
			SelectedPublicSpeakerCongregation = null;
		}

		#endregion
	}
}
