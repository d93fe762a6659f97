/*
 * Shows the data received from the app that is waiting to be imported, and lets the user refresh,
 * import or delete it one type at a time. RefreshSummary turns the main view model's Received*
 * collections into one row per type with a count. Selecting a row fills DescriptionsList with one
 * line per waiting record. Import runs each record of the selected type through its import
 * operation between BeginSourceChange and EndSourceChange. It then deletes the imported records
 * from the app interchange store by AppImportID, keeps the failed ones as received, and sends a
 * server log. All shared state lives in the CongregationDataViewModel passed to the constructor.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	/// <summary>
	/// View model that lists the data received from the NWP App
	/// and lets users refresh, import or delete it.
	/// </summary>
	internal sealed class ImportSummaryViewModel : ObservableObject
	{
		/// <summary>
		/// Shared main view model. Every received collection, connector, permission check and UI
		/// string this class uses is read through it, and imports and deletes write back into its
		/// received collections.
		/// </summary>
		private readonly CongregationDataViewModel MainWindow_ViewModel;

		/// <summary>
		/// Backing field for the selected row; assigning through the property, not this field, is
		/// what refills DescriptionsList.
		/// </summary>
		private DataFieldInfo _SelectedNWPAppInterchangeDataSummaryItem;
		/// <summary>
		/// Rebuilt from scratch by RefreshSummary, holding only types whose received count is above
		/// zero.
		/// </summary>
		private readonly ObservableCollection<DataFieldInfo> _NWPAppInterchangeDataSummaryList = [];
		/// <summary>
		/// Holds per-record descriptions for the selected type, but an import reuses it for
		/// per-record results, which stay shown because the selection is then set to null.
		/// </summary>
		private readonly ObservableCollection<string> _DescriptionsList = [];

		public ImportSummaryViewModel(CongregationDataViewModel s_MainWindow_ViewModel)
		{
			MainWindow_ViewModel = s_MainWindow_ViewModel;
		}

		public ObservableCollection<DataFieldInfo> NWPAppInterchangeDataSummaryList => _NWPAppInterchangeDataSummaryList;

		public DataFieldInfo SelectedNWPAppInterchangeDataSummaryItem
		{
			get => _SelectedNWPAppInterchangeDataSummaryItem;
			set
			{
				// Assigning the same item again does nothing, so DescriptionsList is not rebuilt
				// for an unchanged selection.
				if (_SelectedNWPAppInterchangeDataSummaryItem != value)
				{
					_SelectedNWPAppInterchangeDataSummaryItem = value;
					RaisePropertyChanged(nameof(SelectedNWPAppInterchangeDataSummaryItem));
					// Clearing the selection raises the change but leaves DescriptionsList as it
					// was, which is how import results stay on screen.
					if (_SelectedNWPAppInterchangeDataSummaryItem != null)
					{
						SetDataContentForSelectedType();
					}
				}
			}
		}

		public ObservableCollection<string> DescriptionsList => _DescriptionsList;

		/// <summary>
		/// Rows are added in this fixed call order, and a null received collection counts as zero.
		/// For example, 3 publisher reports and no person records give one row with Count 3.
		/// Clearing the list does not clear SelectedNWPAppInterchangeDataSummaryItem, so an
		/// existing selection survives a refresh even if its row is gone.
		/// </summary>
		public void RefreshSummary()
		{
			// Populate the Interchange Data Summary List.
			NWPAppInterchangeDataSummaryList.Clear();
			// Display names are taken by position from ProgramUI.NWPAppInterchangeDataTypes,
			// except the auxiliary pioneer row, which uses its own string, so list positions do
			// not follow call order one to one.
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.PublisherReport, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[0], MainWindow_ViewModel.ReceivedPublisherReports?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.PersonInformation, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[1], MainWindow_ViewModel.ReceivedPersonInformation?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.EmergencyContact, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[2], MainWindow_ViewModel.ReceivedEmergencyContacts?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.AwayPeriod, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[3], MainWindow_ViewModel.ReceivedAwayPeriods?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.RequestLiterature, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[4], MainWindow_ViewModel.ReceivedLiteratureRequests?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.RequestAuxiliaryPioneer, MainWindow_ViewModel.ProgramUI.AuxiliaryPioneerApplication, MainWindow_ViewModel.ReceivedAuxiliaryPioneerRequests?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.RequestHospitality, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[5], MainWindow_ViewModel.ReceivedHospitalityRequests?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.RequestTerritory, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[6], MainWindow_ViewModel.ReceivedTerritoryRequests?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.MidweekMeetingAttendance, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[7], MainWindow_ViewModel.ReceivedMidweekMeetingAttendance?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.WeekendMeetingAttendance, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[8], MainWindow_ViewModel.ReceivedWeekendMeetingAttendance?.Count ?? 0);
			AddInterchangeDataSummaryItemIfValid(DataChangeTypes.TerritoryNewAddress, MainWindow_ViewModel.ProgramUI.NWPAppInterchangeDataTypes[13], MainWindow_ViewModel.ReceivedNewAddresses?.Count ?? 0);

			// Select first item in Interchange Data Summary List if nothing already selected.
			if (SelectedNWPAppInterchangeDataSummaryItem == null && NWPAppInterchangeDataSummaryList.Count > 0)
			{
				// Going through the property setter here also fills DescriptionsList for the first
				// row's type.
				SelectedNWPAppInterchangeDataSummaryItem = NWPAppInterchangeDataSummaryList[0];
			}
		}

		/// <summary>
		/// A count of zero or less adds no row, so empty types never appear in the summary.
		/// </summary>
		private void AddInterchangeDataSummaryItemIfValid(DataChangeTypes s_DataType, string s_DataName, int s_Count)
		{
			if (s_Count > 0)
			{
				NWPAppInterchangeDataSummaryList.Add(new() { DataType = s_DataType, DataName = s_DataName, Count = s_Count });
			}
		}

		/// <summary>
		/// Always clears first, so a type with no matching case, or a null collection, leaves the
		/// list empty.
		/// </summary>
		private void SetDataContentForSelectedType()
		{
			DescriptionsList.Clear();
			if (SelectedNWPAppInterchangeDataSummaryItem == null)
			{
				return;
			}

			switch (SelectedNWPAppInterchangeDataSummaryItem.DataType)
			{
				case DataChangeTypes.PublisherReport:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedPublisherReports);
					break;
				case DataChangeTypes.PersonInformation:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedPersonInformation);
					break;
				case DataChangeTypes.EmergencyContact:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedEmergencyContacts);
					break;
				case DataChangeTypes.AwayPeriod:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedAwayPeriods);
					break;
				case DataChangeTypes.RequestLiterature:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedLiteratureRequests);
					break;
				case DataChangeTypes.RequestAuxiliaryPioneer:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedAuxiliaryPioneerRequests);
					break;
				case DataChangeTypes.RequestHospitality:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedHospitalityRequests);
					break;
				case DataChangeTypes.RequestTerritory:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedTerritoryRequests);
					break;
				case DataChangeTypes.MidweekMeetingAttendance:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedMidweekMeetingAttendance);
					break;
				case DataChangeTypes.WeekendMeetingAttendance:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedWeekendMeetingAttendance);
					break;
				case DataChangeTypes.TerritoryNewAddress:
					PopulateDescriptionsList(MainWindow_ViewModel.ReceivedNewAddresses);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// One line per record: a publisher report is described by BuildPublisherReportDetails on a
		/// one-element array and trimmed, and any other record goes through DescribeLogObject. A
		/// null collection adds nothing.
		/// </summary>
		private void PopulateDescriptionsList<T>(IEnumerable<T> s_ReceivedDataList)
		{
			if (s_ReceivedDataList == null)
			{
				return;
			}

			foreach (T data in s_ReceivedDataList)
			{
				string description = data is PublisherReport report
					? SharingLogBuilder.BuildPublisherReportDetails(MainWindow_ViewModel, [report]).Trim()
					: SharingLogBuilder.DescribeLogObject(MainWindow_ViewModel, data);
				DescriptionsList.Add(description);
			}
		}

		#region Data Refresh

		/// <summary>
		/// Enabled only while the app connector is connected and the user may receive app data or
		/// auxiliary pioneer requests.
		/// </summary>
		public ICommand RefreshDataWaitingToReceive => new RelayCommand(RefreshData, () => MainWindow_ViewModel.AppConnector.AppStatus == AppStatus.Connected && (MainWindow_ViewModel.UserAccess.CanReceiveAppData || MainWindow_ViewModel.CanAppReceiveAuxiliaryPioneerRequests));

		private async void RefreshData()
		{
			// With congregation sharing enabled, a refresh is refused unless the sharing connector
			// is connected or syncing; the user gets a message dialog and nothing else runs.
			if (MainWindow_ViewModel.Congregation.CongregationSharingEnabled && MainWindow_ViewModel.SharingConnector1.SharingStatus != SharingStatusTypes.Connected && MainWindow_ViewModel.SharingConnector1.SharingStatus != SharingStatusTypes.Syncing)
			{
				new MessageDialog(StringResolver.GetString(-280633608), string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
				return;
			}

			// Nothing happens unless the user confirms this dialog.
			MessageDialog5 Dialog = new(MainWindow_ViewModel.ProgramUI.AreYouSure, MainWindow_ViewModel.ProgramUI.AppDataAutomaticallyRefreshed) { Owner = Application.Current.MainWindow, DataContext = this };
			if (Dialog.ShowDialog() == true)
			{
				// The same condition as the command's can-execute is checked again after the
				// dialog closes; if it fails, the summary is still rebuilt from what was already
				// received.
				if (MainWindow_ViewModel.AppConnector.AppStatus == AppStatus.Connected && (MainWindow_ViewModel.UserAccess.CanReceiveAppData || MainWindow_ViewModel.CanAppReceiveAuxiliaryPioneerRequests))
				{
					// The automatic import is awaited before new app data is received, and both
					// finish before RefreshSummary rebuilds the rows.
					await MainWindow_ViewModel.AppConnector.AutomaticallyImportAppData(false, false);
					await MainWindow_ViewModel.AppConnector.ReceiveNWPAppData();
				}
				RefreshSummary();
			}
		}

		#endregion Data Refresh

		#region Import

		/// <summary>
		/// Enabled with a selection and a program status other than Expired. Auxiliary pioneer
		/// requests need CanAppReceiveAuxiliaryPioneerRequests, and every other type needs
		/// CanReceiveAppData.
		/// </summary>
		public ICommand ImportData => new RelayCommand(ImportDataAsync, () => SelectedNWPAppInterchangeDataSummaryItem != null && MainWindow_ViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && (SelectedNWPAppInterchangeDataSummaryItem.DataType != DataChangeTypes.RequestAuxiliaryPioneer ? MainWindow_ViewModel.UserAccess.CanReceiveAppData : MainWindow_ViewModel.CanAppReceiveAuxiliaryPioneerRequests));

		private async void ImportDataAsync()
		{
			// With Individual program status, meeting attendance and literature request imports
			// only show a message naming the feature and its required edition; no data is touched.
			if (MainWindow_ViewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual &&
				(SelectedNWPAppInterchangeDataSummaryItem.DataType == DataChangeTypes.MidweekMeetingAttendance || SelectedNWPAppInterchangeDataSummaryItem.DataType == DataChangeTypes.WeekendMeetingAttendance))
			{
				new MessageDialog2(MainWindow_ViewModel.ProgramUI.MeetingAttendance + MainWindow_ViewModel.ProgramUI.SPACECHAR + MainWindow_ViewModel.ProgramUI.Import + ": " + MainWindow_ViewModel.ProgramUI.FeatureAvailableInCongregationSilverOrGold) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
			}
			else if (MainWindow_ViewModel.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual &&
				SelectedNWPAppInterchangeDataSummaryItem.DataType == DataChangeTypes.RequestLiterature)
			{
				new MessageDialog2(MainWindow_ViewModel.ProgramUI.LiteratureRequest + MainWindow_ViewModel.ProgramUI.SPACECHAR + MainWindow_ViewModel.ProgramUI.Import + ": " + MainWindow_ViewModel.ProgramUI.FeatureAvailableInCongregationSilverOrGold) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
			}
			else
			{
				// The import and its interchange deletions finish before the resulting log is sent
				// to the server as a one-element list.
				ServerLog log = await AddAccessLogAndSendToServerAsync(SelectedNWPAppInterchangeDataSummaryItem.DataType);
				await MainWindow_ViewModel.AppConnector.SendAppDataServerLogsAsync([log]);

				// This refresh runs while the old selection is still set, so it does not
				// auto-select the first row.
				RefreshSummary();

				// After data is imported, nothing will be selected
				// Need to remove the existing selected catagory
				SelectedNWPAppInterchangeDataSummaryItem = null;
			}
		}

		/// <summary>
		/// BeginSourceChange marks the following changes as a manual app import, and
		/// EndSourceChange sits in finally so the marker is closed even if an import or delete
		/// throws. Returns the log built by the matching branch, or null if the type matches no
		/// branch.
		/// </summary>
		private async Task<ServerLog> AddAccessLogAndSendToServerAsync(DataChangeTypes s_DataType)
		{
			// Collects the AppImportID of each record that imported successfully; only these are
			// deleted from the app interchange store at the end.
			List<string> DataIDs = [];
			MainWindow_ViewModel.BeginSourceChange(SharingDataChangeSource.NWPAppManualImport);

			ServerLog AccessLog = null;
			// Cleared so the screen shows one result line per record of this import instead of the
			// earlier descriptions.
			DescriptionsList.Clear();

			try
			{
				#region MEETING ATTENDANCE MIDWEEK

				// Every branch follows one pattern: import each record from a copy of the received
				// collection, record its result, put the failed records back as received, then
				// build the app log from the joined details.
				if (s_DataType == DataChangeTypes.MidweekMeetingAttendance)
				{
					string details = string.Empty;
					List<MeetingAttendanceRecord> RecordList = [];
					foreach (MeetingAttendanceRecord record in MainWindow_ViewModel.ReceivedMidweekMeetingAttendance.ToList())
					{
						// The returned string is either ProgramUI.ImportedSuccessfully or a
						// failure message, and AddReceivedDataToHistory branches on exactly that.
						string data = ImportOperations.ImportAttendanceRecord(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					// Replaces the received midweek attendance with only the records that did not
					// import successfully.
					ProcessImportedData(s_DataType, RecordList);

					// The details hold one "description: result" line per record, in the order the
					// records were imported.
					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.MeetingAttendanceRecord, details, false, true, null);
				}

				#endregion MEETING ATTENDANCE MIDWEEK

				#region MEETING ATTENDANCE WEEKEND

				else if (s_DataType == DataChangeTypes.WeekendMeetingAttendance)
				{
					string details = string.Empty;
					List<MeetingAttendanceRecord> RecordList = [];
					foreach (MeetingAttendanceRecord record in MainWindow_ViewModel.ReceivedWeekendMeetingAttendance.ToList())
					{
						string data = ImportOperations.ImportAttendanceRecord(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.MeetingAttendanceRecord, details, false, true, null);
				}

				#endregion MEETING ATTENDANCE WEEKEND

				#region PUBLISHER REPORT

				else if (s_DataType == DataChangeTypes.PublisherReport)
				{
					string details = string.Empty;
					List<PublisherReport> RecordList = [];
					foreach (PublisherReport record in MainWindow_ViewModel.ReceivedPublisherReports.ToList())
					{
						string data = ImportOperations.ImportPublisherReport(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.PublisherReport, details, false, true, null);
				}

				#endregion PUBLISHER REPORT

				#region PERSON INFORMATION

				else if (s_DataType == DataChangeTypes.PersonInformation)
				{
					string details = string.Empty;
					List<Person> RecordList = [];
					foreach (Person record in MainWindow_ViewModel.ReceivedPersonInformation.ToList())
					{
						string data = ImportOperations.UpdatePersonDetails(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.Person, details, false, true, null);
				}

				#endregion PERSON INFORMATION

				#region EMERGENCY CONTACT INFORMATION

				else if (s_DataType == DataChangeTypes.EmergencyContact)
				{
					string details = string.Empty;
					List<EmergencyContact> RecordList = [];
					foreach (EmergencyContact record in MainWindow_ViewModel.ReceivedEmergencyContacts.ToList())
					{
						string data = ImportOperations.ImportEmergencyContact(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.EmergencyContact, details, false, true, null);
				}

				#endregion EMERGENCY CONTACT INFORMATION

				#region AWAY PERIOD

				else if (s_DataType == DataChangeTypes.AwayPeriod)
				{
					string details = string.Empty;
					List<AwayPeriod> RecordList = [];
					foreach (AwayPeriod record in MainWindow_ViewModel.ReceivedAwayPeriods.ToList())
					{
						string data = NWS_Desktop.DataConnection.AppDataImporter.ImportAwayPeriod(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.AwayPeriod, details, false, true, null);
				}

				#endregion AWAY PERIOD

				#region REQUEST - TERRITORY

				else if (s_DataType == DataChangeTypes.RequestTerritory)
				{
					string details = string.Empty;
					List<TerritoryRequest> RecordList = [];
					foreach (TerritoryRequest record in MainWindow_ViewModel.ReceivedTerritoryRequests.ToList())
					{
						string data = ImportOperations.ImportTerritoryRequest(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.Territory, details, false, true, null);
				}

				#endregion REQUEST - TERRITORY

				#region REQUEST - LITERATURE

				else if (s_DataType == DataChangeTypes.RequestLiterature)
				{
					string details = string.Empty;
					List<LiteratureRequest> RecordList = [];
					foreach (LiteratureRequest record in MainWindow_ViewModel.ReceivedLiteratureRequests.ToList())
					{
						string data = ImportOperations.ImportLiteratureRequest(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.LiteratureRequest, details, false, true, null);
				}

				#endregion REQUEST - LITERATURE

				#region REQUEST - AUXILIARY PIONEER

				else if (s_DataType == DataChangeTypes.RequestAuxiliaryPioneer)
				{
					string details = string.Empty;
					List<AuxiliaryPioneerRequest> RecordList = [];
					foreach (AuxiliaryPioneerRequest record in MainWindow_ViewModel.ReceivedAuxiliaryPioneerRequests.ToList())
					{
						string data = ImportOperations.ImportAuxiliaryPioneerRequest(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.PublisherReport, details, false, true, null);
				}

				#endregion REQUEST - AUXILIARY PIONEER

				#region REQUEST - HOSPITALITY

				else if (s_DataType == DataChangeTypes.RequestHospitality)
				{
					string details = string.Empty;
					List<HospitalityRequest> RecordList = [];
					foreach (HospitalityRequest record in MainWindow_ViewModel.ReceivedHospitalityRequests.ToList())
					{
						string data = ImportOperations.ImportHospitalityRequest(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.WeekendMeetingSchedule, details, false, true, null);
				}

				#endregion REQUEST - HOSPITALITY

				#region NEW TERRITORY ADDRESSES

				else if (s_DataType == DataChangeTypes.TerritoryNewAddress)
				{
					string details = string.Empty;
					List<TerritoryAddress> RecordList = [];
					foreach (TerritoryAddress record in MainWindow_ViewModel.ReceivedNewAddresses.ToList())
					{
						string data = NWS_Desktop.DataConnection.AppDataImporter.ImportNewAddress(MainWindow_ViewModel, record);
						details += AddReceivedDataToHistory(record, data, DataIDs, RecordList);
					}

					ProcessImportedData(s_DataType, RecordList);

					AccessLog = SharingLogBuilder.CreateAppLog(MainWindow_ViewModel, DataTypes.TerritoryAddress, details, false, true, null);
				}

				#endregion NEW TERRITORY ADDRESSES

				// Runs after whichever branch matched and deletes only the collected IDs; when
				// every record failed, the list is empty.
				await MainWindow_ViewModel.AppConnector.DeleteNWPAppInterchangeDataFields(s_DataType, DataIDs);
			}
			finally
			{
				MainWindow_ViewModel.EndSourceChange(SharingDataChangeSource.NWPAppManualImport);
			}

			return AccessLog;
		}

		/// <summary>
		/// Adds a result line to DescriptionsList and sorts the record by outcome. The result
		/// counts as a success only when it equals ProgramUI.ImportedSuccessfully. A success adds
		/// the record's non-blank AppImportID to s_DataIDs, and anything else adds the record to
		/// s_ApprovedRecordList, which is then restored as received. Returns "description: result"
		/// plus a newline for the log.
		/// </summary>
		private string AddReceivedDataToHistory<T>(T s_RecordData, string s_RecordDataString, List<string> s_DataIDs, List<T> s_ApprovedRecordList)
		{
			string description;
			if (s_RecordData is PublisherReport report)
			{
				// For reports only trailing carriage returns and line feeds are removed here; the
				// full Trim is applied just for the screen line.
				description = SharingLogBuilder.BuildPublisherReportDetails(MainWindow_ViewModel, [report]).TrimEnd(['\r', '\n']);
			}
			else
			{
				description = SharingLogBuilder.DescribeLogObject(MainWindow_ViewModel, s_RecordData);
			}
			DescriptionsList.Add(BuildImportResultString(s_RecordDataString, description.Trim()));

			if (s_RecordDataString == MainWindow_ViewModel.ProgramUI.ImportedSuccessfully)
			{
				string dataID = GetDataID(s_RecordData);
				if (!string.IsNullOrWhiteSpace(dataID))
				{
					s_DataIDs.Add(dataID);
				}
			}
			else
			{
				s_ApprovedRecordList.Add(s_RecordData);
			}
			// Uses the description before the full Trim, so any leading whitespace survives in the
			// log text but not on screen.
			return description + ": " + s_RecordDataString + Environment.NewLine;
		}

		/// <summary>
		/// Makes the received collection for the type equal to s_ItemList: it is cleared first and
		/// then each item is added back. An empty list leaves nothing received for that type. Items
		/// must be materialized before this call, because a lazy query over the same collection
		/// would be read after the clear.
		/// </summary>
		private void ProcessImportedData<T>(DataChangeTypes s_DataType, IEnumerable<T> s_ItemList)
		{
			MainWindow_ViewModel.ClearReceivedRecords(s_DataType);

			foreach (var item in s_ItemList)
			{
				MainWindow_ViewModel.AddReceivedRecord(s_DataType, item);
			}
		}

		/// <summary>
		/// Reads AppImportID from each known record type; any other object yields an empty string,
		/// which AddReceivedDataToHistory skips.
		/// </summary>
		private string GetDataID(object s_RecordData)
		{
			if (s_RecordData is MeetingAttendanceRecord meetingAttendanceRecord)
			{
				return meetingAttendanceRecord.AppImportID;
			}
			else if (s_RecordData is PublisherReport publisherReport)
			{
				return publisherReport.AppImportID;
			}
			else if (s_RecordData is Person person)
			{
				return person.AppImportID;
			}
			else if (s_RecordData is EmergencyContact emergencyContact)
			{
				return emergencyContact.AppImportID;
			}
			else if (s_RecordData is AwayPeriod awayPeriod)
			{
				return awayPeriod.AppImportID;
			}
			else if (s_RecordData is TerritoryRequest territoryRequest)
			{
				return territoryRequest.AppImportID;
			}
			else if (s_RecordData is LiteratureRequest literatureRequest)
			{
				return literatureRequest.AppImportID;
			}
			else if (s_RecordData is AuxiliaryPioneerRequest auxiliaryPioneerRequest)
			{
				return auxiliaryPioneerRequest.AppImportID;
			}
			else if (s_RecordData is HospitalityRequest hospitalityRequest)
			{
				return hospitalityRequest.AppImportID;
			}
			else if (s_RecordData is TerritoryAddress territoryAddress)
			{
				return territoryAddress.AppImportID;
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// A success gives "ImportedSuccessfully: summary". A failure gives "ImportFailed: summary"
		/// followed by a newline and the failure text, so the reason appears under the record.
		/// </summary>
		private string BuildImportResultString(string s_Result, string s_DataSummary)
		{
			if (s_Result == MainWindow_ViewModel.ProgramUI.ImportedSuccessfully)
			{
				return MainWindow_ViewModel.ProgramUI.ImportedSuccessfully + ": " + s_DataSummary;
			}
			else
			{
				return MainWindow_ViewModel.ProgramUI.ImportFailed + ": " + s_DataSummary + Environment.NewLine + s_Result;
			}
		}

		#endregion IMPORT

		#region Delete

		public ICommand DeleteData => new RelayCommand(DeleteDataAsync, CanDeleteData);

		/// <summary>
		/// Same rules as import, plus deleting publisher reports needs
		/// CanAppReceiveAppDataPublisherReports.
		/// </summary>
		private bool CanDeleteData()
		{
			return (SelectedNWPAppInterchangeDataSummaryItem != null && MainWindow_ViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && (SelectedNWPAppInterchangeDataSummaryItem.DataType != DataChangeTypes.PublisherReport || MainWindow_ViewModel.UserAccess.CanAppReceiveAppDataPublisherReports) && (SelectedNWPAppInterchangeDataSummaryItem.DataType != DataChangeTypes.RequestAuxiliaryPioneer ? MainWindow_ViewModel.UserAccess.CanReceiveAppData : MainWindow_ViewModel.CanAppReceiveAuxiliaryPioneerRequests));
		}

		private async void DeleteDataAsync()
		{
			// Deletion runs only after the user confirms this warning.
			MessageDialog5 WarningDialog = new(MainWindow_ViewModel.ProgramUI.WarningPermanentlyDeleteData, MainWindow_ViewModel.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this };
			if (WarningDialog.ShowDialog() == true)
			{
				// The selected type is read here, before the selection is cleared below.
				await DeleteDataOfType(SelectedNWPAppInterchangeDataSummaryItem.DataType);
				RefreshSummary();

				// After data is deleted, nothing will be selected
				// Need to remove the existing selected catagory
				SelectedNWPAppInterchangeDataSummaryItem = null;
			}
		}

		/// <summary>
		/// When PublisherRecordsGroupID is -1 or the type is not publisher reports, every received
		/// record of the type is cleared locally and then the whole type is deleted from the
		/// interchange store.
		/// </summary>
		private async Task DeleteDataOfType(DataChangeTypes type)
		{
			// A publisher records group limits deletion to reports CanAccessReport allows. For
			// example, with 5 received reports and 3 accessible, the 3 IDs are deleted from the
			// app store and the other 2 stay received.
			if (type == DataChangeTypes.PublisherReport && MainWindow_ViewModel.UserAccess.PublisherRecordsGroupID != -1)
			{
				// Materialized once so the Contains check below tests against a fixed set of
				// reports.
				List<PublisherReport> accessibleRecords = MainWindow_ViewModel.ReceivedPublisherReports.Where(CanAccessReport).ToList();
				await MainWindow_ViewModel.AppConnector.DeleteNWPAppInterchangeDataFields(type, accessibleRecords.Select(x => x.AppImportID));
				// The ToList runs before ProcessImportedData clears the received collection it
				// reads from.
				ProcessImportedData(type, MainWindow_ViewModel.ReceivedPublisherReports.Where(x => accessibleRecords.Contains(x) == false).ToList());
			}
			else
			{
				MainWindow_ViewModel.ClearReceivedRecords(type);
				await MainWindow_ViewModel.AppConnector.DeleteNWPAppInterchangeData(type);
			}
		}

		/// <summary>
		/// Method-group predicate for the Where above, passing the shared view model into
		/// AccessRules.
		/// </summary>
		private bool CanAccessReport(PublisherReport s_Report)
		{
			return AccessRules.CanAccessPublisherReport(MainWindow_ViewModel, s_Report);
		}

		#endregion Delete
	}
}
