/*
 * Builds recipient lists and report text for emails, reading everything from the shared
 * _nwsDataObject collections and settings. One method turns a field service group overseer or
 * assistant into a plain-text report of the people in their group whose details are blank,
 * according to per-field settings toggles. The other methods collect distinct persons who have
 * assignments or duties in a seven-day window, combine those two sets, or find the people
 * responsible for territories that have been checked out longer than the congregation's overdue
 * period. Person lookups go through specific lists (EmailToPersonsAssignFilter, PublicSpeakersList
 * or PersonsListHere), so IDs not found there are silently dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace NWS_Desktop.ViewModels.PrintingViewModels
{
    partial class EmailViewModel : MicroMvvm.ObservableObject
    {

        /// <summary>
        /// Returns an empty string for anyone who is neither an overseer nor an assistant;
        /// otherwise returns an optional group-name heading followed by one block per member with
        /// gaps, or a single "none" line.
        /// </summary>
        private string GetPersonsMissingInformation(string personID)
        {
            // Despite its name this is a plain string built up by concatenation.
            var sb = "";
            var groupOverseer = _nwsDataObject.PersonsList.FirstOrDefault(x => x.PersonID == personID);
            if (groupOverseer.GroupResponsibility == UI_Objects.Enums.GroupResponsibilities.Overseer || groupOverseer.GroupResponsibility == UI_Objects.Enums.GroupResponsibilities.Assistant)
            {
                // The heading is added only when the group is found, but the member scan below
                // still runs against the person's FieldServiceGroupID either way.
                var fieldServiceGroup = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == groupOverseer.FieldServiceGroupID);
                if (fieldServiceGroup != null)
                {
                    sb += fieldServiceGroup.Name + Environment.NewLine;
                }
                var missingPersonInformation = "";
                // Every person in PersonsListHere that shares the group ID is checked, including
                // the overseer or assistant themselves.
                foreach (var personInGroup in _nwsDataObject.PersonsListHere.Where(x => x.FieldServiceGroupID == groupOverseer.FieldServiceGroupID))
                {
                    // Each missing field is appended as "Label, " and the trailing separator is
                    // trimmed when the line is written out.
                    var missingInformation = "";
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsFirstName)
                    {
                        if (String.IsNullOrWhiteSpace(personInGroup.FirstName))
                        {
                            missingInformation += $"{_nwsDataObject.CongregationLanguageUI.FirstName}, ";
                        }
                    }
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsLastName)
                    {
                        if (String.IsNullOrWhiteSpace(personInGroup.LastName))
                        {
                            missingInformation += $"{_nwsDataObject.CongregationLanguageUI.LastName}, ";
                        }
                    }
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsAddress)
                    {
                        // A blank address does not count when the person is linked to the family's
                        // address.
                        if (String.IsNullOrWhiteSpace(personInGroup.Address) && !personInGroup.LinkAddressToFamily)
                        {
                            missingInformation += $"{_nwsDataObject.CongregationLanguageUI.Address}, ";
                        }
                    }
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsEmail)
                    {
                        if (String.IsNullOrWhiteSpace(personInGroup.Email))
                        {
                            missingInformation += $"{_nwsDataObject.CongregationLanguageUI.Email}, ";
                        }
                    }
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsPhone)
                    {
                        // Phone counts as missing only when both the home and mobile numbers are
                        // blank.
                        if (String.IsNullOrWhiteSpace(personInGroup.PhoneHome) && String.IsNullOrWhiteSpace(personInGroup.PhoneMobile))
                        {
                            missingInformation += $"{_nwsDataObject.CongregationLanguageUI.Phone}, ";
                        }
                    }
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsDateOfBirth)
                    {
                        if (!personInGroup.DOB.HasValue)
                        {
                            missingInformation += $"{_nwsDataObject.CongregationLanguageUI.DateOfBirth}, ";
                        }
                    }
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsFamily)
                    {
                        // A FamilyID of zero or less means the person has no family.
                        if (personInGroup.FamilyID <= 0)
                        {
                            missingInformation += $"{_nwsDataObject.CongregationLanguageUI.Family}, ";
                        }
                    }
                    if (_nwsDataObject.Settings.MissingPersonInformationFieldsDateImmersed)
                    {
                        // Baptism date is required only for privileges other than No and UBP.
                        if (personInGroup.Privilege != UI_Objects.Enums.Privilege.No && personInGroup.Privilege != UI_Objects.Enums.Privilege.UBP)
                        {
                            if (!personInGroup.DateOfBaptism.HasValue)
                            {
                                missingInformation += $"{_nwsDataObject.CongregationLanguageUI.DateImmersed}, ";
                            }
                        }
                    }

                    var missingEmergencyContacts = "";
                    // Contacts are fetched by owner even when the setting is off; they are
                    // examined only when it is on.
                    var emergencyContacts = _nwsDataObject.EmergencyContactsList.Where(x => x.OwnerID == personInGroup.PersonID).ToList();
                    if (_nwsDataObject.Settings.EmergencyContactsMissingContactDetails)
                    {
                        // A person with no contacts gets the EmergencyContactsMissing text on its
                        // own, without a trailing comma.
                        if (emergencyContacts.Count == 0)
                        {
                            missingEmergencyContacts += _nwsDataObject.CongregationLanguageUI.EmergencyContactsMissing;
                        }
                        foreach (var emergencyContact in emergencyContacts)
                        {
                            // Contacts who are congregation persons are flagged as not linked when
                            // their ContactPersonID is absent from PersonsListHere; other contacts
                            // are flagged only when phone, mobile and email are all blank.
                            if (emergencyContact.CongregationPerson)
                            {
                                if (!_nwsDataObject.PersonsListHere.Any(x => x.PersonID == emergencyContact.ContactPersonID))
                                {
                                    missingEmergencyContacts += emergencyContact.Name + " (" + _nwsDataObject.CongregationLanguageUI.NotLinked + "), ";
                                }
                            }
                            else
                            {
                                if (String.IsNullOrWhiteSpace(emergencyContact.Phone) && String.IsNullOrWhiteSpace(emergencyContact.Mobile) && String.IsNullOrWhiteSpace(emergencyContact.Email))
                                {
                                    missingEmergencyContacts += emergencyContact.Name + " (" + _nwsDataObject.CongregationLanguageUI.ContactInformation + "), ";
                                }
                            }
                        }
                    }
                    // A person appears in the report only if at least one field or contact problem
                    // was found, as the display name followed by one or two indented " - " lines.
                    if (!String.IsNullOrWhiteSpace(missingInformation) || !String.IsNullOrWhiteSpace(missingEmergencyContacts))
                    {
                        missingPersonInformation += personInGroup.DisplayName + Environment.NewLine;
                        if (!String.IsNullOrWhiteSpace(missingInformation))
                        {
                            // Trimming spaces and then commas turns "First name, Email, " into
                            // "First name, Email".
                            missingPersonInformation += " - " + _nwsDataObject.CongregationLanguageUI.MissingPersonInformation + ": " + missingInformation.TrimEnd(' ').TrimEnd(',') + Environment.NewLine;
                        }
                        if (!String.IsNullOrWhiteSpace(missingEmergencyContacts))
                        {
                            missingPersonInformation += " - " + _nwsDataObject.CongregationLanguageUI.EmergencyContacts + ": " + missingEmergencyContacts.TrimEnd(' ').TrimEnd(',') + Environment.NewLine;
                        }
                        // The extra newline leaves a blank line between person blocks.
                        missingPersonInformation += Environment.NewLine;
                    }

                }
                // When no member has gaps, the report shows a "MissingPersonInformation: None"
                // line under the heading instead.
                if (!String.IsNullOrWhiteSpace(missingPersonInformation))
                {
                    sb += missingPersonInformation + Environment.NewLine;
                }
                else
                {
                    sb += _nwsDataObject.CongregationLanguageUI.MissingPersonInformation + ": " + _nwsDataObject.CongregationLanguageUI.None + Environment.NewLine;
                }
            }

            // Strips the trailing CR and LF characters left by the block and group separators, so
            // the text ends on its last content line.
            return sb.TrimEnd('\r', '\n').TrimEnd('\r', '\n');
        }

        /// <summary>
        /// Collects distinct persons with assignments in a week starting at startDate, choosing
        /// which assignment sources to scan from emailAssignmentType, with All scanning every
        /// source.
        /// </summary>
        private List<Models.Person> GetPersonsWithAssignments(UI_Objects.Enums.EmailAssignmentDutiesTypes emailAssignmentType, DateTime startDate)
        {
            // The upper bound is midnight of the sixth day after startDate, while the lower bound
            // keeps startDate's time of day. For a start of Monday 00:00, endDate is Sunday 00:00,
            // so a Week value later on that Sunday falls outside the window.
            var endDate = startDate.Date.AddDays(6);
            var persons = new List<Models.Person>();

            // CLM assignments are scanned for the two CLM types, MwbAssignments and All; only
            // CLMSchool and CLMNonSchool narrow the set by IsSchool.
            if (emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.CLMSchool || emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.CLMNonSchool || emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.MwbAssignments || emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.All)
            {
                // This unfiltered query is used by MwbAssignments and All, and is replaced below
                // for the two CLM-specific types.
                var clmAssignments = _nwsDataObject.CLMAssignmentsList.Where(x => x.Week >= startDate && x.Week <= endDate);
                if (emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.CLMSchool)
                {
                    clmAssignments = _nwsDataObject.CLMAssignmentsList.Where(x => x.Week >= startDate && x.Week <= endDate && x.IsSchool);
                }
                else if (emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.CLMNonSchool)
                {
                    clmAssignments = _nwsDataObject.CLMAssignmentsList.Where(x => x.Week >= startDate && x.Week <= endDate && !x.IsSchool);
                }
                foreach (var cLMAssignment in clmAssignments)
                {
                    // Only Person1ID is considered here; already-added persons are skipped before
                    // the lookup.
                    if (!persons.Any(x => x.PersonID == cLMAssignment.Person1ID))
                    {
                        var person = _nwsDataObject.EmailToPersonsAssignFilter.FirstOrDefault(x => x.PersonID == cLMAssignment.Person1ID);
                        if (person != null)
                        {
                            persons.Add(person);
                        }
                    }
                }
            }

            if (emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.Weekend || emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.All)
            {
                // For weekend assignments the PersonID1 holder is taken. Public talk and away
                // public talk accept any person in the filter list, while other types require
                // IsWeekendPerson.
                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.Week >= startDate && x.Week <= endDate && x.PersonID1 != null))
                {
                    if (!persons.Any(x => x.PersonID == assignment.PersonID1))
                    {
                        Models.Person person = null;
                        if (assignment.Type == UI_Objects.Enums.AssignmentTypes.PublicTalk || assignment.Type == UI_Objects.Enums.AssignmentTypes.AwayPublicTalk)
                        {
                            person = _nwsDataObject.EmailToPersonsAssignFilter.FirstOrDefault(x => x.PersonID == assignment.PersonID1);
                        }
                        else
                        {
                            person = _nwsDataObject.EmailToPersonsAssignFilter.FirstOrDefault(x => x.PersonID == assignment.PersonID1 && x.IsWeekendPerson);
                        }
                        if (person != null)
                        {
                            persons.Add(person);
                        }
                    }
                }
            }
            if (emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.FieldService || emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.All)
            {
                // Field service assignments contribute their PersonID2 holder.
                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.Week >= startDate && x.Week <= endDate && x.PersonID2 != null))
                {
                    if (!persons.Any(x => x.PersonID == assignment.PersonID2))
                    {
                        var person = _nwsDataObject.EmailToPersonsAssignFilter.FirstOrDefault(x => x.PersonID == assignment.PersonID2);
                        if (person != null)
                        {
                            persons.Add(person);
                        }
                    }

                }
            }
            if (emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.LocalPublicTalk || emailAssignmentType == UI_Objects.Enums.EmailAssignmentDutiesTypes.All)
            {
                // Local public talks take the speaker. A speaker from this congregation is looked
                // up in the filter list, one from another congregation in PublicSpeakersList, and
                // a blank speaker congregation ID is skipped.
                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.Week >= startDate && x.Week <= endDate && x.Type == UI_Objects.Enums.AssignmentTypes.PublicTalk && !String.IsNullOrWhiteSpace(x.PublicSpeakerPersonID)))
                {
                    if (assignment.PublicSpeakerCongregationID == _nwsDataObject.Congregation.ID)
                    {
                        var person = _nwsDataObject.EmailToPersonsAssignFilter.FirstOrDefault(x => x.PersonID == assignment.PublicSpeakerPersonID);
                        if (person != null)
                        {
                            // Here duplicates are checked after the lookup, against the found
                            // person's PersonID.
                            if (!persons.Any(x => x.PersonID == person.PersonID))
                            {
                                persons.Add(person);
                            }
                        }
                    }
                    else if (!String.IsNullOrWhiteSpace(assignment.PublicSpeakerCongregationID))
                    {
                        var person = _nwsDataObject.PublicSpeakersList.FirstOrDefault(x => x.PersonID == assignment.PublicSpeakerPersonID);
                        if (person != null)
                        {
                            if (!persons.Any(x => x.PersonID == person.PersonID))
                            {
                                persons.Add(person);
                            }
                        }
                    }

                }
            }
            // The order is by source (CLM, weekend, field service, public talk), then by the order
            // in which each source's items are enumerated.
            return persons;
        }

        /// <summary>
        /// Uses the same seven-day window as GetPersonsWithAssignments and adds each duty holder
        /// once, only if they are in the filter list.
        /// </summary>
        private List<Models.Person> GetPersonsWithDuties(DateTime startDate)
        {
            var endDate = startDate.Date.AddDays(6);
            var persons = new List<Models.Person>();

            foreach (var duty in _nwsDataObject.DutiesList.Where(x => x.Date >= startDate && x.Date <= endDate && x.PersonID != null))
            {
                if (!persons.Any(x => x.PersonID == duty.PersonID))
                {
                    var person = _nwsDataObject.EmailToPersonsAssignFilter.FirstOrDefault(x => x.PersonID == duty.PersonID);
                    if (person != null)
                    {
                        persons.Add(person);
                    }
                }
            }


            return persons;
        }
        /// <summary>
        /// Duties are included whatever emailAssignmentType is. The merge keeps the first entry for
        /// each ID, so a person found in both lists keeps their assignment-list entry and position.
        /// </summary>
        private List<Models.Person> GetPersonsWithAnyAssignmentsDuties(UI_Objects.Enums.EmailAssignmentDutiesTypes emailAssignmentType, DateTime startDate)
        {
            var assignmentsPersons = GetPersonsWithAssignments(emailAssignmentType, startDate);
            var dutiesPersons = GetPersonsWithDuties(startDate);
            // Deduplication here is by ID, whereas the two source methods deduplicate by PersonID.
            return assignmentsPersons.Concat(dutiesPersons).GroupBy(x => x.ID).Select(x => x.First()).ToList();
        }

        /// <summary>
        /// Finds the people responsible for open territory assignments (assigned, not completed)
        /// whose assignment date is older than TerritoriesOverduePeriod months. With a period of 4,
        /// a territory assigned five months ago is included and one assigned three months ago is
        /// not.
        /// </summary>
        private List<Models.Person> GetPersonsWithTerritoriesOverdue()
        {
            var persons = new List<Models.Person>();

            foreach (var territoryAssignment in _nwsDataObject.TerritoryAssignmentsList.Where(x => x.DateAssigned != null && x.DateCompleted == null && x.DateAssigned < DateTime.Now.AddMonths(-_nwsDataObject.CongregationTerritory.TerritoriesOverduePeriod)))
            {
                // A PublisherID above zero takes precedence over a group. Assignments with neither
                // a publisher nor a group above zero are skipped.
                if (territoryAssignment.PublisherID > 0)
                {
                    var person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == territoryAssignment.PublisherID);
                    if (person != null)
                    {
                        if (!persons.Any(x => x.PersonID == person.PersonID))
                        {
                            persons.Add(person);
                        }
                    }
                }
                else if (territoryAssignment.FieldServiceGroupID > 0)
                {
                    // For group-held territories, the first Overseer of that group in
                    // PersonsListHere is taken; assistants are not considered, and a group with no
                    // overseer adds nobody.
                    var person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == territoryAssignment.FieldServiceGroupID && x.GroupResponsibility == UI_Objects.Enums.GroupResponsibilities.Overseer);
                    if (person != null)
                    {
                        if (!persons.Any(x => x.PersonID == person.PersonID))
                        {
                            persons.Add(person);
                        }
                    }
                }
            }

            return persons;
        }

    }
}
