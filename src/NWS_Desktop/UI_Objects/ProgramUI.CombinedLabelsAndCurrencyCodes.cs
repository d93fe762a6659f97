using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.UI_Objects;

/// <summary>
/// User interface common objects that require logic.
/// </summary>
public partial class ProgramUI
{
    // Texts some reports read under another name.
    public string NotApplicable => NA;
    public string Undetermined => Unknown;
    public string InfirmPioneer => Infirm;
    public string BaptismDate => DateOfBaptism;
    public string KHOperatingCommittee => KingdomHallOperatingCommittee;
    public string Delegate => DelegateText;
    /// <summary>
    /// "NWS Mobile History"
    /// </summary>
    public string NWSMobileHistoryApp => NWSMobile + SPACECHAR + History;
    /// <summary>
    /// Apply part labels indexed by the ApplyPartTypes value; the unused values 1 to 4 give null.
    /// </summary>
    public List<string> ApplyPartTypes => Enumerable.Range(0, 14).Select(i => ApplyPartTypeOptions.FirstOrDefault(a => a.Key == i).Value).ToList();
    public System.Windows.MessageBoxResult MessageBox_Show(string text, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon) => System.Windows.MessageBox.Show(text, caption, button, icon);
    /// <summary>
    /// "Data Maintenance Manual"
    /// </summary>
    public string DataMaintenanceManual => DataMaintenance + SPACECHAR + "(" + Manual + ")";
    /// <summary>
    /// "Delete Person"
    /// </summary>
    public string DeletePerson => Delete + SPACECHAR + Person;
    /// <summary>
    /// "Delete Public Witnessing Location"
    /// </summary>
    public string DeletePublicWitnessingLocation => Delete + SPACECHAR + PublicWitnessingLocation;
    /// <summary>
    /// "Delete Request"
    /// </summary>
    public string DeleteRequest => Delete + SPACECHAR + Request;
    /// <summary>
    /// "Delete Territory"
    /// </summary>
    public string DeleteTerritory => Delete + SPACECHAR + Territory;
    /// <summary>
    /// "Diners/Others"
    /// </summary>
    public string DinersOthers => Diners + StringResolver.GetString(-280757918) + Other;
    /// <summary>
    /// "Disable App"
    /// </summary>
    public string DisableApp => Disable + SPACECHAR + StringResolver.GetString(-280635598);
    /// <summary>
    /// "Documents and Letters"
    /// </summary>
    public string DocumentsAndLetters => Documents + SPACECHAR + And + SPACECHAR + Letters;
    /// <summary>
    /// "“Do Not Call” Button"
    /// </summary>
    public string DoNotCallButton => DoNotCall + SPACECHAR + "(" + Button + ")";
    /// <summary>
    /// "Duties, Cleaning, Garden Care"
    /// </summary>
    public string DutiesCleaningGardenCare => Duties + StringResolver.GetString(-280914452) + Cleaning + StringResolver.GetString(-280914452) + GardenCare;
    /// <summary>
    /// "Duties and Cleaning"
    /// </summary>
    public string DutiesAndCleaning => Duties + SPACECHAR + And + SPACECHAR + Cleaning;
    /// <summary>
    /// "Edit Circuits"
    /// </summary>
    public string EditCircuits => Edit + SPACECHAR + Circuits;
    /// <summary>
    /// "Elders/MS"
    /// </summary>
    public string EldersAndMS => Elders + SPACECHAR + And + SPACECHAR + MinisterialServantAbbreviation;
    /// <summary>
    /// "Email appAbbreviation"
    /// </summary>
    public string Email2 => Email + SPACECHAR + StringResolver.GetString(-280816992);
    /// <summary>
    /// "Email Logs"
    /// </summary>
    public string EmailLogs => Email + SPACECHAR + Logs;
    /// <summary>
    /// "Email Template"
    /// </summary>
    public string EmailTemplate => Email + SPACECHAR + Template;
    /// <summary>
    /// "Email vCard"
    /// </summary>
    public string EmailvCard => Email + SPACECHAR + vCard;
    /// <summary>
    /// "Email Other Group"
    /// </summary>
    public string EmailOtherGroup => Email + SPACECHAR + OtherGroup;
    /// <summary>
    /// "Email Field Service Group"
    /// </summary>
    public string EmailFieldServiceGroup => Email + SPACECHAR + FieldServiceGroup;
    /// <summary>
    /// "Enable/Disable"
    /// </summary>
    public string EnableDisable => Enable + StringResolver.GetString(-280942085) + Disable;
    /// <summary>
    /// "Enable NWPublisherApp"
    /// </summary>
    public string EnableNWPublisherApp => Enable + SPACECHAR + NWPublisherApp;
    /// <summary>
    /// "Enable NWSMobile"
    /// </summary>
    public string EnableNWSMobile => Enable + SPACECHAR + NWSMobile;
    /// <summary>
    /// "Everyone with CLM Assignments (All)"
    /// </summary>
    public string EveryoneWithCLMAssignmentsAll => EveryoneWithCLMAssignments + SPACECHAR + "(" + All + ")";
    /// <summary>
    /// "Everyone with CLM Assignments (School)"
    /// </summary>
    public string EveryoneWithCLMAssignmentsSchool => EveryoneWithCLMAssignments + SPACECHAR + "(" + School + ")";
    /// <summary>
    /// "Everyone with CLM Assignments (Non-School)"
    /// </summary>
    public string EveryoneWithCLMAssignmentsNonSchool => EveryoneWithCLMAssignments + SPACECHAR + "(" + NonSchool + ")";
    /// <summary>
    /// "Export Duties"
    /// </summary>
    public string ExportDuties => Export + SPACECHAR + Duties;
    /// <summary>
    /// "Export Maintenance Tasks"
    /// </summary>
    public string ExportMaintenanceTasks => Export + SPACECHAR + MaintenanceTasks;
    /// <summary>
    /// "Export Neighbor Congregations"
    /// </summary>
    public string ExportNeighborCongregations => Export + SPACECHAR + NeighborCongregations;
    /// <summary>
    /// "Export Neighbor Congregations and Public Speakers"
    /// </summary>
    public string ExportNeighborCongregationsAndPublicSpeakers => Export + SPACECHAR + NeighborCongregationsAndPublicSpeakers;
    /// <summary>
    /// "Export Person Location Data"
    /// </summary>
    public string ExportPersonLocationData => Export + SPACECHAR + PersonLocationData;
    /// <summary>
    /// "Export Territories"
    /// </summary>
    public string ExportTerritories => Export + SPACECHAR + Territories;
    /// <summary>
    /// "Field Service and Public Witnessing
    /// </summary>
    public string FieldServiceAndPublicWitnessing => FieldService + SPACECHAR + And + SPACECHAR + PublicWitnessing;
    /// <summary>
    /// "Field Service Location"
    /// </summary>
    public string FieldServiceLocation => FieldService + SPACECHAR + Location;
    /// <summary>
    /// "Field Service Locations"
    /// </summary>
    public string FieldServiceLocations => FieldService + SPACECHAR + Locations;
    /// <summary>
    /// "Field Service Template"
    /// </summary>
    public string FieldServiceTemplate => FieldService + SPACECHAR + Template;
    /// <summary>
    /// "From Alba..."
    /// </summary>
    public string FromAlba => From + SPACECHAR + Alba;
    /// <summary>
    /// "From CLM Explorer..."
    /// </summary>
    public string FromCLMExplorer => From + SPACECHAR + CLMExplorer;
    /// <summary>
    /// "From CSV File..."
    /// </summary>
    public string FromCSVFile => From + SPACECHAR + CSV;
    /// <summary>
    /// "From Deckhand..."
    /// </summary>
    public string FromDeckhand => From + SPACECHAR + Deckhand;
    /// <summary>
    /// "From Google KML..."
    /// </summary>
    public string FromGoogleKML => From + SPACECHAR + GoogleKML;
    /// <summary>
    /// "From Hourglass..."
    /// </summary>
    public string FromHourglass => From + SPACECHAR + Hourglass;
    /// <summary>
    /// "From KHS..."
    /// </summary>
    public string FromKHS => From + SPACECHAR + KHS;
    /// <summary>
    /// "From MultiTerr..."
    /// </summary>
    public string FromMultiTerr => From + SPACECHAR + MultiTerr;
    /// <summary>
    /// "From Online Territory Manager..."
    /// </summary>
    public string FromOnlineTerritoryManager => From + SPACECHAR + OnlineTerritoryManager;
    /// <summary>
    /// "From Territory Assistant..."
    /// </summary>
    public string FromTerritoryAssistant => From + SPACECHAR + TerritoryAssistant;
    /// <summary>
    /// "From Territory Helper..."
    /// </summary>
    public string FromTerritoryHelper => From + SPACECHAR + TerritoryHelper;
    /// <summary>
    /// "From TSW/in..."
    /// </summary>
    public string FromTSWin => From + SPACECHAR + TSWin;
    /// <summary>
    /// "From Ta1ks..."
    /// </summary>
    public string FromTa1ks => From + SPACECHAR + Ta1ks;
    /// <summary>
    /// "Help: Congregation Sharing"
    /// </summary>
    public string HelpCongregationSharing => Help + ": " + CongregationSharing;
    /// <summary>
    /// "Help: Contact Us"
    /// </summary>
    public string HelpContactUs => Help + ": " + ContactUs;
    /// <summary>
    /// "Help: NWPublisherApp"
    /// </summary>
    public string HelpNWPublisherApp => Help + ": " + NWPublisherApp;
    /// <summary>
    /// "Help: NWPublisherApp Questions"
    /// </summary>
    public string HelpNWPublisherAppQuestions => Help + ": " + NWPublisherApp + ": " + Questions;
    /// <summary>
    /// "Help: NWPublisherApp Problems"
    /// </summary>
    public string HelpNWPublisherAppProblems => Help + ": " + NWPublisherApp + ": " + Problems;
    /// <summary>
    /// "Help: Public Speaker Sharing"
    /// </summary>
    public string HelpPublicSpeakerSharing => Help + ": " + PublicSpeakerSharing;
    /// <summary>
    /// Hours: ...
    /// if Pioneer or Field Missionary: (S-21: Hours (Credit Claimed Bottom Right))
    /// </summary>
    public string HoursIfPioneerOrFieldMissionary => Hours + System.Environment.NewLine + S21IfPioneerOrFieldMissionary;
    /// <summary>
    /// "Include Emergency Contacts"
    /// </summary>
    public string IncludeEmergencyContacts => Include + SPACECHAR + EmergencyContacts;
    /// <summary>
    /// "Include Publisher Reports"
    /// </summary>
    public string IncludePublisherReports => Include + SPACECHAR + PublisherReports;
    /// <summary>
    /// "Import CLM Schedule"
    /// </summary>
    public string ImportCLMSchedule => Import + SPACECHAR + CLMSchedule;
    /// <summary>
    /// "Import Duties"
    /// </summary>
    public string ImportDuties => Import + SPACECHAR + Duties;
    /// <summary>
    /// "Import Emergency Contacts"
    /// </summary>
    public string ImportEmergencyContacts => Import + SPACECHAR + EmergencyContacts;
    /// <summary>
    /// "Import Maintenance Tasks"
    /// </summary>
    public string ImportMaintenanceTasks => Import + SPACECHAR + MaintenanceTasks;
    /// <summary>
    /// "Import Neighbor Congregations"
    /// </summary>
    public string ImportNeighborCongregations => Import + SPACECHAR + NeighborCongregations;
    /// <summary>
    /// "Import Neighbor Congregations and Public Speakers"
    /// </summary>
    public string ImportNeighborCongregationsAndPublicSpeakers => Import + SPACECHAR + NeighborCongregationsAndPublicSpeakers;

