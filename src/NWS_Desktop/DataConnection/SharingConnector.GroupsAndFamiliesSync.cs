using System;
using System.Linq;
using Newtonsoft.Json;

namespace NWS_Desktop.DataConnection {

	public partial class SharingConnector : MicroMvvm.ObservableObject {

		/// <summary>
		/// Syncs the field service groups data.
		/// </summary>
		private async System.Threading.Tasks.Task<System.String> SyncFieldServiceGroups(System.Int64 serverDataTimestamp, dynamic timestampsUpdated) {

			System.String sharingLog = String.Empty;
			System.String errorMessage = String.Empty;

			// ToDictionary throws on a duplicate ID, so a local list with repeated IDs goes
			// straight to the catch below, before anything is fetched or saved.
			try {

				//record local data
				System.Collections.Generic.Dictionary<System.String, object> localDataDictionary = this._nwsDataObject.FieldServiceGroups.ToDictionary(x => x.ID.ToString(), x => (object)x);

				//retrieve shared data from server
				var sharedDataDocumentSnapshot = await this._sharedDataCollectionReference.Document(NWS_Desktop.UI_Objects.ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_GROUPS).GetSnapshotAsync();

				//sync records
				System.Collections.Generic.List<System.Object> downloadedData, uploadToServerDictionary;
				(sharingLog, errorMessage, downloadedData, uploadToServerDictionary) = SyncSpecificSharedDataList(sharedDataDocumentSnapshot, localDataDictionary);
				if (!String.IsNullOrWhiteSpace(sharingLog)) {
					sharingLog = sharingLog + sharingLog + System.Environment.NewLine;
				}
				// A sync error skips both the local save and the upload and leaves the local
				// timestamp unchanged, so the next run compares against the same stamp.
				if (!String.IsNullOrWhiteSpace(errorMessage)) {
					sharingLog = sharingLog + errorMessage + System.Environment.NewLine;
				} else {
					//save downloaded data that is newer to database
					foreach (var data in downloadedData) {
						// The round trip through JSON turns the untyped record from the sync
						// result into a typed model; this step does not pass jsonSettings.
						var deserializedData = JsonConvert.DeserializeObject<NWS_Desktop.Models.FieldServiceGroup>(JsonConvert.SerializeObject(data));
						this._nwsDataObject.AddUpdateFieldServiceGroup(deserializedData, true);
					}

					//upload data to server that had newer data in local data file
					if (uploadToServerDictionary.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(this._nwsDataObject, NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceGroup)) {
						// The new stamp is taken before encrypting and is copied into
						// timestampsUpdated so the caller can record it. The upload holds the
						// whole local list, not only the records found newer. Duplicate IDs are
						// reduced to their first entry, so IDs 3, 5, 3 are sent as 3, 5.
						this._nwsDataObject.DataTimestamps.FieldServiceGroupsTimestamp = NWS_Desktop.Helpers.HelperMethods.GetTimestampUtcNow;
						timestampsUpdated.FieldServiceGroupsTimestamp = this._nwsDataObject.DataTimestamps.FieldServiceGroupsTimestamp;

						//save data that needs to be saved to server
						(System.Boolean isEncrypted, System.String encryptedData) = this.CompressEncryptSharedData(Newtonsoft.Json.JsonConvert.SerializeObject((this._nwsDataObject.FieldServiceGroups.GroupBy(x => x.ID).Select(x => x.First())).ToList(), this.jsonSettings));

						//if the data is not encrypted because it still needs an encryption key, don't reset data, due to signout coming
						if (isEncrypted == true) {
							// SetAsync replaces the whole document, leaving encryptedData as its
							// only field.
							await this._sharedDataCollectionReference.Document(NWS_Desktop.UI_Objects.ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_GROUPS).SetAsync(new { encryptedData });
						} else {
							//show error message
							sharingLog = this._nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedData;
						}
					} else {
						// Reached when nothing local is newer or the user may not edit this data.
						// The local stamp then takes the server's value, so newer local records
						// stay here but are not uploaded.
						this._nwsDataObject.DataTimestamps.FieldServiceGroupsTimestamp = serverDataTimestamp;
					}
				}

				return sharingLog;

			} catch (System.Exception ex) {

				// Exceptions are written to the error log and returned as text, so a failing data
				// set never throws to the caller.
				sharingLog = sharingLog + System.Environment.NewLine + "SyncFieldServiceGroups Error: " + ex.ToString();
				LogWriter.WriteErrorLog(sharingLog);
				return sharingLog;

			}

		}

