using Microsoft.Win32;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
	public partial class ImportExportViewModel : ObservableObject
	{
		//open programs data file
		public async void OpenDataFile()
		{
            IDisposable operationScope13 = DiagnosticLogHelper.BeginOperation(nameof(OpenDataFile), null);
            try
			{
				// Require explicit confirmation before importing data.
				if (new PublicSpeakerSharing.PromptDialog3()
				{
					// Set the data-context to current class, so bindings in the dialog still work
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog() == true)
				{
					// create an open file dialog to allow user to interact with a file they wish to import
					OpenFileDialog fileOpenDialog = new OpenFileDialog
					{
						Filter = congregationData.ProgramUI.AllFiles + " (*.*)|*.*"
			};
					// Show open file dialog box
					bool? result = fileOpenDialog.ShowDialog();

					// Process open file dialog box results
					if (result == true)
					{
						// Open document
						this.ProcessingImportExport = true;
						// The helper runs on a worker thread, so the file read and merge do not
						// block the UI; ProcessingImportExport brackets it to drive the busy
						// indicator.
						this.ImportLog = await Task.Run(() => BuildPublicSpeakersImportLog(fileOpenDialog.FileName));
						this.ProcessingImportExport = false;
					}

					// This runs whenever the confirmation was accepted, even if the file dialog
					// was cancelled, so the log shown is the one left from the previous operation.
					NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, this.ImportLog, congregationData.ProgramUI.OpeningTheProgramUsingAnExistingDataFile);
				}
			} finally
			{
                // The scope is disposed in finally so the diagnostic operation always ends,
                // including when the dialog or import throws.
                operationScope13?.Dispose();
            }
        }

		//save function for program data files
		public async void SaveDataFile()
		{
			// Starts with every person marked for away public talks; this list is used as is when
			// exporting the current congregation.
			List<Person> ABSpeakersList = congregationData.PersonsListHere.Where(a => a.UseForPublicTalksAway == true).ToList();

			//if selected speaker's congregation isn't current congregation,
			//remove speakers that are in away speakers
			if (SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.ID != congregationData.Congregation.ID)
			{
				// For another congregation, keeps only public speakers who are also away speakers,
				// ordered by name; comparison is by reference, so only the same Person instances
				// match.
				ABSpeakersList = congregationData.PublicSpeakersList.Where(a => ABSpeakersList.Any(mp => mp == a)).OrderBy(speaker => speaker.FullName).ToList();
			}
			else
			{
				// No other congregation is selected, so a public speaker congregation is built for
				// the current one; its Name is needed for the default file name below.
				SelectedPublicSpeakerCongregation = NWS_Desktop.Helpers.HelperMethods.CreatePublicSpeakerCongregation(congregationData);
			}

			//create save dialog box where admin can choose save folder and file name
			SaveFileDialog fileSaveDialog = new SaveFileDialog
			{
				FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + " " + SelectedPublicSpeakerCongregation.Name + " " + congregationData.ProgramUI.PublicSpeakers,
				DefaultExt = "." + NdtFileExtropt,  // Default file extension
				Filter = congregationData.ProgramUI.NWSProgramDataFiles + " (" + congregationData.ProgramUI.NWSProgramDataFilesSaveNdt + ")|" + EscapeOpenFileDialogFilter(congregationData.ProgramUI.NWSProgramDataFilesSaveNdt) + "|" + congregationData.ProgramUI.AllFiles + " (*.*)|*.*",
			};

			// Show save file dialog box
			bool? result = fileSaveDialog.ShowDialog();

			// Process save file dialog box results
			if (result == true)
			{
				// Save document
				this.ProcessingImportExport = true;
				// A non-empty log returned here means some speakers failed to save; an empty or
				// whitespace log is treated as full success.
				ImportLog = await Task.Run(() => SavePublicSpeakersCopy(fileSaveDialog.FileName, ABSpeakersList, this.SelectedPublicSpeakerCongregation));
				this.ProcessingImportExport = false;

				//if there are speakers that failed to save, let admin know.  Otherwise, it saved successfully
				if (!string.IsNullOrWhiteSpace(this.ImportLog))
				{
					// The dialog is marshalled through the dispatcher so it opens on the UI thread
					// regardless of where the continuation resumes.
					Application.Current.Dispatcher.Invoke(() =>
					{
						// Open export data file log window
						new Views.ExportLogWindow(this.ImportLog,
							congregationData.ProgramUI.ExportActivityLog,
							congregationData.ProgramUI.CSVSpeakersTranslatorsReportDataWatchInExplorerLAFIFFolder
							)
						{
							// Set the data-context to current class, so bindings in Views.ExportLogWindow.xaml still work
							Owner = Application.Current.MainWindow,
							DataContext = this
						}.ShowDialog();
					});
				}
				else
				{
					//open from file prompt.  Default to open
					bool? OpenNow = new PublicSpeakerSharing.MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
					{
						// Set the data-context to current class, so bindings in the dialog still work
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog();

					if (OpenNow == true)
					{
						// Starting the saved file itself lets the shell open it with whatever
						// program is associated with its extension.
						Process prc = new Process();
						prc.StartInfo.FileName = fileSaveDialog.FileName;
						prc.StartInfo.Verb = string.Empty;
						try
						{
							// Start throws if no association exists or the file cannot be opened;
							// that is reported in the log window instead of crashing the app.
							prc.Start();
						}
						catch (Exception)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								new Views.ExportLogWindow(congregationData.ProgramUI.UnableToOpenProgramDataFile + fileSaveDialog.FileName + ". "
									, congregationData.ProgramUI.ExportActivityLog,
									congregationData.ProgramUI.CSVSpeakersTranslatorsReportDataWatchInExplorerLAFIFFolder
									)
								{
									// Set the data-context to current class, so bindings in Views.ExportLogWindow.xaml still work
									Owner = Application.Current.MainWindow,
									DataContext = this
								}.ShowDialog();
							});
						}
					}
				}
			}

			// Cleared on every path, including a cancelled save, so the next save starts from the
			// current congregation unless a new selection is made.
			this.SelectedPublicSpeakerCongregation = null;
        }

		//save congregation file for the kingdom hall schedule, opening its folder afterwards
		public async void SaveKhsCongregationFile()
		{
			// Falls back to the current congregation's name when no public speaker congregation is
			// selected; used only in the default file name.
			string congregationName = congregationData.Congregation.Name;
			if (SelectedPublicSpeakerCongregation != null)
			{
				congregationName = SelectedPublicSpeakerCongregation.Name;
			}

			//create save dialog box, starting on the desktop
			SaveFileDialog fileSaveDialog = new SaveFileDialog
			{
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
				FileName = DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-') + " " + congregationName + StringResolver.GetString(-280655839),
				DefaultExt = StringResolver.GetString(-280759151),
				Filter = StringResolver.GetString(-280654263)
			};

			// Show save file dialog box
			bool? result = fileSaveDialog.ShowDialog();

			// Process save file dialog box results
			if (result == true)
			{
				this.ProcessingImportExport = true;
				// The export runs off the UI thread; its returned text is a failure log, empty
				// when everything succeeded.
				string exportLog = await Task.Run(() => ExportCongregationForKhs(fileSaveDialog.FileName));
				this.ProcessingImportExport = false;

				//if anything failed to save, let admin know.  Otherwise, it saved successfully
				if (!string.IsNullOrWhiteSpace(exportLog))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						new Views.ExportLogWindow(exportLog,
							congregationData.ProgramUI.ExportActivityLog,
							congregationData.ProgramUI.CSVSpeakersTranslatorsReportDataWatchInExplorerLAFIFFolder
							)
						{
							// Set the data-context to current class, so bindings in Views.ExportLogWindow.xaml still work
							Owner = Application.Current.MainWindow,
							DataContext = this
						}.ShowDialog();
					});
				}
				else
				{
					//open folder prompt
					bool? OpenNow = new PublicSpeakerSharing.MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
					{
						// Set the data-context to current class, so bindings in the dialog still work
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog();

					if (OpenNow == true)
					{
						Process prc = new Process();
						// Opens the containing folder rather than the file, so the saved
						// congregation file can be found in Explorer.
						prc.StartInfo.FileName = Path.GetDirectoryName(fileSaveDialog.FileName);
						prc.StartInfo.UseShellExecute = true;
						prc.StartInfo.Verb = string.Empty;
						try
						{
							prc.Start();
						}
						catch (Exception)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								new Views.ExportLogWindow(congregationData.ProgramUI.UnableToOpenProgramDataFile + fileSaveDialog.FileName + ". "
									, congregationData.ProgramUI.ExportActivityLog,
									congregationData.ProgramUI.CSVSpeakersTranslatorsReportDataWatchInExplorerLAFIFFolder
									)
								{
									// Set the data-context to current class, so bindings in Views.ExportLogWindow.xaml still work
									Owner = Application.Current.MainWindow,
									DataContext = this
								}.ShowDialog();
							});
						}
					}
				}
			}
		}

		//import territories from CSV file
		public async void OpenTerritoriesCSVFile()
		{
            IDisposable operationScope15 = DiagnosticLogHelper.BeginOperation(nameof(OpenTerritoriesCSVFile), null);
            try
			{
				//ask if admin is sure to import
				bool? sure = new PublicSpeakerSharing.MessageDialog4(congregationData.ProgramUI.AreYouSure, congregationData.ProgramUI.ImportTerritoriesFromCSVMessage, string.Empty)
				{
					// Set the data-context to current class, so bindings in the dialog still work
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
				if (sure == true)
				{
					try
					{
						// Create OpenFileDialog
						OpenFileDialog open_dlg = new OpenFileDialog
						{
							Filter = congregationData.ProgramUI.CommaSeparatedValues + " (*.csv)|*.csv"
						};

						//only continue if the admin selects a file
						bool? PickedAFile = open_dlg.ShowDialog();
						if (PickedAFile == true)
						{
							var mainVM = congregationData;

							this.ProcessingImportExport = true;
							// The view model is captured in a local before the worker thread
							// starts, so the task uses that reference throughout.
							ImportLog = await Task.Run(() => DynamicCallSites2.ImportTerritories(open_dlg.FileName, mainVM));
							this.ProcessingImportExport = false;
							// Raised explicitly after the import so bindings to ImportLog refresh.
							RaisePropertyChanged(nameof(ImportLog));

							// Save/Open Log, showing desired title
							NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, this.ImportLog,
								congregationData.ProgramUI.Territories + " " + congregationData.ProgramUI.FromCSVFile
								);

							//import done
							Application.Current.Dispatcher.Invoke(() =>
							{
								// Shown after the log so the admin is told to refresh the master
								// map once the territories are imported.
								new PublicSpeakerSharing.MessageDialog2(congregationData.ProgramUI.RefreshMasterMapMessage)
								{
									// Set the data-context to current class, so bindings in the dialog still work
									Owner = Application.Current.MainWindow,
									DataContext = this
								}.ShowDialog();

							});
						}
					}
					//show other error messages
					catch (Exception ex)
					{
						//error
						this.ProcessingImportExport = false;
						Application.Current.Dispatcher.Invoke(() =>
						{
							// The whole exception text, including stack trace, is shown so import
							// failures can be diagnosed.
							new PublicSpeakerSharing.TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString())
							{
								// Set the data-context to current class, so bindings in the dialog still work
								Owner = Application.Current.MainWindow,
								DataContext = this
							}.ShowDialog();
						});
					}
				}
			} finally
			{
                operationScope15?.Dispose();
            }
        }

		//import congregation
		public async void OpenDeckhandFileSet()
		{
            IDisposable operationScope16 = DiagnosticLogHelper.BeginOperation(nameof(OpenDeckhandFileSet), null);
            try
			{
				// This import overwrites the existing congregation, so an explicit confirmation is
				// required first.
				bool? sure = new PublicSpeakerSharing.MessageDialog5(congregationData.ProgramUI.ImportingCongregationOverwriteExisting,
					congregationData.ProgramUI.AreYouSure
					)
				{
					// Set the data-context to current class, so bindings in the dialog still work
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
				if (sure == true)
				{
					//files are selected?
					if (new PublicSpeakerSharing.ImportCongregationValidationWindow()
					{
						// Set the data-context to current class, so bindings in the dialog still work
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog() == true)
					{
						this.ProcessingImportExport = true;

						//create a congregation id if there is none yet
						string CongregationID = congregationData.Congregation.ID;
						// An ID is generated before anything is deleted; if generation fails the
						// method returns with existing data untouched.
						if (string.IsNullOrWhiteSpace(CongregationID))
						{
							try
							{
								// The second argument is passed as false to the ID generator.
								CongregationID = await NWS_Desktop.Helpers.HelperMethods.GenerateUniqueCongregationID(congregationData, false);
							}
							catch (Exception idEx)
							{
								// The busy flag is reset before returning, because the method
								// exits before reaching the normal reset below.
								this.ProcessingImportExport = false;
								this.ImportLog = idEx.ToString();
								new PublicSpeakerSharing.MessageWindow2(congregationData.ProgramUI.Error, this.ImportLog)
								{
									Owner = Application.Current.MainWindow,
									DataContext = this
								}.ShowDialog();
								// Returns before the backup and delete, so a failed ID generation
								// leaves the congregation as it was.
								return;
							}
						}

						//backup current congregation first
						await congregationData.BackupCurrentData(false);

						//delete all congregation data
						await Task.Run(ClearAllTables);

						//assign congregation id
						congregationData.Congregation.ID = CongregationID;
						// Marks the congregation as imported from Deckhand with the time of
						// import; set before SaveCongregationFile so these values go into the
						// saved file.
						congregationData.Congregation.ImportedFromDeckhand = true;
						congregationData.Congregation.ImportedDate = DateTime.Now;

						//give admin unlocked access after import
						UserAccess LoginUser = new UserAccess();
						// A new UserAccess with everything unlocked is used to save the
						// congregation file, so the admin keeps full access to the freshly
						// imported data.
						LoginUser.UnlockAll();

						//save congregation file
						congregationData.SaveCongregationFile(LoginUser);

						//import files
						this.ImportLog = await Task.Run(() => PersonImporter.BuildImportReport(congregationData, this.SelectedDeckhandPersonsDataFileName, this.SelectedDeckhandReportsDataFileName, DataImportMode.Default, this.SelectedDateFormat));

						this.ProcessingImportExport = false;

						// The bottom strip shows the last check date, which changes after import,
						// so its binding is refreshed.
						RaisePropertyChanged("LastCheckDateString"); // Update bottom strip

						//save log
						NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, this.ImportLog, congregationData.ProgramUI.OpeningTheProgramUsingAnExistingDataFile);
					}
				}
			} finally
			{
                operationScope16?.Dispose();
            }
        }

		//import person photos
		public async void OpenPersonPhotoZipFile()
		{
            IDisposable operationScope17 = DiagnosticLogHelper.BeginOperation(nameof(OpenPersonPhotoZipFile), null);
            try
			{
				// Confirmation is required because applying photos from the zip changes person
				// data.
				bool? sure = new PublicSpeakerSharing.ApplyDialog()
				{
					// Set the data-context to current class, so bindings in the dialog still work
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
				if (sure == true)
				{
					// Create OpenFileDialog
					OpenFileDialog open_dlg = new OpenFileDialog
					{
						Filter = "Zip files (JPG files *.zip)|*.zip"
					};

					//only continue if the admin selects a .zip file
					bool? PickedAFile = open_dlg.ShowDialog();
					if (PickedAFile == true)
					{
						this.ProcessingImportExport = true;
						// The whole zip is processed in one call on a worker thread; its returned
						// text becomes the import log.
						ImportLog = await Task.Run(() => PersonPhotoImportHelper.OpenImportPersonPhotosZipFileAllAtOnce(open_dlg.FileName, congregationData));
						this.ProcessingImportExport = false;

						// Save/Open Log, showing desired title
						NWS_Desktop.Helpers.HelperMethods.SaveOpenImportLog(congregationData, this.ImportLog,
							congregationData.ProgramUI.ImportingPersonPhotos
							+ " " + congregationData.ProgramUI.FromJPGZippedFile
							);
					}
				}
			} finally
			{
                operationScope17?.Dispose();
            }
        }
	}
}
