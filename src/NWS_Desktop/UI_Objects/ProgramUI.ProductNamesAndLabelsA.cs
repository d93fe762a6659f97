/*
 * Holds the user-interface text for ProgramUI as string properties, so screens read their labels
 * from one object rather than from literals of their own. The first group holds application and
 * product names, format labels and a few fixed phrases, with English defaults set as field
 * initializers. The payment brand names are getter-only and return literals. The general labels
 * after them follow the same get/set pattern. Every settable property passes straight through to
 * its field with no checks, so replacing the text (for example with another language) is done by
 * assigning the properties on the instance the screens read.
 */
namespace NWS_Desktop.UI_Objects
{
	public partial class ProgramUI
	{
		/// <summary>
		/// A public mutable field rather than a property, so any caller can reassign it. The value
		/// is the HTML numeric character reference for a non-breaking space. It renders as one
		/// space only where the text is parsed as HTML; a plain-text control shows the six
		/// characters "&amp;#160;" literally.
		/// </summary>
		public string SPACECHAR = "&#160;";
		
		//MARK: APP
		private string programInitials = "NO";
		private string programName = "NWS Desktop";
		private string nwsMobile = "NWS Mobile";
		/// <summary>
		/// Starts as "NO" and is replaced only by assigning S140TemplateVersion. Nothing here
		/// parses or checks the value, so any string, empty or null included, is returned as given.
		/// </summary>
		private string s140TemplateVersion = "NO";
		/// <summary>
		/// Short labels kept as literal text. They change only if a caller assigns the matching
		/// property.
		/// </summary>
		private string pdf = "PDF";
		private string ok = "OK";
		private string id = "ID";
		/// <summary>
		/// The stored text keeps the hyphen ("S-21", "S-88"). The properties are named S21 and S88
		/// because a C# identifier cannot contain '-'.
		/// </summary>
		private string s21 = "S-21";
		private string s88 = "S-88";
		private string clmExplorer = "CLM Explorer";
		private string khs = "KHS";
		private string tsWin = "Timesheet Win";
		/// <summary>
		/// The field and the property are both spelled with the digit 1, so search for "Ta1ks" and
		/// not a spelling with a letter.
		/// </summary>
		private string ta1ks = "Ta1ks";
		private string deckhand = "Deckhand";
		private string googleKml = "Google KML";
		private string alba = "Alba";
		private string multiTerr = "MultiTerr";
		private string territoryAssistant = "Territory Assistant";
		private string onlineTerritoryManager = "Online Territory Manager";
		private string hourglass = "Hourglass";
		private string territoryHelper = "Territory Helper";
		private string csv = "CSV";
		private string timothy = "Timothy";
		private string circuitAssistant = "Circuit Assistant";
		private string circuitManager = "Circuit Manager";
		private string nwPublisherApp = "NW Publisher App";
		private string jwStream = "JW Stream";
		/// <summary>
		/// The "eg:" prefix is part of the stored value, so a caller that shows this as a hint
		/// displays it as-is and adds no prefix of its own. Replacing it through
		/// CircuitNameExamples replaces the whole string, prefix included.
		/// </summary>
		private string circuitNameExamples = "eg: Dispersed or 7";
		/// <summary>
		/// Named vCard2 because the property below takes the name vCard. A field and a property in
		/// the same class cannot share that identifier.
		/// </summary>
		private string vCard2 = "vCard";
		/// <summary>
		/// Unlike the fields above, this one starts empty. The Apartment property near the end of
		/// the file reads it, so that label is blank until something assigns it.
		/// </summary>
		private string apartment = string.Empty;
		private string number = string.Empty;
		
