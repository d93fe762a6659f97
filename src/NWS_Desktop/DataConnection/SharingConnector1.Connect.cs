/*
 * Connects the sharing client to its regional server in stages. It picks the configured region and
 * sends an encrypted authentication payload to obtain a token. It then maps the server's result
 * code to a SharingStatusTypes value and, when a token comes back, opens a Firestore database; on
 * full success it also builds the congregation's document and collection references. A local
 * status variable carries the outcome through every branch and is published to SharingStatus once
 * near the end, while ErrorMessage collects user-facing text and a local string collects a
 * timestamped log. Server time is recorded only after a successful, clock-checked authentication,
 * and it is cleared again whenever the final status is not Connected.
 */
#nullable enable
using Google.Cloud.Firestore;
using Grpc.Core;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Media.Animation;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
		/// <summary>
		/// The first tuple element is the accumulated timestamped log, not an error text; errors go
		/// to ErrorMessage. The second element is true only when authentication succeeds and the
		/// server marks the connection as a first connect. Timer is read only to stamp log entries.
		/// </summary>
		public async Task<(string errorMessage, bool firstConnect)> Connect(string ProjectId, string DatabaseName, Stopwatch Timer)
		{
			string log = string.Empty;
			bool firstConnect = false;

			// Clearing the server time, clock and messages first means a failed attempt never
			// leaves values from an earlier connection behind, and each branch below can append to
			// ErrorMessage.
			this.serverTimeBase = null;
			this.serverClock.Reset();
			this.ErrorMessage = string.Empty;
			this.MinorErrorMessage = string.Empty;

			try
			{
				// Takes the first region that MatchesSharingRegion accepts; when none does, client
				// is null and the else branch below reports a connection error naming the
				// configured region.
				var client = this.appContext.SharingRegions.FirstOrDefault(this.MatchesSharingRegion);

				if (client != null)
				{
					var status = SharingStatusTypes.Connecting;

					log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767176) + client.ServerName + Environment.NewLine;

					// The raw ProjectId is kept as the pending congregation id, while the
					// formatted resolvedId is what names the Firestore document further down.
					this.pendingCongregationId = ProjectId;
					var resolvedId = HelperMethods.FormatEncryptedCode(ProjectId);

					// The property is set right away so observers see Connecting during the
					// awaits; the local status is what gets published at the end.
					this.SharingStatus = SharingStatusTypes.Connecting;
					this.appContext.SharingSyncProgressTextMain = this.appContext.ProgramUI.Connecting;
					status = SharingStatusTypes.Connecting;

					var authPayload = this.EncryptAuthPayload(ProjectId, DatabaseName);

					log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": GetAuthenticationToken Started." + Environment.NewLine;

					/////////////////////
					//   Get Token
					/////////////////////
					var (getAuthTokenErrorMessage, authToken) =
						await this.GetAuthenticationToken(client, authPayload);

					// An empty message means the token call itself completed; any other text is a
					// transport-level failure, classified as InternetError when AccessRules
					// recognises a term in it and as ConnectionError otherwise.
					if (getAuthTokenErrorMessage != string.Empty)
					{
						this.ErrorMessage += getAuthTokenErrorMessage;

						if (AccessRules.ContainsRestrictedTerm(getAuthTokenErrorMessage))
						{
							status = SharingStatusTypes.InternetError;
						}
						else
						{
							status = SharingStatusTypes.ConnectionError;
						}

						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + getAuthTokenErrorMessage + Environment.NewLine;
					}
					else if (String.IsNullOrWhiteSpace(authToken.result)
						|| authToken.result == ProgramConstants.RESULT_ERROR)
					{
						this.ErrorMessage += authToken.errorMessage;

						// ErrorMessage was emptied at the start and nothing else was appended
						// before this point, so this test sees only the server's error text.
						if (AccessRules.ContainsRestrictedTerm(this.ErrorMessage))
						{
							status = SharingStatusTypes.InternetError;
						}
						else
						{
							status = SharingStatusTypes.ServerError;
						}

						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767300) + authToken.errorMessage + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_VERSION_INCORRECT)
					{
						status = SharingStatusTypes.ServerError;
						this.ErrorMessage += StringResolver.GetString(-280767282);
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767439) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_AUTHENTICATION_INCORRECT)
					{
						status = SharingStatusTypes.ConnectionError;
						this.ErrorMessage += this.appContext.ProgramUI.UnableToAuthenticateReconnect;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767368) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_SECURITY_INCORRECT)
					{
						status = SharingStatusTypes.ConnectionError;
						this.ErrorMessage += this.appContext.ProgramUI.TooManyFailedAttempts;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280766538) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_PERSON_REMOTELY_DELETED)
					{
						status = SharingStatusTypes.PersonRemotelyDeleteData;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280766525) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_PERSONID_NOT_EXIST)
					{
						status = SharingStatusTypes.PersonNotExist;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280766700) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_PERSONID_DEVICE_NOT_EXIST)
					{
						status = SharingStatusTypes.DeviceNotVerified;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280766626) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_PERSONID_DEVICE_CODE_INCORRECT)
					{
						status = SharingStatusTypes.VerificationCodeIncorrect;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280766731) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_VERSION_INCORRECT_SERVER_OUT_OF_DATE)
					{
						status = SharingStatusTypes.OldVersion;
						// The server's version is kept so the OldVersion status can be shown
						// together with it.
						this.SharingServerVersion = authToken.serverVersion;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280766972) + authToken.serverVersion + StringResolver.GetString(-280914433) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_CONGREGATION_KEY_INCORRECT)
					{
						status = SharingStatusTypes.CongregationKeyIncorrect;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280766890) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_CONGREGATION_REMOTELY_DELETED)
					{
						status = SharingStatusTypes.CongregationDeleted;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280768028) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_CONGREGATION_NOT_EXIST)
					{
						status = SharingStatusTypes.CongregationNotExist;
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280768202) + Environment.NewLine;
					}
					else if (authToken.result == ProgramConstants.RESULT_SUCCESS)
					{
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280768149) + Environment.NewLine;

						// Despite the variable's name, the difference is in minutes, server minus
						// local. For example, server 12:20 UTC against local 12:00 gives +20 and
						// is rejected below, while server 12:10 gives +10 and is accepted.
						var secondsDifference = (authToken.serverUTCTime.ToUniversalTime() - DateTime.UtcNow).TotalMinutes;

						// A default server time means the server sent no time at all. The method
						// hands off to HandleSyncException and returns before any status is
						// published, and serverTimeBase stays null from the reset at the start.
						if (authToken.serverUTCTime == default(DateTime))
						{
							this.HandleSyncException(StringResolver.GetString(-280768167), new InvalidOperationException(StringResolver.GetString(-280768337)), true);
							return (log, firstConnect);
						}

						// The clock check allows up to 15 minutes of skew either way. On rejection
						// the method sets ConnectionError directly and returns early, so the token
						// is never used and no Firestore setup happens.
						if (secondsDifference > 15 || secondsDifference < -15)
						{
							this.SharingStatus = SharingStatusTypes.ConnectionError;
							this.ErrorMessage += this.appContext.ProgramUI.CongregationSharingTimeIncorrectMessage + Environment.NewLine + Environment.NewLine + StringResolver.GetString(-280768288) + DateTime.UtcNow.ToString() + Environment.NewLine + StringResolver.GetString(-280768262) + authToken.serverUTCTime.ToString();
							log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Sharing Server UTC: " + authToken.serverUTCTime.ToString() + " - My UTC Time: " + DateTime.UtcNow.ToString() + Environment.NewLine;
							return (log, firstConnect);
						}

						// The base time and the clock restart are set together, so the clock's
						// elapsed time counts from the moment the server time was recorded.
						this.serverTimeBase = authToken.serverUTCTime.ToUniversalTime();

						this.serverClock.Restart();

						status = SharingStatusTypes.Connected;
						firstConnect = authToken.firstConnect;
						// int.Parse throws on a non-numeric person id; that exception lands in the
						// general catch below and turns the attempt into a ConnectionError or
						// InternetError.
						this.appContext.Settings.SharedPersonID = int.Parse(authToken.personID);

						// A verification token is stored only when the server sends one, and its
						// refresh time is stamped in UTC.
						if (!String.IsNullOrWhiteSpace(authToken.verificationToken))
						{
							this.appContext.Settings.VerificationToken = authToken.verificationToken;
							this.appContext.Settings.VerificationTokenRefreshed = DateTime.UtcNow;

							log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Token Saved." + Environment.NewLine;
						}
					}
					else
					{
						status = SharingStatusTypes.ServerError;
						this.ErrorMessage += authToken.result;

						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + authToken.result + Environment.NewLine;
					}

					// This block runs for any result that carries a token, not only for success.
					// Query references are still built only when status is Connected.
					if (!String.IsNullOrWhiteSpace(authToken.token))
					{
						log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Setting FirestoreDb Database" + Environment.NewLine;

						this.appContext.SharingSyncProgressTextMain = this.appContext.ProgramUI.Connecting;

						// The token is kept in a field before the database is opened with it.
						this.syncToken = authToken.token;

						var (GetFirestoreDatabaseerrorMessage, db) =
									await this.InitializeFirestoreAsync(this.syncToken, client.API, client.ServerName);

						// The field is overwritten even when initialisation failed, so a null here
						// replaces any earlier database.
						this.firestoreDb = db;

						if (this.firestoreDb != null
							&& string.IsNullOrWhiteSpace(GetFirestoreDatabaseerrorMessage))
						{
							log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767565) + Environment.NewLine;

							// Statuses other than Connected, for example OldVersion with a token,
							// get a database but no congregation references.
							if (status == SharingStatusTypes.Connected)
							{
								/////////////////////////
								//  Do Query References
								/////////////////////////
								this.congregationDocument = this.firestoreDb.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(resolvedId);
								// Every reference hangs off the same congregation document: the
								// shared collection and the shared-data collection sit under it,
								// and the timestamps document sits inside the shared-data
								// collection.
								this.congregationQuery = this.firestoreDb.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(resolvedId).Collection(ProgramConstants.FIREBASE_SHARED_COLLECTION);
								this.dataCollection = this.firestoreDb.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(resolvedId).Collection(FirestoreDatabaseVariables.Collection_SharedData);
								this.serverTimestampsDocument = this.dataCollection.Document(FirestoreDatabaseVariables.Document_DataTimestamps);
								log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Setting FirestoreDb Congregation References Complete." + Environment.NewLine;

								try
								{
									// Existing change listeners are stopped once the references
									// are replaced. A failure here is only logged and does not
									// change the connection status.
									await this.StopFirestoreChangeListenersAsync();
								}
								catch (Exception cex)
								{
									DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280767538) + cex.ToString(), cex, StringResolver.GetString(-280768167), false);
								}

								log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767696) + Environment.NewLine;
							}
						}
						else
						{
							// When the database could not be opened, its message is classified
							// like the token error, InternetError for recognised terms and
							// ConnectionError otherwise, and replaces whatever status the token
							// result gave.
							this.ErrorMessage += GetFirestoreDatabaseerrorMessage;

							if (AccessRules.ContainsRestrictedTerm(GetFirestoreDatabaseerrorMessage))
							{
								status = SharingStatusTypes.InternetError;
							}
							else
							{
								status = SharingStatusTypes.ConnectionError;
							}

							log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767718) + GetFirestoreDatabaseerrorMessage + Environment.NewLine;
						}

					}
					else
					{
						// A successful result without a token cannot proceed, so only Connected is
						// downgraded; error statuses keep their own value.
						if (status == SharingStatusTypes.Connected)
						{
							status = SharingStatusTypes.ConnectionError;
							log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Sharing was ended due to no token." + Environment.NewLine;
						}
					}

					// Every outcome other than Connected or Syncing is written to the diagnostic
					// log before the status is published.
					if (status != SharingStatusTypes.Connected
						&& status != SharingStatusTypes.Syncing)
					{
						DiagnosticLogHelper.Write(
							DiagnosticLogHelper.LogEventKind.Failed,
							"SharingConnector1.SetupConnection",
							() => new
							{
								Enter_ConnectionErrorText_Status = status,
								Enter_ConnectionErrorText_StatusText = status.ToString(),
							},
							true
						);
					}

					this.SharingStatus = status;
				}
				else
				{
					log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767849) + this.appContext.Settings.SharingServerRegion.ToString() + Environment.NewLine;

					// Without a matching region no authentication is attempted, and the user
					// message asks for the sharing connection to be started again.
					this.SharingStatus = SharingStatusTypes.ConnectionError;

					DiagnosticLogHelper.Write(
						DiagnosticLogHelper.LogEventKind.Failed,
						"SharingConnector1.SetupConnection",
						() => new
						{
							Enter_ConnectionErrorText_StatusText = this.SharingStatus.ToString(),
							Enter_ConnectionErrorText_Reason = new
							{
								Message = StringResolver.GetString(-280759033),
							},
						},
						true
					);

					this.ErrorMessage +=
						"Unable to setup Sharing Connection. " +
						"Please start Desktop and go to File Sharing window and start a sharing connection again. " +
						"Region: " + this.appContext.Settings.SharingServerRegion.ToString() + Environment.NewLine +
						"If this problem continues, please contact us.";
				}
			}
			catch (RpcException rex)
			{
				// The RpcException handler must stay ahead of the general Exception handler,
				// because C# rejects a catch that an earlier, broader catch already covers.
				DiagnosticLogHelper.Write(
					DiagnosticLogHelper.LogEventKind.Failed,
					StringResolver.GetString(-280768167),
					() => new
					{
						StatusCode = rex.StatusCode.ToString(),
						Failure = DiagnosticLogHelper.CaptureFailure(rex),
					},
					false
				);

				if (AccessRules.ContainsRestrictedTerm(rex.ToString()))
				{
					this.SharingStatus = SharingStatusTypes.InternetError;
				}
				else
				{
					this.SharingStatus = SharingStatusTypes.ConnectionError;
				}

				this.ErrorMessage += StringResolver.GetString(-280767969) + rex.ToString();
				log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280767885) + rex.ToString() + Environment.NewLine;
			}
			catch (Exception ex)
			{
				DiagnosticLogHelper.Write(
					DiagnosticLogHelper.LogEventKind.Failed,
					StringResolver.GetString(-280768167),
					() => new
					{
						Failure = DiagnosticLogHelper.CaptureFailure(ex),
					},
					false
				);

				var trace = new StackTrace(ex, true);
				// The last frame of an exception's trace is its outermost captured frame, normally
				// this method, so the number points at the line here that led to the failure. It
				// is 0 when no symbol information is available.
				int lineNumber = trace.GetFrame(trace.FrameCount - 1).GetFileLineNumber();

				if (AccessRules.ContainsRestrictedTerm(ex.ToString()))
				{
					this.SharingStatus = SharingStatusTypes.InternetError;
				}
				else
				{
					this.SharingStatus = SharingStatusTypes.ConnectionError;
				}

				this.ErrorMessage += StringResolver.GetString(-280767919) + lineNumber.ToString() + StringResolver.GetString(-280764993) + ex.ToString();
				log += StringResolver.GetString(-280767183) + Timer.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + StringResolver.GetString(-280765041) + lineNumber.ToString() + StringResolver.GetString(-280764993) + ex.ToString() + Environment.NewLine;
			}

			// A caught exception or any failed branch leaves a status other than Connected, so
			// serverTimeBase is non-null only after a fully successful connection.
			if (this.SharingStatus != SharingStatusTypes.Connected)
			{
				this.serverTimeBase = null;
				this.serverClock.Reset();
			}

			return (log, firstConnect);

		}
	}
}
