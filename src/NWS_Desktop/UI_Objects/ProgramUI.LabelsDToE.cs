namespace NWS_Desktop.UI_Objects
{
	public partial class ProgramUI
	{
		/// <summary>
		/// Delete appartment number.
		/// </summary>
		public string DeleteApartmentNumber
		{
			get
			{
				return this.deleteApartmentNumber;
			}
			set
			{
				this.deleteApartmentNumber = value;
			}
		}

		/// <summary>
		/// Delete boundary.
		/// </summary>
		public string DeleteBoundary
		{
			get
			{
				return this.deleteBoundary;
			}
			set
			{
				this.deleteBoundary = value;
			}
		}

		/// <summary>
		/// Delete circuit.
		/// </summary>
		public string DeleteCircuit
		{
			get
			{
				return this.deleteCircuit;
			}
			set
			{
				this.deleteCircuit = value;
			}
		}

		/// <summary>
		/// Delete congregation.
		/// </summary>
		public string DeleteCongregation
		{
			get
			{
				return this.deleteCongregation;
			}
			set
			{
				this.deleteCongregation = value;
			}
		}

		/// <summary>
		/// Deleted.
		/// </summary>
		public string Deleted
		{
			get
			{
				return this.deleted;
			}
			set
			{
				this.deleted = value;
			}
		}

		public string DeletedFromApp
		{
			get
			{
				return this.deletedFromApp;
			}
			set
			{
				this.deletedFromApp = value;
			}
		}

		/// <summary>
		/// Delete group.
		/// </summary>
		public string DeleteGroup
		{
			get
			{
				return this.deleteGroup;
			}
			set
			{
				this.deleteGroup = value;
			}
		}

		/// <summary>
		/// Delete language.
		/// </summary>
		public string DeleteLanguage
		{
			get
			{
				return this.deleteLanguage;
			}
			set
			{
				this.deleteLanguage = value;
			}
		}

		/// <summary>
		/// Delete meeting data.
		/// </summary>
		public string DeleteMeetingData
		{
			get
			{
				return this.deleteMeetingData;
			}
			set
			{
				this.deleteMeetingData = value;
			}
		}

		public string DeleteOrMovePersons
		{
			get
			{
				return this.deleteOrMovePersons;
			}
			set
			{
				this.deleteOrMovePersons = value;
			}
		}

		/// <summary>
		/// Delivered.
		/// </summary>
		public string Delivered
		{
			get
			{
				return this.delivered;
			}
			set
			{
				this.delivered = value;
			}
		}

		/// <summary>
		/// Demo.
		/// </summary>
		public string Demo
		{
			get
			{
				return this.demo;
			}
			set
			{
				this.demo = value;
			}
		}

		/// <summary>
		/// Demographics.
		/// </summary>
		public string Demographics
		{
			get
			{
				return this.demographics;
			}
			set
			{
				this.demographics = value;
			}
		}

		/// <summary>
		/// Deny congregation.
		/// </summary>
		public string DenyCongregation
		{
			get
			{
				return this.denyCongregation;
			}
			set
			{
				this.denyCongregation = value;
			}
		}

		/// <summary>
		/// Deny request.
		/// </summary>
		public string DenyRequest
		{
			get
			{
				return this.denyRequest;
			}
			set
			{
				this.denyRequest = value;
			}
		}

		/// <summary>
		/// Description.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		/// <summary>
		/// Details.
		/// </summary>
		public string Details
		{
			get
			{
				return this.details;
			}
			set
			{
				this.details = value;
			}
		}

		public string DetailsHostShepherdingMeals
		{
			get
			{
				return this.detailsHostShepherdingMeals;
			}
			set
			{
				this.detailsHostShepherdingMeals = value;
			}
		}

		/// <summary>
		/// Device.
		/// </summary>
		public string Device
		{
			get
			{
				return this.device;
			}
			set
			{
				this.device = value;
			}
		}

		/// <summary>
		/// Device expired.
		/// </summary>
		public string DeviceExpired
		{
			get
			{
				return this.deviceExpired;
			}
			set
			{
				this.deviceExpired = value;
			}
		}

		/// <summary>
		/// Device first connected.
		/// </summary>
		public string DeviceFirstConnected
		{
			get
			{
				return this.deviceFirstConnected;
			}
			set
			{
				this.deviceFirstConnected = value;
			}
		}

		/// <summary>
		/// Devices.
		/// </summary>
		public string Devices
		{
			get
			{
				return this.devices;
			}
			set
			{
				this.devices = value;
			}
		}

		/// <summary>
		/// Desktop.
		/// </summary>
		public string Desktop
		{
			get
			{
				return this.desktop;
			}
			set
			{
				this.desktop = value;
			}
		}

		/// <summary>
		/// Dial in number.
		/// </summary>
		public string DialInNumber
		{
			get
			{
				return this.dialInNumber;
			}
			set
			{
				this.dialInNumber = value;
			}
		}

		public string DidNotShareInMinistry
		{
			get
			{
				return this.didNotShareInMinistry;
			}
			set
			{
				this.didNotShareInMinistry = value;
			}
		}

		public string DifferentAPs
		{
			get
			{
				return this.differentAPs;
			}
			set
			{
				this.differentAPs = value;
			}
		}

		public string Dinner
		{
			get
			{
				return this.dinner;
			}
			set
			{
				this.dinner = value;
			}
		}

		public string Disable
		{
			get
			{
				return this.disable;
			}
			set
			{
				this.disable = value;
			}
		}

		public string Disabled
		{
			get
			{
				return this.disabled;
			}
			set
			{
				this.disabled = value;
			}
		}

		/// <summary>
		/// Disable NWP App Access.
		/// </summary>
		public string DisableNWPAppAccess
		{
			get
			{
				return this.disableNWPAppAccess;
			}
			set
			{
				this.disableNWPAppAccess = value;
			}
		}

		/// <summary>
		/// Disable publisher reports sharing.
		/// </summary>
		public string DisablePublisherReportsSharing
		{
			get
			{
				return this.disablePublisherReportsSharing;
			}
			set
			{
				this.disablePublisherReportsSharing = value;
			}
		}

		/// <summary>
		/// Disable sharing.
		/// </summary>
		public string DisableSharing
		{
			get
			{
				return this.disableSharing;
			}
			set
			{
				this.disableSharing = value;
			}
		}

		public string Disconnect
		{
			get
			{
				return this.disconnect;
			}
			set
			{
				this.disconnect = value;
			}
		}

		public string Disconnected
		{
			get
			{
				return this.disconnected;
			}
			set
			{
				this.disconnected = value;
			}
		}

		public string Discount
		{
			get
			{
				return this.discount;
			}
			set
			{
				this.discount = value;
			}
		}

		public string Discussion
		{
			get
			{
				return this.discussion;
			}
			set
			{
				this.discussion = value;
			}
		}

		public string Display
		{
			get
			{
				return this.display;
			}
			set
			{
				this.display = value;
			}
		}

		/// <summary>
		/// Display after
		/// </summary>
		public string DisplayAfter
		{
			get
			{
				return this.displayAfter;
			}
			set
			{
				this.displayAfter = value;
			}
		}

		/// <summary>
		/// Display name.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				this.displayName = value;
			}
		}

		/// <summary>
		/// Document.
		/// </summary>
		public string Document
		{
			get
			{
				return this.document;
			}
			set
			{
				this.document = value;
			}
		}

		/// <summary>
		/// Documents.
		/// </summary>
		public string Documents
		{
			get
			{
				return this.documents;
			}
			set
			{
				this.documents = value;
			}
		}

		/// <summary>
		/// Doesn't report here.
		/// </summary>
		public string DoesNotReportHere
		{
			get
			{
				return this.doesNotReportHere;
			}
			set
			{
				this.doesNotReportHere = value;
			}
		}

		/// <summary>
		/// Do not call.
		/// </summary>
		public string DoNotCall
		{
			get
			{
				return this.doNotCall;
			}
			set
			{
				this.doNotCall = value;
			}
		}

		/// <summary>
		/// Do not calls.
		/// </summary>
		public string DoNotCalls
		{
			get
			{
				return this.doNotCalls;
			}
			set
			{
				this.doNotCalls = value;
			}
		}

		public string DowngradeRenew
		{
			get
			{
				return this.downgradeRenew;
			}
			set
			{
				this.downgradeRenew = value;
			}
		}

		/// <summary>
		/// Downgrade or renew until?
		/// </summary>
		public string DowngradeRenewUntil
		{
			get
			{
				return this.downgradeRenewUntil;
			}
			set
			{
				this.downgradeRenewUntil = value;
			}
		}

		/// <summary>
		/// Download.
		/// </summary>
		public string Download
		{
			get
			{
				return this.download;
			}
			set
			{
				this.download = value;
			}
		}

		/// <summary>
		/// Downloaded.
		/// </summary>
		public string Downloaded
		{
			get
			{
				return this.downloaded;
			}
			set
			{
				this.downloaded = value;
			}
		}

		/// <summary>
		/// Download now.
		/// </summary>
		public string DownloadNow
		{
			get
			{
				return this.downloadNow;
			}
			set
			{
				this.downloadNow = value;
			}
		}

		public string DoYouAgree
		{
			get
			{
				return this.doYouAgree;
			}
			set
			{
				this.doYouAgree = value;
			}
		}

		public string Draft
		{
			get
			{
				return this.draft;
			}
			set
			{
				this.draft = value;
			}
		}

		public string DrawTerritoryBoundaries
		{
			get
			{
				return this.drawTerritoryBoundaries;
			}
			set
			{
				this.drawTerritoryBoundaries = value;
			}
		}

		public string DueDate
		{
			get
			{
				return this.dueDate;
			}
			set
			{
				this.dueDate = value;
			}
		}

		/// <summary>
		/// Duplicate.
		/// </summary>
		public string Duplicate
		{
			get
			{
				return this.duplicate;
			}
			set
			{
				this.duplicate = value;
			}
		}

		/// <summary>
		/// Duties.
		/// </summary>
		public string Duties
		{
			get
			{
				return this.duties;
			}
			set
			{
				this.duties = value;
			}
		}

		/// <summary>
		/// Duties person list.
		/// </summary>
		public string DutiesPersonList
		{
			get
			{
				return this.dutiesPersonList;
			}
			set
			{
				this.dutiesPersonList = value;
			}
		}

		/// <summary>
		/// Duties schedule.
		/// </summary>
		public string DutiesSchedule
		{
			get
			{
				return this.dutiesSchedule;
			}
			set
			{
				this.dutiesSchedule = value;
			}
		}

		/// <summary>
		/// Duties updated.
		/// </summary>
		public string DutiesUpdated
		{
			get
			{
				return this.dutiesUpdated;
			}
			set
			{
				this.dutiesUpdated = value;
			}
		}

		/// <summary>
		/// Duties usage history.
		/// </summary>
		public string DutiesUsageHistory
		{
			get
			{
				return this.dutiesUsageHistory;
			}
			set
			{
				this.dutiesUsageHistory = value;
			}
		}

		/// <summary>
		/// Duty.
		/// </summary>
		public string Duty
		{
			get
			{
				return this.duty;
			}
			set
			{
				this.duty = value;
			}
		}

		public string EarlyMorning
		{
			get
			{
				return this.earlyMorning;
			}
			set
			{
				this.earlyMorning = value;
			}
		}

		public string Edit
		{
			get
			{
				return this.edit;
			}
			set
			{
				this.edit = value;
			}
		}

		/// <summary>
		/// Edit address.
		/// </summary>
		public string EditAddress
		{
			get
			{
				return this.editAddress;
			}
			set
			{
				this.editAddress = value;
			}
		}

		/// <summary>
		/// Edit categories.
		/// </summary>
		public string EditCategories
		{
			get
			{
				return this.editCategories;
			}
			set
			{
				this.editCategories = value;
			}
		}

		/// <summary>
		/// Edit congregation.
		/// </summary>
		public string EditCongregation
		{
			get
			{
				return this.editCongregation;
			}
			set
			{
				this.editCongregation = value;
			}
		}

		/// <summary>
		/// Edited request.
		/// </summary>
		public string EditedRequest
		{
			get
			{
				return this.editedRequest;
			}
			set
			{
				this.editedRequest = value;
			}
		}

		/// <summary>
		/// Edit in Congregation responsibilities
		/// </summary>
		public string EditInCongregationResponsibilities
		{
			get
			{
				return this.editInCongregationResponsibilities;
			}
			set
			{
				this.editInCongregationResponsibilities = value;
			}
		}

		/// <summary>
		/// Editing.
		/// </summary>
		public string Editing
		{
			get
			{
				return this.editing;
			}
			set
			{
				this.editing = value;
			}
		}

		/// <summary>
		/// Edit in person information
		/// </summary>
		public string EditInPersonInformation
		{
			get
			{
				return this.editInPersonInformation;
			}
			set
			{
				this.editInPersonInformation = value;
			}
		}

		/// <summary>
		/// Edit in public talks local.
		/// </summary>
		public string EditInPublicTalksLocal
		{
			get
			{
				return this.editInPublicTalksLocal;
			}
			set
			{
				this.editInPublicTalksLocal = value;
			}
		}

		/// <summary>
		/// Edit message.
		/// </summary>
		public string EditMessage
		{
			get
			{
				return this.editMessage;
			}
			set
			{
				this.editMessage = value;
			}
		}

		/// <summary>
		/// Edit password.
		/// </summary>
		public string EditPassword
		{
			get
			{
				return this.editPassword;
			}
			set
			{
				this.editPassword = value;
			}
		}

		/// <summary>
		/// Edit person information
		/// </summary>
		public string EditPersonInformation
		{
			get
			{
				return this.editPersonInformation;
			}
			set
			{
				this.editPersonInformation = value;
			}
		}

		/// <summary>
		/// Edit request.
		/// </summary>
		public string EditRequest
		{
			get
			{
				return this.editRequest;
			}
			set
			{
				this.editRequest = value;
			}
		}

		/// <summary>
		/// Edit your Congregation in Congregation information.
		/// </summary>
		public string EditYourCongregationInCongregationInformation
		{
			get
			{
				return this.editYourCongregationInCongregationInformation;
			}
			set
			{
				this.editYourCongregationInCongregationInformation = value;
			}
		}

		public string Elder
		{
			get
			{
				return this.elder;
			}
			set
			{
				this.elder = value;
			}
		}

		public string ElderlyInfirm
		{
			get
			{
				return this.elderlyInfirm;
			}
			set
			{
				this.elderlyInfirm = value;
			}
		}

		/// <summary>
		/// Elders.
		/// </summary>
		public string Elders
		{
			get
			{
				return this.elders;
			}
			set
			{
				this.elders = value;
			}
		}

		public string EldersAndMSMeeting
		{
			get
			{
				return this.eldersAndMSMeeting;
			}
			set
			{
				this.eldersAndMSMeeting = value;
			}
		}

		/// <summary>
		/// Email.
		/// </summary>
		public string Email
		{
			get
			{
				return this.email;
			}
			set
			{
				this.email = value;
			}
		}

		/// <summary>
		/// Email attachments.
		/// </summary>
		public string EmailAttachments
		{
			get
			{
				return this.emailAttachments;
			}
			set
			{
				this.emailAttachments = value;
			}
		}

		/// <summary>
		/// Email document.
		/// </summary>
		public string EmailDocument
		{
			get
			{
				return this.emailDocument;
			}
			set
			{
				this.emailDocument = value;
			}
		}

		/// <summary>
		/// Emailing.
		/// </summary>
		public string Emailing
		{
			get
			{
				return this.emailing;
			}
			set
			{
				this.emailing = value;
			}
		}

		/// <summary>
		/// Email invalid.
		/// </summary>
		public string EmailInvalid
		{
			get
			{
				return this.emailInvalid;
			}
			set
			{
				this.emailInvalid = value;
			}
		}

		/// <summary>
		/// Email invitation enable sharing message.
		/// </summary>
		public string EmailInvitationEnableSharingMessage
		{
			get
			{
				return this.emailInvitationEnableSharingMessage;
			}
			set
			{
				this.emailInvitationEnableSharingMessage = value;
			}
		}

		/// <summary>
		/// Email invitation enable app message.
		/// </summary>
		public string EmailInvitationEnableAppMessage
		{
			get
			{
				return this.emailInvitationEnableAppMessage;
			}
			set
			{
				this.emailInvitationEnableAppMessage = value;
			}
		}

		/// <summary>
		/// Email message.
		/// </summary>
		public string EmailMessage
		{
			get
			{
				return this.emailMessage;
			}
			set
			{
				this.emailMessage = value;
			}
		}

		/// <summary>
		/// Email not yet verified.
		/// </summary>
		public string EmailNotYetVerified
		{
			get
			{
				return this.emailNotYetVerified;
			}
			set
			{
				this.emailNotYetVerified = value;
			}
		}

		/// <summary>
		/// Email PDF
		/// </summary>
		public string EmailPDF
		{
			get
			{
				return this.emailPDF;
			}
			set
			{
				this.emailPDF = value;
			}
		}

		/// <summary>
		/// Email reminder sent.
		/// </summary>
		public string EmailReminderSent
		{
			get
			{
				return this.emailReminderSent;
			}
			set
			{
				this.emailReminderSent = value;
			}
		}

		/// <summary>
		/// Email schedules, slips, and reports.
		/// </summary>
		public string EmailSchedulesSlipsAndReports
		{
			get
			{
				return this.emailSchedulesSlipsAndReports;
			}
			set
			{
				this.emailSchedulesSlipsAndReports = value;
			}
		}

		/// <summary>
		/// Email server.
		/// </summary>
		public string EmailServer
		{
			get
			{
				return this.emailServer;
			}
			set
			{
				this.emailServer = value;
			}
		}

		/// <summary>
		/// Email special features.
		/// </summary>
		public string EmailSpecialFeatures
		{
			get
			{
				return this.emailSpecialFeatures;
			}
			set
			{
				this.emailSpecialFeatures = value;
			}
		}

		/// <summary>
		/// Email tags.
		/// </summary>
		public string EmailTags
		{
			get
			{
				return this.emailTags;
			}
			set
			{
				this.emailTags = value;
			}
		}

		public string EmailTemplates
		{
			get
			{
				return this.emailTemplates;
			}
			set
			{
				this.emailTemplates = value;
			}
		}

		/// <summary>
		/// Email timed out.
		/// </summary>
		public string EmailTimedOut
		{
			get
			{
				return this.emailTimedOut;
			}
			set
			{
				this.emailTimedOut = value;
			}
		}

		public string Emergency
		{
			get
			{
				return this.emergency;
			}
			set
			{
				this.emergency = value;
			}
		}

		/// <summary>
		/// Emergency contact.
		/// </summary>
		public string EmergencyContact
		{
			get
			{
				return this.emergencyContact;
			}
			set
			{
				this.emergencyContact = value;
			}
		}

		/// <summary>
		/// Emergency contact information.
		/// </summary>
		public string EmergencyContactInformation
		{
			get
			{
				return this.emergencyContactInformation;
			}
			set
			{
				this.emergencyContactInformation = value;
			}
		}

		/// <summary>
		/// Emergency contact list.
		/// </summary>
		public string EmergencyContactList
		{
			get
			{
				return this.emergencyContactList;
			}
			set
			{
				this.emergencyContactList = value;
			}
		}

		/// <summary>
		/// Emergency contact list (condensed).
		/// </summary>
		public string EmergencyContactListCondensed
		{
			get
			{
				return this.emergencyContactListCondensed;
			}
			set
			{
				this.emergencyContactListCondensed = value;
			}
		}

		/// <summary>
		/// Emergency contact not linked.
		/// </summary>
		public string EmergencyContactNotLinked
		{
			get
			{
				return this.emergencyContactNotLinked;
			}
			set
			{
				this.emergencyContactNotLinked = value;
			}
		}

		/// <summary>
		/// Emergency contacts.
		/// </summary>
		public string EmergencyContacts
		{
			get
			{
				return this.emergencyContacts;
			}
			set
			{
				this.emergencyContacts = value;
			}
		}

		/// <summary>
		/// Emergency notes.
		/// </summary>
		public string EmergencyNotes
		{
			get
			{
				return this.emergencyNotes;
			}
			set
			{
				this.emergencyNotes = value;
			}
		}

		/// <summary>
		/// Enable.
		/// </summary>
		public string Enable
		{
			get
			{
				return this.enable;
			}
			set
			{
				this.enable = value;
			}
		}

		/// <summary>
		/// Enable congregation sharing.
		/// </summary>
		public string EnableCongregationSharing
		{
			get
			{
				return this.enableCongregationSharing;
			}
			set
			{
				this.enableCongregationSharing = value;
			}
		}

		/// <summary>
		/// Enabled.
		/// </summary>
		public string Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}

		/// <summary>
		/// Enable limited financial means.
		/// </summary>
		public string EnableLimitedFinancialMeans
		{
			get
			{
				return this.enableLimitedFinancialMeans;
			}
			set
			{
				this.enableLimitedFinancialMeans = value;
			}
		}

		/// <summary>
		/// Enable Public Speaker sharing.
		/// </summary>
		public string EnablePublicSpeakerSharing
		{
			get
			{
				return this.enablePublicSpeakerSharing;
			}
			set
			{
				this.enablePublicSpeakerSharing = value;
			}
		}

		/// <summary>
		/// Enable user access.
		/// </summary>
		public string EnableUserAccess
		{
			get
			{
				return this.enableUserAccess;
			}
			set
			{
				this.enableUserAccess = value;
			}
		}

		/// <summary>
		/// End.
		/// </summary>
		public string End
		{
			get
			{
				return this.end;
			}
			set
			{
				this.end = value;
			}
		}

		/// <summary>
		/// End date.
		/// </summary>
		public string EndDate
		{
			get
			{
				return this.endDate;
			}
			set
			{
				this.endDate = value;
			}
		}

		/// <summary>
		/// End time.
		/// </summary>
		public string EndTime
		{
			get
			{
				return this.endTime;
			}
			set
			{
				this.endTime = value;
			}
		}

		public string EnforceNWSMobilePINLock
		{
			get
			{
				return this.enforceNWSMobilePINLock;
			}
			set
			{
				this.enforceNWSMobilePINLock = value;
			}
		}

		public string EnforceNWSMobilePINLockMessage
		{
			get
			{
				return this.enforceNWSMobilePINLockMessage;
			}
			set
			{
				this.enforceNWSMobilePINLockMessage = value;
			}
		}

		/// <summary>
		/// Enter.
		/// </summary>
		public string Enter
		{
			get
			{
				return this.enter;
			}
			set
			{
				this.enter = value;
			}
		}

		/// <summary>
		/// Enter 6 digit sharing person pin.
		/// </summary>
		public string Enter6DigitSharingPersonPIN
		{
			get
			{
				return this.enter6DigitSharingPersonPIN;
			}
			set
			{
				this.enter6DigitSharingPersonPIN = value;
			}
		}

		/// <summary>
		/// Enter password.
		/// </summary>
		public string EnterPassword
		{
			get
			{
				return this.enterPassword;
			}
			set
			{
				this.enterPassword = value;
			}
		}

		public string EnterPublicTalksMessage
		{
			get
			{
				return this.enterPublicTalksMessage;
			}
			set
			{
				this.enterPublicTalksMessage = value;
			}
		}

		/// <summary>
		/// Error.
		/// </summary>
		public string Error
		{
			get
			{
				return this.error;
			}
			set
			{
				this.error = value;
			}
		}

		/// <summary>
		/// Error details.
		/// </summary>
		public string ErrorDetails
		{
			get
			{
				return this.errorDetails;
			}
			set
			{
				this.errorDetails = value;
			}
		}

		/// <summary>
		/// Error logs.
		/// </summary>
		public string ErrorLogs
		{
			get
			{
				return this.errorLogs;
			}
			set
			{
				this.errorLogs = value;
			}
		}

		/// <summary>
		/// Errors.
		/// </summary>
		public string Errors
		{
			get
			{
				return this.errors;
			}
			set
			{
				this.errors = value;
			}
		}

		/// <summary>
		/// Error updating..
		/// </summary>
		public string ErrorUpdating
		{
			get
			{
				return this.errorUpdating;
			}
			set
			{
				this.errorUpdating = value;
			}
		}

		/// <summary>
		/// Estimated time to complete territory.
		/// </summary>
		public string EstimatedTimeToCompleteTerritory
		{
			get
			{
				return this.estimatedTimeToCompleteTerritory;
			}
			set
			{
				this.estimatedTimeToCompleteTerritory = value;
			}
		}

		/// <summary>
		/// Evening.
		/// </summary>
		public string Evening
		{
			get
			{
				return this.evening;
			}
			set
			{
				this.evening = value;
			}
		}

		/// <summary>
		/// Event name.
		/// </summary>
		public string EventName
		{
			get
			{
				return this.eventName;
			}
			set
			{
				this.eventName = value;
			}
		}

		/// <summary>
		/// Events.
		/// </summary>
		public string Events
		{
			get
			{
				return this.events;
			}
			set
			{
				this.events = value;
			}
		}

		/// <summary>
		/// Everyone.
		/// </summary>
		public string Everyone
		{
			get
			{
				return this.everyone;
			}
			set
			{
				this.everyone = value;
			}
		}

		/// <summary>
		/// Everyone in report.
		/// </summary>
		public string EveryoneInReport
		{
			get
			{
				return this.everyoneInReport;
			}
			set
			{
				this.everyoneInReport = value;
			}
		}

		/// <summary>
		/// Everyone with any assignments and duties.
		/// </summary>
		public string EveryoneWithAnyAssignmentsDuties
		{
			get
			{
				return this.everyoneWithAnyAssignmentsDuties;
			}
			set
			{
				this.everyoneWithAnyAssignmentsDuties = value;
			}
		}

		/// <summary>
		/// Everyone with CLM assignments.
		/// </summary>
		public string EveryoneWithCLMAssignments
		{
			get
			{
				return this.everyoneWithCLMAssignments;
			}
			set
			{
				this.everyoneWithCLMAssignments = value;
			}
		}

		/// <summary>
		/// Everyone with duties.
		/// </summary>
		public string EveryoneWithDuties
		{
			get
			{
				return this.everyoneWithDuties;
			}
			set
			{
				this.everyoneWithDuties = value;
			}
		}

		/// <summary>
		/// Everyone with field service assignments.
		/// </summary>
		public string EveryoneWithFieldServiceAssignments
		{
			get
			{
				return this.everyoneWithFieldServiceAssignments;
			}
			set
			{
				this.everyoneWithFieldServiceAssignments = value;
			}
		}

		/// <summary>
		/// Everyone with territories overdue.
		/// </summary>
		public string EveryoneWithTerritoriesOverdue
		{
			get
			{
				return this.everyoneWithTerritoriesOverdue;
			}
			set
			{
				this.everyoneWithTerritoriesOverdue = value;
			}
		}

	}

}
