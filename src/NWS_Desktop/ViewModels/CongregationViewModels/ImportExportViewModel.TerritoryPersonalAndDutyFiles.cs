/*
 * Runs the user-facing flows for exporting a territory, importing a whole congregation from an
 * Hourglass file, exporting persons to CSV, and importing maintenance tasks and duties. Each flow
 * starts from a dialog, sets ProcessingImportExport to true while the work runs on a background
 * task through Task.Run, stores the returned text in ImportLog, and then clears the flag. The
 * export flows treat a non-blank result as an error message to show, and a blank one as success.
 * The import flows instead pass the log to HelperMethods.SaveOpenImportLog. The congregation
 * import relies on a fixed order: secure an ID, load the token, clear the tables, restore the ID,
 * then import.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
	public partial class ImportExportViewModel : ObservableObject
	{
		#region IMPORT AND EXPORT TERRITORY RECORDS
		/// <summary>
		/// A null territory returns before any dialog opens. ExportTerritory reports success with a
		/// blank string, and any other text is treated as an error.
		/// </summary>
		private async void Export_Territory(Territory territory)
		{
			if (territory == null)
			{
				return;
			}

			SaveFileDialog saveFileDialog = new()
			{
				FileName = string.Concat(congregationData.CongregationLanguageUI.Territory, " ", territory.DisplayNumber), // Default file name 
				Filter = "All Files (*.*)|*.*"
			};
			if (saveFileDialog.ShowDialog() == true)
			{
				ProcessingImportExport = true;
				// The export runs off the UI thread. The lambda reads the path from the dialog,
				// which has already closed by then.
				string result = await Task.Run(() => ExportTerritory(territory, saveFileDialog.FileName));

				// Display our results.
				ImportLog = result;
				ProcessingImportExport = false;
				if (!string.IsNullOrWhiteSpace(ImportLog))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
					});
				}
				// Give the user an option to open the exported file now.
				else if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
				{
					// The exported file is opened only when the user accepts the follow-up dialog.
					OpenImportExportFile(saveFileDialog.FileName);
				}
			}
		}

		/// <summary>
		/// Needs three user steps before anything changes: the overwrite confirmation, the
		/// ApplyDialog and a file choice. Cancelling any of them returns with no data touched.
		/// </summary>
		private async void Import_Congregation(object value)
		{
			// The diagnostic scope is disposed when the method ends, so it covers every await
			// below.
			using var _diagOp = Helpers.DiagnosticLogHelper.BeginOperation("ImportExport");
			/*
			If data will be overwritten, gain confirmation first. 
			*/
			if (new MessageDialog5(congregationData.ProgramUI.ImportingCongregationOverwriteExisting, congregationData.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
			{
				/*
				Prepare for importing from Hourglass.
				*/
				if (new ApplyDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
				{

					OpenFileDialog openFileDialog = new() { Filter = $"{congregationData.ProgramData.ProgramFileType} Files (.{congregationData.ProgramData.ProgramExtension})|*.{congregationData.ProgramData.ProgramExtension}" };

					// Display OpenFileDialog by calling ShowDialog method
					if (openFileDialog.ShowDialog() == true)
					{
						ProcessingImportExport = true;

						/*
						Finish preparations for our local Organization ID:
						- Ensure an Organization ID exists.
						*/
						string id = congregationData.Congregation.ID;
						// The ID is read before ClearAllTables runs so it can be written back
						// afterwards. If it is blank, a new one is generated here. If generation
						// throws, the method returns before any table is cleared.
						if (String.IsNullOrWhiteSpace(id))
						{
							try
							{
								id = await HelperMethods.GenerateUniqueCongregationID(congregationData, false);
							}
							catch (Exception ex)
							{
								ProcessingImportExport = false;
								ImportLog = ex.ToString();
								new MessageWindow2(congregationData.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
								return;
							}
						}

						/*
						Import the Organization record from Hourglass.
						*/
						await congregationData.LoadTokenAsync(false);

						// Move hourglass imported data to nwsdb
						await Task.Run(ClearAllTables);
						// Writes the ID captured or generated above back after the clear, and
						// marks the congregation as imported now.
						congregationData.Congregation.ID = id;
						congregationData.Congregation.ImportedFromHourglass = true;
						congregationData.Congregation.ImportedDate = DateTime.Now;
						// A UserAccess with everything unlocked is added after the clear, so the
						// imported data starts with full access.
						UserAccess userAccess = new();
						userAccess.UnlockAll();
						congregationData.AddNewEntry(userAccess);

						var importStatus = await Task.Run(() => DataImporterHourglass.ImportFromHourglass(DataScopes.Everything, congregationData, openFileDialog.FileName));

						// Display our results.
						ImportLog = importStatus;

						// Pruning runs only when there are more than 20 publisher reports. For
						// example, 21 reports trigger it and 20 do not. Congregation reports dated
						// before the reminder cut-off are then deleted one at a time, each with
						// the current UTC timestamp.
						if (congregationData.PublisherReportsList.Count > 20)
						{
							IEnumerable<CongregationFieldServiceReport> reports = congregationData.CongregationFieldServiceReports.Where(x => x.Date < congregationData.ActivitiesImportRecordReminderCutOffDate);
							foreach (CongregationFieldServiceReport report in reports)
							{
								await Task.Run(() =>
								{
									report.Delete(HelperMethods.GetTimestampUtcNow);
								});
							}
						}
						ProcessingImportExport = false;
						// Notifies bindings once processing has ended, so the UI rereads
						// ImportExportLogLocked.
						RaisePropertyChanged(nameof(ImportExportLogLocked));

						/*
						Save a log of the import.
						*/
						HelperMethods.SaveOpenImportLog(congregationData, ImportLog, nameof(Import_Congregation));
					}
				}
			}
		}
		#endregion

		#region EXPORT PERSONAL
		/// <summary>
		/// Exporting with publisher reports requires that the PersonPublisherRecordsAccess
		/// permission is not default. Without it, an error is shown and nothing is written.
		/// </summary>
		private async void Export_Personal(List<Person> persons)
		{
			/*
			Prepare for exporting personal data to .CSV.
			*/
			if (PersonsIncludePublisherReports && congregationData.UserAccess.PersonPublisherRecordsAccess == default)
			{
				Application.Current.Dispatcher.Invoke(new Action(() => new MessageWindow2(congregationData.ProgramUI.Error, congregationData.ProgramUI.RoleNeedsAccessPermission) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()));
				return;
			}

			// Starts with every person. A non-null, non-empty list from the caller replaces that
			// selection, so null and an empty list both mean everyone.
			List<Person> selectedPersons = congregationData.PersonsList.ToList();
			if (persons != null && persons.Count > 0)
			{
				selectedPersons = persons;
			}

			if (PersonsExportFamilyHeadsOnly)
			{
				// Keeps family heads and anyone whose FamilyID is not above zero. A member of
				// family 5 who is not its head is dropped, while a person with FamilyID 0 stays.
				selectedPersons = selectedPersons.Where(x => x.FamilyHead || !(x.FamilyID > 0)).ToList();
			}

			// The confirmation text shows the final count after filtering, substituted for
			// {value}.
			bool? messageBoxResult = new MessageDialog5(
				congregationData.ProgramUI.ExportPersonsMessage.Replace("{value}", selectedPersons.Count.ToString()),
				congregationData.ProgramUI.AreYouSure)
			{ Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
			if (messageBoxResult != true)
			{
				return;
			}

			// The default name carries the count. For example, 12 selected persons give
			// "<congregation name> <Persons label> (12).csv".
			string csvFileName = $"{congregationData.Congregation.Name} {congregationData.ProgramUI.Persons} ({selectedPersons.Count}).csv";
			Microsoft.Win32.SaveFileDialog saveFileDialog;
			saveFileDialog = new()
			{
				FileName = csvFileName, // Default file name 
				DefaultExt = ProgramConstants.CSV_FILE_EXTENSION, // Default file extension
				Filter = "CSV Files (*.csv)|*.csv"
			};
			messageBoxResult = saveFileDialog.ShowDialog();
			if (messageBoxResult == true)
			{
				ProcessingImportExport = true;
				string result = await Task.Run(() => WritePersonsCsvFile(saveFileDialog.FileName, selectedPersons));
				ImportLog = result;
				ProcessingImportExport = false;

				if (!string.IsNullOrWhiteSpace(ImportLog))
				{
					Application.Current.Dispatcher.Invoke(new Action(() => new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()));
				}
				// Give the user an option to open the exported file now.
				else if (new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
				{
					// The shell opens the folder that contains the CSV, not the file itself.
					Process process = new()
					{
						StartInfo = new()
						{
							FileName = Path.GetDirectoryName(saveFileDialog.FileName),
							UseShellExecute = true,
							Verb = string.Empty,
						},
					};
					// If the shell cannot open the folder, a notice is shown instead of letting
					// the exception escape.
					try
					{
						process.Start();
					}
					catch (Exception)
					{
						Application.Current.Dispatcher.Invoke(new Action(() => new NoticeDialog(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()));
					}
				}
			}
		}
		#endregion

		#region IMPORT MAINTENANCE AND DUTIES
		/// <summary>
		/// Accepts a file of any type. ImportMaintenanceTasks does the parsing off the UI thread.
		/// </summary>
		private async void Import_MaintenanceTasks(object value)
		{
			using var _diagOp = Helpers.DiagnosticLogHelper.BeginOperation("ImportExport");
			OpenFileDialog openFileDialog = new()
			{
				Filter = "All Files (*.*)|*.*"
			};

			// Display OpenFileDialog by calling ShowDialog method 
			if (openFileDialog.ShowDialog() == true)
			{
				ProcessingImportExport = true;
				string result = await Task.Run(() => ImportMaintenanceTasks(openFileDialog.FileName));

				// Display our results.
				ImportLog = result;
				ProcessingImportExport = false;
				// The log title is built from the localized Maintenance and Tasks words, joined by
				// the UI space character, followed by " Import".
				HelperMethods.SaveOpenImportLog(congregationData, ImportLog, string.Concat(congregationData.ProgramUI.Maintenance, congregationData.ProgramUI.SPACECHAR, congregationData.ProgramUI.Tasks, " Import"));
			}
		}

		/// <summary>
		/// Follows the same pattern as the maintenance import, but calls ImportDuties2 and saves
		/// the log under the method's own name.
		/// </summary>
		private async void Import_Duties(object value)
		{
			using var _diagOp = Helpers.DiagnosticLogHelper.BeginOperation("ImportExport");
			OpenFileDialog openFileDialog = new()
			{
				Filter = "All Files (*.*)|*.*"
			};

			// Display OpenFileDialog by calling ShowDialog method 
			if (openFileDialog.ShowDialog() == true)
			{
				ProcessingImportExport = true;
				string result = await Task.Run(() => ImportDuties2(openFileDialog.FileName));

				// Display our results.
				ImportLog = result;
				ProcessingImportExport = false;
				HelperMethods.SaveOpenImportLog(congregationData, ImportLog, nameof(Import_Duties));
			}
		}
		#endregion
	}
}
