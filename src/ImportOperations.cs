/*
 * Merges externally received records into the congregation data held by a
 * CongregationDataViewModel, one record per call, and reports the outcome as a user-facing string
 * from viewModel.ProgramUI. That string is ImportedSuccessfully, UserAccessSorryNoAccess, or Error
 * followed by identifying details. Each public import method opens a DiagnosticLogHelper operation
 * with a using declaration, so the operation is disposed on every return path. Incoming records
 * are matched to existing data by person, date, language group or ID. Matches are updated in
 * place; unmatched records are rejected or saved through the view model, and some imports create a
 * UserTask or Assignment instead of storing the record itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

/// <summary>
/// Holds no state of its own; every method reads and writes only the view model passed in, so calls
/// are independent and their order matters only through the data they leave in that view model.
/// </summary>
internal static class ImportOperations
{
	/// <summary>
	/// Always returns ImportedSuccessfully; there is no rejection path, because a missing target
	/// row is created rather than reported.
	/// </summary>
	public static string ImportAttendanceRecord(CongregationDataViewModel viewModel, MeetingAttendanceRecord record)
	{
		using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PageAttendance_AttendanceDataImportClick", () => new { AppOrigin = true });
		// The match uses Date.Date on both sides and the language group, so two records for the
		// same calendar day and group at different times of day resolve to the same existing row.
		var imported = record; var existing = viewModel.MeetingAttendanceRecords.FirstOrDefault(item => item.Date.Date == imported.Date.Date && item.LanguageGroupID == imported.LanguageGroupID);

		if (existing == null)
		{
			// The new row keeps only the day part of the imported date, so the stored key matches
			// the lookup above on any later import for that day and group.
			existing = new MeetingAttendanceRecord { Date = imported.Date.Date, LanguageGroupID = imported.LanguageGroupID };
			// The empty row is saved before any counts are copied; the assignments below then
			// change that same object.
			viewModel.SaveAttendanceRecord(existing, false);
		}

		if (imported.Week1Midweek != null) { existing.Week1Midweek = imported.Week1Midweek; }
		else if (imported.Week1Weekend != null) { existing.Week1Weekend = imported.Week1Weekend; }
		else if (imported.Week2Midweek != null) { existing.Week2Midweek = imported.Week2Midweek; }
		else if (imported.Week2Weekend != null) { existing.Week2Weekend = imported.Week2Weekend; }
		else if (imported.Week3Midweek != null) { existing.Week3Midweek = imported.Week3Midweek; }
		else if (imported.Week3Weekend != null) { existing.Week3Weekend = imported.Week3Weekend; }
		else if (imported.Week4Midweek != null) { existing.Week4Midweek = imported.Week4Midweek; }
		else if (imported.Week4Weekend != null) { existing.Week4Weekend = imported.Week4Weekend; }
		else if (imported.Week5Midweek != null) { existing.Week5Midweek = imported.Week5Midweek; }
		else if (imported.Week5Weekend != null) { existing.Week5Weekend = imported.Week5Weekend; }

		if (imported.Week1MidweekOnline != null) { existing.Week1MidweekOnline = imported.Week1MidweekOnline; }
		else if (imported.Week1WeekendOnline != null) { existing.Week1WeekendOnline = imported.Week1WeekendOnline; }
		else if (imported.Week2MidweekOnline != null) { existing.Week2MidweekOnline = imported.Week2MidweekOnline; }
		else if (imported.Week2WeekendOnline != null) { existing.Week2WeekendOnline = imported.Week2WeekendOnline; }
		else if (imported.Week3MidweekOnline != null) { existing.Week3MidweekOnline = imported.Week3MidweekOnline; }
		else if (imported.Week3WeekendOnline != null) { existing.Week3WeekendOnline = imported.Week3WeekendOnline; }
		else if (imported.Week4MidweekOnline != null) { existing.Week4MidweekOnline = imported.Week4MidweekOnline; }
		else if (imported.Week4WeekendOnline != null) { existing.Week4WeekendOnline = imported.Week4WeekendOnline; }
		else if (imported.Week5MidweekOnline != null) { existing.Week5MidweekOnline = imported.Week5MidweekOnline; }
		else if (imported.Week5WeekendOnline != null) { existing.Week5WeekendOnline = imported.Week5WeekendOnline; }

		if (imported.Week1MidweekCustom != null) { existing.Week1MidweekCustom = imported.Week1MidweekCustom; }
		else if (imported.Week1WeekendCustom != null) { existing.Week1WeekendCustom = imported.Week1WeekendCustom; }
		else if (imported.Week2MidweekCustom != null) { existing.Week2MidweekCustom = imported.Week2MidweekCustom; }
		else if (imported.Week2WeekendCustom != null) { existing.Week2WeekendCustom = imported.Week2WeekendCustom; }
		else if (imported.Week3MidweekCustom != null) { existing.Week3MidweekCustom = imported.Week3MidweekCustom; }
		else if (imported.Week3WeekendCustom != null) { existing.Week3WeekendCustom = imported.Week3WeekendCustom; }
		else if (imported.Week4MidweekCustom != null) { existing.Week4MidweekCustom = imported.Week4MidweekCustom; }
		else if (imported.Week4WeekendCustom != null) { existing.Week4WeekendCustom = imported.Week4WeekendCustom; }
		else if (imported.Week5MidweekCustom != null) { existing.Week5MidweekCustom = imported.Week5MidweekCustom; }
		else if (imported.Week5WeekendCustom != null) { existing.Week5WeekendCustom = imported.Week5WeekendCustom; }

		return viewModel.ProgramUI.ImportedSuccessfully;
	}

	private static Territory FindTerritoryForAddressCaptureLocation(CongregationDataViewModel viewModel, TerritoryAddress address)
	{
		if (address?.HasCoordinates != true)
		{
			return null;
		}
		var assignedTerritory = viewModel.TerritoriesList.FirstOrDefault(territory => territory.ID == address.TerritoryID);

		if (TerritoryContainsCoordinate(assignedTerritory, address.Latitude, address.Longitude))
		{
			return assignedTerritory;
		}

		return viewModel.TerritoriesList.FirstOrDefault(territory => territory.ID != address.TerritoryID && TerritoryContainsCoordinate(territory, address.Latitude, address.Longitude));
	}

	private static bool TerritoryContainsCoordinate(Territory territory, double latitude, double longitude)
	{
		if (territory == null || string.IsNullOrWhiteSpace(territory.GeoJson))
		{
			return false;
		}
		var ringCoordinates = HelperMethods.GetGeoJsonSingleRingCoordinates(territory.GeoJson);

		return HelperMethods.GeoJsonCoordinatesContainCoordinate(ringCoordinates, latitude, longitude);
	}

	/// <summary>
	/// Only updates an existing report and never inserts one. A missing person or a missing report
	/// for that person and month both produce an Error string instead.
	/// </summary>
	public static string ImportPublisherReport(CongregationDataViewModel viewModel, PublisherReport report)
	{
		using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PageFieldServiceReports_ImportFieldServiceReportClick", () => new { AppOrigin = true });
		if (!AccessRules.CanAccessPublisherReport(viewModel, report))
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, "Settings_PageFieldServiceReports_ImportFieldServiceReportClick", () => new { Reason = "ImportOperations.ImportPublisherReport", ReportID = report.ID, report.PersonID, report.Date });
			// A report the current user may not access is logged as Skipped rather than Failed,
			// and nothing is changed.
			return viewModel.ProgramUI.UserAccessSorryNoAccess;
		}
		// MatchesPersonIDOrID lets the incoming report name the person by either identifier, and
		// the rest of the method then keys everything on person.ID.
		var person = viewModel.PersonsListHere.FirstOrDefault(item => item.MatchesPersonIDOrID(report.PersonID));

		if (person != null)
		{
			// The key is built from the report date and the matched person's own ID, not
			// report.PersonID, so an incoming report that uses the alternate identifier still
			// produces the same key as the stored rows.
			var reportId = PublisherReport.GetPublisherReportID(report.Date, person.ID);
			// Each stored row's key is also rebuilt with person.ID, so rows saved under either
			// identifier for the same person and period fall into one candidate list.
			var matchingReports = viewModel.PublisherReportsList.Where(item => person.MatchesPersonIDOrID(item.PersonID) && PublisherReport.GetPublisherReportID(item.Date, person.ID) == reportId).ToList();
			// Folds the candidates starting from null, keeping a candidate whenever
			// ShouldReplaceDuplicate prefers it over the current pick. An empty list yields null
			// and leads to the error branch; with rows A, B and C, the survivor is decided by
			// comparing in list order.
			var existingReport = matchingReports.Aggregate<PublisherReport, PublisherReport>(null, (current, candidate) => PublisherReport.ShouldReplaceDuplicate(current, candidate, null, null) ? candidate : current);

			if (existingReport != null)
			{
				// Rewrites PersonID to person.ID so the kept row uses the same identifier that the
				// key was built from.
				existingReport.PersonID = person.ID;
				existingReport.SharedInMinistry = report.SharedInMinistry;
				existingReport.Hours = report.Hours;
				existingReport.BibleStudies = report.BibleStudies;
				existingReport.Credit = report.Credit;

				// The report is flagged late only when a congregation report for the same calendar
				// day is already marked Submitted; otherwise the Late flag is left as it was.
				if (viewModel.CongregationFieldServiceReports.Any(item => item.Date.Date == report.Date.Date && item.Submitted))
				{
					existingReport.Late = true;
					existingReport.SetLateTickedDateExecute();
				}

				// Remarks accumulate: a non-blank existing remark is kept and the imported one is
				// appended on a new line, then the whole text is trimmed, so importing the same
				// report twice repeats its remark.
				if (!string.IsNullOrWhiteSpace(existingReport.Remarks))
				{
					existingReport.Remarks = (existingReport.Remarks + Environment.NewLine + report.Remarks).Trim();
				}
				else
				{
					existingReport.Remarks = report.Remarks.Trim();
				}

				// ReferenceEquals leaves out only the chosen row itself, so every other row that
				// shared the key counts as a duplicate.
				var duplicateReports = matchingReports.Where(item => !ReferenceEquals(item, existingReport)).ToList();

				if (duplicateReports.Count > 0)
				{
					// The removal runs through Dispatcher.Invoke, which blocks until the
					// application's dispatcher thread has removed every duplicate, so the dirty
					// mark below follows a finished removal.
					Application.Current.Dispatcher.Invoke(() => {
						foreach (var duplicateReport in duplicateReports)
						{
							viewModel.PublisherReports.Remove(duplicateReport);
						}
					});

					// Reports are marked dirty and shared only when duplicates were removed; field
					// updates alone on the kept row do not reach this call.
					viewModel.MarkPublisherReportsDirtyAndShare();
				}
			}
			else
			{
				DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Settings_PageFieldServiceReports_ImportFieldServiceReportClick", () => new { Reason = "ImportOperations.ImportPublisherReport", ReportID = reportId, PersonID = person.ID, report.Date });
				// The error text carries the original report.PersonID and the date in the current
				// culture's short date pattern ("d").
				return viewModel.ProgramUI.Error + Environment.NewLine + "PersonID: " + report.PersonID + Environment.NewLine + report.Date.ToString("d");
			}

			return viewModel.ProgramUI.ImportedSuccessfully;
		}
		else
		{
			DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Settings_PageFieldServiceReports_ImportFieldServiceReportClick", () => new { Reason = "ImportOperations.ImportPublisherReport", report.PersonID, report.Date });
			// Here no person matched, so only the PersonID as received is included.
			return viewModel.ProgramUI.Error + Environment.NewLine + "PersonID: " + report.PersonID.ToString();
		}
	}

	/// <summary>
	/// Copies contact details onto an existing person and never creates one; null input or an
	/// unmatched ID returns an Error string.
	/// </summary>
	public static string UpdatePersonDetails(CongregationDataViewModel viewModel, Person person)
	{
		using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PagePersonsImport_ImportPersonsListClick", () => new { AppOrigin = true });
		var imported = person;

		if (imported == null)
		{
			return viewModel.ProgramUI.Error + Environment.NewLine + "Locally imported person was empty.";
		}
		// Matches the imported ID against either identifier of each local person.
		var existing = viewModel.PersonsListHere.FirstOrDefault(item => item.MatchesPersonIDOrID(imported.ID));

		if (existing == null)
		{
			return viewModel.ProgramUI.Error + Environment.NewLine + "ID: " + imported.ID.ToString();
		}

		//
		// Update the current records with imported records.
		//
		if (imported.CanEditAddress && !string.IsNullOrWhiteSpace(imported.Address))
		{
			// The address is replaced only when the imported person is allowed to edit it and
			// supplied a non-blank value. Here and for each field below, a blank imported value
			// never clears what is stored.
			existing.Address = imported.Address;
		}

		if (!string.IsNullOrWhiteSpace(imported.PhoneHome))
		{
			existing.PhoneHome = imported.PhoneHome;
		}

		if (!string.IsNullOrWhiteSpace(imported.PhoneMobile))
		{
			existing.PhoneMobile = imported.PhoneMobile;
		}

		if (!string.IsNullOrWhiteSpace(imported.PhoneWork))
		{
			existing.PhoneWork = imported.PhoneWork;
		}

		// The email is left unchanged for any person whose ID appears in SharedPersons, even if a
		// non-blank email was imported.
		if (!string.IsNullOrWhiteSpace(imported.Email) && !viewModel.SharedPersons.Any(item => item.ID == imported.ID))
		{
			existing.Email = imported.Email;
		}

		return viewModel.ProgramUI.ImportedSuccessfully;
	}

	public static string ImportEmergencyContact(CongregationDataViewModel viewModel, EmergencyContact emergencyContact)
	{
		var contact = emergencyContact; using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PagePersonsImport_ImportEmergencyContactClick", () => new { AppOrigin = true });

		// A null contact or a PersonID of zero or less fails this test, because the lifted
		// comparison with null is false, and falls through to the error branch.
		if (contact?.PersonID > 0)
		{
			//
			// Update the current records with imported records.
			//
			var existing = viewModel.EmergencyContactsList.FirstOrDefault(item => item.ID == contact.ID || (item.PersonID == contact.PersonID && item.Order == contact.Order));

			// The match is by ID, or by the same person and Order slot, so an incoming contact
			// with a fresh ID still overwrites the contact already in that slot. On a match, the
			// Timestamp is refreshed even when neither branch below copies anything.
			if (existing != null)
			{
				// Overwrite
				existing.Timestamp = HelperMethods.GetTimestampUtcNow;

				// For a contact who is a congregation person, name and phone details are kept and
				// only relationship, notes and the informed flag are taken from the import.
				if (existing.CongregationPerson)
				{
					existing.Relationship = contact.Relationship;
					existing.Notes = contact.Notes;
					existing.PublisherInformedEmergencyContact = contact.PublisherInformedEmergencyContact;
				}
				else if (!string.IsNullOrWhiteSpace(contact.Name))
				{
					// A full overwrite, including the CongregationPerson flag itself, happens only
					// when the import supplies a non-blank name.
					existing.CongregationPerson = contact.CongregationPerson;
					existing.Name = contact.Name;
					existing.Phone = contact.Phone;
					existing.Mobile = contact.Mobile;
					existing.Email = contact.Email;
					existing.Relationship = contact.Relationship;
					existing.Notes = contact.Notes;
					existing.PublisherInformedEmergencyContact = contact.PublisherInformedEmergencyContact;
				}
			}
			else
			{
				// Insert
				contact.ID = viewModel.GenerateUniqueEmergencyContactId();
				// The incoming object is given a newly generated ID, replacing whatever ID it
				// arrived with, and is stamped before it is saved.
				contact.Timestamp = HelperMethods.GetTimestampUtcNow;
				viewModel.SaveEmergencyContact(contact, false);
			}

			return viewModel.ProgramUI.ImportedSuccessfully;
		}
		else
		{
			// When contact is null, contact?.PersonID.ToString() gives null, and concatenation
			// turns it into empty text after "PersonID: ".
			return viewModel.ProgramUI.Error + Environment.NewLine + "PersonID: " + contact?.PersonID.ToString();
		}
	}

	/// <summary>
	/// Stores nothing about the request itself; a matched person produces a follow-up UserTask, and
	/// an unmatched one produces an Error string.
	/// </summary>
	public static string ImportTerritoryRequest(CongregationDataViewModel viewModel, TerritoryRequest territoryRequest)
	{
		var request = territoryRequest;

		using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PageTerritoryRequests_ImportTerritoryRequest", () => new { AppOrigin = true });
		var person = viewModel.PersonsList.FirstOrDefault(item => item.MatchesPersonIDOrID(request.PersonID));

		if (person != null)
		{
			// The service year in the task name comes from today's date, not from request.Date.
			var taskName = viewModel.ProgramUI.TerritoryRequest + " - " + person.DisplayName + " " + HelperMethods.DateToServiceYear(DateTime.Now);
			var taskDescription = viewModel.ProgramUI.TerritoryRequest + Environment.NewLine + request.Date.ToString() + Environment.NewLine + person.DisplayName + Environment.NewLine + request.Notes;
			// The task goes to the service overseer, the territory servant and both assistants,
			// taking each role's person ID as stored on the congregation, and is due seven days
			// from now.
			var task = new UserTask
			{
				ID = viewModel.GenerateUniqueTaskId(),
				PersonIDs = new List<int>
				{
					viewModel.Congregation.ServiceOverseerPersonID,
					viewModel.Congregation.TerritoryServantPersonID,
					viewModel.Congregation.TerritoryServantAssistant1PersonID,
					viewModel.Congregation.TerritoryServantAssistant2PersonID
				},
				Name = taskName,
				Description = taskDescription,
				AssignedByPersonID = ProgramConstants.PERSON_ID_AUTOMATIC_TASK,
				UserCreated = true,
				DueDate = DateTime.Now.AddDays(7)
			};

			viewModel.SaveUserTask(task, false);

			return viewModel.ProgramUI.ImportedSuccessfully;
		}
		else
		{
			return viewModel.ProgramUI.Error + Environment.NewLine + "PersonID: " + request.PersonID.ToString();
		}
	}

	public static string ImportLiteratureRequest(CongregationDataViewModel viewModel, LiteratureRequest request)
	{
		using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PageLiteratureRequests_ImportLiteratureRequest", () => new { AppOrigin = true });
		// Matching and saving are left entirely to AddUpdateLiteratureRequest, and success is
		// returned without checking the person or the request.
		viewModel.AddUpdateLiteratureRequest(request, false);

		return viewModel.ProgramUI.ImportedSuccessfully;
	}

	public static string ImportAuxiliaryPioneerRequest(CongregationDataViewModel viewModel, AuxiliaryPioneerRequest request)
	{
		using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PageAuxiliaryPioneerRequests_ImportAuxiliaryPioneerRequest", () => new { AppOrigin = true });
		var person = viewModel.PersonsList.FirstOrDefault(item => item.MatchesPersonIDOrID(request.PersonID));

		if (person == null)
		{
			return viewModel.ProgramUI.Error + Environment.NewLine + "PersonID: " + request.PersonID.ToString();
		}

		// A request is rejected when it has no requested months or a blank signature; both must be
		// present before a task is created.
		if (request.MonthsRequested == null || request.MonthsRequested.Count == 0 || string.IsNullOrWhiteSpace(request.Signature))
		{
			return viewModel.ProgramUI.Error + Environment.NewLine + "JW.ORG app username and signature are required.";
		}

		var taskDescription = SharingLogBuilder.DescribeAuxiliaryPioneerRequest(viewModel, request, false) + Environment.NewLine +
				 viewModel.ProgramUI.AuxiliaryPioneerServiceCommitteeMessage1 + Environment.NewLine +
				 viewModel.ProgramUI.AuxiliaryPioneerServiceCommitteeMessage2 + Environment.NewLine +
				 viewModel.ProgramUI.AuxiliaryPioneerServiceCommitteeMessage3 + Environment.NewLine +
				 viewModel.ProgramUI.AuxiliaryPioneerServiceCommitteeMessage4;

		// Unset roles (ID 0 or less) are dropped and repeats removed. For example, COBE 12,
		// secretary 0 and service overseer 12 give a recipient list of just 12.
		var personIds = new List<int> { viewModel.Congregation.COBEPersonID, viewModel.Congregation.SecretaryPersonID, viewModel.Congregation.ServiceOverseerPersonID }
			.Where(id => id > 0)
			.Distinct()
			.ToList();

		// AuxiliaryPioneerMonthsRequested keeps only the day part of each month and removes
		// repeats, so two entries on the same day with different times become one. The task
		// targets the matched person and is due in fourteen days.
		var task = new UserTask
		{
			ID = viewModel.GenerateUniqueTaskId(),
			PersonIDs = personIds,
			Name = viewModel.ProgramUI.AuxiliaryPioneerApplication + " - " + person.DisplayName + " " + HelperMethods.DateToServiceYear(DateTime.Now),
			Description = taskDescription,
			AssignedByPersonID = ProgramConstants.PERSON_ID_AUTOMATIC_TASK,
			UserCreated = true,
			DueDate = DateTime.Now.AddDays(14),
			TargetPersonID = person.ID,
			AuxiliaryPioneerMonthsRequested = request.MonthsRequested.Select(month => month.Date).Distinct().ToList()
		};

		viewModel.SaveUserTask(task, false);

		return viewModel.ProgramUI.ImportedSuccessfully;
	}

	public static string ImportHospitalityRequest(CongregationDataViewModel viewModel, HospitalityRequest hospitalityRequest)
	{
		var request = hospitalityRequest; using var logOperation = DiagnosticLogHelper.BeginOperation("Settings_PageHospitalityRequests_ImportHospitalityRequest", () => new { AppOrigin = true });

		// A LanguageGroupID of -2 skips this check; any other value must name an entry in
		// OtherGroupsList that is flagged IsLanguageGroup, or the request is rejected before the
		// person lookup.
		if (request.LanguageGroupID != -2 &&
			!viewModel.OtherGroupsList.Any(group => group.ID == request.LanguageGroupID && group.IsLanguageGroup))
		{
			return viewModel.ProgramUI.Error + Environment.NewLine + "LanguageGroupID: " + request.LanguageGroupID.ToString();
		}

		var person = viewModel.PersonsList.FirstOrDefault(item => item.MatchesPersonIDOrID(request.PersonID));

		if (person != null)
		{
			// The congregation app setting chooses between assigning the hospitality directly and
			// leaving a task for someone to answer.
			if (viewModel.CongregationApp.AppAutomaticallyAssignHospitalityRequests)
			{
				//
				// App automatically assign hospitality requests
				//

				// Remove an exist assignment for this weekend if it exists.
				var saturdayDate = HelperMethods.GetSaturdayOfWeek(request.DateReqested.Date);
				// Assignments are keyed to the Saturday of the requested week, so any requested
				// day in that week maps to the same slot. The first Hospitality assignment already
				// in that slot for the same language group is deleted before the new one is saved,
				// so the latest import wins.
				var existingAssignment = viewModel.AssignmentsList.FirstOrDefault(item => item.Date.Date == saturdayDate.Date && item.Type == AssignmentTypes.Hospitality && item.LanguageGroupID == request.LanguageGroupID);

				if (existingAssignment != null)
				{
					viewModel.DeleteAssignmentById(existingAssignment.ID);
				}

				//
				// Insert new assignment
				//
				var assignment = new Assignment
				{
					ID = viewModel.GenerateUniqueAssignmentId(),
					Date = saturdayDate,
					Type = AssignmentTypes.Hospitality,
					AssignTo = AssignToTypes.Person,
					UserID = request.PersonID,
					LanguageGroupID = request.LanguageGroupID
				};

				// The new assignment is given to request.PersonID as received, not the matched
				// person's ID.
				viewModel.SaveAssignment(assignment, false);
			}
			else
			{
				//
				// User must respond to hospitality request
				//
				var meetingDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(request.DateReqested, viewModel, null, null, request.LanguageGroupID, true);
				// A group name is looked up only for positive IDs, so a LanguageGroupID of -2 or 0
				// adds no group line to the description.
				var languageGroupName = request.LanguageGroupID > 0 ? viewModel.GetOtherGroupName(request.LanguageGroupID) : string.Empty;
				// Both the name and the description show the meeting date computed above in the
				// user's ShortDateFormat, not the raw requested date.
				var taskName = viewModel.ProgramUI.HospitalityRequest + " - " + meetingDate.ToString(viewModel.Settings.ShortDateFormat) + " " + HelperMethods.DateToServiceYear(DateTime.Now);

				var taskDescription = viewModel.ProgramUI.HospitalityRequest + " " + meetingDate.ToString(viewModel.Settings.ShortDateFormat) + Environment.NewLine +
					viewModel.ProgramUI.Name + " " + person.DisplayName + Environment.NewLine +
					(languageGroupName != string.Empty ? languageGroupName + Environment.NewLine : string.Empty) +
					viewModel.ProgramUI.DateOfRequest + " " + request.DateOfRequest.ToString(viewModel.Settings.ShortDateFormat);

				// The task goes to the public talk coordinator and both assistants and is due
				// seven days from now.
				var task = new UserTask
				{
					ID = viewModel.GenerateUniqueTaskId(),
					PersonIDs = new List<int>
					{
						viewModel.Congregation.PublicTalkCoordinatorPersonID,
						viewModel.Congregation.PublicTalkCoordinatorAssistant1PersonID,
						viewModel.Congregation.PublicTalkCoordinatorAssistant2PersonID
					},
					Name = taskName,
					Description = taskDescription,
					AssignedByPersonID = ProgramConstants.PERSON_ID_AUTOMATIC_TASK,
					UserCreated = true,
					DueDate = DateTime.Now.AddDays(7)
				};

				viewModel.SaveUserTask(task, false);
			}

			return viewModel.ProgramUI.ImportedSuccessfully;
		}
		else
		{
			return viewModel.ProgramUI.Error + Environment.NewLine + "PersonID: " + request.PersonID.ToString();
		}
	}
}
