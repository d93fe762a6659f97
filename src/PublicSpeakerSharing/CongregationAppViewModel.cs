/*
 * Runs the desktop side of the companion app connection for one CongregationDataViewModel. It
 * turns the AppConnector's status into the AppViews screen to show, and exposes WPF commands to
 * enable, connect, reconnect, change region, change PIN, refresh or disable the app. Connecting
 * goes through ConnectAppAsync, which may then run UpdatePersonsStatusAsync and
 * RefreshAppDataAsync; refresh commands mark records through RefreshDataType, which ends with
 * BuildDataToSend. Most flows read the result of each step back from AppConnector.AppStatus after
 * every await rather than from return values. The suppressAutoRefresh flag is shared across flows
 * so automatic imports are skipped mid-flow, and a set of nullable flags backs a network
 * diagnostics dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
	internal sealed partial class CongregationAppViewModel : ObservableObject
	{
		/// <summary>
		/// Always subscribes to congregation data changes, but to connector changes only if an
		/// AppConnector exists at construction. Without a connector here, later connector status
		/// changes never reach UpdateAppView through this handler.
		/// </summary>
		public CongregationAppViewModel(CongregationDataViewModel congregationData)
		{
			this.congregationData = congregationData;
			this.congregationData.PropertyChanged += this.OnCongregationDataPropertyChanged;
			if (this.congregationData.AppConnector != null)
			{
				// The delegate is kept in appConnectorPropertyChangedHandler, so the instance
				// subscribed here stays reachable from this object.
				this.appConnectorPropertyChangedHandler = new PropertyChangedEventHandler(this.OnAppConnectorPropertyChanged);
				this.congregationData.AppConnector.PropertyChanged += this.appConnectorPropertyChangedHandler;
			}
		}

		/// <summary>
		/// Holds the last list returned by the server status check. ApplyPersonsStatus replaces it
		/// and OnCongregationDataPropertyChanged resets it to an empty list. The setter raises no
		/// notification; UpdatePersonsStatusAsync raises one in its finally block.
		/// </summary>
		public List<PersonVerificationState> AppPersonsStatusResults
		{
			get
			{
				return this.appPersonsStatusResults;
			}
			private set
			{
				this.appPersonsStatusResults = value;
			}
		}

		/// <summary>
		/// True only while UpdatePersonsStatusAsync holds its semaphore; like
		/// AppPersonsStatusResults, its setter raises no change notification.
		/// </summary>
		public bool IsCheckingAppPersonsStatus
		{
			get
			{
				return this.isCheckingAppPersonsStatus;
			}
			private set
			{
				this.isCheckingAppPersonsStatus = value;
			}
		}

		/// <summary>
		/// The screen currently chosen by UpdateAppView; a notification is raised only when the
		/// value actually changes.
		/// </summary>
		public AppViews NWPublisherAppView
		{
			get
			{
				return this.appView;
			}
			set
			{
				if (this.appView != value)
				{
					this.appView = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280640350));
				}
			}
		}

		public string AppServerRegion
		{
			get
			{
				// Display name of the server whose ID equals Settings.AppServerID; when none
				// matches, FirstOrDefault gives null and the resolved fallback string is returned.
				return this.congregationData.AppServers.FirstOrDefault(new Func<ServerEnvironment, bool>(this.IsCurrentAppServer))?.DisplayName ?? StringResolver.GetString(-280835614);
			}
		}

		public int SelectedAppRegionIndex
		{
			get
			{
				// FindIndex returns -1 when the saved server ID is not in AppServers.
				return this.congregationData.AppServers.FindIndex((ServerEnvironment a) => a.ID == this.congregationData.Settings.AppServerID);
			}
			set
			{
				// Out-of-range indices, including the -1 a cleared list control can send, and
				// reselecting the current server all return without writing. Example: with 3
				// servers, value 3 is ignored, and value 1 is ignored if server 1 is already
				// saved.
				if (value < 0 || value >= this.congregationData.AppServers.Count || this.congregationData.AppServers.ElementAt(value).ID == this.congregationData.Settings.AppServerID)
				{
					return;
				}
				this.congregationData.Settings.AppServerID = this.congregationData.AppServers.ElementAt(value).ID;
				base.RaisePropertyChanged(StringResolver.GetString(-280640379));
			}
		}

		/// <summary>
		/// Index picked in the change-region editor; StartChangeAppServer seeds it with the current
		/// server's index and ConfirmChangeAppServer reads it.
		/// </summary>
		public int SelectedNewAppServerIndex
		{
			get
			{
				return this.selectedNewAppServerIndex;
			}
			set
			{
				if (this.selectedNewAppServerIndex != value)
				{
					this.selectedNewAppServerIndex = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280640360));
				}
			}
		}

		/// <summary>
		/// Shows or hides the change-region editor: StartChangeAppServer opens it, and confirming a
		/// different server or cancelling closes it.
		/// </summary>
		public bool IsChangingAppServer
		{
			get
			{
				return this.isChangingAppServer;
			}
			set
			{
				if (this.isChangingAppServer != value)
				{
					this.isChangingAppServer = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280640264));
				}
			}
		}

		public bool IsChangingPIN
		{
			get
			{
				return this.isChangingPin;
			}
			set
			{
				if (this.isChangingPin != value)
				{
					this.isChangingPin = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280640302));
				}
			}
		}

		/// <summary>
		/// Text typed into the connect box; ConnectWithEnteredPin copies a cleaned version into
		/// Settings and then empties this.
		/// </summary>
		public string CongregationPIN
		{
			get
			{
				return this.congregationPin;
			}
			set
			{
				if (this.congregationPin != value)
				{
					this.congregationPin = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280781731));
				}
			}
		}

		public string NewCongregationPIN
		{
			get
			{
				return this.newCongregationPin;
			}
			set
			{
				if (this.newCongregationPin != value)
				{
					this.newCongregationPin = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280640466));
					// Validation runs on every real change, so NewCongregationPINWarning follows
					// the text as it is typed and gates ConfirmChangePIN.
					this.ValidateNewCongregationPin();
				}
			}
		}

		public string NewCongregationPINWarning
		{
			get
			{
				return this.newCongregationPinWarning;
			}
			set
			{
				if (this.newCongregationPinWarning != value)
				{
					this.newCongregationPinWarning = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280640511));
				}
			}
		}

		public int AppPersonsCount
		{
			get
			{
				return this.congregationData.PersonsListApp.Count<Person>();
			}
		}

		public int ConnectedPersonsCount
		{
			get
			{
				// A person counts once however many devices match them through
				// MatchesPersonIDOrID.
				return this.congregationData.PersonsListApp.Count((Person person) => this.congregationData.Devices.Any((Device device) => person.MatchesPersonIDOrID(new int?(device.PersonID))));
			}
		}

		public int DelegatedPersonsCount
		{
			get
			{
				// Counts app persons who have a nonzero DelegateID.
				return this.congregationData.PersonsListApp.Count(a => a.DelegateID != 0);
			}
		}

		public int NotConnectedPersonsCount
		{
			get
			{
				// Delegated persons are excluded here but not from ConnectedPersonsCount, so the
				// three person counts can overlap and need not sum to AppPersonsCount.
				return this.congregationData.PersonsListApp.Count((Person person) => person.DelegateID == 0 && !this.congregationData.Devices.Any((Device device) => person.MatchesPersonIDOrID(new int?(device.PersonID))));
			}
		}

		public string NotConnectedPersonsPercentage
		{
			get
			{
				// Ratio times 100, formatted with a resolved format string between a resolved
				// prefix and suffix. Example: 3 of 12 not connected gives 25.0 before formatting.
				return StringResolver.GetString(-280916585) + ((double)this.NotConnectedPersonsCount / (double)this.AppPersonsCount * 100.0).ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280821499);
			}
		}

		public int DevicesCount
		{
			get
			{
				return this.congregationData.Devices.Count<Device>();
			}
		}

		public int LatestAppVersionCount
		{
			get
			{
				// IsOldAppVersion is the exact negation of IsLatestAppVersion, so
				// LatestAppVersionCount plus OldAppVersionCount always equals DevicesCount.
				return this.congregationData.Devices.Count(new Func<Device, bool>(this.IsLatestAppVersion));
			}
		}

		public string LatestAppVersionPercentage
		{
			get
			{
				return StringResolver.GetString(-280916585) + ((double)this.LatestAppVersionCount / (double)this.DevicesCount * 100.0).ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280821499);
			}
		}

		public int OldAppVersionCount
		{
			get
			{
				return this.congregationData.Devices.Count(new Func<Device, bool>(this.IsOldAppVersion));
			}
		}

		public string OldAppVersionPercentage
		{
			get
			{
				return StringResolver.GetString(-280916585) + ((double)this.OldAppVersionCount / (double)this.DevicesCount * 100.0).ToString(StringResolver.GetString(-280913978)) + StringResolver.GetString(-280821499);
			}
		}

		public bool IsAppAdministrator
		{
			get
			{
				// Same rule as CanEnableApp without the congregation ID check: the program must
				// not be expired and the user must have edit access to congregation
				// administration.
				return this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && this.congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
			}
		}

		public int SelectedDataTypeIndex
		{
			get
			{
				return this.selectedDataTypeIndex;
			}
			set
			{
				if (this.selectedDataTypeIndex != value)
				{
					this.selectedDataTypeIndex = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280640415));
					// A second notification is raised alongside the index's own, so a value
					// derived from the index is re-read by bindings.
					base.RaisePropertyChanged(StringResolver.GetString(-280640443));
				}
			}
		}

		public DataTypes SelectedDataType
		{
			get
			{
				// Any out-of-range index, including the initial -1 from the field, falls back to
				// DataTypes.Congregation.
				if (this.SelectedDataTypeIndex < 0 || this.SelectedDataTypeIndex >= DataExportHelper.AllDataTypes.Count)
				{
					return DataTypes.Congregation;
				}
				return DataExportHelper.AllDataTypes[this.SelectedDataTypeIndex];
			}
		}

		/// <summary>
		/// Raises a notification first, then maps the connector status to a screen in priority
		/// order. The order is Connecting, Error, CodeIncorrect, AppServerNull, app disabled,
		/// NoData, Connected, and otherwise waiting. Because AppEnabled is checked before NoData
		/// and Connected, a disabled app shows the enable screen even when the server is reachable.
		/// </summary>
		public void UpdateAppView()
		{
			base.RaisePropertyChanged(StringResolver.GetString(-280634771));
			if (this.congregationData.AppConnector.AppStatus == AppStatus.Connecting)
			{
				this.NWPublisherAppView = AppViews.ConnectingView;
				return;
			}
			if (this.congregationData.AppConnector.AppStatus == AppStatus.Error)
			{
				// Error messages that AccessRules.ContainsRestrictedTerm accepts get the internet
				// connection screen; all other errors get the generic error screen.
				if (AccessRules.ContainsRestrictedTerm(this.congregationData.AppConnector.ErrorMessage))
				{
					this.NWPublisherAppView = AppViews.InternetConnectionErrorView;
					return;
				}
				this.NWPublisherAppView = AppViews.ErrorView;
				return;
			}
			else
			{
				if (this.congregationData.AppConnector.AppStatus == AppStatus.CodeIncorrect)
				{
					// With no saved PIN the incorrect-code status shows the PIN screen without
					// error text; with a saved PIN it also shows the incorrect-PIN message.
					if (string.IsNullOrWhiteSpace(this.congregationData.Settings.CongregationPIN))
					{
						this.congregationData.AppConnector.ErrorMessage = string.Empty;
					}
					else
					{
						this.congregationData.AppConnector.ErrorMessage = this.congregationData.ProgramUI.CongregationPINIncorrect;
					}
					this.NWPublisherAppView = AppViews.ConnectToNWPublisherAppView;
					return;
				}
				if (this.congregationData.AppConnector.AppStatus == AppStatus.AppServerNull)
				{
					this.NWPublisherAppView = AppViews.ConnectToNWPublisherAppView;
					return;
				}
				if (!this.congregationData.CongregationApp.AppEnabled)
				{
					this.NWPublisherAppView = AppViews.EnableAppView;
					return;
				}
				if (this.congregationData.AppConnector.AppStatus == AppStatus.NoData)
				{
					this.NWPublisherAppView = AppViews.NoDataView;
					// NoData also sets suppressAutoRefresh. Later ConnectAppAsync and
					// RefreshAppDataAsync calls then skip their automatic import until a flow
					// clears it, as SendAllAppDataNow does.
					this.suppressAutoRefresh = true;
					return;
				}
				if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
				{
					this.NWPublisherAppView = AppViews.MainView;
					return;
				}
				this.NWPublisherAppView = AppViews.WaitingToConnectView;
				return;
			}
		}

		/// <summary>
		/// Connects off the UI thread and re-reads AppStatus after every await, since each step can
		/// change it. A blank PIN sets CodeIncorrect without contacting the server.
		/// </summary>
		public async Task ConnectAppAsync(string pin)
		{
			if (!string.IsNullOrWhiteSpace(pin))
			{
				if (this.congregationData.AppConnector != null)
				{
					await Task.Run(() => this.congregationData.AppConnector.Connect(pin));
					if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
					{
						// The resolved comparison value is the one EnableAppAsync and
						// ConfirmChangeAppServer connect with before a PIN is known. Connecting
						// with it does not mark the app enabled, while any other PIN that connects
						// does.
						if (pin != StringResolver.GetString(-281011513))
						{
							this.congregationData.CongregationApp.AppEnabled = true;
							this.UpdateAppView();
						}
						if (this.congregationData.CongregationApp.AppShowPublisherInformation)
						{
							// For an Individual program status, publisher information sharing is
							// switched off and every per-role setting is zeroed. The congregation
							// record is then flagged SendToApp so the change goes out.
							if (this.congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual)
							{
								this.congregationData.CongregationApp.AppShowPublisherInformation = false;
								this.congregationData.CongregationApp.AppShowPublisherInformationEldersContactInformation = 0;
								this.congregationData.CongregationApp.AppShowPublisherInformationEldersEmergencyContactInformation = 0;
								this.congregationData.CongregationApp.AppShowPublisherInformationEldersViewReports = 0;
								this.congregationData.CongregationApp.AppShowPublisherInformationEldersSubmitReports = 0;
								this.congregationData.CongregationApp.AppShowPublisherInformationMinisterialServantsContactInformation = 0;
								this.congregationData.CongregationApp.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation = 0;
								this.congregationData.CongregationApp.AppShowPublisherInformationMinisterialServantsViewReports = 0;
								this.congregationData.CongregationApp.AppShowPublisherInformationMinisterialServantsSubmitReports = 0;
								this.congregationData.Congregation.SendToApp = true;
							}
						}
						// The persons status check is skipped while suppressed.
						// RefreshAppDataAsync is still called below, but it skips its own import
						// under the same flag.
						if (!this.suppressAutoRefresh)
						{
							if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
							{
								await this.UpdatePersonsStatusAsync();
							}
						}
						if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
						{
							await this.RefreshAppDataAsync();
						}
					}
				}
				else
				{
					this.congregationData.AppConnector.AppStatus = AppStatus.Error;
					this.congregationData.AppConnector.ErrorMessage += StringResolver.GetString(-280640242);
				}
			}
			else
			{
				this.congregationData.AppConnector.AppStatus = AppStatus.CodeIncorrect;
			}
		}

		/// <summary>
		/// Runs to completion at most once per instance. appDataReceived is set only if the status
		/// is still Connected at the end, so a failed attempt lets the next call retry. Nothing in
		/// this file sets the flag back to false.
		/// </summary>
		public async Task RefreshAppDataAsync()
		{
			if (this.appDataReceived)
			{
				return;
			}
			if (!this.suppressAutoRefresh)
			{
				await this.congregationData.AppConnector.AutomaticallyImportAppData(false, true);
			}
			if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
			{
				// App data is received only if the user may receive app data or auxiliary pioneer
				// requests can be received.
				if (this.congregationData.UserAccess.CanReceiveAppData || this.congregationData.CanAppReceiveAuxiliaryPioneerRequests)
				{
					await this.congregationData.AppConnector.ReceiveNWPAppData();
				}
			}
			this.appDataReceived = (this.congregationData.AppConnector.AppStatus == AppStatus.Connected);
		}

		/// <summary>
		/// Runs one check at a time without queueing, and always ends by clearing the busy flag and
		/// raising a notification.
		/// </summary>
		public async Task UpdatePersonsStatusAsync()
		{
			// WaitAsync(0) returns false at once if another check holds the semaphore, so an
			// overlapping call returns without doing anything.
			if (!await this.personsStatusLock.WaitAsync(0))
			{
				return;
			}
			try
			{
				this.IsCheckingAppPersonsStatus = true;
				// Statuses are cleared on the UI thread before fetching, so stale values disappear
				// while the check runs.
				await Application.Current.Dispatcher.InvokeAsync(new Action(this.ClearPersonsAuthenticationStatus));
				List<PersonVerificationState> statuses = await this.congregationData.AppConnector.GetAppPersonsStatus();
				// A null result leaves every person in the cleared state; the finally block still
				// releases the semaphore.
				if (statuses == null)
				{
					return;
				}
				await this.congregationData.AppConnector.AutomaticallyImportAppData(true, false);
				if (this.congregationData.AppConnector.AppStatus != AppStatus.Connected)
				{
					return;
				}
				// ToDictionary throws on a duplicate PersonID; the catch below then sets Error
				// status with the exception text appended.
				Dictionary<int, PersonVerificationState> statusesByPersonId = statuses.ToDictionary((PersonVerificationState a) => a.PersonID);
				// Applied on the UI thread because it sets properties on Person objects shown by
				// bindings.
				await Application.Current.Dispatcher.InvokeAsync(new Action(() => this.ApplyPersonsStatus(statuses, statusesByPersonId)));
			}
			catch (Exception ex)
			{
				// Any exception in the check becomes Error status plus appended text and is not
				// rethrown, so the async caller continues.
				this.congregationData.AppConnector.AppStatus = AppStatus.Error;
				AppConnector appConnector = this.congregationData.AppConnector;
				appConnector.ErrorMessage = appConnector.ErrorMessage + StringResolver.GetString(-280634865) + Environment.NewLine + ((ex != null) ? ex.ToString() : null);
			}
			finally
			{
				this.IsCheckingAppPersonsStatus = false;
				this.personsStatusLock.Release();
				// Raised after every outcome; the same notification is raised when
				// OnCongregationDataPropertyChanged resets the results.
				base.RaisePropertyChanged(StringResolver.GetString(-280633702));
			}
		}

		/// <summary>
		/// Stores the raw list, then updates each person found in the status map. Distinct removes
		/// a Person that appears in both the desktop list and the app list with the circuit
		/// overseer. Persons with no status entry keep the cleared values set by
		/// ClearPersonsAuthenticationStatus.
		/// </summary>
		private void ApplyPersonsStatus(List<PersonVerificationState> statuses, Dictionary<int, PersonVerificationState> statusesByPersonId)
		{
			this.AppPersonsStatusResults = statuses;
			foreach (Person person in this.congregationData.Persons.Concat(this.congregationData.PersonsListAppWithCO).Distinct<Person>())
			{
				PersonVerificationState status;
				if (statusesByPersonId.TryGetValue(person.ID, out status))
				{
					person.AppAccountExists = new bool?(status.AccountExists);
					person.AppAuthenticationExists = new bool?(status.AuthenticationExists);
					if (person.IsAppPerson || person.ID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
					{
						// The first name is normalized and hashed with SHA-256, and the PIN's
						// string form is hashed the same way. Both hex strings must equal the
						// server's hashes.
						string nameHash = EncryptionHelper.NormalizedSha256Hex(person.FirstName);
						string pinHash = EncryptionHelper.Sha256Hex(person.AppPIN.ToString());
						if (!status.AuthenticationExists)
						{
							person.AuthenticationStatus = this.congregationData.ProgramUI.MissingPleaseRefresh;
						}
						else if (status.FirstNameHash == nameHash && status.PinHash == pinHash)
						{
							// On a match, the first five hex characters of each hash are shown
							// between resolved strings; a mismatch in either hash shows
							// MismatchPleaseRefresh.
							person.AuthenticationStatus = StringResolver.GetString(-280914441) + nameHash.Substring(0, 5) + StringResolver.GetString(-280816346) + pinHash.Substring(0, 5) + StringResolver.GetString(-280914433);
						}
						else
						{
							person.AuthenticationStatus = this.congregationData.ProgramUI.MismatchPleaseRefresh;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each type goes through RefreshDataType's own guards, so BuildDataToSend can run once per
		/// type that passes.
		/// </summary>
		private void RefreshAllDataTypes()
		{
			foreach (DataTypes dataType in DataExportHelper.AllDataTypes)
			{
				this.RefreshDataType(dataType);
			}
		}

		/// <summary>
		/// Flags a data type's records to be resent and rebuilds the outgoing data. It stops early
		/// if the congregation's app settings hide that type or the user may not edit it. The early
		/// returns leave AppDataTypesToRefreshWithNoItems untouched.
		/// </summary>
		private void RefreshDataType(DataTypes dataType)
		{
			if (dataType == DataTypes.EmergencyContact && !this.congregationData.CongregationApp.AppShowMyEmergencyContacts)
			{
				return;
			}
			// Reports are skipped only when both report submission and field service history are
			// off.
			if (dataType == DataTypes.PublisherReport && !this.congregationData.CongregationApp.AppAllowSubmitReport && !this.congregationData.CongregationApp.AppShowMyFieldServiceHistory)
			{
				return;
			}
			if (dataType == DataTypes.FieldServiceMeeting && !this.congregationData.CongregationApp.AppShowFieldServiceSchedule)
			{
				return;
			}
			if (dataType == DataTypes.PublicWitnessingLocation || dataType == DataTypes.PublicWitnessingReservation)
			{
				if (!this.congregationData.CongregationApp.AppShowPublicWitnessing)
				{
					return;
				}
			}
			if (dataType == DataTypes.Territory || dataType == DataTypes.TerritoryAssignment || dataType == DataTypes.TerritoryCategory || dataType == DataTypes.TerritoryArea || dataType == DataTypes.TerritoryLabel || dataType == DataTypes.TerritoryCampaign)
			{
				if (!this.congregationData.CongregationApp.AppShowTerritories)
				{
					return;
				}
			}
			// Congregation administrators skip the per-type edit check.
			if (!this.congregationData.UserAccess.IsCongregationAdministrator && !AccessRules.CanEditDataType(this.congregationData, dataType))
			{
				return;
			}
			// items is dynamic because each type returns a different list. Count, indexing and
			// SendToApp are resolved at runtime against the actual item type.
			dynamic items = DataExportHelper.GetDataByType(this.congregationData, dataType);
			if (items == null)
			{
				return;
			}
			// Announcements, documents, events and territory assignments with no items are
			// recorded in AppDataTypesToRefreshWithNoItems before rebuilding; any later non-empty
			// refresh removes the type again.
			bool isPublishedItemType = dataType == DataTypes.CongregationAnnouncement || dataType == DataTypes.CongregationDocument || dataType == DataTypes.CongregationEvent || dataType == DataTypes.TerritoryAssignment;
			if (isPublishedItemType && items.Count == 0)
			{
				this.congregationData.AppDataTypesToRefreshWithNoItems.Add(dataType);
				this.congregationData.BuildDataToSend();
				return;
			}
			this.congregationData.AppDataTypesToRefreshWithNoItems.Remove(dataType);
			if (dataType == DataTypes.Person)
			{
				// Persons are resent in full: the record and its contact and sign-in sections.
				foreach (var item in items)
				{
					item.SendToApp = true;
					item.SendToAppContactInformation = true;
					item.SendToAppAuthentication = true;
				}
			}
			else if (dataType == DataTypes.PublisherReport)
			{
				// Only the first item is flagged for publisher reports, and likewise for public
				// speakers below.
				if (items.Count > 0)
				{
					items[0].SendToApp = true;
				}
			}
			else if (dataType == DataTypes.PublicSpeaker)
			{
				if (items.Count > 0)
				{
					items[0].SendToApp = true;
				}
			}
			else if (dataType == DataTypes.Territory)
			{
				// Territories are flagged and their IDs are also added to
				// AuthoritativeTerritoryAppRefreshIDs.
				foreach (Territory territory in items)
				{
					territory.SendToApp = true;
					this.congregationData.AuthoritativeTerritoryAppRefreshIDs.Add(territory.ID);
				}
			}
			else
			{
				foreach (var item in items)
				{
					item.SendToApp = true;
				}
			}
			this.congregationData.BuildDataToSend();
		}

		/// <summary>
		/// Deletes the app on the current server. On Error it returns false with all local settings
		/// untouched; otherwise it tells congregation sharing, resets the local app state, clears
		/// devices and updates the screen.
		/// </summary>
		public async Task<bool> DisableAppAsync()
		{
			await this.congregationData.AppConnector.DeleteApp(this.congregationData.Settings.AppServerID, false);
			if (this.congregationData.AppConnector.AppStatus == AppStatus.Error)
			{
				return false;
			}
			if (this.congregationData.Congregation.CongregationSharingEnabled)
			{
				await this.congregationData.SharingConnector1.ShareDataAsync(SharedDataSet.AppDisabled);
			}
			this.congregationData.CongregationApp.AppEnabled = false;
			this.congregationData.CongregationApp.CongregationPIN = string.Empty;
			// A fresh CongregationApp replaces the old one after its enabled flag and PIN were
			// cleared.
			this.congregationData.CongregationApp = new CongregationApp();
			this.congregationData.Settings.CongregationPIN = string.Empty;
			// Send-to-app flags are reset for the congregation data after the settings are
			// cleared.
			this.congregationData.ResetSendToAppFlags(DataTypes.Congregation, true, true);
			this.congregationData.ReplaceDevices(null);
			this.UpdateAppView();
			return true;
		}

		private void ValidateNewCongregationPin()
		{
			// The same three resolved substrings are stripped wherever a PIN is read in this
			// class, so separators never count toward the value.
			string text = this.NewCongregationPIN.Replace(StringResolver.GetString(-280913476), string.Empty).Replace(StringResolver.GetString(-280913405), string.Empty).Replace(StringResolver.GetString(-280919788), string.Empty);
			// Warns if the cleaned text matches any rejected pattern. Some patterns are rejected
			// at the start, some anywhere, and some only when they appear but not at the end.
			if (text.StartsWith(StringResolver.GetString(-280913978)) || text.Contains(StringResolver.GetString(-280821492)) || text.Contains(StringResolver.GetString(-280821487)) || text.Contains(StringResolver.GetString(-280821477)) || (text.Contains(StringResolver.GetString(-280821395)) && !text.EndsWith(StringResolver.GetString(-280821395))) || (text.Contains(StringResolver.GetString(-280821385)) && !text.EndsWith(StringResolver.GetString(-280821385))) || (text.Contains(StringResolver.GetString(-280821383)) && !text.EndsWith(StringResolver.GetString(-280821383))) || (text.Contains(StringResolver.GetString(-280821437)) && !text.EndsWith(StringResolver.GetString(-280821437))) || (text.Contains(StringResolver.GetString(-280821419)) && !text.EndsWith(StringResolver.GetString(-280821419))) || (text.Contains(StringResolver.GetString(-280821409)) && !text.EndsWith(StringResolver.GetString(-280821409))) || text.Contains(StringResolver.GetString(-280821599)) || text.Contains(StringResolver.GetString(-280821590)) || text.Contains(StringResolver.GetString(-280821569)) || text.Contains(StringResolver.GetString(-280821632)) || text.Contains(StringResolver.GetString(-280821622)) || text.Contains(StringResolver.GetString(-280821604)) || text.Contains(StringResolver.GetString(-280821530)) || text.Contains(StringResolver.GetString(-280821528)) || text.Contains(StringResolver.GetString(-280821518)) || text.Contains(StringResolver.GetString(-280821487)) || text.Contains(StringResolver.GetString(-280821564)) || text.Contains(StringResolver.GetString(-280821554)) || text.Contains(StringResolver.GetString(-280821552)))
			{
				this.NewCongregationPINWarning = this.congregationData.ProgramUI.AppNewCongregationPINWarning;
			}
			else
			{
				this.NewCongregationPINWarning = string.Empty;
			}
		}

		/// <summary>
		/// Only one connector property name triggers UpdateAppView; other connector changes are
		/// ignored here.
		/// </summary>
		private void OnAppConnectorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == StringResolver.GetString(-280917139))
			{
				this.UpdateAppView();
			}
		}

		public ICommand EnableApp
		{
			get
			{
				// A new RelayCommand is built on every get, pairing the action with its CanExecute
				// check.
				return new RelayCommand(new Action(this.EnableAppAsync), new Func<bool>(this.CanEnableApp));
			}
		}

		/// <summary>
		/// Requires a valid congregation ID, a program that is not expired, and edit access to
		/// congregation administration.
		/// </summary>
		private bool CanEnableApp()
		{
			return HelperMethods.IsValidCongregationId(this.congregationData.Congregation.ID) && this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && this.congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
		}

		/// <summary>
		/// Asks for confirmation and then connects with the resolved value. Connected or
		/// CodeIncorrect leave the user on the PIN screen; NoData creates a new app with generated
		/// PINs, reconnects and flags all data. Any other status becomes Error. The previous
		/// enabled flag and PINs are restored only when none of these outcomes happened.
		/// </summary>
		private async void EnableAppAsync()
		{
			if (!new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				return;
			}
			// Snapshot for the rollback in the finally block.
			bool previousAppEnabled = this.congregationData.CongregationApp.AppEnabled;
			string previousPin = this.congregationData.Settings.CongregationPIN;
			int previousCoPin = this.congregationData.CongregationApp.AppCOPIN;
			bool enabled = false;
			bool createdNew = false;
			bool pinRequired = false;
			// Held true for the whole flow and cleared in finally, so any ConnectAppAsync or
			// RefreshAppDataAsync running meanwhile skips automatic import.
			this.suppressAutoRefresh = true;
			try
			{
				await Task.Run(() => this.congregationData.AppConnector.Connect(StringResolver.GetString(-281011513)));
				if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
				{
					this.congregationData.CongregationApp.AppEnabled = true;
					pinRequired = true;
					// Forcing CodeIncorrect makes UpdateAppView show the PIN entry screen.
					this.congregationData.AppConnector.AppStatus = AppStatus.CodeIncorrect;
				}
				else
				{
					if (this.congregationData.AppConnector.AppStatus == AppStatus.CodeIncorrect)
					{
						pinRequired = true;
					}
					else
					{
						if (this.congregationData.AppConnector.AppStatus == AppStatus.NoData)
						{
							// Both PINs are generated before CreateUpdateCongregation so the new
							// record is created with them. ConnectWithSavedPin then reads the new
							// PIN.
							this.congregationData.Settings.CongregationPIN = HelperMethods.GenerateUniqueCode();
							this.congregationData.CongregationApp.AppCOPIN = HelperMethods.GenerateRandomNumber();
							createdNew = true;
							await this.congregationData.AppConnector.CreateUpdateCongregation();
							if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
							{
								await Task.Run(new Func<Task>(this.ConnectWithSavedPin));
								// NoData straight after creation is turned into Error with a
								// resolved message.
								if (this.congregationData.AppConnector.AppStatus == AppStatus.NoData)
								{
									this.congregationData.AppConnector.ErrorMessage = StringResolver.GetString(-280634803);
									this.congregationData.AppConnector.AppStatus = AppStatus.Error;
								}
								if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
								{
									this.congregationData.CongregationApp.AppEnabled = true;
									enabled = true;
									// The status is held at Connecting while RefreshAllDataTypes
									// flags records, and is restored to Connected afterwards.
									this.congregationData.AppConnector.AppStatus = AppStatus.Connecting;
									this.RefreshAllDataTypes();
									this.congregationData.AppConnector.AppStatus = AppStatus.Connected;
									Application.Current.Dispatcher.Invoke(delegate()
									{
										new PromptDialog
										{
											Owner = Application.Current.MainWindow,
											DataContext = this
										}.ShowDialog();
									});
								}
								// Sharing notification and the elders' email happen only after a
								// fully successful creation.
								if (enabled && this.congregationData.Congregation.CongregationSharingEnabled)
								{
									await this.congregationData.SharingConnector1.ShareDataAsync(SharedDataSet.AppEnabled);
									this.congregationData.SharingConnector1.EmailAllElders(this.congregationData.CongregationLanguageUI.NWPublisherApp + StringResolver.GetString(-280913476) + this.congregationData.CongregationLanguageUI.Enabled, this.congregationData.GetSharedPersonFirstName(), StringResolver.GetString(-280634757));
								}
							}
						}
						else
						{
							// Any status other than Error or AppServerNull is recorded as Error
							// with the status name appended to the message.
							if (this.congregationData.AppConnector.AppStatus != AppStatus.Error && this.congregationData.AppConnector.AppStatus != AppStatus.AppServerNull)
							{
								AppConnector appConnector = this.congregationData.AppConnector;
								appConnector.ErrorMessage = appConnector.ErrorMessage + StringResolver.GetString(-280640007) + this.congregationData.AppConnector.AppStatus.ToString() + Environment.NewLine;
								this.congregationData.AppConnector.AppStatus = AppStatus.Error;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppConnector appConnector3 = this.congregationData.AppConnector;
				appConnector3.ErrorMessage = appConnector3.ErrorMessage + StringResolver.GetString(-280640206) + ex + Environment.NewLine;
				this.congregationData.AppConnector.AppStatus = AppStatus.Error;
			}
			finally
			{
				this.suppressAutoRefresh = false;
				// Example: a network failure on the first connect sets none of the three flags, so
				// all three values are restored. A created app that later failed keeps its
				// generated PINs.
				if (!enabled && !pinRequired && !createdNew)
				{
					this.congregationData.CongregationApp.AppEnabled = previousAppEnabled;
					this.congregationData.Settings.CongregationPIN = previousPin;
					this.congregationData.CongregationApp.AppCOPIN = previousCoPin;
				}
				this.UpdateAppView();
				// Runs after UpdateAppView, so it clears the incorrect-PIN message that
				// UpdateAppView sets when a saved PIN exists, and the PIN box starts blank.
				if (pinRequired && this.congregationData.AppConnector.AppStatus == AppStatus.CodeIncorrect)
				{
					this.CongregationPIN = string.Empty;
					this.congregationData.AppConnector.ErrorMessage = string.Empty;
				}
			}
			// The one-time PIN message is shown after a new app is enabled, and the seen flag is
			// saved so it does not show again.
			if (enabled && this.congregationData.AppConnector.AppStatus == AppStatus.Connected && !this.congregationData.Settings.SeenCongregationPINMessage)
			{
				new SplashWindow2
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
				this.congregationData.Settings.SeenCongregationPINMessage = true;
			}
		}

		public ICommand Connect
		{
			get
			{
				return new RelayCommand(new Action(this.ConnectWithEnteredPin), delegate()
				{
					// Enabled only for a valid congregation ID and a PIN that is not blank once
					// separators are stripped.
					return HelperMethods.IsValidCongregationId(this.congregationData.Congregation.ID) && !string.IsNullOrWhiteSpace(this.CongregationPIN.Replace(StringResolver.GetString(-280913476), string.Empty).Replace(StringResolver.GetString(-280913405), string.Empty).Replace(StringResolver.GetString(-280919788), string.Empty));
				});
			}
		}

		private async void ConnectWithEnteredPin()
		{
			// The cleaned PIN is saved to Settings before connecting, so Reconnect can reuse it.
			this.congregationData.Settings.CongregationPIN = this.CongregationPIN.Replace(StringResolver.GetString(-280913476), string.Empty).Replace(StringResolver.GetString(-280913405), string.Empty).Replace(StringResolver.GetString(-280919788), string.Empty);
			this.CongregationPIN = string.Empty;
			await this.ConnectAppAsync(this.congregationData.Settings.CongregationPIN);
		}

		public ICommand Reconnect
		{
			get
			{
				return new RelayCommand(new Action(this.ReconnectApp));
			}
		}

		/// <summary>
		/// Reconnects with the saved PIN; a blank saved PIN makes ConnectAppAsync set
		/// CodeIncorrect.
		/// </summary>
		private async void ReconnectApp()
		{
			await this.ConnectAppAsync(this.congregationData.Settings.CongregationPIN);
		}

		public ICommand ChangeAppServer
		{
			get
			{
				return new RelayCommand(new Action(this.StartChangeAppServer), delegate()
				{
					return this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && this.congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
				});
			}
		}

		private void StartChangeAppServer()
		{
			if (new MessageDialog5(this.congregationData.ProgramUI.WarningAppAllUsersDisconnectReconnectRegionMessage, this.congregationData.ProgramUI.AreYouAbsolutelySure)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				// Seeds the picker with the current server's index, or -1 when the saved ID is not
				// listed.
				this.SelectedNewAppServerIndex = this.congregationData.AppServers.FindIndex((ServerEnvironment a) => a.ID == this.congregationData.Settings.AppServerID);
				this.IsChangingAppServer = true;
			}
		}

		public ICommand ConfirmChangeAppServer
		{
			get
			{
				// Asks again, then deletes the app on the old server, clears devices, switches the
				// saved server ID and connects on the new server. If the new server reports
				// NoData, the congregation is created there, reconnected and fully re-flagged.
				// Picking the current server does nothing and leaves the editor open.
				return new RelayCommand(async delegate
				{
					if (new MessageDialog5(this.congregationData.ProgramUI.AppChangeAppRegionMessage, this.congregationData.ProgramUI.AreYouAbsolutelySure)
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog().GetValueOrDefault())
					{
						// ElementAtOrDefault returns null for an out-of-range index, which skips
						// the whole change.
						ServerEnvironment server = this.congregationData.AppServers.ElementAtOrDefault(this.SelectedNewAppServerIndex);
						if (server != null)
						{
							if (server.ID != this.congregationData.Settings.AppServerID)
							{
								this.suppressAutoRefresh = true;
								this.IsChangingAppServer = false;
								await this.congregationData.AppConnector.DeleteApp(this.congregationData.Settings.AppServerID, true);
								this.congregationData.AppConnector.AppStatus = AppStatus.Connecting;
								this.congregationData.ReplaceDevices(null);
								this.congregationData.Settings.AppServerID = server.ID;
								base.RaisePropertyChanged(StringResolver.GetString(-280634771));
								await this.ConnectAppAsync(StringResolver.GetString(-281011513));
								// Only NoData leads to creation on the new server; any other
								// status falls through to UpdateAppView.
								if (this.congregationData.AppConnector.AppStatus == AppStatus.NoData)
								{
									// As in SendAllAppDataNow, a missing PIN is generated first, so
									// CreateUpdateCongregation never sends an empty one.
									if (string.IsNullOrWhiteSpace(this.congregationData.Settings.CongregationPIN))
									{
										// Only a missing PIN is generated; an existing PIN is
										// carried over to the new server.
										this.congregationData.Settings.CongregationPIN = HelperMethods.GenerateUniqueCode();
									}
									await this.congregationData.AppConnector.CreateUpdateCongregation();
									if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
									{
										this.congregationData.AppConnector.AppStatus = AppStatus.Connecting;
										await this.ConnectAppAsync(this.congregationData.Settings.CongregationPIN);
										if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
										{
											this.congregationData.AppConnector.AppStatus = AppStatus.Connecting;
											this.RefreshAllDataTypes();
											this.congregationData.AppConnector.AppStatus = AppStatus.Connected;
											Application.Current.Dispatcher.Invoke(delegate()
											{
												new PromptDialog
												{
													Owner = Application.Current.MainWindow,
													DataContext = this
												}.ShowDialog();
											});
										}
										// Cleared here after the creation branch and again after
										// UpdateAppView, so every path through the change ends
										// unsuppressed.
										this.suppressAutoRefresh = false;
										if (this.congregationData.Congregation.CongregationSharingEnabled)
										{
											this.congregationData.SharingConnector1.EmailAllElders(this.congregationData.CongregationLanguageUI.NWPublisherApp + StringResolver.GetString(-280913476) + this.congregationData.CongregationLanguageUI.RegionChanged, this.congregationData.GetSharedPersonFirstName(), this.AppServerRegion);
										}
									}
								}
								this.UpdateAppView();
								this.suppressAutoRefresh = false;
							}
						}
					}
				}, new Func<bool>(this.CanConfirmChangeAppServer));
			}
		}

		/// <summary>
		/// Accepts indices from 0 to Count; an index the confirm action cannot resolve leaves the
		/// server unchanged.
		/// </summary>
		private bool CanConfirmChangeAppServer()
		{
			return this.SelectedNewAppServerIndex >= 0 && this.SelectedNewAppServerIndex <= this.congregationData.AppServers.Count;
		}

		public ICommand CancelChangeAppServer
		{
			get
			{
				return new RelayCommand(new Action(this.CancelAppServerChange));
			}
		}

		private void CancelAppServerChange()
		{
			this.IsChangingAppServer = false;
		}

		public ICommand RefreshSelectedAppData
		{
			get
			{
				return new RelayCommand(delegate
				{
					if (new MessageDialog4(this.congregationData.ProgramUI.AreYouSure, this.congregationData.ProgramUI.AppRefreshDataMessage + Environment.NewLine + Environment.NewLine + this.congregationData.ProgramUI.AppNotDoneOftenMessage, string.Empty)
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog().GetValueOrDefault())
					{
						// Refreshes every type in the selected group; RefreshDataType's guards
						// still skip types that are hidden or not editable.
						foreach (DataTypes dataType in DataExportHelper.GetDataTypesByGroup(this.SelectedDataTypeIndex))
						{
							this.RefreshDataType(dataType);
						}
						Application.Current.Dispatcher.Invoke(new Action(this.ShowRefreshSelectedDataPrompt));
					}
				}, new Func<bool>(this.CanRefreshSelectedAppData));
			}
		}

		private bool CanRefreshSelectedAppData()
		{
			// Enabled when the program is not expired, a group is selected and at least one type
			// in it is editable by the user.
			return this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && this.SelectedDataTypeIndex >= 0 && DataExportHelper.GetDataTypesByGroup(this.SelectedDataTypeIndex).Any((DataTypes a) => AccessRules.CanEditDataType(this.congregationData, a));
		}

		public ICommand RefreshAllAppData
		{
			get
			{
				return new RelayCommand(new Action(this.RefreshAllAppDataWithConfirmation), new Func<bool>(this.CanRefreshAllAppData));
			}
		}

		private bool CanRefreshAllAppData()
		{
			// Only congregation administrators with a program that is not expired can refresh
			// everything.
			return this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && this.congregationData.UserAccess.IsCongregationAdministrator;
		}

		private void RefreshAllAppDataWithConfirmation()
		{
			if (new MessageDialog4(this.congregationData.ProgramUI.AreYouSure, this.congregationData.ProgramUI.AppRefreshAllDataMessage, this.congregationData.ProgramUI.AppRefreshAllDataMessage2 + Environment.NewLine + Environment.NewLine + this.congregationData.ProgramUI.AppNotDoneOftenMessage)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				this.RefreshAllDataTypes();
				Application.Current.Dispatcher.Invoke(delegate()
				{
					new PromptDialog
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog();
				});
			}
		}

		public ICommand ChangePIN
		{
			get
			{
				return new RelayCommand(new Action(this.StartChangePin), delegate()
				{
					return this.congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && this.congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
				});
			}
		}

		private void StartChangePin()
		{
			if (new MessageDialog5(this.congregationData.ProgramUI.WarningAppAllUsersDisconnectReconnectCongregationPINMessage, this.congregationData.ProgramUI.AreYouAbsolutelySure)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				this.IsChangingPIN = true;
			}
		}

		public ICommand ConfirmChangePIN
		{
			get
			{
				return new RelayCommand(new Action(this.ConfirmChangePinAsync), new Func<bool>(this.CanConfirmChangePin));
			}
		}

		private bool CanConfirmChangePin()
		{
			// Requires no warning and exactly 8 characters after stripping separators, so
			// separators typed between groups do not count.
			return string.IsNullOrWhiteSpace(this.NewCongregationPINWarning) && this.NewCongregationPIN.Replace(StringResolver.GetString(-280913476), string.Empty).Replace(StringResolver.GetString(-280913405), string.Empty).Replace(StringResolver.GetString(-280919788), string.Empty).Length == 8;
		}

		/// <summary>
		/// After confirmation, saves the cleaned new PIN to both the app record and Settings and
		/// pushes it to the server. It emails the elders when sharing is on, and if still Connected
		/// reconnects with the new PIN and flags all data. The PIN message is marked unseen so it
		/// shows again.
		/// </summary>
		private async void ConfirmChangePinAsync()
		{
			if (new MessageDialog5(this.congregationData.CongregationLanguageUI.AppCongregationPINMessage + Environment.NewLine + Environment.NewLine + this.congregationData.ProgramUI.NewCongregationPIN_ + Environment.NewLine + this.NewCongregationPIN, this.congregationData.ProgramUI.AreYouAbsolutelySure)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				this.suppressAutoRefresh = true;
				this.IsChangingPIN = false;
				this.congregationData.CongregationApp.CongregationPIN = this.NewCongregationPIN.Replace(StringResolver.GetString(-280913476), string.Empty).Replace(StringResolver.GetString(-280913405), string.Empty).Replace(StringResolver.GetString(-280919788), string.Empty);
				this.congregationData.Settings.CongregationPIN = this.NewCongregationPIN.Replace(StringResolver.GetString(-280913476), string.Empty).Replace(StringResolver.GetString(-280913405), string.Empty).Replace(StringResolver.GetString(-280919788), string.Empty);
				this.congregationData.Settings.SeenCongregationPINMessage = false;
				// Clearing the input also re-runs validation through the NewCongregationPIN
				// setter.
				this.NewCongregationPIN = string.Empty;
				await this.congregationData.AppConnector.CreateUpdateCongregation();
				if (this.congregationData.Congregation.CongregationSharingEnabled)
				{
					this.congregationData.SharingConnector1.EmailAllElders(this.congregationData.CongregationLanguageUI.CongregationAppPINChanged, this.congregationData.GetSharedPersonFirstName(), StringResolver.GetString(-280634757));
					// The elders' email is sent regardless of status, but the shared data notice
					// only goes out while still Connected.
					if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
					{
						await this.congregationData.SharingConnector1.ShareDataAsync(SharedDataSet.AppPinChanged);
					}
				}
				if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
				{
					await this.ConnectAppAsync(this.congregationData.Settings.CongregationPIN);
					this.RefreshAllDataTypes();
					Application.Current.Dispatcher.Invoke(new Action(this.ShowPinChangedPrompt));
				}
				this.suppressAutoRefresh = false;
			}
		}

		public ICommand CancelChangePIN
		{
			get
			{
				return new RelayCommand(delegate
				{
					this.IsChangingPIN = false;
					this.NewCongregationPIN = string.Empty;
				});
			}
		}

		/// <summary>
		/// Generates a PIN if none is saved, creates or updates the congregation on the server,
		/// reconnects and flags all data types. After a successful update it clears
		/// suppressAutoRefresh, which also releases suppression left by UpdateAppView's NoData
		/// case.
		/// </summary>
		public ICommand SendAllAppDataNow
		{
			get
			{
				return new RelayCommand(async delegate
				{
					if (string.IsNullOrWhiteSpace(this.congregationData.Settings.CongregationPIN))
					{
						this.congregationData.Settings.CongregationPIN = HelperMethods.GenerateUniqueCode();
					}
					await this.congregationData.AppConnector.CreateUpdateCongregation();
					if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
					{
						await this.ConnectAppAsync(this.congregationData.Settings.CongregationPIN);
						if (this.congregationData.AppConnector.AppStatus == AppStatus.Connected)
						{
							this.RefreshAllDataTypes();
							Application.Current.Dispatcher.Invoke(new Action(this.ShowDataUpdatedPrompt));
						}
						if (this.congregationData.Congregation.CongregationSharingEnabled)
						{
							this.congregationData.SharingConnector1.EmailAllElders(this.congregationData.CongregationLanguageUI.NWPublisherApp + StringResolver.GetString(-280913476) + this.congregationData.CongregationLanguageUI.Data + StringResolver.GetString(-280913476) + this.congregationData.CongregationLanguageUI.Updated, this.congregationData.GetSharedPersonFirstName(), StringResolver.GetString(-280634757));
						}
						this.suppressAutoRefresh = false;
					}
				}, new Func<bool>(this.CanSendAllAppData));
			}
		}

		private bool CanSendAllAppData()
		{
			// Only edit access to congregation administration is checked, with no expiry check.
			return this.congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
		}

		public ICommand DisableAppButton
		{
			get
			{
				return new RelayCommand(new Action(this.DisableAppWithConfirmation), new Func<bool>(this.CanDisableApp));
			}
		}

		private bool CanDisableApp()
		{
			return this.congregationData.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
		}

		private void DisableAppWithConfirmation()
		{
			// Disabling goes ahead only after the strongest confirmation dialog returns true.
			if (new MessageDialog5(this.congregationData.ProgramUI.WarningAffectAllAppUsers, this.congregationData.ProgramUI.AreYouAbsolutelySure)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				this.DisableAppAsync();
			}
		}

		public ICommand ClearErrorMessage
		{
			get
			{
				return new RelayCommand(new Action(this.ClearError), new Func<bool>(this.CanClearErrorMessage));
			}
		}

		private bool CanClearErrorMessage()
		{
			// Enabled whenever the message is not exactly the empty string, which includes null.
			return this.congregationData.AppConnector.ErrorMessage != string.Empty;
		}

		private void ClearError()
		{
			this.congregationData.AppConnector.ErrorMessage = string.Empty;
		}

		public bool Testing
		{
			get
			{
				return this.testing;
			}
			set
			{
				if (this.testing != value)
				{
					this.testing = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280639992));
				}
			}
		}

		public bool? Test1DNS
		{
			get
			{
				return this.test1Dns;
			}
			set
			{
				bool? flag = this.test1Dns;
				bool? flag2 = value;
				// Treats values as changed when they differ or when only one is null. Example:
				// null to false raises a notification even though GetValueOrDefault gives false
				// for both.
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test1Dns = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280639970));
				}
			}
		}

		public bool? Test2DNS
		{
			get
			{
				return this.test2Dns;
			}
			set
			{
				bool? flag = this.test2Dns;
				bool? flag2 = value;
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test2Dns = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280639889));
				}
			}
		}

		public bool? Test3DNS
		{
			get
			{
				return this.test3Dns;
			}
			set
			{
				bool? flag = this.test3Dns;
				bool? flag2 = value;
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test3Dns = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280639876));
				}
			}
		}

		public bool? Test4DNS
		{
			get
			{
				return this.test4Dns;
			}
			set
			{
				bool? flag = this.test4Dns;
				bool? flag2 = value;
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test4Dns = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280639923));
				}
			}
		}

		public bool? Test1Connect
		{
			get
			{
				return this.test1Connect;
			}
			set
			{
				bool? flag = this.test1Connect;
				bool? flag2 = value;
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test1Connect = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280639918));
				}
			}
		}

		public bool? Test2Connect
		{
			get
			{
				return this.test2Connect;
			}
			set
			{
				bool? flag = this.test2Connect;
				bool? flag2 = value;
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test2Connect = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280641105));
				}
			}
		}

		public bool? Test3Connect
		{
			get
			{
				return this.test3Connect;
			}
			set
			{
				bool? flag = this.test3Connect;
				bool? flag2 = value;
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test3Connect = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280641096));
				}
			}
		}

		public bool? Test4Connect
		{
			get
			{
				return this.test4Connect;
			}
			set
			{
				bool? flag = this.test4Connect;
				bool? flag2 = value;
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag != null == (flag2 != null)))
				{
					this.test4Connect = value;
					base.RaisePropertyChanged(StringResolver.GetString(-280641131));
				}
			}
		}

		public ICommand ShowTestInternetConnection
		{
			get
			{
				return new RelayCommand(new Action(this.ShowInternetConnectionTest));
			}
		}

		private void ShowInternetConnectionTest()
		{
			// Sets all eight results back to null, meaning not yet tested, before the dialog opens
			// modally.
			this.Test4Connect = (this.Test3Connect = (this.Test2Connect = (this.Test1Connect = (this.Test4DNS = (this.Test3DNS = (this.Test2DNS = (this.Test1DNS = null)))))));
			this.Testing = false;
			new DraggableWindow3
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}

		public ICommand TestInternetConnection
		{
			get
			{
				return new RelayCommand(new Action(this.RunInternetConnectionTest));
			}
		}

		/// <summary>
		/// Runs the eight checks one after another, each on a pool thread, so the Test* setters run
		/// off the UI thread. Each HTTP check may take up to its 4000 ms timeout.
		/// </summary>
		private async void RunInternetConnectionTest()
		{
			this.Test1DNS = (this.Test2DNS = (this.Test3DNS = (this.Test4DNS = (this.Test1Connect = (this.Test2Connect = (this.Test3Connect = (this.Test4Connect = null)))))));
			this.Testing = true;
			await Task.Run(new Action(this.TestDns1));
			await Task.Run(new Action(this.TestSharingServerDns));
			await Task.Run(new Action(this.TestDns3));
			await Task.Run(new Action(this.TestDns4));
			await Task.Run(new Action(this.TestConnection1));
			await Task.Run(new Action(this.TestSharingServerConnection));
			await Task.Run(new Action(this.TestConnection3));
			await Task.Run(new Action(this.TestConfigServerConnection));
			this.Testing = false;
		}

		private void OnCongregationDataPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Either of two congregation data properties resets the persons status results to an
			// empty list and notifies bindings.
			if (e.PropertyName == StringResolver.GetString(-280938450) || e.PropertyName == StringResolver.GetString(-280763014))
			{
				this.AppPersonsStatusResults = new List<PersonVerificationState>();
				base.RaisePropertyChanged(StringResolver.GetString(-280633702));
			}
		}

		private bool IsCurrentAppServer(ServerEnvironment server)
		{
			return server.ID == this.congregationData.Settings.AppServerID;
		}

		private bool IsLatestAppVersion(Device device)
		{
			// Only the major and minor components are compared, so a device on "2.1.4" counts as
			// latest when the latest version is "2.1.0". Versions shorter than 3 characters count
			// as old.
			return device.Version.Length >= 3 && HelperMethods.MajorMinorVersion(device.Version) == HelperMethods.MajorMinorVersion(this.congregationData.Settings.LatestAppVersion);
		}

		private bool IsOldAppVersion(Device device)
		{
			// A version shorter than 3 characters always counts as old, even if its major and
			// minor part would match.
			return device.Version.Length < 3 || HelperMethods.MajorMinorVersion(device.Version) != HelperMethods.MajorMinorVersion(this.congregationData.Settings.LatestAppVersion);
		}

		/// <summary>
		/// Blanks the status text and sets both existence flags to null, meaning unknown, for every
		/// distinct person in both lists.
		/// </summary>
		private void ClearPersonsAuthenticationStatus()
		{
			foreach (Person person in this.congregationData.Persons.Concat(this.congregationData.PersonsListAppWithCO).Distinct<Person>())
			{
				person.AuthenticationStatus = string.Empty;
				person.AppAuthenticationExists = null;
				person.AppAccountExists = null;
			}
		}

		/// <summary>
		/// Reads Settings.CongregationPIN at call time, so EnableAppAsync connects with the PIN it
		/// has just generated.
		/// </summary>
		private Task ConnectWithSavedPin()
		{
			return this.congregationData.AppConnector.Connect(this.congregationData.Settings.CongregationPIN);
		}

		private void ShowRefreshSelectedDataPrompt()
		{
			new PromptDialog
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}

		private void ShowPinChangedPrompt()
		{
			new PromptDialog
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}

		private void ShowDataUpdatedPrompt()
		{
			new PromptDialog
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}

		private void TestDns1()
		{
			try
			{
				// Resolving the host sets true; any exception sets false.
				Dns.GetHostEntry(StringResolver.GetString(-280641050));
				this.Test1DNS = new bool?(true);
			}
			catch (Exception)
			{
				this.Test1DNS = new bool?(false);
			}
		}

		private void TestSharingServerDns()
		{
			try
			{
				// The host is the selected sharing region's CloudFunction plus a resolved suffix,
				// with leading characters from a resolved set trimmed. If no region matches, the
				// null dereference throws and the check reports false.
				string host = (this.congregationData.SharingRegions.FirstOrDefault(new Func<ServerEndpoint, bool>(this.IsSelectedSharingRegion)).CloudFunction + StringResolver.GetString(-280641039)).TrimStart(StringResolver.GetString(-280816568).ToCharArray());
				Dns.GetHostEntry(host);
				this.Test2DNS = new bool?(true);
			}
			catch (Exception)
			{
				this.Test2DNS = new bool?(false);
			}
		}

		private bool IsSelectedSharingRegion(ServerEndpoint region)
		{
			return region.ID == this.congregationData.Settings.SharingServerRegion;
		}

		private void TestDns3()
		{
			try
			{
				Dns.GetHostEntry(StringResolver.GetString(-280641077));
				this.Test3DNS = new bool?(true);
			}
			catch (Exception)
			{
				this.Test3DNS = new bool?(false);
			}
		}

		private void TestDns4()
		{
			try
			{
				Dns.GetHostEntry(StringResolver.GetString(-280641277));
				this.Test4DNS = new bool?(true);
			}
			catch (Exception)
			{
				this.Test4DNS = new bool?(false);
			}
		}

		private void TestConnection1()
		{
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(StringResolver.GetString(-280999182));
				// A 4 second timeout with no keep-alive; GetResponse throws for error HTTP
				// statuses and timeouts, which report false.
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Timeout = 4000;
				using (httpWebRequest.GetResponse())
				{
					this.Test1Connect = new bool?(true);
				}
			}
			catch (Exception)
			{
				this.Test1Connect = new bool?(false);
			}
		}

		private bool MatchesSelectedSharingRegion(ServerEndpoint region)
		{
			// Same test as IsSelectedSharingRegion: the region ID must equal
			// Settings.SharingServerRegion.
			return region.ID == this.congregationData.Settings.SharingServerRegion;
		}

		private void TestSharingServerConnection()
		{
			try
			{
				// If no sharing region matches, the null dereference throws and the check reports
				// false.
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(this.congregationData.SharingRegions.FirstOrDefault(new Func<ServerEndpoint, bool>(this.MatchesSelectedSharingRegion)).CloudFunction);
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Timeout = 4000;
				using (httpWebRequest.GetResponse())
				{
					this.Test2Connect = new bool?(true);
				}
			}
			catch (Exception)
			{
				this.Test2Connect = new bool?(false);
			}
		}

		private void TestConnection3()
		{
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(StringResolver.GetString(-280641366));
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Timeout = 4000;
				using (httpWebRequest.GetResponse())
				{
					this.Test3Connect = new bool?(true);
				}
			}
			catch (Exception)
			{
				this.Test3Connect = new bool?(false);
			}
		}

		private void TestConfigServerConnection()
		{
			try
			{
				// Tests the license server function URL taken from Config.
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(this.congregationData.Config.FIREBASE_NW_SCHEDULER_LICENSE_SERVER_GET_KEY_FUNCTION);
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Timeout = 4000;
				using (httpWebRequest.GetResponse())
				{
					this.Test4Connect = new bool?(true);
				}
			}
			catch (Exception)
			{
				this.Test4Connect = new bool?(false);
			}
		}

		/// <summary>
		/// Starts as an empty list so bindings have a list before the first status check.
		/// </summary>
		private List<PersonVerificationState> appPersonsStatusResults = new List<PersonVerificationState>();

		/// <summary>
		/// One slot, taken without waiting by UpdatePersonsStatusAsync.
		/// </summary>
		private readonly SemaphoreSlim personsStatusLock = new SemaphoreSlim(1, 1);

		private readonly PropertyChangedEventHandler appConnectorPropertyChangedHandler;

		private readonly CongregationDataViewModel congregationData;

		/// <summary>
		/// Set by flows that reconnect several times and by UpdateAppView on NoData; read by
		/// ConnectAppAsync and RefreshAppDataAsync.
		/// </summary>
		private bool suppressAutoRefresh;

		/// <summary>
		/// Set only by RefreshAppDataAsync, after a run that ends Connected.
		/// </summary>
		private bool appDataReceived;

		private string congregationPin = string.Empty;

		private string newCongregationPin = string.Empty;

		private string newCongregationPinWarning = string.Empty;

		private bool isCheckingAppPersonsStatus;

		private AppViews appView;

		private int selectedNewAppServerIndex;

		private bool isChangingAppServer;

		private bool isChangingPin;

		/// <summary>
		/// -1 means no data type group is selected, which disables RefreshSelectedAppData.
		/// </summary>
		private int selectedDataTypeIndex = -1;

		private bool testing;

		private bool? test1Dns;

		private bool? test2Dns;

		private bool? test3Dns;

		private bool? test4Dns;

		private bool? test1Connect;

		private bool? test2Connect;

		private bool? test3Connect;

		private bool? test4Connect;
	}
}