		/// <summary>
		/// Every accessor in this block is a plain pass-through with no validation or change
		/// notification. Setting null makes the getter return null. A new value is seen by every
		/// later reader of this same instance, but a screen that copied the old text earlier keeps
		/// showing it.
		/// </summary>
		public string ProgramInitials { get { return programInitials; } set { programInitials = value; } }
		public string ProgramName { get { return programName; } set { programName = value; } }
		public string NWSMobile { get { return nwsMobile; } set { nwsMobile = value; } }
		/// <summary>
		/// Reads and writes the same field that starts as "NO". No format is enforced on what is
		/// assigned.
		/// </summary>
		public string S140TemplateVersion { get { return s140TemplateVersion; } set { s140TemplateVersion = value; } }
		public string PDF { get { return pdf; } set { pdf = value; } }
		public string OK { get { return ok; } set { ok = value; } }
		public string ID { get { return id; } set { id = value; } }
		/// <summary>
		/// The property name drops the hyphen, but the getter returns the hyphenated text stored in
		/// s21.
		/// </summary>
		public string S21 { get { return s21; } set { s21 = value; } }
		public string S88 { get { return s88; } set { s88 = value; } }
		public string CLMExplorer { get { return clmExplorer; } set { clmExplorer = value; } }
		public string KHS { get { return khs; } set { khs = value; } }
		public string TSWin { get { return tsWin; } set { tsWin = value; } }
		public string Ta1ks { get { return ta1ks; } set { ta1ks = value; } }
		public string Deckhand { get { return deckhand; } set { deckhand = value; } }
		public string GoogleKML { get { return googleKml; } set { googleKml = value; } }
		public string Alba { get { return alba; } set { alba = value; } }
		public string MultiTerr { get { return multiTerr; } set { multiTerr = value; } }
		public string TerritoryAssistant { get { return territoryAssistant; } set { territoryAssistant = value; } }
		public string OnlineTerritoryManager { get { return onlineTerritoryManager; } set { onlineTerritoryManager = value; } }
		public string Hourglass { get { return hourglass; } set { hourglass = value; } }
		public string TerritoryHelper { get { return territoryHelper; } set { territoryHelper = value; } }
		public string CSV { get { return csv; } set { csv = value; } }
		public string Timothy { get { return timothy; } set { timothy = value; } }
		public string CircuitAssistant { get { return circuitAssistant; } set { circuitAssistant = value; } }
		public string CircuitManager { get { return circuitManager; } set { circuitManager = value; } }
		public string NWPublisherApp { get { return nwPublisherApp; } set { nwPublisherApp = value; } }
		public string JWStream { get { return jwStream; } set { jwStream = value; } }
		public string CircuitNameExamples { get { return circuitNameExamples; } set { circuitNameExamples = value; } }
		/// <summary>
		/// The only property here whose name starts with a lower-case letter. It wraps vCard2, so
		/// the field name and the property name differ by the trailing 2.
		/// </summary>
		public string vCard { get { return vCard2; } set { vCard2 = value; } }

		/// <summary>
		/// Getter-only, so these brand names cannot be replaced at runtime the way the properties
		/// above can. Each call returns the same string literal written in the getter.
		/// </summary>
		public string Visa { get { return "Visa"; } }
		public string Mastercard { get { return "Mastercard"; } }
		public string GooglePay { get { return "Google Pay"; } }
		public string AmericanExpress { get { return "American Express"; } }
		public string Diners { get { return "Diners"; } }

