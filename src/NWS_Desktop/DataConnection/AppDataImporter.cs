/*
 * Merges records received from another source into the in-memory NWSDataObject, with one static
 * method per kind of imported record. Most methods first look up a matching local record by ID,
 * person or calendar day. They then either copy selected fields onto that record or create a new
 * one through the data object's AddUpdate, Save or Delete methods. Each returns a user-facing
 * status string: ProgramUI.ImportedSuccessfully, or ProgramUI.Error followed by a detail message
 * when a referenced person or report cannot be found. The class holds no state of its own, so the
 * methods can be called in any order, and all changes land in the NWSDataObject passed in.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Windows;
using static CongregationDataViewModel;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Stateless entry points: every method takes the target data object as its first argument and
    /// returns a status string rather than throwing for a missing person.
    /// </summary>
    internal static class AppDataImporter
    {
        /// <summary>
        /// Finds or creates the local attendance record for the same day and language group, then
        /// copies incoming counts from three independent groups: in-person, online and custom.
        /// Within each group only the first non-null slot is copied, checked in the order
        /// Week1Midweek, Week1Weekend, Week2Midweek and so on through Week5Weekend. For example, an
        /// incoming record with Week2Midweek = 40 and Week3Weekend = 55 copies only the 40 into
        /// that group.
        /// </summary>
        public static string ImportMeetingAttendance(NWSDataObject nwsDataObject, MeetingAttendanceRecord meetingAttendanceRecord)
        {
            // Both sides are compared with .Date, so the time of day is ignored: a record stamped
            // 19:30 matches one stamped 00:00 on the same day.
            MeetingAttendanceRecord meetingAttendanceRecordLocal = nwsDataObject.MeetingAttendanceRecords.FirstOrDefault(x => x.Date.Date == meetingAttendanceRecord.Date.Date && x.LanguageGroupID == meetingAttendanceRecord.LanguageGroupID);
            if (meetingAttendanceRecordLocal == null)
            {
                // Create Attendance Record
                meetingAttendanceRecordLocal = new MeetingAttendanceRecord { Date = meetingAttendanceRecord.Date.Date, LanguageGroupID = meetingAttendanceRecord.LanguageGroupID };
                // The new record is created with the time stripped from its date, and the counts
                // are written onto this same object by the chains below.
                nwsDataObject.AddUpdateMeetingAttendanceRecord(meetingAttendanceRecordLocal, false);
            }

            // In-person counts: only the first non-null slot in this chain is copied, and slots
            // that are null in the import leave local values untouched.
            if (meetingAttendanceRecord.Week1Midweek != null)
                meetingAttendanceRecordLocal.Week1Midweek = meetingAttendanceRecord.Week1Midweek;
            else if (meetingAttendanceRecord.Week1Weekend != null)
                meetingAttendanceRecordLocal.Week1Weekend = meetingAttendanceRecord.Week1Weekend;
            else if (meetingAttendanceRecord.Week2Midweek != null)
                meetingAttendanceRecordLocal.Week2Midweek = meetingAttendanceRecord.Week2Midweek;
            else if (meetingAttendanceRecord.Week2Weekend != null)
                meetingAttendanceRecordLocal.Week2Weekend = meetingAttendanceRecord.Week2Weekend;
            else if (meetingAttendanceRecord.Week3Midweek != null)
                meetingAttendanceRecordLocal.Week3Midweek = meetingAttendanceRecord.Week3Midweek;
            else if (meetingAttendanceRecord.Week3Weekend != null)
                meetingAttendanceRecordLocal.Week3Weekend = meetingAttendanceRecord.Week3Weekend;
            else if (meetingAttendanceRecord.Week4Midweek != null)
                meetingAttendanceRecordLocal.Week4Midweek = meetingAttendanceRecord.Week4Midweek;
            else if (meetingAttendanceRecord.Week4Weekend != null)
                meetingAttendanceRecordLocal.Week4Weekend = meetingAttendanceRecord.Week4Weekend;
            else if (meetingAttendanceRecord.Week5Midweek != null)
                meetingAttendanceRecordLocal.Week5Midweek = meetingAttendanceRecord.Week5Midweek;
            else if (meetingAttendanceRecord.Week5Weekend != null)
                meetingAttendanceRecordLocal.Week5Weekend = meetingAttendanceRecord.Week5Weekend;


            // Online counts are evaluated separately from the in-person chain, so one import can
            // set one in-person slot and one online slot.
            if (meetingAttendanceRecord.Week1MidweekOnline != null)
                meetingAttendanceRecordLocal.Week1MidweekOnline = meetingAttendanceRecord.Week1MidweekOnline;
            else if (meetingAttendanceRecord.Week1WeekendOnline != null)
                meetingAttendanceRecordLocal.Week1WeekendOnline = meetingAttendanceRecord.Week1WeekendOnline;
            else if (meetingAttendanceRecord.Week2MidweekOnline != null)
                meetingAttendanceRecordLocal.Week2MidweekOnline = meetingAttendanceRecord.Week2MidweekOnline;
            else if (meetingAttendanceRecord.Week2WeekendOnline != null)
                meetingAttendanceRecordLocal.Week2WeekendOnline = meetingAttendanceRecord.Week2WeekendOnline;
            else if (meetingAttendanceRecord.Week3MidweekOnline != null)
                meetingAttendanceRecordLocal.Week3MidweekOnline = meetingAttendanceRecord.Week3MidweekOnline;
            else if (meetingAttendanceRecord.Week3WeekendOnline != null)
                meetingAttendanceRecordLocal.Week3WeekendOnline = meetingAttendanceRecord.Week3WeekendOnline;
            else if (meetingAttendanceRecord.Week4MidweekOnline != null)
                meetingAttendanceRecordLocal.Week4MidweekOnline = meetingAttendanceRecord.Week4MidweekOnline;
            else if (meetingAttendanceRecord.Week4WeekendOnline != null)
                meetingAttendanceRecordLocal.Week4WeekendOnline = meetingAttendanceRecord.Week4WeekendOnline;
            else if (meetingAttendanceRecord.Week5MidweekOnline != null)
                meetingAttendanceRecordLocal.Week5MidweekOnline = meetingAttendanceRecord.Week5MidweekOnline;
            else if (meetingAttendanceRecord.Week5WeekendOnline != null)
                meetingAttendanceRecordLocal.Week5WeekendOnline = meetingAttendanceRecord.Week5WeekendOnline;


            // Custom counts follow the same first-non-null rule as the other two groups.
            if (meetingAttendanceRecord.Week1MidweekCustom != null)
                meetingAttendanceRecordLocal.Week1MidweekCustom = meetingAttendanceRecord.Week1MidweekCustom;
            else if (meetingAttendanceRecord.Week1WeekendCustom != null)
                meetingAttendanceRecordLocal.Week1WeekendCustom = meetingAttendanceRecord.Week1WeekendCustom;
            else if (meetingAttendanceRecord.Week2MidweekCustom != null)
                meetingAttendanceRecordLocal.Week2MidweekCustom = meetingAttendanceRecord.Week2MidweekCustom;
            else if (meetingAttendanceRecord.Week2WeekendCustom != null)
                meetingAttendanceRecordLocal.Week2WeekendCustom = meetingAttendanceRecord.Week2WeekendCustom;
            else if (meetingAttendanceRecord.Week3MidweekCustom != null)
                meetingAttendanceRecordLocal.Week3MidweekCustom = meetingAttendanceRecord.Week3MidweekCustom;
            else if (meetingAttendanceRecord.Week3WeekendCustom != null)
                meetingAttendanceRecordLocal.Week3WeekendCustom = meetingAttendanceRecord.Week3WeekendCustom;
            else if (meetingAttendanceRecord.Week4MidweekCustom != null)
                meetingAttendanceRecordLocal.Week4MidweekCustom = meetingAttendanceRecord.Week4MidweekCustom;
            else if (meetingAttendanceRecord.Week4WeekendCustom != null)
                meetingAttendanceRecordLocal.Week4WeekendCustom = meetingAttendanceRecord.Week4WeekendCustom;
            else if (meetingAttendanceRecord.Week5MidweekCustom != null)
                meetingAttendanceRecordLocal.Week5MidweekCustom = meetingAttendanceRecord.Week5MidweekCustom;
            else if (meetingAttendanceRecord.Week5WeekendCustom != null)
                meetingAttendanceRecordLocal.Week5WeekendCustom = meetingAttendanceRecord.Week5WeekendCustom;

            // Success is returned even when every incoming slot was null and nothing was copied.
            return nwsDataObject.ProgramUI.ImportedSuccessfully;
        }

        /// <summary>
        /// Delegates the whole merge to AddUpdateTerritoryAddress. No person or duplicate check
        /// happens here, so this method never returns an error string.
        /// </summary>
        public static string ImportNewAddress(NWSDataObject nwsDataObject, TerritoryAddress territoryAddress)
        {
            // Add or Update Territory Address
            nwsDataObject.AddUpdateTerritoryAddress(territoryAddress, false, true);

            return nwsDataObject.ProgramUI.ImportedSuccessfully;
        }

        /// <summary>
        /// Updates an existing report only and never creates one. The person is resolved with
        /// MatchesPersonIDOrID, and the report must belong to that person and fall on the same
        /// calendar day as the incoming report.
        /// </summary>
        public static string ImportPublisherReport(NWSDataObject nwsDataObject, PublisherReport publisherReport)
        {
            Person person = nwsDataObject.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(publisherReport.PersonID));
            if (person != null)
            {
                // Matching goes through person.MatchesPersonIDOrID, so a report stored under
                // either of the person's identifiers is found.
                PublisherReport report = nwsDataObject.PublisherReportsList.FirstOrDefault(x => person.MatchesPersonIDOrID(x.PersonID) && x.Date.Date == publisherReport.Date.Date);
                if (report != null)
                {
                    // Activity values overwrite the local report outright, including when the
                    // incoming values are zero or empty.
                    report.SharedInMinistry = publisherReport.SharedInMinistry;
                    report.Hours = publisherReport.Hours;
                    report.BibleStudies = publisherReport.BibleStudies;
                    report.Credit = publisherReport.Credit;

                    // When any congregation report for the same day is already marked Submitted,
                    // the incoming report arrived after submission, so it is flagged late and the
                    // late-ticked date is recorded.
                    if (nwsDataObject.CongregationFieldServiceReports.Any(x => x.Date.Date == publisherReport.Date.Date && x.Submitted == true))
                    {
                        report.Late = true;
                        report.SetLateTickedDateExecute();
                    }

                    // Remarks are appended rather than replaced: existing "A" plus incoming "B"
                    // gives "A B", and with an existing blank remark the incoming text is simply
                    // trimmed.
                    if (!string.IsNullOrWhiteSpace(report.Remarks))
                        report.Remarks = (report.Remarks + " " + publisherReport.Remarks).Trim();
                    else
                        report.Remarks = publisherReport.Remarks.Trim();
                }
                else
                {
                    // The date is shown as year and month only, although the lookup above matched
                    // the exact day.
                    return nwsDataObject.ProgramUI.Error + ": Existing Publisher Report not found. Person ID: " + publisherReport.PersonID.ToString() + " " + publisherReport.Date.ToString("yyyy-MM");
                }

                return nwsDataObject.ProgramUI.ImportedSuccessfully;
            }
            else
            {
                // Returned when no local person matches, before any report is searched.
                return nwsDataObject.ProgramUI.Error + ": Person not found. Person ID: " + publisherReport.PersonID.ToString();
            }
        }

        /// <summary>
        /// Accepts contact details from a person's own profile; only non-blank incoming values
        /// overwrite local ones, so empty fields in the import never erase stored data.
        /// </summary>
        public static string ImportPersonInformation(NWSDataObject nwsDataObject, Person person)
        {
            // The lookup uses the list exposed as PersonsListHere, as ImportPublisherReport does,
            // while the territory and hospitality imports use PersonsList.
            Person localPerson = nwsDataObject.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(person.ID));
            if (localPerson != null)
            {
                // Fields in own profile that can be edited - this is where we can accept updates
                if (localPerson.CanEditAddress == true && !string.IsNullOrWhiteSpace(person.Address))
                    localPerson.Address = person.Address;
                // Each phone number is copied independently, so an import carrying only a mobile
                // number changes only PhoneMobile.
                if (!string.IsNullOrWhiteSpace(person.PhoneHome))
                    localPerson.PhoneHome = person.PhoneHome;
                if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
                    localPerson.PhoneMobile = person.PhoneMobile;
                if (!string.IsNullOrWhiteSpace(person.PhoneWork))
                    localPerson.PhoneWork = person.PhoneWork;
                // Email is taken only when the incoming person's ID is absent from SharedPersons;
                // for anyone listed there the local email is kept.
                if (!string.IsNullOrWhiteSpace(person.Email) && nwsDataObject.SharedPersons.Any(x => x.ID == person.ID) == false)
                    localPerson.Email = person.Email;

                return nwsDataObject.ProgramUI.ImportedSuccessfully;
            }
            else
            {
                // The error text uses the incoming person.ID, the value the lookup above tried to
                // match.
                return nwsDataObject.ProgramUI.Error + ": Person not found. Person ID: " + person.ID.ToString();
            }
        }

        /// <summary>
        /// Rejects a null contact or one whose PersonID is zero or negative. A match is either the
        /// same ID or the same person and Order slot, so a contact sent with an unknown ID still
        /// updates the existing entry for that slot.
        /// </summary>
        public static string ImportEmergencyContact(NWSDataObject nwsDataObject, EmergencyContact emergencyContact)
        {
            if (emergencyContact != null && emergencyContact.PersonID > 0)
            {
                EmergencyContact localEmergencyContact = nwsDataObject.EmergencyContactsList.FirstOrDefault(x => x.ID == emergencyContact.ID || (x.PersonID == emergencyContact.PersonID && x.Order == emergencyContact.Order));
                if (localEmergencyContact != null)
                {
                    // The timestamp is refreshed on every match, even when neither branch below
                    // copies any field.
                    localEmergencyContact.Timestamp = HelperMethods.GetTimestampUtcNow;
                    // For contacts marked as congregation persons, only relationship, notes and
                    // the informed flag are taken; name and phone details stay as stored.
                    if (localEmergencyContact.CongregationPerson == true)
                    {
                        // Can only be adjusted on the publisher devices
                        localEmergencyContact.Relationship = emergencyContact.Relationship;
                        localEmergencyContact.Notes = emergencyContact.Notes;
                        localEmergencyContact.PublisherInformedEmergencyContact = emergencyContact.PublisherInformedEmergencyContact;
                    }
                    else if (!string.IsNullOrWhiteSpace(emergencyContact.Name))
                    {
                        // Can only be adjusted on the RP device
                        localEmergencyContact.CongregationPerson = emergencyContact.CongregationPerson;
                        // This branch runs only when the incoming name is non-blank; an import
                        // with a blank name on a non-congregation contact changes nothing but the
                        // timestamp.
                        localEmergencyContact.Name = emergencyContact.Name;
                        localEmergencyContact.Phone = emergencyContact.Phone;
                        localEmergencyContact.Mobile = emergencyContact.Mobile;
                        localEmergencyContact.Email = emergencyContact.Email;
                        localEmergencyContact.Relationship = emergencyContact.Relationship;
                        localEmergencyContact.Notes = emergencyContact.Notes;
                        localEmergencyContact.PublisherInformedEmergencyContact = emergencyContact.PublisherInformedEmergencyContact;
                    }
                }
                else
                {
                    // The incoming ID is replaced by the next local ID before adding, so imported
                    // IDs never collide with existing contacts.
                    emergencyContact.ID = nwsDataObject.EmergencyContactsNextID();
                    emergencyContact.Timestamp = HelperMethods.GetTimestampUtcNow;

                    // Add Emergency Contact
                    nwsDataObject.AddUpdateEmergencyContact(emergencyContact, false);
                }

                return nwsDataObject.ProgramUI.ImportedSuccessfully;
            }
            else
            {
                // When emergencyContact is null the ?. yields null, which string concatenation
                // turns into nothing, so the message ends after "Person ID: ".
                return nwsDataObject.ProgramUI.Error + ": Person not found. Person ID: " + emergencyContact?.PersonID.ToString();
            }
        }

        /// <summary>
        /// Applies an away period to the person with the exact matching ID and, when requested, to
        /// that person's family. The local function below handles both add/update and deletion for
        /// each person.
        /// </summary>
        public static string ImportAwayPeriod(NWSDataObject nwsDataObject, AwayPeriod awayPeriod)
        {
            Person person = nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == awayPeriod.PersonID);

            if (person == null)
            {
                // Returned before any away period is touched, so neither the person nor the family
                // is changed.
                return nwsDataObject.ProgramUI.Error + ": Person not found. Person ID: " + awayPeriod.PersonID.ToString();
            }

            // Update this Person
            AddUpdateAwayPeriod(person.ID, true);

            // Update all family members
            if (awayPeriod.ApplyToAllFamilyMembers && person.FamilyID > 0)
            {
                // Family members share the same non-zero FamilyID and exclude the importing
                // person, checked with MatchesPersonIDOrID against each member's ID.
                var familyMembers = nwsDataObject.PersonsList.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID && person.MatchesPersonIDOrID(x.ID) == false).ToList();
                // The family update is skipped entirely at ten or more other members: nine others
                // are all updated, ten are all left unchanged.
                if (familyMembers.Count < 10)
                {
                    foreach (var member in familyMembers)
                    {
                        // Family copies pass false so they never take the imported ID, which would
                        // otherwise duplicate the primary person's period ID.
                        AddUpdateAwayPeriod(member.ID, false);
                    }
                }
            }

            return nwsDataObject.ProgramUI.ImportedSuccessfully;

            // Add or update Away Period
            void AddUpdateAwayPeriod(int personID, bool useImportedID)
            {
                // A local period matches on the same person and either the same ID or the same
                // From and To days; time of day is ignored in the date comparison.
                var awayPeriodLocal = nwsDataObject.AwayPeriodsList.FirstOrDefault(x => x.PersonID == personID && (x.ID == awayPeriod.ID || (x.FromDate.Date == awayPeriod.FromDate.Date && x.ToDate.Date == awayPeriod.ToDate.Date)));
                if (awayPeriodLocal != null)
                {
                    // A deleted flag removes only a matching local period. When nothing matches,
                    // nothing is added.
                    if (awayPeriod.Deleted)
                        nwsDataObject.DeleteAwayPeriod(awayPeriodLocal.ID);
                    else
                    {
                        // Only the primary person's period adopts the imported ID, and only when
                        // that ID is positive; otherwise the local ID is kept.
                        awayPeriodLocal.ID = useImportedID && awayPeriod.ID > 0 ? awayPeriod.ID : awayPeriodLocal.ID;
                        awayPeriodLocal.FromDate = awayPeriod.FromDate;
                        awayPeriodLocal.ToDate = awayPeriod.ToDate;
                    }
                }
                else if (!awayPeriod.Deleted)
                {
                    // Add New
                    awayPeriodLocal = new AwayPeriod { ID = useImportedID && awayPeriod.ID > 0 ? awayPeriod.ID : nwsDataObject.AwayPeriodsNextID(), PersonID = personID, FromDate = awayPeriod.FromDate, ToDate = awayPeriod.ToDate };
                    // A new period gets the imported ID under the same rule as above, else the
                    // next local ID from AwayPeriodsNextID.
                    nwsDataObject.AddUpdateAwayPeriod(awayPeriodLocal, false);
                }
            }
        }

        /// <summary>
        /// Turns a territory request into a user task for the territory servant and both
        /// assistants, due seven days from the local current time.
        /// </summary>
        public static string ImportTerritoryRequest(NWSDataObject nwsDataObject, TerritoryRequest territoryRequest)
        {
            Person person = nwsDataObject.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(territoryRequest.PersonID));
            if (person != null)
            {
                string name = nwsDataObject.ProgramUI.TerritoryRequest + " (" + person.DisplayName + ")";
                // The description stacks the label, request date, requester name and notes on
                // separate lines.
                string description = nwsDataObject.ProgramUI.TerritoryRequest + Environment.NewLine + territoryRequest.Date + Environment.NewLine + person.DisplayName + Environment.NewLine + territoryRequest.Notes;

                // All three IDs are placed in PersonIDs as stored on the congregation, with no
                // check that each is set.
                UserTask newTask = new UserTask { ID = nwsDataObject.GenerateUniqueTaskId(), PersonIDs = new System.Collections.Generic.List<int> { nwsDataObject.Congregation.TerritoryServantPersonID, nwsDataObject.Congregation.TerritoryServantAssistant1PersonID, nwsDataObject.Congregation.TerritoryServantAssistant2PersonID }, Name = name, Description = description, UserCreated = true, DueDate = DateTime.Now.AddDays(7) };
                nwsDataObject.SaveUserTask(newTask);

                return nwsDataObject.ProgramUI.ImportedSuccessfully;
            }
            else
            {
                return nwsDataObject.ProgramUI.Error + ": Person not found. Person ID: " + territoryRequest.PersonID.ToString();
            }
        }

        /// <summary>
        /// Delegates directly to AddUpdateLiteratureRequest with no person lookup, so it never
        /// returns an error.
        /// </summary>
        public static string ImportLiteratureRequest(NWSDataObject nwsDataObject, LiteratureRequest literatureRequest)
        {
            nwsDataObject.AddUpdateLiteratureRequest(literatureRequest, false);

            return nwsDataObject.ProgramUI.ImportedSuccessfully;
        }

        /// <summary>
        /// Depending on the AppAutomaticallyAssignHospitalityRequests setting, either assigns
        /// hospitality directly to the requester or creates a task for the public talk coordinator
        /// and assistants.
        /// </summary>
        public static string ImportHospitalityRequest(NWSDataObject nwsDataObject, HospitalityRequest hospitalityRequest)
        {
            var person = nwsDataObject.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(hospitalityRequest.PersonID));
            if (person != null)
            {
                if (nwsDataObject.CongregationApp.AppAutomaticallyAssignHospitalityRequests)
                {
                    // The assignment is keyed to the Saturday that GetSaturdayOfWeek derives from
                    // the requested day, so every date in that week maps to one assignment slot.
                    DateTime saturdayDate = HelperMethods.GetSaturdayOfWeek(hospitalityRequest.DateReqested.Date);
                    var currentAssignment = nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == saturdayDate.Date && x.Type == AssignmentTypes.Hospitality && x.LanguageGroupID == hospitalityRequest.LanguageGroupID);
                    // Any existing hospitality assignment for that Saturday and language group is
                    // deleted first, so the newest request replaces it rather than adding a second
                    // one.
                    if (currentAssignment != null)
                        // Delete this existing assignment
                        nwsDataObject.DeleteAssignment(currentAssignment.ID);

                    Assignment assignment = new Assignment
                    {
                        ID = nwsDataObject.AssignmentNextID(),
                        Date = saturdayDate,
                        Type = AssignmentTypes.Hospitality,
                        AssignTo = AssignToTypes.Person,
                        UserID = person.ID,
                        LanguageGroupID = hospitalityRequest.LanguageGroupID
                    };
                    // The new assignment goes to the requester as an individual
                    // (AssignToTypes.Person) with a freshly allocated assignment ID.
                    nwsDataObject.AddUpdateAssignment(assignment, false);
                }
                else
                {
                    // Dates in the task name and description use the user's ShortDateFormat
                    // setting.
                    string name = nwsDataObject.ProgramUI.HospitalityRequest + " (" + hospitalityRequest.DateReqested.ToString(nwsDataObject.Settings.ShortDateFormat) + ")";
                    string description = nwsDataObject.ProgramUI.HospitalityRequest + Environment.NewLine + hospitalityRequest.DateReqested.ToString(nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine + person.DisplayName + Environment.NewLine + nwsDataObject.GetOtherGroupName(hospitalityRequest.LanguageGroupID) + Environment.NewLine + nwsDataObject.ProgramUI.DateOfRequest + ": " + hospitalityRequest.DateOfRequest.ToString(nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;

                    // The task goes to the public talk coordinator and both assistants and is due
                    // seven days from now.
                    UserTask newTask = new(){ID = nwsDataObject.GenerateUniqueTaskId(), PersonIDs = new System.Collections.Generic.List<int> { nwsDataObject.Congregation.PublicTalkCoordinatorPersonID, nwsDataObject.Congregation.PublicTalkCoordinatorAssistant1PersonID, nwsDataObject.Congregation.PublicTalkCoordinatorAssistant2PersonID }, Name = name, Description = description, UserCreated = true, DueDate = DateTime.Now.AddDays(7)};
                    nwsDataObject.SaveUserTask(newTask);
                }
                return nwsDataObject.ProgramUI.ImportedSuccessfully;
            }
            else
            {
                // Returned before the automatic-assignment setting is read, so no assignment or
                // task is created.
                return nwsDataObject.ProgramUI.Error + ": Person not found. Person ID: " + hospitalityRequest.PersonID.ToString();
            }
        }
    }
}