    /// <summary>
    /// "Import or Export Field Service..."
    /// </summary>
    public string ImportOrExportFieldService => ImportOrExport + SPACECHAR + FieldService;
    /// <summary>
    /// "Import Persons and Publisher Records"
    /// </summary>
    public string ImportPersonsAndPublisherRecords => ImportPersons + SPACECHAR + And + SPACECHAR + PublisherRecords;
    /// <summary>
    /// "Import Field Service Reports"
    /// </summary>
    public string ImportFieldServiceReports => Import + SPACECHAR + FieldServiceReports;
    /// <summary>
    /// "Import Territories"
    /// </summary>
    public string ImportTerritories => Import + SPACECHAR + Territories;
    /// <summary>
    /// "Imported NWPublisherApp Data (Automatic)"
    /// </summary>
    public string ImportedAppDataAutomatic => ImportedAppData + SPACECHAR + "(" + Automatic + ")";
    /// <summary>
    /// "Imported NWPublisherApp Data (Manual)"
    /// </summary>
    public string ImportedAppDataManual => ImportedAppData + SPACECHAR + "(" + Manual + ")";
    /// <summary>
    /// "Infirm/SFL in app"
    /// </summary>
    public string InfirmSFL => Infirm + SPACECHAR + StringResolver.GetString(-280635644);
    /// <summary>
    /// "In-Person/Online"
    /// </summary>
    public string InPersonOnline => InPerson + StringResolver.GetString(-280998240) + Online;
    /// <summary>
    /// "Installing or Updating"
    /// </summary>
    public string InstallingOrUpdating => Installing + SPACECHAR + Or + SPACECHAR + Updating;
    /// <summary>
    /// "Installing NWScheduler"
    /// </summary>
    public string InstallingNWScheduler => Installing + SPACECHAR + ProgramName;
    /// <summary>
    /// "Install On Apple/Mac Help"
    /// </summary>
    public string InstallOnAppleMacHelp => InstallOnAppleMac + SPACECHAR + Help;
    /// <summary>
    /// "Last connected on desktop"
    /// </summary>
    public string LastConnectedDesktop => LastConnected + StringResolver.GetString(-280635625);
    /// <summary>
    /// "Last connected on mobile"
    /// </summary>
    public string LastConnectedMobile => LastConnected + StringResolver.GetString(-280635546);
    /// <summary>
    /// "Literature Requests Recurring"
    /// </summary>
    public string LiteratureRequestsRecurring => LiteratureRequests + SPACECHAR + Recurring;
    /// <summary>
    /// "1LAC"
    /// </summary>
    public string LivingAsChristiansShort1 => LivingAsChristiansShort + StringResolver.GetString(-280821061);
    /// <summary>
    /// "2LAC"
    /// </summary>
    public string LivingAsChristiansShort2 => LivingAsChristiansShort + StringResolver.GetString(-280821118);
    /// <summary>
    /// "3LAC"
    /// </summary>
    public string LivingAsChristiansShort3 => LivingAsChristiansShort + StringResolver.GetString(-280821099);
    /// <summary>
    /// "Load NWP App Logs"
    /// </summary>
    public string LoadAppLogs => Load + SPACECHAR + NWPAppLogs;
    /// <summary>
    /// "Locations (Addresses)"
    /// </summary>
    public string LocationsAddresses => Locations + " (" + Addresses + ")";
    /// <summary>
    /// "Login to NWScheduler"
    /// </summary>
    public string LoginToNWScheduler => LoginTo + SPACECHAR + ProgramName;
    /// <summary>
    /// "Maintenance Task Category"
    /// </summary>
    public string MaintenanceTaskCategory => MaintenanceTask + SPACECHAR + Category;
    /// <summary>
    /// "Maintenance Task Categories"
    /// </summary>
    public string MaintenanceTaskCategories => MaintenanceTask + SPACECHAR + Categories;
    /// <summary>
    /// "Midweek Meeting Attendance"
    /// </summary>
    public string MidweekMeetingAttendance => Midweek + SPACECHAR + MeetingAttendance;
    /// <summary>
    /// "New Public Witnessing Location"
    /// </summary>
    public string NewPublicWitnessingLocation => NewText + SPACECHAR + PublicWitnessingLocation;
    /// <summary>
    /// "New Territory"
    /// </summary>
    public string NewTerritory => NewText + SPACECHAR + Territory;
    /// <summary>
    /// "“Not At Home” Button"
    /// </summary>
    public string NotHomeButton => NotHome + SPACECHAR + "(" + Button + ")";
    /// <summary>
    /// "NWPublisherApp Display"
    /// </summary>
    public string NWPublisherAppDisplay => NWPublisherApp + SPACECHAR + Display;
    /// <summary>
    /// "NWPublisherApp Not Available"
    /// </summary>
    public string NWPublisherAppNotAvailable => NWPublisherApp + SPACECHAR + NotAvailable;
    /// <summary>
    /// "NWPublisherApp Quick Steps"
    /// </summary>
    public string NWPublisherAppQuickSteps => NWPublisherApp + SPACECHAR + QuickSteps;
    /// <summary>
    /// "NWPublisherApp Region Changed"
    /// </summary>
    public string NWPublisherAppRegionChanged => NWPublisherApp + SPACECHAR + RegionChanged;
    /// <summary>
    /// "NWPublisherApp Summary"
    /// </summary>
    public string NWPublisherAppSummary => NWPublisherApp + SPACECHAR + Summary;
    /// <summary>
    /// "NWPublisherApp Website"
    /// </summary>
    public string NWPublisherAppWebsite => NWPublisherApp + SPACECHAR + Website;
    /// <summary>
    /// "NWScheduler Email Server"
    /// </summary>
    public string NWSchedulerEmailServer => ProgramName + SPACECHAR + EmailServer;
    /// <summary>
    /// "NWScheduler Password"
    /// </summary>
    public string NWSchedulerPassword => ProgramName + SPACECHAR + Password;
    /// <summary>
    /// "NWScheduler Website"
    /// </summary>
    public string NWSchedulerWebsite => ProgramName + SPACECHAR + Website;
    /// <summary>
    /// "Neighbor Congregations and Public Speakers"
    /// </summary>
    public string NeighborCongregationsAndPublicSpeakers => NeighborCongregations + SPACECHAR + And + SPACECHAR + PublicSpeakers;
    /// <summary>
    /// "Notifications Error"
    /// </summary>
    public string NotificationsError => Notifications + SPACECHAR + Error;
    /// <summary>
    /// "Other Literature Requests Recurring"
    /// </summary>
    public string OtherLiteratureRequestsRecurring => Other + SPACECHAR + LiteratureRequestsRecurring;
    /// <summary>
    /// "Outline (in Order of Preference)"
    /// </summary>
    public string OutlineInOrderOfPreference => Outline + SPACECHAR  + "(" + InOrderOfPreference + ")";
    /// <summary>
    /// "Password Protect NWScheduler"
    /// </summary>
    public string PasswordProtectNWScheduler => PasswordProtect + SPACECHAR + ProgramName;
    /// <summary>
    /// "Paste Field Service Meetings"
    /// </summary>
    public string PasteFieldServiceMeetings => Paste + SPACECHAR + FieldServiceMeetings;
    /// <summary>
    /// "Paste Shifts"
    /// </summary>
    public string PasteShifts => Paste + SPACECHAR + Shifts;
    /// <summary>
    /// "Person Assign"
    /// </summary>
    public string PersonAssign => Person + SPACECHAR + Assign;
    /// <summary>
    /// "Person Away Periods"
    /// </summary>
    public string PersonAwayPeriods => Person + SPACECHAR + AwayPeriods;
    /// <summary>
    /// "Person Contact Information"
    /// </summary>
    public string PersonContactInformation => Person + SPACECHAR + ContactInformation;
    /// <summary>
    /// "Person ID"
    /// </summary>
    public string PersonID => Person + SPACECHAR + ID;
    /// <summary>
    /// "Person Spiritual"
    /// </summary>
    public string PersonSpiritual => Person + SPACECHAR + Spiritual;
    /// <summary>
    /// "Persons Help"
    /// </summary>
    public string PersonsHelp => Persons + SPACECHAR + Help;
    /// <summary>
    /// "Prepare and Send"
    /// </summary>
    public string PrepareAndSend => Prepare + SPACECHAR + And + SPACECHAR + Send;
    /// <summary>
    /// "Printing and Emailing"
    /// </summary>
    public string PrintingAndEmailing => Printing + SPACECHAR + And + SPACECHAR + Emailing;
    /// <summary>
    /// "Print NWP App Persons"
    /// </summary>
    public string PrintAppPersons => Print + SPACECHAR + NWPAppPersons;
    /// <summary>
    /// "Print Circuit Overseer Report"
    /// </summary>
    public string PrintCircuitOverseerReport => Print + SPACECHAR + CircuitOverseerReport;
    /// <summary>
    /// "Print Circuit Overseer Visit Schedule"
    /// </summary>
    public string PrintCircuitOverseerVisitSchedule => Print + SPACECHAR + CircuitOverseerVisitSchedule;
    /// <summary>
    /// "Print S-21 - Congregation Publisher Records"
    /// </summary>
    public string PrintCongregationPublisherRecords => Print + SPACECHAR + S21CongregationPublisherRecords;
    /// <summary>
    /// "Print Contact Information for All Publishers"
    /// </summary>
    public string PrintContactInformationForAllPublishers => Print + SPACECHAR + ContactInformationForAllPublishers;
    /// <summary>
    /// "Print Details of Host Shepherding Meals"
    /// </summary>
    public string PrintDetailsHostShepherdingMeals => Print + SPACECHAR + DetailsHostShepherdingMeals;
    /// <summary>
    /// "Print COList of Scheduled Field Ministry"
    /// </summary>
    public string PrintCOListScheduledFieldMinistry => Print + SPACECHAR + COListScheduledFieldMinistry;
    /// <summary>
    /// "Print S-88 - Meeting Attendance Records"
    /// </summary>
    public string PrintMeetingAttendanceRecords => Print + SPACECHAR + S88MeetingAttendanceRecords;
    /// <summary>
    /// "Print S-13 - Territory Assignment Records"
    /// </summary>
    public string PrintTerritoryAssignmentRecords => Print + SPACECHAR + TerritoryAssignmentRecords;
    /// <summary>
    /// "Publisher Records (All)"
    /// </summary>
    public string PublisherRecordsAll => PublisherRecords + SPACECHAR + "(" + All + ")";
    /// <summary>
    /// "Publisher Records (Group)"
    /// </summary>
    public string PublisherRecordsGroup => PublisherRecords + SPACECHAR + "(" + Group + ")";
    /// <summary>
    /// "Public Speaker COBE"
    /// </summary>
    public string PublicSpeakerCOBE => PublicSpeaker + SPACECHAR + CoordinatorOfBodyOfEldersAbbreviation;
    /// <summary>
    /// "Public Speaker Search"
    /// </summary>
    public string PublicSpeakerSearch => PublicSpeaker + SPACECHAR + Search;
    /// <summary>
    /// "Public Speaker Sharing Logs"
    /// </summary>
    public string PublicSpeakerSharingLogs => PublicSpeakerSharing + SPACECHAR + Logs;
    /// <summary>
    /// "Public Speaker Sharing Requests"
    /// </summary>
    public string PublicSpeakerSharingRequests => PublicSpeakerSharing + SPACECHAR + Requests;
    /// <summary>
    /// "Public Speaker Sharing Not Available"
    /// </summary>
    public string PublicSpeakerSharingNotAvailable => PublicSpeakerSharing + SPACECHAR + NotAvailable;
    /// <summary>
    /// "Public Witnessing Template"
    /// </summary>
    public string PublicWitnessingTemplate => PublicWitnessing + SPACECHAR + Template;
    /// <summary>
    /// "Public Witnessing Templates"
    /// </summary>
    public string PublicWitnessingTemplates => PublicWitnessing + SPACECHAR + Templates;
    /// <summary>
    /// "Receive App Publisher Reports"
    /// </summary>
    public string ReceivePublisherReports => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + PublisherReports;
    /// <summary>
    /// "Receive App Person Information"
    /// </summary>
    public string ReceivePersonInformation => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + PersonInformation;
    /// <summary>
    /// "Receive App Away Periods"
    /// </summary>
    public string ReceiveAwayPeriods => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + AwayPeriods;
    /// <summary>
    /// "Receive App Meeting Attendance"
    /// </summary>
    public string ReceiveMeetingAttendance => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + MeetingAttendance;
    /// <summary>
    /// "Receive App Territories"
    /// </summary>
    public string ReceiveTerritories => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + Territories;
    /// <summary>
    /// "Receive App Literature"
    /// </summary>
    public string ReceiveLiterature => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + Literature;
    /// <summary>
    /// "Receive App Maintenance Tasks"
    /// </summary>
    public string ReceiveMaintenanceTasks => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + MaintenanceTasks;
    /// <summary>
    /// "Receive App Hospitality"
    /// </summary>
    public string ReceiveHospitality => Receive + SPACECHAR + StringResolver.GetString(-280635598) + SPACECHAR + Hospitality;
    /// <summary>
    /// "Reports and List"
    /// </summary>
    public string ReportsAndList => Reports + SPACECHAR + And + SPACECHAR + List;
    /// <summary>
    /// "Reports and Templates"
    /// </summary>
    public string ReportsAndTemplates => Reports + SPACECHAR + And + SPACECHAR + Templates;
    /// <summary>
    /// "Requests Logs"
    /// </summary>
    public string RequestsLogs => Requests + SPACECHAR + Logs;
    /// <summary>
    /// "S-1 - Field Service and Meeting Attendance"
    /// </summary>
    public string S1FieldServiceAndMeetingAttendance => FieldServiceAndMeetingAttendance + StringResolver.GetString(-280635530);
    /// <summary>
    /// "S-10 - Congregation Service Report"
    /// </summary>
    public string S10CongregationAnalysisReport => CongregationAnalysisReport + StringResolver.GetString(-280635579);
    /// <summary>
    /// "S-13 - Territory Assignment Records"
    /// </summary>
    public string S13TerritoryAssignmentRecords => TerritoryAssignmentRecords + StringResolver.GetString(-280635573);
    /// <summary>
    /// "S-21 - Congregation Publisher Records"
    /// </summary>
    public string S21CongregationPublisherRecords => CongregationPublisherRecords + SPACECHAR + StringResolver.GetString(-280635559);
    /// <summary>
    /// "S-88 - Meeting Attendance Records"
    /// </summary>
    public string S88MeetingAttendanceRecords => MeetingAttendanceRecords + SPACECHAR + StringResolver.GetString(-280635732);
    /// <summary>
    /// "Save and Print"
    /// </summary>
    public string SaveAndPrint => Save + SPACECHAR + And + SPACECHAR + Print;
    /// <summary>
    /// "Schedules and Assignment Slips"
    /// </summary>
    public string SchedulesAndAssignmentSlips => Schedules + SPACECHAR + And + SPACECHAR + AssignmentSlips;
    /// <summary>
    /// "Schedule Circuit Overseer Visit"
    /// </summary>
    public string ScheduleCircuitOverseerVisit => Schedule + SPACECHAR + CircuitOverseerVisit;
    /// <summary>
    /// "Schedule Circuit Overseer Visit (FS)"
    /// </summary>
    public string ScheduleCircuitOverseerVisitFieldService => Schedule + SPACECHAR + CircuitOverseerVisit + " (" + FieldService + ")";
    /// <summary>
    /// "Schedule Notifications"
    /// </summary>
    public string ScheduleNotifications => Schedule + SPACECHAR + Notifications;
    /// <summary>
    /// "Schedule Public Talks Local"
    /// </summary>
    public string SchedulePublicTalksLocal => Schedule + SPACECHAR + PublicTalksLocal;
    /// <summary>
    /// "Schedule Settings"
    /// </summary>
    public string ScheduleSettings => Schedule + SPACECHAR + Settings;
    /// <summary>
    /// "Selected Group"
    /// </summary>
    public string SelectedGroup => Selected + SPACECHAR + Group;
    /// <summary>
    /// "Select Field Service Group"
    /// </summary>
    public string SelectFieldServiceGroup => Select + SPACECHAR + FieldServiceGroup;
    /// <summary>
    /// "Select Local Needs..."
    /// </summary>
    public string SelectLocalNeeds => Select + SPACECHAR + LocalNeeds;
    /// <summary>
    /// "Show Address Status"
    /// </summary>
    public string ShowAddressStatus => Show + SPACECHAR + Address + SPACECHAR + Status;
    /// <summary>
    /// "Show Address Notes
    /// </summary>
    public string ShowAddressNotes => Show + SPACECHAR + Address + SPACECHAR + Notes;
    /// <summary>
    /// "Show City/Suburb"
    /// </summary>
    public string ShowCitySuburb => Show + SPACECHAR + CitySuburb;
    /// <summary>
    /// "Show Emergency Notes
    /// </summary>
    public string ShowEmergencyNotes => Show + SPACECHAR + EmergencyNotes;
    /// <summary>
    /// "Show Name"
    /// </summary>
    public string ShowName => Show + SPACECHAR + Name;
    /// <summary>
    /// "Show Phone"
    /// </summary>
    public string ShowPhone => Show + SPACECHAR + Phone;
    /// <summary>
    /// "Show Postal Code"
    /// </summary>
    public string ShowPostalCode => Show + SPACECHAR + PostalCode;
    /// <summary>
    /// "Show State/Province"
    /// </summary>
    public string ShowStateProvince => Show + SPACECHAR + StateProvince;
    /// <summary>
    /// "Special Pioneers and Field Missionaries"
    /// </summary>
    public string SpecialPioneersAndFieldMissionaries => SpecialPioneers + SPACECHAR + And + SPACECHAR + FieldMissionaries;
    /// <summary>
    /// "Reports and Schedules"
    /// </summary>
    public string ReportsAndSchedules => Reports + SPACECHAR + And + SPACECHAR + Schedules;
    /// <summary>
    /// "Sent to App"
    /// </summary>
    public string SentToApp => SentTo + SPACECHAR + StringResolver.GetString(-280635598);
    /// <summary>
    /// "Status Date"
    /// </summary>
    public string StatusDate => Status + SPACECHAR + Date; /// <summary>
    /// "Territories from CSV file"
    /// </summary>
    public string TerritoriesFromCSV => Territories + SPACECHAR + FromCSVFile;
    /// <summary>
    /// "Territory Address"
    /// </summary>
    public string TerritoryAddress => Territory + SPACECHAR + Addresses;
    /// <summary>
    /// "Territory Apartment"
    /// </summary>
    public string TerritoryApartment => Territory + SPACECHAR + Apartment;
    /// <summary>
    /// "Territory Apartments"
    /// </summary>
    public string TerritoryApartments => Territory + SPACECHAR + Apartments;
    /// <summary>
    /// "Territory Area"
    /// </summary>
    public string TerritoryArea => Territory + SPACECHAR + Area;
    /// <summary>
    /// "Territory Assignments from CSV file"
    /// </summary>
    public string TerritoryAssignmentsFromCSV => TerritoryAssignments + SPACECHAR + FromCSVFile;
    /// <summary>
    /// "Territory Information"
    /// </summary>
    public string TerritoryInformation => Territory + SPACECHAR + Information;
    /// <summary>
    /// "Territory Label"
    /// </summary>
    public string TerritoryLabel => Territory + SPACECHAR + Label;
    /// <summary>
    /// "Territory Labels"
    /// </summary>
    public string TerritoryLabels => Territory + SPACECHAR + Labels;
    /// <summary>
    /// "Territory Map"
    /// </summary>
    public string TerritoryMap => Territory + SPACECHAR + Map;
    /// <summary>
    /// "Territory Settings"
    /// </summary>
    public string TerritorySettings => Territory + SPACECHAR + Settings;
    /// <summary>
    /// "To CSV File..."
    /// </summary>
    public string ToCSVFile => To + SPACECHAR + CSV;
    /// <summary>
    /// "Updating NWScheduler"
    /// </summary>
    public string UpdatingNWScheduler => Updating + SPACECHAR + ProgramName;
    /// <summary>
    /// "Updated. Please restart NWScheduler"
    /// </summary>
    public string UpdatedPleaseRestartNWScheduler => UpdatedPleaseRestart + SPACECHAR + ProgramName;
    /// <summary>
    /// "User Access/Edit"
    /// </summary>
    public string UserAccessEdit => UserAccess + StringResolver.GetString(-280916328) + Edit;
    /// <summary>
    /// "Weekend Chairman"
    /// </summary>
    public string WeekendChairman => Weekend + SPACECHAR + Chairman;
    /// <summary>
    /// "Weekend Custom Assignments"
    /// </summary>
    public string WeekendCustom => Weekend + SPACECHAR + CustomAssignment;
    /// <summary>
    /// "Weekend Meeting Attendance"
    /// </summary>
    public string WeekendMeetingAttendance => Weekend + SPACECHAR + MeetingAttendance;

