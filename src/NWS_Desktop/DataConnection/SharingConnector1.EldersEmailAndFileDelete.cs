/*
 * Runs two sharing operations that both need the class's Firebase auth link and pick a server
 * entry from appContext.SharingRegions. EmailAllEldersAsync posts the congregation ID and message
 * fields as JSON to a cloud function URL, with progress text shown while it runs. DeleteFile
 * removes one uploaded file from the region's storage and reports the outcome as a bool. The first
 * only logs its errors, while the second turns missing files and blank names into success.
 */
using Firebase.Auth;
using Firebase.Storage;
using Flurl.Http;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// Skips the post when firebaseAuthLink is null, and logs any exception instead of
        /// rethrowing, so callers cannot tell a failed send from a successful one.
        /// </summary>
        internal async Task EmailAllEldersAsync(string title, string message, string emailAddress)
        {
			try
			{
				if (firebaseAuthLink != null)
				{
					appContext.SharingSyncProgressTextMain = appContext.ProgramUI.Processing;
					appContext.SharingSyncProgressTextSecondary = appContext.ProgramUI.NotifyingAllElders;

					// Retrieve the Google Cloud Function URL from the currently selected sharing region
					string functionUrl1 = appContext.SharingRegions.FirstOrDefault(MatchesSharingRegion5)?.CloudFunction + NWS_Desktop.UI_Objects.ProgramConstants.CONGREGATION_SHARING_CLOUD_FUNCTION_EMAIL_ALL_ELDERS1;

					// If no region matches, ?. yields null and concatenation treats it as empty,
					// leaving only the constant as the URL.
					await functionUrl1
						.WithHeader("Content-Type", "application/json")
						.WithOAuthBearerToken(((FirebaseAuth)firebaseAuthLink).FirebaseToken)
						.PostJsonAsync(new
						{
							congregationID = appContext.Congregation.ID,
							title = title,
							message = message,
							emailAddress = emailAddress
						});
				}

				// Reached after a post or when no auth link exists; an exception jumps past it,
				// leaving the text set above.
				appContext.SharingSyncProgressTextSecondary = String.Empty;
			}
			catch (Grpc.Core.RpcException ex)
            {
                DiagnosticLogger.WriteErrorLog("Error sending sharing invitation email.\n\n" + ex?.ToString(), ex, nameof(EmailAllEldersAsync), false);
            }
			catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog("Error sending sharing invitation email.\n\n" + ex?.ToString(), ex, nameof(EmailAllEldersAsync), false);
            }
		}

		/// <summary>
		/// Returns false for missing auth, no matching region, an unsupported type or a storage
		/// error other than not-found.
		/// </summary>
		public async Task<bool> DeleteFile(DataTypes dataType, string fileName)
		{
			if (string.IsNullOrWhiteSpace(fileName))
			{
				return true;
			}

			if (this.firebaseAuthLink == null || string.IsNullOrWhiteSpace(((FirebaseAuth)this.firebaseAuthLink).FirebaseToken))
			{
				DiagnosticLogger.WriteErrorLog("DeleteFile: auth token is not available.", null, nameof(DeleteFile), false);
				return false;
			}

			ServerEndpoint sharingRegion = this.appContext.SharingRegions.FirstOrDefault(a => a.ID == this.appContext.Settings.SharingServerRegion);

			if (sharingRegion == null)
			{
				DiagnosticLogger.WriteErrorLog("DeleteFile: could not determine sharing region.", null, nameof(DeleteFile), false);
				return false;
			}

			string folderPath = string.Empty;
			// Only announcements, documents and territory maps have an online folder; the bucket
			// is the server name with that folder appended.
			if (dataType == NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationAnnouncement)
			{
				folderPath = NWS_Desktop.UI_Objects.ProgramConstants.ONLINE_ANNOUNCEMENTS_FOLDER;
			}
			else if (dataType == DataTypes.CongregationDocument)
			{
				folderPath = NWS_Desktop.UI_Objects.ProgramConstants.ONLINE_DOCUMENTS_FOLDER;
			}
			else if (dataType == DataTypes.Territory)
			{
				folderPath = NWS_Desktop.UI_Objects.ProgramConstants.ONLINE_MAPS_FOLDER;
			}
			else
			{
				DiagnosticLogger.WriteErrorLog("DeleteFile: unsupported data type: " + dataType.ToString(), null, nameof(DeleteFile), false);
				return false;
			}

			try
			{
				string bucket = sharingRegion.ServerName + folderPath;
				string congregationCode = HelperMethods.FormatEncryptedCode(this.appContext.Congregation.ID);

				// Deletes Congregations/{formatted congregation code}/{fileName} in that bucket,
				// reading the token when the request is made.
				await new Firebase.Storage.FirebaseStorage(bucket, new Firebase.Storage.FirebaseStorageOptions
				{
					AuthTokenAsyncFactory = () => Task.FromResult(((FirebaseAuth)this.firebaseAuthLink).FirebaseToken)
				})
				.Child("Congregations")
				.Child(congregationCode)
				.Child(fileName)
				.DeleteAsync();

				return true;
			}
			catch (Exception ex)
			{
				DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(DeleteFile), () => new
				{
					ex = DiagnosticLogHelper.CaptureFailure(ex)
				}, true);

				// Matching not-found markers in the exception text makes deleting an
				// already-removed file count as success.
				if (ex.ToString().Contains("404") || ex.ToString().Contains("NotFound") || ex.ToString().Contains("No such object"))
				{
					return true;
				}

				DiagnosticLogger.WriteErrorLog("Error in DeleteFile:\n\n" + ex?.ToString(), ex, nameof(DeleteFile), false);
				return false;
			}
		}
	}
}