		/// <summary>
		/// Syncs the other groups data.
		/// </summary>
		private async System.Threading.Tasks.Task<System.String> SyncOtherGroups(System.Int64 serverDataTimestamp, dynamic timestampsUpdated) {

			// Same steps as SyncFieldServiceGroups, for other groups, with the OtherGroup edit
			// access check.
			System.String sharingLog = String.Empty;
			System.String errorMessage = String.Empty;

			try {

				//record local data
				System.Collections.Generic.Dictionary<System.String, object> localDataDictionary = this._nwsDataObject.OtherGroups.ToDictionary(x => x.ID.ToString(), x => (object)x);

				//retrieve shared data from server
				var sharedDataDocumentSnapshot = await this._sharedDataCollectionReference.Document(NWS_Desktop.UI_Objects.ProgramConstants.CONGREGATION_SHARING_OTHER_GROUPS).GetSnapshotAsync();

				//sync records
				System.Collections.Generic.List<System.Object> downloadedData, uploadToServerDictionary;
				(sharingLog, errorMessage, downloadedData, uploadToServerDictionary) = SyncSpecificSharedDataList(sharedDataDocumentSnapshot, localDataDictionary);
				if (!String.IsNullOrWhiteSpace(sharingLog)) {
					sharingLog = sharingLog + sharingLog + System.Environment.NewLine;
				}
				if (!String.IsNullOrWhiteSpace(errorMessage)) {
					sharingLog = sharingLog + errorMessage + System.Environment.NewLine;
				} else {
					//save downloaded data that is newer to database
					foreach (var data in downloadedData) {
						var deserializedData = JsonConvert.DeserializeObject<NWS_Desktop.Models.OtherGroup>(JsonConvert.SerializeObject(data));
						this._nwsDataObject.AddUpdateOtherGroup(deserializedData, true);
					}

					//upload data to server that had newer data in local data file
					if (uploadToServerDictionary.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(this._nwsDataObject, NWS_Desktop.UI_Objects.Enums.DataTypes.OtherGroup)) {
						// As with service groups, the stamp is taken before the upload and passed
						// back through timestampsUpdated.
						this._nwsDataObject.DataTimestamps.OtherGroupsTimestamp = NWS_Desktop.Helpers.HelperMethods.GetTimestampUtcNow;
						timestampsUpdated.OtherGroupsTimestamp = this._nwsDataObject.DataTimestamps.OtherGroupsTimestamp;

						//save data that needs to be saved to server
						(System.Boolean isEncrypted, System.String encryptedData) = this.CompressEncryptSharedData(Newtonsoft.Json.JsonConvert.SerializeObject((this._nwsDataObject.OtherGroups.GroupBy(x => x.ID).Select(x => x.First())).ToList(), this.jsonSettings));

						//if the data is not encrypted because it still needs an encryption key, don't reset data, due to signout coming
						if (isEncrypted == true) {
							await this._sharedDataCollectionReference.Document(NWS_Desktop.UI_Objects.ProgramConstants.CONGREGATION_SHARING_OTHER_GROUPS).SetAsync(new { encryptedData });
						} else {
							//show error message
							sharingLog = this._nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedData;
						}
					} else {
						// Without edit access, newer local other groups are kept locally only.
						this._nwsDataObject.DataTimestamps.OtherGroupsTimestamp = serverDataTimestamp;
					}
				}

				return sharingLog;

			} catch (System.Exception ex) {

				sharingLog = sharingLog + System.Environment.NewLine + "SyncOtherGroups Error: " + ex.ToString();
				LogWriter.WriteErrorLog(sharingLog);
				return sharingLog;

			}

		}