    /// <summary>
    /// "Getting Started Help"
    /// </summary>
    public string GettingStartedHelp => GettingStarted + SPACECHAR + Help;
    /// <summary>
    /// "Import Help"
    /// </summary>
    public string ImportHelp => Import + SPACECHAR + Help;
    /// <summary>
    /// "Export Help"
    /// </summary>
    public string ExportHelp => Export + SPACECHAR + Help;
    /// <summary>
    /// "Congregation Sharing Help"
    /// </summary>
    public string CongregationSharingHelp => CongregationSharing + SPACECHAR + Help;
    /// <summary>
    /// "Public Speaker Sharing Help
    /// </summary>
    public string PublicSpeakerSharingHelp => PublicSpeakerSharing + SPACECHAR + Help;
    /// <summary>
    /// "NWPublisherApp Help"
    /// </summary>
    public string NWPublisherAppHelp => NWPublisherApp + SPACECHAR + Help;
    /// <summary>
    /// "Secretary: Publisher Reports (S-1)"
    /// </summary>
    public string SecretaryPublisherReportsS1 => Secretary + SPACECHAR + "(" + PublisherReports + SPACECHAR + "S-1" + ")";
    /// <summary>
    /// "Secretary Help"
    /// </summary>
    public string SecretaryHelp => Secretary + SPACECHAR + Help;
    /// <summary>
    /// "Schedule CLM Help"
    /// </summary>
    public string ScheduleCLMHelp => Schedule + SPACECHAR + LifeAndMinistryMeeting + SPACECHAR + Help;
    /// <summary>
    /// "Schedule PT-Local Help"
    /// </summary>
    public string SchedulePublicTalksLocalHelp => Schedule + SPACECHAR + PublicTalksLocal + SPACECHAR + Help;
    /// <summary>
    /// "Schedule PT-Away Help"
    /// </summary>
    public string SchedulePublicTalksAwayHelp => Schedule + SPACECHAR + PublicTalksAway + SPACECHAR + Help;
    /// <summary>
    /// "Schedule FS Help"
    /// </summary>
    public string ScheduleFieldServiceHelp => Schedule + SPACECHAR + FieldService + SPACECHAR + Help;
    /// <summary>
    /// "Schedule PW Help"
    /// </summary>
    public string SchedulePublicWitnessingHelp => Schedule + SPACECHAR + PublicWitnessing + SPACECHAR + Help;
    /// <summary>
    /// "Schedule Duties Help"
    /// </summary>
    public string ScheduleDutiesHelp => Schedule + SPACECHAR + Duties + SPACECHAR + Help;
    /// <summary>
    /// "Schedule Cleaning Help"
    /// </summary>
    public string ScheduleCleaningHelp => Schedule + SPACECHAR + Cleaning + SPACECHAR + Help;
    /// <summary>
    /// "Schedule Maintenance Help"
    /// </summary>
    public string ScheduleMaintenanceHelp => Schedule + SPACECHAR + Maintenance + SPACECHAR + Help;
    /// <summary>
    /// "Territories Help"
    /// </summary>
    public string TerritoriesHelp => Territories + SPACECHAR + Help;
    /// <summary>
    /// "Printing and Email Help"
    /// </summary>
    public string PrintingEmailHelp => PrintingAndEmailing + SPACECHAR + Help;
    /// <summary>
    /// "Other Help"
    /// </summary>
    public string OtherHelp => Other + SPACECHAR + Help;
    /// <summary>
    /// "NWPubliserApp App Settings: Overview"
    /// </summary>
    public string AppSettingsOverview => NWPAppSettings + SPACECHAR + Overview;
    /// <summary>
    /// "NWPubliserApp App Settings: Congregation"
    /// </summary>
    public string AppSettingsCongregation => NWPAppSettings + StringResolver.GetString(-280916328) + Congregation;
    /// <summary>
    /// "NWPubliserApp App Settings: Schedules"
    /// </summary>
    public string AppSettingsSchedules => NWPAppSettings + StringResolver.GetString(-280916328) + Schedules;
    /// <summary>
    /// "NWPubliserApp App Settings: Assignments"
    /// </summary>
    public string AppSettingsAssignments => NWPAppSettings + StringResolver.GetString(-280916328) + Assignments;
    /// <summary>
    /// "NWPubliserApp App Settings: Duties"
    /// </summary>
    public string AppSettingsDuties => NWPAppSettings + StringResolver.GetString(-280916328) + Duties;
    /// <summary>
    /// "NWPubliserApp App Settings: Territories"
    /// </summary>
    public string AppSettingsTerritories => NWPAppSettings + StringResolver.GetString(-280916328) + Territories;
    /// <summary>
    /// "NWPubliserApp App Settings: Me"
    /// </summary>
    public string AppSettingsMe => NWPAppSettings + StringResolver.GetString(-280916328) + Me;
    /// <summary>
    /// "Schedule Life and Ministry Meeting"
    /// </summary>
    public string ScheduleLifeAndMinistryMeeting => Schedule + SPACECHAR + LifeAndMinistryMeeting;
    /// <summary>
    /// "Schedule Public Talks"
    /// </summary>
    public string SchedulePublicTalks => Schedule + SPACECHAR + PublicTalks;
    /// <summary>
    /// "Schedule Field Service"
    /// </summary>
    public string ScheduleFieldService => Schedule + SPACECHAR + FieldService;
    /// <summary>
    /// "Schedule Public Witnessing"
    /// </summary>
    public string SchedulePublicWitnessing => Schedule + SPACECHAR + PublicWitnessing;
    /// <summary>
    /// "Schedule Duties and Cleaning"
    /// </summary>
    public string ScheduleDutiesAndCleaning => Schedule + SPACECHAR + DutiesAndCleaning;
    /// <summary>
    /// "Schedule Maintenance"
    /// </summary>
    public string ScheduleMaintenanceLDC => Schedule + SPACECHAR + Maintenance;
    /// <summary>
    /// "Congregation: Reports and Schedules"
    /// </summary>
    public string CongregationReportsAndSchedules => Congregation + SPACECHAR + ReportsAndSchedules;
    /// <summary>
    /// "Secretary: Reports"
    /// </summary>
    public string SecretaryReports => Secretary + SPACECHAR + Reports;
    /// <summary>
    /// "Persons: Reports"
    /// </summary>
    public string PersonsReports => Persons + SPACECHAR + Reports;
    /// <summary>
    /// "Life and Ministry Meeting: Reports and Schedules"
    /// </summary>
    public string LifeAndMinistryMeetingReportsAndSchedules => LifeAndMinistryMeeting + SPACECHAR + ReportsAndSchedules;
    /// <summary>
    /// "Public Talk: Reports and Schedules"
    /// </summary>
    public string PublicTalkReportsAndSchedules => PublicTalk + SPACECHAR + ReportsAndSchedules;
    /// <summary>
    /// "Field Service: Reports and Schedules"
    /// </summary>
    public string FieldServiceReportsAndSchedules => FieldService + SPACECHAR + ReportsAndSchedules;
    /// <summary>
    /// "Duties: Reports and Schedules"
    /// </summary>
    public string DutiesReportsAndSchedules => Duties + SPACECHAR + ReportsAndSchedules;
    /// <summary>
    /// "Territory: Reports"
    /// </summary>
    public string TerritoryReports => Territory + SPACECHAR + Reports;
    /// <summary>
    /// "Circuit Overseer: Reports and Schedules"
    /// </summary>
    public string CircuitOverseerReportsAndSchedules => CircuitOverseer + SPACECHAR + ReportsAndSchedules;
    /// <summary>
    /// "Editing Templates: Reports and Schedules"
    /// </summary>
    public string EditingTemplatesReportsAndSchedules => Editing + SPACECHAR + Templates + SPACECHAR + ReportsAndSchedules;
    /// <summary>
    /// "months"
    /// </summary>
    public string MonthsLOWERCASE => Months.ToLower();
    /// <summary>
    /// "weeks"
    /// </summary>
    public string WeeksLOWERCASE => Weeks.ToLower();
    /// <summary>
    /// "Week 1"
    /// </summary>
    public string Week1 => Week + StringResolver.GetString(-280821061);
    /// <summary>
    /// "Week 2"
    /// </summary>
    public string Week2 => Week + StringResolver.GetString(-280821118);
    /// <summary>
    /// "Week 3"
    /// </summary>
    public string Week3 => Week + StringResolver.GetString(-280821099);
    /// <summary>
    /// "Week 4"
    /// </summary>
    public string Week4 => Week + StringResolver.GetString(-280821092);
    /// <summary>
    /// "Week 5"
    /// </summary>
    public string Week5 => Week + StringResolver.GetString(-280834604);
    /// <summary>
    /// "AUD - Australian Dollar"
    /// </summary>
    public string AUDAustralianDollar => StringResolver.GetString(-280635771) + AustralianDollar;
    /// <summary>
    /// "USD - United States Dollar"
    /// </summary>
    public string USDUnitedStatesDollar => StringResolver.GetString(-280635762) + UnitedStatesDollar;
    /// <summary>
    /// "CAD - Canadian Dollar"
    /// </summary>
    public string CADCanadianDollar => StringResolver.GetString(-280635757) + CanadianDollar;
    /// <summary>
    /// "EUR - Euro"
    /// </summary>
    public string EUREuro => StringResolver.GetString(-280635676) + Euro;
    /// <summary>
    /// "GBP - Greate Britian Pound"
    /// </summary>
    public string GBPGreatBritainPound => StringResolver.GetString(-280635671) + GreatBritainPound;

