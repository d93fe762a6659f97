/*
 * Runs four user-driven import and export flows for the congregation, its territory addresses and
 * its phone numbers. Each flow asks for a file or folder, sets ProcessingImportExport to true,
 * hands the heavy work to a helper on a background task and stores the returned text in ImportLog.
 * It then clears the flag and either shows, saves or follows up on that text. For both exports an
 * empty or whitespace result means success, and any other text is shown as an error.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views;
using PublicSpeakerSharing;
using Syncfusion.Windows.Controls.Grid;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
	public partial class ImportExportViewModel : ObservableObject
	{
		#region Congregation
		/// <summary>
		/// The default file name joins the date, the congregation name and a localized label. The
		/// date is formatted with the user's short date format, and each '/' is replaced by '-'
		/// because a slash cannot appear in a file name, so a day/month/year format yields digits
		/// joined by hyphens.
		/// </summary>
		private async void ExportCongregationAccounts()
		{
			var sfd = new SaveFileDialog()
			{
				FileName = $"{DateTime.Now.ToString(CurrentAppViewModel.Instance.CurrentUser.Settings.ShortDateFormat).Replace('/', '-')}_{CurrentAppViewModel.Instance.CurrentUser.Congregation.Name}_{CurrentAppViewModel.Instance.CurrentUser.CongregationLanguageUI.Timothy}",
				DefaultExt = ".json",
				Filter = NWS.Shared.HelperClasses.Constants.FILE_EXPORT_FILTER
			};
			if (sfd.ShowDialog() == true)
			{
				ProcessingImportExport = true;
				// The export runs off the UI thread and returns error text, or an empty string
				// when nothing went wrong.
				string result = await Task.Run(() => HelperMethods.ExportCongregation(CurrentAppViewModel.Instance.CurrentUser, sfd.FileName));
				ImportLog = result;
				ProcessingImportExport = false;
				if (!string.IsNullOrWhiteSpace(ImportLog))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						new TwoLineMessageWindow(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.Error, ImportLog)
						{
							Owner = Application.Current.MainWindow,
							DataContext = this
						}.ShowDialog();
					});
				}
				else
				{
					var result_1 = new MessageDialog4(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.SavedSuccessfully, CurrentAppViewModel.Instance.CurrentUser.ProgramUI.OpenNow, string.Empty)
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog();
					// ShowDialog returns a nullable bool, so only an explicit true opens anything;
					// closing the dialog counts as no.
					if (result_1 == true)
					{
						Process process = new Process();
						// This opens the folder that holds the exported file rather than the file
						// itself. UseShellExecute is set so the shell can open a directory path.
						process.StartInfo.FileName = Path.GetDirectoryName(sfd.FileName);
						process.StartInfo.UseShellExecute = true;
						process.StartInfo.Verb = string.Empty;
						try
						{
							process.Start();
						}
						catch (Exception)
						{
							// Any failure to launch the shell becomes a notice instead of an
							// unhandled exception.
							Application.Current.Dispatcher.Invoke(() =>
							{
								new NoticeDialog(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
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
		/// <summary>
		/// The user must first confirm, because the import overwrites existing data, and then pick
		/// a folder; declining either step leaves all state untouched.
		/// </summary>
		public async void ImportCongregation()
		{
			using (DiagnosticLogHelper.BeginOperation(nameof(ImportCongregation), null, null, false, false))
			{
				if (new MessageDialog5(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.ImportingCongregationOverwriteExisting, CurrentAppViewModel.Instance.CurrentUser.ProgramUI.AreYouSure)
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog() == true)
				{
					var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog { IsFolderPicker = true };
					var result = dialog.ShowDialog();
					if (result == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
					{
						ProcessingImportExport = true;
						string id = CurrentAppViewModel.Instance.CurrentUser.Congregation.ID;
						// A congregation without an ID gets a newly generated unique one. If
						// generation throws, the busy flag is cleared and the exception text is
						// shown before returning, so the UI is not left stuck in the processing
						// state.
						if (string.IsNullOrWhiteSpace(id))
						{
							try
							{
								id = await HelperMethods.GenerateUniqueCongregationID(CurrentAppViewModel.Instance.CurrentUser, false);
							}
							catch (Exception ex)
							{
								ProcessingImportExport = false;
								ImportLog = ex.ToString();
								new MessageWindow2(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.Error, ImportLog)
								{
									Owner = Application.Current.MainWindow,
									DataContext = this
								}.ShowDialog();
								return;
							}
						}
						// The token is loaded and the sharing change log is written before the
						// congregation's ID and import markers change.
						await CurrentAppViewModel.Instance.CurrentUser.LoadTokenAsync(false);
						await Task.Run(() => ExpiryRecordUpdater.WriteSharingChangeLog(CurrentAppViewModel.Instance.CurrentUser));
						CurrentAppViewModel.Instance.CurrentUser.Congregation.ID = id;
						CurrentAppViewModel.Instance.CurrentUser.Congregation.ImportedFromCLMExplorer = true;
						CurrentAppViewModel.Instance.CurrentUser.Congregation.ImportedDate = DateTime.Now;
						// Every access right is unlocked on the current user before the import
						// runs.
						UserAccess access = new UserAccess();
						access.UnlockAll();
						CurrentAppViewModel.Instance.CurrentUser.SetUserAccess(access);
						// The import receives the chosen folder path and the ID resolved above,
						// whether that ID already existed or was just generated.
						string result2 = await Task.Run(() => ImportExportHelperMethods.ImportCongregation(dialog.FileName, id));
						ImportLog = result2;
						ProcessingImportExport = false;
						RaisePropertyChanged("ImportLog");
						// The resulting log is saved and opened under the localized Congregation
						// label.
						HelperMethods.SaveOpenImportLog(CurrentAppViewModel.Instance.CurrentUser, ImportLog, CurrentAppViewModel.Instance.CurrentUser.ProgramUI.Congregation);
					}
				}
			}
		}
		#endregion
		#region Territory
		/// <summary>
		/// The replacement warning appears only when a territory is selected. With none selected,
		/// the flow goes straight to the file picker and passes a null territory to the importer.
		/// </summary>
		public async void ImportAddressesFromAlba()
		{
			using (DiagnosticLogHelper.BeginOperation(nameof(ImportAddressesFromAlba), null, null, false, false))
			{
				if (SelectedTerritory != null)
				{
					var result = new MessageDialog4(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.ImportTerritoryAddressesMessage1 + Environment.NewLine + CurrentAppViewModel.Instance.CurrentUser.ProgramUI.Territory + ": " + CurrentAppViewModel.Instance.CurrentUser.GetTerritoryCodeAndName(0, SelectedTerritory) + Environment.NewLine + Environment.NewLine + CurrentAppViewModel.Instance.CurrentUser.ProgramUI.ImportTerritoryAddressesMessage2, CurrentAppViewModel.Instance.CurrentUser.ProgramUI.AreYouSure, string.Empty)
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog();
					if (result != true) return;
				}
				OpenFileDialog fd = new OpenFileDialog();
				fd.Filter = NWS.Shared.HelperClasses.Constants.FILE_OPEN_FILTERS_CSV;
				if (fd.ShowDialog() == true)
				{
					try
					{
						ProcessingImportExport = true;
						List<object> territories = HelperMethods.GetCSVRecords(fd.FileName, false, false);
						// More than 5000 CSV rows needs a second, stronger confirmation, so
						// exactly 5000 rows passes without it.
						if (territories.Count > 5000)
						{
							var result = new MessageDialog7(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.ImportTerritoryAddressesTooManyMessage1,
							CurrentAppViewModel.Instance.CurrentUser.ProgramUI.ImportTerritoryAddressesTooManyMessage2,
							CurrentAppViewModel.Instance.CurrentUser.ProgramUI.AreYouAbsolutelySure, string.Empty, string.Empty, true)
							{
								Owner = Application.Current.MainWindow,
								DataContext = this
							}.ShowDialog();
							if (result != true)
							{
								// The busy flag was already set above, so it has to be cleared
								// before returning here.
								ProcessingImportExport = false;
								return;
							}
						}
						// The parsed rows, the current user and the selected territory are passed
						// to the Alba importer on a background thread.
						string result2 = await Task.Run(() => DataImporterAlba.ImportTerritoryAddressesFromAlba(territories, CurrentAppViewModel.Instance.CurrentUser, SelectedTerritory));
						ImportLog = result2;
						ProcessingImportExport = false;
						// The import changes the address list and the next available ID, so
						// bindings on both are refreshed.
						RaisePropertyChanged("SelectedTerritoryAddresses");
						RaisePropertyChanged("NextID");
						HelperMethods.SaveOpenImportLog(CurrentAppViewModel.Instance.CurrentUser, ImportLog, CurrentAppViewModel.Instance.CurrentUser.ProgramUI.TerritoryAddresses + " " + CurrentAppViewModel.Instance.CurrentUser.ProgramUI.FromAlba);
					}
					catch (Exception ex)
					{
						// Any exception from reading the CSV or from the import clears the busy
						// flag and shows the full exception text.
						ProcessingImportExport = false;
						Application.Current.Dispatcher.Invoke(() =>
						{
							new TwoLineMessageWindow(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.Error, ex.ToString())
							{
								Owner = Application.Current.MainWindow,
								DataContext = this
							}.ShowDialog();
						});
					}
				}
				// The selection is cleared after both a completed and a cancelled file dialog.
				// Declining the first confirmation returns earlier, so in that case the selection
				// is kept.
				SelectedTerritory = null;
			}
		}
		#endregion
		#region Phone Numbers
		/// <summary>
		/// The default name is the congregation name plus a localized label, saved as CSV.
		/// </summary>
		public async void ExportPhoneNumbers()
		{
			SaveFileDialog sfd = new SaveFileDialog()
			{
				FileName = CurrentAppViewModel.Instance.CurrentUser.Congregation.Name + " " + CurrentAppViewModel.Instance.CurrentUser.CongregationLanguageUI.PhoneNumbers,
				DefaultExt = ".csv",
				Filter = NWS.Shared.HelperClasses.Constants.FILE_OPEN_FILTERS_CSV
			};
			if (sfd.ShowDialog() == true)
			{
				ProcessingImportExport = true;
				// The CSV writing runs off the UI thread, and the returned text is error output,
				// empty on success.
				string result = await Task.Run(() => ExportPhoneNumbersToCsv(sfd.FileName));
				ImportLog = result;
				ProcessingImportExport = false;
				if (!string.IsNullOrWhiteSpace(ImportLog))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						new TwoLineMessageWindow(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.Error, ImportLog)
						{
							Owner = Application.Current.MainWindow,
							DataContext = this
						}.ShowDialog();
					});
				}
				else if (new MessageDialog4(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.SavedSuccessfully, CurrentAppViewModel.Instance.CurrentUser.ProgramUI.OpenNow, string.Empty)
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog() == true)
				{
					Process process = new Process();
					// Unlike the congregation export, this opens the exported file itself rather
					// than its folder.
					process.StartInfo.FileName = sfd.FileName;
					process.StartInfo.Verb = string.Empty;
					try
					{
						process.Start();
					}
					catch (Exception)
					{
						Application.Current.Dispatcher.Invoke(() =>
						{
							new NoticeDialog(CurrentAppViewModel.Instance.CurrentUser.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
							{
								Owner = Application.Current.MainWindow,
								DataContext = this
							}.ShowDialog();
						});
					}
				}
			}
		}
		#endregion
	}
}