		/// <summary>
		/// Syncs the families data.
		/// </summary>
		private async System.Threading.Tasks.Task<System.String> SyncFamilies(System.Int64 serverDataTimestamp, dynamic timestampsUpdated) {

			// Same steps as SyncFieldServiceGroups, for families, with the Family edit access
			// check.
			System.String sharingLog = String.Empty;
			System.String errorMessage = String.Empty;

			try {

				//record local data
				System.Collections.Generic.Dictionary<System.String, object> localDataDictionary = this._nwsDataObject.Families.ToDictionary(x => x.ID.ToString(), x => (object)x);

				//retrieve shared data from server
				var sharedDataDocumentSnapshot = await this._sharedDataCollectionReference.Document(NWS_Desktop.UI_Objects.ProgramConstants.CONGREGATION_SHARING_FAMILIES).GetSnapshotAsync();

				//sync records
				System.Collections.Generic.List<System.Object> downloadedData, uploadToServerDictionary;
				(sharingLog, errorMessage, downloadedData, uploadToServerDictionary) = SyncSpecificSharedDataList(sharedDataDocumentSnapshot, localDataDictionary);
				if (!String.IsNullOrWhiteSpace(sharingLog)) {
					sharingLog = sharingLog + sharingLog + System.Environment.NewLine;
				}
				if (!String.IsNullOrWhiteSpace(errorMessage)) {
					sharingLog = sharingLog + errorMessage + System.Environment.NewLine;
				} else {
					//save downloaded data that is newer to database
					foreach (var data in downloadedData) {
						var deserializedData = JsonConvert.DeserializeObject<NWS_Desktop.Models.Family>(JsonConvert.SerializeObject(data));
						this._nwsDataObject.AddUpdateFamily(deserializedData, true);
					}

					//upload data to server that had newer data in local data file
					if (uploadToServerDictionary.Count > 0 && CongregationSharingHelpers.HasEditUserAccessToThisSharedData(this._nwsDataObject, NWS_Desktop.UI_Objects.Enums.DataTypes.Family)) {
						// As with service groups, the stamp is taken before the upload and passed
						// back through timestampsUpdated.
						this._nwsDataObject.DataTimestamps.FamiliesTimestamp = NWS_Desktop.Helpers.HelperMethods.GetTimestampUtcNow;
						timestampsUpdated.FamiliesTimestamp = this._nwsDataObject.DataTimestamps.FamiliesTimestamp;

						//save data that needs to be saved to server
						(System.Boolean isEncrypted, System.String encryptedData) = this.CompressEncryptSharedData(Newtonsoft.Json.JsonConvert.SerializeObject((this._nwsDataObject.Families.GroupBy(x => x.ID).Select(x => x.First())).ToList(), this.jsonSettings));

						//if the data is not encrypted because it still needs an encryption key, don't reset data, due to signout coming
						if (isEncrypted == true) {
							await this._sharedDataCollectionReference.Document(NWS_Desktop.UI_Objects.ProgramConstants.CONGREGATION_SHARING_FAMILIES).SetAsync(new { encryptedData });
						} else {
							//show error message
							sharingLog = this._nwsDataObject.ProgramUI.DataCouldNotBeEncrypted + ": " + encryptedData;
						}
					} else {
						// Without edit access, newer local families are kept locally only.
						this._nwsDataObject.DataTimestamps.FamiliesTimestamp = serverDataTimestamp;
					}
				}

				return sharingLog;

			} catch (System.Exception ex) {

				sharingLog = sharingLog + System.Environment.NewLine + "SyncFamilies Error: " + ex.ToString();
				LogWriter.WriteErrorLog(sharingLog);
				return sharingLog;

			}

		}

	}

}
