/*
 * Connects the sharing connector to a congregation on the server. It marks the status as syncing
 * and reads the congregation's Firestore document, keyed by the formatted congregation ID. It then
 * sends either a create or a welcome request before reporting connected. Failures set an error
 * status and return false.
 */
using Google.Cloud.Firestore;
using Grpc.Core;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
	public partial class SharingConnector1 : ObservableObject
	{
		#region ======== SHARING FROM SERVER ========
		/// <summary>Switch to the specified sharing congregation</summary>
		async Task<bool> ConnectToCongregation(string congregationName, bool createCongregation = false)
		{
			try
			{
				SharingStatus = SharingStatusTypes.Syncing;
				appContext.SharingSyncProgressTextMain = appContext.ProgramUI.Syncing;

				if (firestoreDb != null)
				{
					DocumentSnapshot congDocument = await firestoreDb.Collection("Congregations").Document(HelperMethods.FormatEncryptedCode(appContext.Congregation.ID)).GetSnapshotAsync();
					// The create request is sent when the caller asks for it, or when an existing
					// document has isEncrypted set to false; a missing document, or one without
					// that field, gets the welcome request.
					if (createCongregation == true || (congDocument.Exists && congDocument.ContainsField("isEncrypted") && congDocument.GetValue<bool>("isEncrypted") == false))
					{
						var result = await SendRequestAsync("createCongregation", new {
							congregationID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID),
							congregationName,
							version = ProgramConstants.MAJOR_VERSION });
					}
					else
					{
						var result = await SendRequestAsync("welcomeCongregation", new {
							congregationID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID),
							congregationName,
							version = ProgramConstants.MAJOR_VERSION });
					}
					SharingStatus = SharingStatusTypes.Connected;

					return true;
				}
				else
				{
					SharingStatus = SharingStatusTypes.ConnectionError;
					// With no database handle nothing is read, and the message is appended so
					// earlier error text stays.
					ErrorMessage += appContext.ProgramUI.CongregationSharingDidNotConnect;
					return false;
				}
			}
			catch (RpcException firestoreError)
			{
				// The status changes only if the handler did not deal with the error and the
				// status is still Syncing; the change runs on the UI thread.
				if (!HandleSyncException(nameof(ConnectToCongregation), firestoreError, false) && SharingStatus == SharingStatusTypes.Syncing)
				{
					Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.ConnectionErrorWrongPassword);
				}
			}
			catch (Exception ex)
			{
				if (!HandleSyncException(nameof(ConnectToCongregation), ex, false) && SharingStatus == SharingStatusTypes.Syncing)
				{
					Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.ConnectionError);
				}
			}
			// Reached only after an exception was caught.
			return false;
		}
		#endregion ======== SHARING FROM SERVER ========
	}
}