		//MARK: GENERAL
		public string AccompanyingBrother { get { return accompanyingBrother; } set { accompanyingBrother = value; } }
		public string Account { get { return account; } set { account = value; } }
		public string AccountsServant { get { return accountsServant; } set { accountsServant = value; } }
		public string Acknowledge { get { return acknowledge; } set { acknowledge = value; } }
		public string ActionRequired { get { return actionRequired; } set { actionRequired = value; } }
		public string Active { get { return active; } set { active = value; } }
		public string ActiveBrothers { get { return activeBrothers; } set { activeBrothers = value; } }
		public string ActiveCampaign { get { return activeCampaign; } set { activeCampaign = value; } }
		public string ActivePersons { get { return activePersons; } set { activePersons = value; } }
		public string ActivePublishers { get { return activePublishers; } set { activePublishers = value; } }
		public string Activities { get { return activities; } set { activities = value; } }
		public string Activity { get { return activity; } set { activity = value; } }
		public string Add { get { return add; } set { add = value; } }
		public string AddAll { get { return addAll; } set { addAll = value; } }
		/// <summary>
		/// AddApartmentNumber and AddMultipleApartmentNumbers are separate labels with separate
		/// fields. Changing one does not change the other.
		/// </summary>
		public string AddApartmentNumber { get { return addApartmentNumber; } set { addApartmentNumber = value; } }
		public string AddAttachment { get { return addAttachment; } set { addAttachment = value; } }
		public string AddCartLocation { get { return addCartLocation; } set { addCartLocation = value; } }
		public string AddShifts { get { return addShifts; } set { addShifts = value; } }
		public string AddEditBoundary { get { return addEditBoundary; } set { addEditBoundary = value; } }
		public string AddEditCongregationBoundary { get { return addEditCongregationBoundary; } set { addEditCongregationBoundary = value; } }
		public string AddEditLabels { get { return addEditLabels; } set { addEditLabels = value; } }
		public string AddFromFile { get { return addFromFile; } set { addFromFile = value; } }
		public string AddGroup { get { return addGroup; } set { addGroup = value; } }
		public string Additional { get { return additional; } set { additional = value; } }
		public string AdditionalHelp { get { return additionalHelp; } set { additionalHelp = value; } }
		public string AdditionalPeopleAndReports { get { return additionalPeopleAndReports; } set { additionalPeopleAndReports = value; } }
		public string AddMultipleApartmentNumbers { get { return addMultipleApartmentNumbers; } set { addMultipleApartmentNumbers = value; } }
		public string AddPerson { get { return addPerson; } set { addPerson = value; } }
		public string AddPersons { get { return addPersons; } set { addPersons = value; } }
		public string Address { get { return address; } set { address = value; } }
		/// <summary>
		/// A label of its own, distinct from Address and AddressDisplay. Each wording can be
		/// changed without touching the others.
		/// </summary>
		public string AddressBeforeApartmentNumber { get { return addressBeforeApartmentNumber; } set { addressBeforeApartmentNumber = value; } }
		public string AddressButtons { get { return addressButtons; } set { addressButtons = value; } }
		public string AddressDisplay { get { return addressDisplay; } set { addressDisplay = value; } }
		public string AddressSort { get { return addressSort; } set { addressSort = value; } }
		/// <summary>
		/// SortBy and ThenBy sit among the Address labels but are general fields that nothing else
		/// here ties to addresses. Their position in the file has no effect on behaviour.
		/// </summary>
		public string SortBy { get { return sortBy; } set { sortBy = value; } }
		public string ThenBy { get { return thenBy; } set { thenBy = value; } }
		public string Addresses { get { return addresses; } set { addresses = value; } }
		public string AddressLanguage { get { return addressLanguage; } set { addressLanguage = value; } }
		public string AddressNotesFromPublishers { get { return addressNotesFromPublishers; } set { addressNotesFromPublishers = value; } }
		public string AddressTypesToInclude { get { return addressTypesToInclude; } set { addressTypesToInclude = value; } }
		public string AddressTypesToReset { get { return addressTypesToReset; } set { addressTypesToReset = value; } }
		public string AddSharedPerson { get { return addSharedPerson; } set { addSharedPerson = value; } }
		public string AddUpdate { get { return addUpdate; } set { addUpdate = value; } }
		public string AffectedPerson { get { return affectedPerson; } set { affectedPerson = value; } }
		public string Afternoon { get { return afternoon; } set { afternoon = value; } }
		public string Age { get { return age; } set { age = value; } }
		public string All { get { return all; } set { all = value; } }
		public string AllAssignmentsAndDutiesByPerson { get { return allAssignmentsAndDutiesByPerson; } set { allAssignmentsAndDutiesByPerson = value; } }
		public string AllCategories { get { return allCategories; } set { allCategories = value; } }
		public string AllCircuits { get { return allCircuits; } set { allCircuits = value; } }
		public string AllDatesAvailable { get { return allDatesAvailable; } set { allDatesAvailable = value; } }
		public string AllFuture { get { return allFuture; } set { allFuture = value; } }
		public string AllGroups { get { return allGroups; } set { allGroups = value; } }
		public string AllLanguages { get { return allLanguages; } set { allLanguages = value; } }
		public string AllMeetings { get { return allMeetings; } set { allMeetings = value; } }
		public string AllNonSchoolParts { get { return allNonSchoolParts; } set { allNonSchoolParts = value; } }
		public string AllOtherElders { get { return allOtherElders; } set { allOtherElders = value; } }
		public string AllowEditAddressNotes { get { return allowEditAddressNotes; } set { allowEditAddressNotes = value; } }
		public string AllowHospitalityRequests { get { return allowHospitalityRequests; } set { allowHospitalityRequests = value; } }
		public string AllowReservations { get { return allowReservations; } set { allowReservations = value; } }
		public string AllowSelfAssign { get { return allowSelfAssign; } set { allowSelfAssign = value; } }
		public string AllowSelfAssignTerritories { get { return allowSelfAssignTerritories; } set { allowSelfAssignTerritories = value; } }
		public string AllowSelfCompleteTerritories { get { return allowSelfCompleteTerritories; } set { allowSelfCompleteTerritories = value; } }
		/// <summary>
		/// TerritoryManagement, SelfCompleteOnly and ChangeShowToOnly break the alphabetical run of
		/// Allow labels. Each property is independent, so this order changes nothing at runtime.
		/// </summary>
		public string TerritoryManagement { get { return territoryManagement; } set { territoryManagement = value; } }
		public string SelfCompleteOnly { get { return selfCompleteOnly; } set { selfCompleteOnly = value; } }
		public string ChangeShowToOnly { get { return changeShowToOnly; } set { changeShowToOnly = value; } }
		public string AllowSubmitAuxiliaryPioneerApplications { get { return allowSubmitAuxiliaryPioneerApplications; } set { allowSubmitAuxiliaryPioneerApplications = value; } }
		public string AllowSubmitAwayPeriods { get { return allowSubmitAwayPeriods; } set { allowSubmitAwayPeriods = value; } }
		public string AllowSubmitLiteratureRequests { get { return allowSubmitLiteratureRequests; } set { allowSubmitLiteratureRequests = value; } }
		public string AllowSubmitMeetingAttendance { get { return allowSubmitMeetingAttendance; } set { allowSubmitMeetingAttendance = value; } }
		public string AllowSubmitReports { get { return allowSubmitReports; } set { allowSubmitReports = value; } }
		public string AllPersons { get { return allPersons; } set { allPersons = value; } }
		public string AllPioneers { get { return allPioneers; } set { allPioneers = value; } }
		public string AllPublicTalkCoordinators { get { return allPublicTalkCoordinators; } set { allPublicTalkCoordinators = value; } }
		public string AllPublishers { get { return allPublishers; } set { allPublishers = value; } }
		public string AllSchoolParts { get { return allSchoolParts; } set { allSchoolParts = value; } }
		public string AllSchools { get { return allSchools; } set { allSchools = value; } }
		public string AllSlips { get { return allSlips; } set { allSlips = value; } }
		public string AllTerritories { get { return allTerritories; } set { allTerritories = value; } }
		public string AllTerritoriesToKML { get { return allTerritoriesToKML; } set { allTerritoriesToKML = value; } }
		public string Alternatively { get { return alternatively; } set { alternatively = value; } }
		public string Amount { get { return amount; } set { amount = value; } }
		/// <summary>
		/// A single-word label like Any and All below. Its text is whatever was last assigned, so
		/// any code that joins other labels with it gets the current value.
		/// </summary>
		public string And { get { return and; } set { and = value; } }
		public string Announcement { get { return announcement; } set { announcement = value; } }
		public string Announcements { get { return announcements; } set { announcements = value; } }
		public string AnnouncementsLettersNotes { get { return announcementsLettersNotes; } set { announcementsLettersNotes = value; } }
		public string AnnualItems { get { return annualItems; } set { annualItems = value; } }
		public string Anointed { get { return anointed; } set { anointed = value; } }
		public string Answered { get { return answered; } set { answered = value; } }
		public string Any { get { return any; } set { any = value; } }
		public string AnyCampaign { get { return anyCampaign; } set { anyCampaign = value; } }
		public string AnyDuty { get { return anyDuty; } set { anyDuty = value; } }
		public string AnyPart { get { return anyPart; } set { anyPart = value; } }
		public string AnySchoolPart { get { return anySchoolPart; } set { anySchoolPart = value; } }
		/// <summary>
		/// Wraps the apartment field declared near the top of this file, which starts as an empty
		/// string. Unless it is assigned, a caller reading Apartment gets empty text and not a
		/// default word.
		/// </summary>
		public string Apartment { get { return apartment; } set { apartment = value; } }
		/// <summary>
		/// Apartments and ApartmentsDisplay are separate fields from apartment above. Setting
		/// Apartment does not change either of them.
		/// </summary>
		public string Apartments { get { return apartments; } set { apartments = value; } }
		public string ApartmentsDisplay { get { return apartmentsDisplay; } set { apartmentsDisplay = value; } }
		/// <summary>
		/// Same pass-through as the rest. As with every settable label here, assigning replaces the
		/// text for all later readers of this instance.
		/// </summary>
		public string AppAdministration { get { return appAdministration; } set { appAdministration = value; } }
	}
}
