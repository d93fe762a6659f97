/*
 * Synchronizes CO visit activities and two ID groups of territories between the local data object
 * and Firestore documents in the shared data collection. Each method keys its local items by ID
 * string, reads one document, and hands both to SyncSpecificSharedDataList, which returns a log,
 * an error text and two change lists. If the error text is empty, the first list is merged into
 * local data, and a non-empty second list leads to an upload of the whole local list when the user
 * has edit access. Every method catches its own exceptions and returns the log rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection;

public partial class SharingConnector : ObservableObject
{
	/// <summary>
	/// serverDataTimestamp becomes the local timestamp whenever nothing is uploaded;
	/// timestampsUpdated is dynamic, so its property assignment is resolved at runtime.
	/// </summary>
	private async Task<string> SyncCOVisitActivities(long serverDataTimestamp, dynamic timestampsUpdated)
	{
		string sharingLog;
		string text = (sharingLog = "");
		try
		{
			// ToDictionary throws on a duplicate ID, which ends in the catch block before any
			// change is applied or uploaded.
			Dictionary<string, object> localDataDictionary = _nwsDataObject!.COVisitActivities.ToDictionary((COVisitActivity x) => x.ID.ToString(), (COVisitActivity x) => (object)x);
			DocumentSnapshot documentSnapshot = await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_CO_VISIT_ACTIVITIES).GetSnapshotAsync();
			(sharingLog, text, List<object> localChanges, List<object> serverChanges) = SyncSpecificSharedDataList(documentSnapshot, localDataDictionary);
			if (!string.IsNullOrWhiteSpace(sharingLog))
			{
				sharingLog += sharingLog + Environment.NewLine;
			}
			// A non-empty error text skips both merging and uploading and leaves the stored
			// timestamp unchanged.
			if (!string.IsNullOrWhiteSpace(text))
			{
				sharingLog = sharingLog + text + Environment.NewLine;
			}
			else
			{
				foreach (object item in localChanges)
				{
					// The JSON round trip turns each change object, whatever its runtime type,
					// into a typed COVisitActivity before it is merged with fromSharing set.
					string value = JsonConvert.SerializeObject(item);
					COVisitActivity obj = JsonConvert.DeserializeObject<COVisitActivity>(value);
					_nwsDataObject.AddUpdateCOVisitActivity(obj, fromSharing: true);
				}
				// Without server changes or edit access, the else branch sets the local timestamp
				// to the server's, so the local copy counts as current.
				if (serverChanges.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.COVisitActivity))
				{
					// The new timestamp is saved locally and copied into timestampsUpdated so the
					// caller receives the same value.
					_nwsDataObject.DataTimestamps.COVisitActivitiesTimestamp = HelperMethods.GetTimestampUtcNow;
					timestampsUpdated.COVisitActivitiesTimestamp = _nwsDataObject.DataTimestamps.COVisitActivitiesTimestamp;
					bool wasEncrypted = false;
					// The payload is the full local list grouped by ID, keeping the first item per
					// ID; two entries with ID 5 upload as one.
					string data = "";
					(wasEncrypted, data) = CompressEncryptSharedData(JsonConvert.SerializeObject((from x in _nwsDataObject.COVisitActivities
						group x by x.ID into x
						select x.First()).ToList(), jsonSettings));
					if (wasEncrypted)
					{
						// SetAsync replaces the document with one data field holding the
						// compressed, encrypted payload.
						await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_CO_VISIT_ACTIVITIES).SetAsync(new { data = data });
					}
					else
					{
						// On failed encryption nothing is written, and the returned log becomes
						// this message followed by the returned data.
						sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + data;
					}
				}
				else
				{
					_nwsDataObject.DataTimestamps.COVisitActivitiesTimestamp = serverDataTimestamp;
				}
			}
			return sharingLog;
		}
		catch (Exception ex)
		{
			// The full exception text goes to the error log and is returned, so the caller sees it
			// as well.
			sharingLog = sharingLog + Environment.NewLine + "SyncCOVisitActivities Error: " + ex.ToString();
			LogWriter.WriteErrorLog(sharingLog);
			return sharingLog;
		}
	}

	/// <summary>
	/// Follows the same steps as SyncCOVisitActivities, but only for territories whose ID
	/// IsIDInGroup puts in group 1, and uses the Territories1 document and timestamp.
	/// </summary>
	private async Task<string> SyncTerritories1(long serverDataTimestamp, dynamic timestampsUpdated)
	{
		string sharingLog;
		string text = (sharingLog = "");
		try
		{
			// Only group 1 territories are compared; group 2 is synced separately by
			// SyncTerritories2.
			Dictionary<string, object> localDataDictionary = _nwsDataObject!.Territories.Where((Territory x) => HelperMethods.IsIDInGroup(x.ID, 1)).ToDictionary((Territory x) => x.ID.ToString(), (Territory x) => (object)x);
			DocumentSnapshot documentSnapshot = await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORIES1).GetSnapshotAsync();
			(sharingLog, text, List<object> localChanges, List<object> serverChanges) = SyncSpecificSharedDataList(documentSnapshot, localDataDictionary);
			if (!string.IsNullOrWhiteSpace(sharingLog))
			{
				sharingLog += sharingLog + Environment.NewLine;
			}
			if (!string.IsNullOrWhiteSpace(text))
			{
				sharingLog = sharingLog + text + Environment.NewLine;
			}
			else
			{
				foreach (object item in localChanges)
				{
					string value = JsonConvert.SerializeObject(item);
					Territory obj = JsonConvert.DeserializeObject<Territory>(value);
					_nwsDataObject.AddUpdateTerritory(obj, fromSharing: true);
				}
				if (serverChanges.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Territory1))
				{
					_nwsDataObject.DataTimestamps.Territories1Timestamp = HelperMethods.GetTimestampUtcNow;
					timestampsUpdated.Territories1Timestamp = _nwsDataObject.DataTimestamps.Territories1Timestamp;
					bool wasEncrypted = false;
					// The group filter is applied again for the upload, so territories from other
					// groups are never written to this document.
					string data = "";
					(wasEncrypted, data) = CompressEncryptSharedData(JsonConvert.SerializeObject((from x in (from x in _nwsDataObject.Territories
						where HelperMethods.IsIDInGroup(x.ID, 1)
						select x).ToList()
						group x by x.ID into x
						select x.First()).ToList(), jsonSettings));
					if (wasEncrypted)
					{
						await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORIES1).SetAsync(new { data = data });
					}
					else
					{
						sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + data;
					}
				}
				else
				{
					_nwsDataObject.DataTimestamps.Territories1Timestamp = serverDataTimestamp;
				}
			}
			return sharingLog;
		}
		catch (Exception ex)
		{
			sharingLog = sharingLog + Environment.NewLine + "SyncTerritories1 Error: " + ex.ToString();
			LogWriter.WriteErrorLog(sharingLog);
			return sharingLog;
		}
	}

	/// <summary>
	/// Repeats SyncTerritories1 for group 2, using the Territories2 document and
	/// Territories2Timestamp.
	/// </summary>
	private async Task<string> SyncTerritories2(long serverDataTimestamp, dynamic timestampsUpdated)
	{
		string sharingLog;
		string text = (sharingLog = "");
		try
		{
			// IsIDInGroup with 2 picks the territories this document holds; a duplicate ID among
			// them throws and is caught below.
			Dictionary<string, object> localDataDictionary = _nwsDataObject!.Territories.Where((Territory x) => HelperMethods.IsIDInGroup(x.ID, 2)).ToDictionary((Territory x) => x.ID.ToString(), (Territory x) => (object)x);
			DocumentSnapshot documentSnapshot = await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORIES2).GetSnapshotAsync();
			(sharingLog, text, List<object> localChanges, List<object> serverChanges) = SyncSpecificSharedDataList(documentSnapshot, localDataDictionary);
			if (!string.IsNullOrWhiteSpace(sharingLog))
			{
				sharingLog += sharingLog + Environment.NewLine;
			}
			if (!string.IsNullOrWhiteSpace(text))
			{
				sharingLog = sharingLog + text + Environment.NewLine;
			}
			else
			{
				foreach (object item in localChanges)
				{
					string value = JsonConvert.SerializeObject(item);
					Territory obj = JsonConvert.DeserializeObject<Territory>(value);
					_nwsDataObject.AddUpdateTerritory(obj, fromSharing: true);
				}
				if (serverChanges.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Territory1))
				{
					_nwsDataObject.DataTimestamps.Territories2Timestamp = HelperMethods.GetTimestampUtcNow;
					timestampsUpdated.Territories2Timestamp = _nwsDataObject.DataTimestamps.Territories2Timestamp;
					bool wasEncrypted = false;
					string data = "";
					(wasEncrypted, data) = CompressEncryptSharedData(JsonConvert.SerializeObject((from x in (from x in _nwsDataObject.Territories
						where HelperMethods.IsIDInGroup(x.ID, 2)
						select x).ToList()
						group x by x.ID into x
						select x.First()).ToList(), jsonSettings));
					if (wasEncrypted)
					{
						await _sharedDataCollectionReference!.Document(ProgramConstants.CONGREGATION_SHARING_TERRITORIES2).SetAsync(new { data = data });
					}
					else
					{
						sharingLog = _nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + data;
					}
				}
				else
				{
					// The server timestamp is adopted when no upload happens, whether because
					// there were no server changes or because edit access is missing.
					_nwsDataObject.DataTimestamps.Territories2Timestamp = serverDataTimestamp;
				}
			}
			return sharingLog;
		}
		catch (Exception ex)
		{
			// The method name in the message tells this error apart from the group 1 and CO visit
			// errors in the shared log.
			sharingLog = sharingLog + Environment.NewLine + "SyncTerritories2 Error: " + ex.ToString();
			LogWriter.WriteErrorLog(sharingLog);
			return sharingLog;
		}
	}
}
