/*
 * Records the last output file name for each report type in the app settings, and plans the output
 * paths for a per-person PDF export. CreateExportPath builds a dated folder name, optional fixed
 * group and totals file names, an optional attachment path and one unique file path per person,
 * then checks each path against Windows length limits. It tries full display names first and
 * retries once with compact initial-plus-surname labels only if a path is too long.
 * BuildPersonFileLabel is the single place both name styles come from, shared by the folder label
 * and the per-person file names.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing;

internal sealed partial class ReportViewModel : ObservableObject
{
	/// <summary>
	/// Stores fileName in the settings property that matches SelectedReportType, so each report
	/// type keeps its own last file name. Only the property is assigned here; nothing in this
	/// method persists the settings.
	/// </summary>
	private void SaveLastFileName(string fileName)
	{
		switch (SelectedReportType)
		{
		case ReportType.WeeklyOverview:
			appContext.Settings.LastWeeklyOverview = fileName;
			break;
		case ReportType.FieldServiceGroups:
			appContext.Settings.LastFieldServiceGroups = fileName;
			break;
		case ReportType.OtherGroups:
			appContext.Settings.LastOtherGroups = fileName;
			break;
		case ReportType.CongregationResponsibilities:
			appContext.Settings.LastCongregationResponsibilities = fileName;
			break;
		case ReportType.CongregationAnnouncements:
			appContext.Settings.LastCongregationAnnouncements = fileName;
			break;
		case ReportType.CongregationEvents:
			appContext.Settings.LastCongregationEvents = fileName;
			break;
		case ReportType.CongregationSummary:
			appContext.Settings.LastCongregationSummary = fileName;
			break;
		case ReportType.TerritoryAssignmentRecords:
			appContext.Settings.LastTerritoryAssignmentRecords = fileName;
			break;
		case ReportType.TerritoriesAssigned:
			appContext.Settings.LastTerritoriesAssigned = fileName;
			break;
		case ReportType.AvailableTerritories:
			appContext.Settings.LastAvailableTerritories = fileName;
			break;
		case ReportType.TerritoryCoverage:
			appContext.Settings.LastTerritoryCoverage = fileName;
			break;
		case ReportType.TerritoryCards:
			appContext.Settings.LastTerritoryCards = fileName;
			break;
		case ReportType.TerritoryAddresses:
			appContext.Settings.LastTerritoryAddresses = fileName;
			break;
		case ReportType.LetterWritingMaps:
			appContext.Settings.LastLetterWritingMaps = fileName;
			break;
		case ReportType.PhoneWitnessingMaps:
			appContext.Settings.LastPhoneWitnessingMaps = fileName;
			break;
		case ReportType.TerritoryNotes:
			appContext.Settings.LastTerritoryNotes = fileName;
			break;
		case ReportType.AddressNotesFromPublishers:
			appContext.Settings.LastAddressNotesFromPublishers = fileName;
			break;
		case ReportType.Campaigns:
			appContext.Settings.LastCampaigns = fileName;
			break;
		case ReportType.LiteratureRequests:
			appContext.Settings.LastLiteratureRequests = fileName;
			break;
		case ReportType.LiteratureRequestsRecurring:
			appContext.Settings.LastLiteratureRequestsRecurring = fileName;
			break;
		case ReportType.AllAssignmentsAndDutiesByPerson:
			appContext.Settings.LastAllAssignmentsAndDutiesByPerson = fileName;
			break;
		case ReportType.S10CongregationAnalysisReport:
			appContext.Settings.LastS10CongregationAnalysisReport = fileName;
			break;
		case ReportType.S21PublisherCards:
			appContext.Settings.LastS21PublisherCards = fileName;
			break;
		case ReportType.S21PublisherCardsForCO:
			appContext.Settings.LastS21PublisherCardsForCO = fileName;
			break;
		case ReportType.GroupFieldServiceReportsCollection:
			appContext.Settings.LastGroupFieldServiceReportsCollection = fileName;
			break;
		case ReportType.CongregationFieldServiceSummary:
			appContext.Settings.LastCongregationFieldServiceSummary = fileName;
			break;
		case ReportType.GroupFieldServiceSummary:
			appContext.Settings.LastGroupFieldServiceSummary = fileName;
			break;
		case ReportType.PublishersFieldServiceSummary:
			appContext.Settings.LastPublishersFieldServiceSummary = fileName;
			break;
		// Several property names do not mirror the enum name, as here and for NWPAppPersons and
		// CircuitOverseerVisitSchedule, so a new case must be checked against the settings class
		// rather than copied by pattern.
		case ReportType.JWOrgSummary:
			appContext.Settings.LastPublisherJWOrgSummary = fileName;
			break;
		case ReportType.MissingReports:
			appContext.Settings.LastMissingReports = fileName;
			break;
		case ReportType.Pioneers:
			appContext.Settings.LastPioneers = fileName;
			break;
		case ReportType.RegularPioneerHours:
			appContext.Settings.LastRegularPioneerHours = fileName;
			break;
		case ReportType.Baptized1Year:
			appContext.Settings.LastBaptized1Year = fileName;
			break;
		case ReportType.PersonList:
			appContext.Settings.LastPersonList = fileName;
			break;
		case ReportType.PersonContactInformation:
			appContext.Settings.LastPersonContactInformation = fileName;
			break;
		case ReportType.PersonDetailedInformation:
			appContext.Settings.LastPersonDetailedInformation = fileName;
			break;
		case ReportType.PersonInformationCheck:
			appContext.Settings.LastPersonInformationCheck = fileName;
			break;
		case ReportType.PersonsMissingInformation:
			appContext.Settings.LastPersonsMissingInformation = fileName;
			break;
		case ReportType.PersonsSpiritualSummary:
			appContext.Settings.LastPersonsSpiritualSummary = fileName;
			break;
		case ReportType.EmergencyContactList:
			appContext.Settings.LastEmergencyContactList = fileName;
			break;
		case ReportType.EmergencyContactListCondensed:
			appContext.Settings.LastEmergencyContactListCondensed = fileName;
			break;
		case ReportType.PersonAwayPeriods:
			appContext.Settings.LastPersonAwayPeriods = fileName;
			break;
		// The doubled prefix is the usual "Last" prefix added to the report name LastVisited.
		case ReportType.LastVisited:
			appContext.Settings.LastLastVisited = fileName;
			break;
		case ReportType.CongregationResponsibilitiesByPerson:
			appContext.Settings.LastCongregationResponsibilitiesByPerson = fileName;
			break;
		case ReportType.UserAccess:
			appContext.Settings.LastUserAccess = fileName;
			break;
		case ReportType.ApprovedAssignmentsAndDutiesByPerson:
			appContext.Settings.LastApprovedAssignmentsAndDutiesByPerson = fileName;
			break;
		case ReportType.DutiesPersonList:
			appContext.Settings.LastDutiesPersonList = fileName;
			break;
		case ReportType.WeekendAssignmentsPersonList:
			appContext.Settings.LastWeekendAssignmentsPersonList = fileName;
			break;
		case ReportType.FieldServiceAssignmentsPersonList:
			appContext.Settings.LastFieldServiceAssignmentsPersonList = fileName;
			break;
		case ReportType.NWPAppPersons:
			appContext.Settings.LastAppPersons = fileName;
			break;
		case ReportType.PersonsWithPrintedPublications:
			appContext.Settings.LastPersonsWithPrintedPublications = fileName;
			break;
		case ReportType.PersonsWithKingdomHallKey:
			appContext.Settings.LastPersonsWithKingdomHallKey = fileName;
			break;
		case ReportType.LifeAndMinistrySchedule:
			appContext.Settings.LastLifeAndMinistrySchedule = fileName;
			break;
		case ReportType.ChairmanOutline:
			appContext.Settings.LastChairmanOutline = fileName;
			break;
		case ReportType.AssignmentSlips:
			appContext.Settings.LastAssignmentSlips = fileName;
			break;
		case ReportType.SchoolWorksheets:
			appContext.Settings.LastSchoolWorksheets = fileName;
			break;
		case ReportType.ApprovedCLMAssignmentsByPerson:
			appContext.Settings.LastApprovedCLMAssignmentsByPerson = fileName;
			break;
		case ReportType.SchoolUsageHistory:
			appContext.Settings.LastSchoolUsageHistory = fileName;
			break;
		case ReportType.NonSchoolUsageHistory:
			appContext.Settings.LastNonSchoolUsageHistory = fileName;
			break;
		case ReportType.LocalNeeds:
			appContext.Settings.LastLocalNeeds = fileName;
			break;
		case ReportType.PublicTalkSchedule:
			appContext.Settings.LastPublicTalkSchedule = fileName;
			break;
		case ReportType.PublicTalkAssignments:
			appContext.Settings.LastPublicTalkAssignments = fileName;
			break;
		case ReportType.AwayPublicTalksList:
			appContext.Settings.LastAwayPublicTalksList = fileName;
			break;
		case ReportType.UpcomingPublicSpeakers:
			appContext.Settings.LastUpcomingPublicSpeakers = fileName;
			break;
		case ReportType.VisitingSpeakerInvitations:
			appContext.Settings.LastVisitingSpeakerInvitations = fileName;
			break;
		case ReportType.PublicSpeakersList:
			appContext.Settings.LastPublicSpeakersList = fileName;
			break;
		case ReportType.PublicSpeakersAvailability:
			appContext.Settings.LastPublicSpeakersAvailability = fileName;
			break;
		case ReportType.PublicTalkHistory:
			appContext.Settings.LastPublicTalkHistory = fileName;
			break;
		case ReportType.PublicTalkHistoryByPerson:
			appContext.Settings.LastPublicTalkHistoryByPerson = fileName;
			break;
		case ReportType.PublicSpeakersExchangeSummary:
			appContext.Settings.LastPublicSpeakersExchangeSummary = fileName;
			break;
		case ReportType.PublicSpeakersExchangeHistory:
			appContext.Settings.LastPublicSpeakersExchangeHistory = fileName;
			break;
		case ReportType.PublicTalkOutlineAvailability:
			appContext.Settings.LastPublicTalkOutlineAvailability = fileName;
			break;
		case ReportType.DutiesSchedule:
			appContext.Settings.LastDutiesSchedule = fileName;
			break;
		case ReportType.CleaningSchedule:
			appContext.Settings.LastCleaningSchedule = fileName;
			break;
		case ReportType.GardenCareSchedule:
			appContext.Settings.LastGardenCareSchedule = fileName;
			break;
		case ReportType.DutiesUsageHistory:
			appContext.Settings.LastDutiesUsageHistory = fileName;
			break;
		case ReportType.MaintenanceCalendar:
			appContext.Settings.LastMaintenanceCalendar = fileName;
			break;
		case ReportType.MaintenanceScheduleYearly:
			appContext.Settings.LastMaintenanceScheduleYearly = fileName;
			break;
		case ReportType.MaintenanceScheduleMonthly:
			appContext.Settings.LastMaintenanceScheduleMonthly = fileName;
			break;
		case ReportType.MaintenanceDutiesByPerson:
			appContext.Settings.LastMaintenanceDutiesByPerson = fileName;
			break;
		case ReportType.FieldServiceSchedule:
			appContext.Settings.LastFieldServiceSchedule = fileName;
			break;
		case ReportType.PublicWitnessingSchedule:
			appContext.Settings.LastPublicWitnessingSchedule = fileName;
			break;
		case ReportType.PublicWitnessingLocationsUtilization:
			appContext.Settings.LastPublicWitnessingLocationsUtilization = fileName;
			break;
		case ReportType.PublicWitnessingPublishersReservations:
			appContext.Settings.LastPublicWitnessingPublishersReservations = fileName;
			break;
		case ReportType.CircuitOverseerReport:
			appContext.Settings.LastCircuitOverseerReport = fileName;
			break;
		case ReportType.CircuitOverseerVisitSchedule:
			appContext.Settings.LastCOVisitSchedule = fileName;
			break;
		case ReportType.CODetailsHostShepherdingMeals:
			appContext.Settings.LastCODetailsHostShepherdingMeals = fileName;
			break;
		case ReportType.COListScheduledFieldMinistry:
			appContext.Settings.LastCOListScheduledFieldMinistry = fileName;
			break;
		// These four report types record nothing, and any enum value without a case also falls
		// through without changing the settings.
		case ReportType.S88MeetingAttendanceRecord:
		case ReportType.PersonsNoReport:
		case ReportType.MemorialSchedule:
		case ReportType.CustomSchedules:
			break;
		}
	}

	/// <summary>
	/// Returns the full display name from the helper when useCompactNames is false. Otherwise it
	/// returns the first text element of the trimmed first name, a period, then the surname,
	/// trimmed, with no space between. Example: FirstName " Anna ", LastName "Berg" gives "A.Berg";
	/// an empty first name gives "Berg"; a null surname gives "A.". The compact path reads person
	/// directly, so person must not be null there.
	/// </summary>
	internal static string BuildPersonFileLabel(Person person, NameFormat nameFormat, bool useCompactNames)
	{
		if (!useCompactNames)
		{
			return HelperMethods.GetPersonDisplayName(person, nameFormat);
		}
		string firstName = person.FirstName?.Trim();
		// GetNextTextElement takes a whole grapheme, so an initial made of a base letter plus
		// combining mark or a surrogate pair is not cut in half. The guard keeps null or empty
		// first names from reaching it.
		string initial = (string.IsNullOrEmpty(firstName) ? string.Empty : $"{StringInfo.GetNextTextElement(firstName)}.");
		return (initial + person.LastName).Trim();
	}

	/// <summary>
	/// Holds the settings of one naming pass; FormatName is passed as a method group to Select when
	/// building the folder label for small exports.
	/// </summary>
	private sealed class PassContext
	{
		public ExportRequest Request;

		public bool UseCompactNames;

		internal string FormatName(Person person)
		{
			return BuildPersonFileLabel(person, Request.NameFormat, UseCompactNames);
		}
	}

	/// <summary>
	/// Holds the resolved export folder; CombineWithBasePath is passed as a method group to turn
	/// the group file names into full paths.
	/// </summary>
	private sealed class ExportDestination
	{
		public string BasePath;

		internal string CombineWithBasePath(string fileName)
		{
			return Path.Combine(BasePath, fileName);
		}
	}

	/// <summary>
	/// Returns the folder path with a trailing separator, the attachment path, and a map from each
	/// exported person to a unique file path. periodsToExport must be non-empty, since First()
	/// throws on an empty list. When useGroups is true the passed personsToExport list is ignored
	/// and rebuilt from the congregation data.
	/// </summary>
	internal static (string FolderPath, string AttachmentPath, Dictionary<Person, string> PersonFiles) CreateExportPath(CongregationDataViewModel congregationData, List<Person> personsToExport, List<ServiceYear> periodsToExport, NameFormat nameFormat, string parentFolderPath, bool includeAttachment, bool useGroups, ExportFormat exportFormat)
	{
		// Read once so both passes produce the same date text and the retry yields matching names.
		DateTime now = DateTime.Now;
		ExportRequest request = new ExportRequest();
		request.NameFormat = nameFormat;
		string congregationName = HelperMethods.CleanFileName(congregationData.Congregation.Name);
		// The label is one period number, or "first–last" with an en dash when the first and last
		// numbers differ. Example: periods 7, 8, 9 give "7–9"; only the first and last entries are
		// read.
		int number = periodsToExport.First().Number;
		string periodLabel = number.ToString();
		if (periodsToExport.First().Number != periodsToExport.Last().Number)
		{
			number = periodsToExport.First().Number;
			string firstPeriod = number.ToString();
			string separator = "–";
			number = periodsToExport.Last().Number;
			periodLabel = firstPeriod + separator + number;
		}
		// These names are reserved in the export folder; they are seeded into the used-path set so
		// no person file can take the same name.
		List<string> groupFiles = new List<string>();
		if (useGroups)
		{
			// The three pioneer category labels joined with underscores form one name used for the
			// pioneer file names and the first totals file.
			string pioneerTypes = congregationData.CongregationLanguageUI.RegularPioneers + "_" + congregationData.CongregationLanguageUI.SpecialPioneers + "_" + congregationData.CongregationLanguageUI.FieldMissionaries;
			groupFiles.Add(HelperMethods.CleanFileName("PIONEERS_" + pioneerTypes) + ".pdf");
			groupFiles.Add(congregationData.CongregationLanguageUI.Active + "_PIONEERS_" + pioneerTypes + ".pdf");
			// Starts the rebuilt list with active persons whose Privilege is not No and who are
			// regular, special or field missionary pioneers.
			personsToExport = congregationData.PersonsListHere.Where((Person person) => person.Active && person.Privilege != Privilege.No && (person.PioneerStatus == PioneerStatusTypes.RegularPioneer || person.PioneerStatus == PioneerStatusTypes.SpecialPioneer || person.PioneerStatus == PioneerStatusTypes.FieldMissionary)).ToList();
			foreach (FieldServiceGroup group in congregationData.FieldServiceGroupsListWithUnassigned)
			{
				FieldServiceGroup currentGroup = group;
				// Adds, group by group, active persons with Privilege other than No who are
				// auxiliary pioneers or have no pioneer status; a group with no such persons
				// reserves no file names. The lambda captures currentGroup.
				List<Person> groupPersons = congregationData.PersonsListHere.Where((Person person) => person.Active && person.Privilege != Privilege.No && (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || person.PioneerStatus == PioneerStatusTypes.None) && person.FieldServiceGroupID == currentGroup.ID).ToList();
				if (groupPersons.Count != 0)
				{
					personsToExport.AddRange(groupPersons);
					groupFiles.Add(HelperMethods.CleanFileName("PIONEERS_" + group.Name) + ".pdf");
					groupFiles.Add(congregationData.CongregationLanguageUI.Active + "_PIONEERS_" + HelperMethods.CleanFileName(group.Name) + ".pdf");
				}
			}
			// Inactive persons with Privilege other than No are added whatever their pioneer
			// status, followed by the names reserved for the inactive files.
			personsToExport.AddRange(from person in congregationData.PersonsListHere
				where !person.Active && person.Privilege != Privilege.No
				select person);
			groupFiles.Add(HelperMethods.CleanFileName("PIONEERS_" + congregationData.CongregationLanguageUI.Inactive) + ".pdf");
			groupFiles.Add(congregationData.CongregationLanguageUI.Inactive + ".pdf");
			string[] totalsNames = new string[3]
			{
				pioneerTypes,
				congregationData.CongregationLanguageUI.AuxiliaryPioneers,
				congregationData.CongregationLanguageUI.Publishers
			};
			// Reserves three numbered totals files, for example CombinedMonthlyTotals label +
			// "_2-" + the auxiliary pioneers label for i = 1.
			for (int i = 0; i < totalsNames.Length; i++)
			{
				string[] nameParts = new string[5]
				{
					congregationData.CongregationLanguageUI.CombinedMonthlyTotals,
					"_",
					(i + 1).ToString(),
					"-",
					totalsNames[i]
				};
				groupFiles.Add(HelperMethods.CleanFileName(string.Concat(nameParts)) + ".pdf");
			}
		}
		// Pass 0 uses full display names and pass 1 compact labels. Only a PathTooLongException in
		// pass 0 is caught; in pass 1 the exception filter is false, so the exception leaves the
		// method from inside the loop.
		for (int pass = 0; pass < 2; pass++)
		{
			PassContext passContext = new PassContext();
			passContext.Request = request;
			passContext.UseCompactNames = pass == 1;
			string dateText = now.ToString("yyyy-MM-dd");
			// Default folder name for grouped exports: date, dash, cleaned congregation name,
			// ending in ".pdf".
			string folderName = dateText + "-" + congregationName + ".pdf";
			if (!useGroups)
			{
				// More than two persons gives the congregation name, the count, the language's
				// space character and the publishers label; otherwise the formatted names of the
				// persons are joined with "-". Example: two persons in pass 1 give
				// "A.Berg-J.Lund"; an empty list gives an empty label.
				string personsLabel = ((personsToExport.Count > 2) ? (congregationData.Congregation.Name + "_" + personsToExport.Count + congregationData.CongregationLanguageUI.SPACECHAR + congregationData.CongregationLanguageUI.Publishers + ".pdf") : string.Join("-", personsToExport.Select(passContext.FormatName)));
				// Folder name for ungrouped exports: period label, cleaned persons label and date,
				// also ending in ".pdf", so a shorter name style in pass 1 shortens every path.
				folderName = periodLabel + "-" + HelperMethods.CleanFileName(personsLabel) + "_" + dateText + ".pdf";
			}
			try
			{
				ExportDestination destination = new ExportDestination();
				// GetFullPath resolves a relative parent folder against the current directory
				// before the length test; 248 characters is the Windows limit for a directory
				// path.
				destination.BasePath = Path.GetFullPath(Path.Combine(parentFolderPath, folderName));
				if (destination.BasePath.Length >= 248)
				{
					throw new PathTooLongException();
				}
				// The attachment sits inside the export folder and is named from the date and
				// congregation with the helper's extension for the chosen format appended after
				// ".pdf".
				string attachmentPath = Path.Combine(destination.BasePath, dateText + "-" + congregationName + ".pdf" + HelperMethods.GetAttachmentExtension(exportFormat));
				List<string> filePaths = groupFiles.Select(destination.CombineWithBasePath).ToList();
				if (includeAttachment)
				{
					filePaths.Add(attachmentPath);
				}
				Dictionary<Person, string> personFiles = new Dictionary<Person, string>();
				// The comparer is case-insensitive because Windows file names are, so "A.Berg" and
				// "a.berg" count as the same file.
				HashSet<string> usedPaths = new HashSet<string>(filePaths, StringComparer.OrdinalIgnoreCase);
				// Distinct uses the same default equality as the dictionary keys, so a person
				// listed twice gets one path and Add below cannot throw on a duplicate key.
				foreach (Person person in personsToExport.Distinct())
				{
					string baseName = HelperMethods.CleanFileName(periodLabel + "-" + BuildPersonFileLabel(person, passContext.Request.NameFormat, passContext.UseCompactNames));
					string personPath = Path.Combine(destination.BasePath, baseName + ".pdf");
					int suffix = 2;
					// Add returns false on a collision, so the name gets "_2", then "_3" and so on
					// until it is free. Example: two persons both labeled "A.Berg" with period
					// label "7" get "7-A.Berg.pdf" and "7-A.Berg_2.pdf".
					while (!usedPaths.Add(personPath))
					{
						personPath = Path.Combine(destination.BasePath, baseName + "_" + suffix++ + ".pdf");
					}
					personFiles.Add(person, personPath);
					filePaths.Add(personPath);
				}
				// Every planned path, including group files, the attachment and person files, must
				// stay under 260 characters with its directory under 248; the first path that
				// fails ends the pass.
				foreach (string filePath in filePaths)
				{
					string fullPath = Path.GetFullPath(filePath);
					if (fullPath.Length >= 260 || Path.GetDirectoryName(fullPath).Length >= 248)
					{
						throw new PathTooLongException();
					}
					// For Word exports the ".docx" form is one character longer. Replace changes
					// every ".pdf" in the path, including the folder name's ending, so the checked
					// path is the one with both replaced.
					if (exportFormat == ExportFormat.Word && Path.GetFullPath(filePath.Replace(".pdf", ".docx")).Length >= 260)
					{
						throw new PathTooLongException();
					}
				}
				// The trailing separator marks the returned value as a folder for callers that
				// append file names to it.
				string folderPath = destination.BasePath + Path.DirectorySeparatorChar;
				return (FolderPath: folderPath, AttachmentPath: attachmentPath, PersonFiles: personFiles);
			}
			catch (PathTooLongException) when (!passContext.UseCompactNames)
			{
			}
		}
		throw new PathTooLongException();
	}
}