    /// <summary>
    /// "BRL - Brazilian Real"
    /// </summary>
    public string BRLBrazilianReal => StringResolver.GetString(-280635662) + BrazilianReal;
    /// <summary>
    /// "NZD - New Zealand Dollar"
    /// </summary>
    public string NZDNewZealandDollar => StringResolver.GetString(-280635705) + NewZealandDollar;
    /// <summary>
    /// "ARS - Argentine Peso"
    /// </summary>
    public string ARSArgentinePeso =>StringResolver.GetString(-280635704) + ArgentinePeso;
    /// <summary>
    /// "BBD - Bajan Dollar"
    /// </summary>
    public string BBDBajanDollar => StringResolver.GetString(-280635683) + BajanDollar;
    /// <summary>
    /// "CLP - Chilean Peso"
    /// </summary>
    public string CLPChileanPeso => StringResolver.GetString(-280635866) + ChileanPeso;
    /// <summary>
    /// "COP - Colombian Peso"
    /// </summary>
    public string COPColombianPeso => StringResolver.GetString(-280635861) + ColombianPeso;
    /// <summary>
    /// "CRC - Costa Rican Colon"
    /// </summary>
    public string CRCCostaRicanColon => StringResolver.GetString(-280635844) + CostaRicanColon;
    /// <summary>
    /// "GTQ - Guatemalan Quetzal"
    /// </summary>
    public string GTQGuatemalanQuetzal => StringResolver.GetString(-280635903) + GuatemalanQuetzal;

    /// <summary>
    /// "GYD - Guyanese Dollar"
    /// </summary>
    public string GYDGuyaneseDollar => StringResolver.GetString(-280635894) + GuyaneseDollar;
    /// <summary>
    /// "HKD - Hong Kong Dollar"
    /// </summary>
    public string HKDHongKongDollar => StringResolver.GetString(-280635873) + HongKongDollar;
    /// <summary>
    /// "INR - Indian Rupee"
    /// </summary>
    public string INRIndianRupee => StringResolver.GetString(-280635808) + IndianRupee;
    /// <summary>
    /// "IDR - Indonesian Rupiah"
    /// </summary>
    public string IDRIndonesianRupiah => StringResolver.GetString(-280635787) + IndonesianRupiah;
}
