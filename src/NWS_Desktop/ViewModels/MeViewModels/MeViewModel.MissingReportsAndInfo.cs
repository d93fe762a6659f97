/*
 * Fills the view-model properties that list people with missing field service reports, missing
 * personal information or missing emergency contacts. Each method first clears its set of six
 * person slots and their texts. It then walks the active persons in _nwsDataObject, filtered
 * either to Me's field service group or to everyone not marked Incarcerated. Each person found
 * lacking something takes the next free slot, holding the person or a navigation object plus a
 * display string. A seventh hit only appends an ellipsis to slot six, and later hits are only
 * counted. A summary text is built last from the total count and a label from ProgramUI.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    internal partial class MeViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// GetMissingReports is asked about each group member against the first day of the current
        /// month. The summary counts missing reports, not people, while the six slots are handed
        /// out per person in list order.
        /// </summary>
        private void SetFieldServiceGroupReportsMissing()
        {
            // All six slots and their texts are cleared first, because the loop only writes the
            // slots for people it finds. Without this, a person shown by an earlier call would
            // stay on screen after their reports were filed.
            NavigatePublisherRecordViewObject navigatePublisherRecordViewObject = null;
            FieldServiceGroupMissingReportPerson6 = null;
            FieldServiceGroupMissingReportPerson5 = FieldServiceGroupMissingReportPerson4 = FieldServiceGroupMissingReportPerson3 = FieldServiceGroupMissingReportPerson2 = FieldServiceGroupMissingReportPerson1 = navigatePublisherRecordViewObject;
            FieldServiceGroupMissingReportPerson5Display = FieldServiceGroupMissingReportPerson6Display = FieldServiceGroupMissingReportPerson4Display = FieldServiceGroupMissingReportPerson3Display = FieldServiceGroupMissingReportPerson2Display = FieldServiceGroupMissingReportPerson1Display = "";
            FieldServiceGroupMissingReportsDisplay = "";

            // missingReportsCount sums reports over all people. missingReportsPersonCount numbers
            // only the people who have any, and that number picks the slot each person goes into.
            int missingReportsCount = 0;
            int missingReportsPersonCount = 0;
            // First day of the current month
            DateTime currentMonthYear = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // Only active persons whose FieldServiceGroupID equals Me's are checked. The order of
            // PersonsListActive decides which people reach the six slots when more than six have
            // gaps.
            foreach (Person person in _nwsDataObject.PersonsListActive.Where(x => x.FieldServiceGroupID == Me.FieldServiceGroupID))
            {
                // The order of the returned list decides which three dates are shown and which
                // date the slot stores for navigation.
                List<PublisherReport> missingReports = GetMissingReports(person, currentMonthYear);
                // Adding before the check is harmless, since a person with nothing missing adds
                // zero.
                missingReportsCount += missingReports.Count;
                if (missingReports.Count > 0)
                {
                    missingReportsPersonCount++;
                    // The text starts with the name, and each date appended below is followed by a
                    // space.
                    string missingReportsDisplay = $"{person.DisplayName} ";
                    foreach (PublisherReport missingReport in missingReports.Take(3))
                    {
                        // InvariantCulture keeps the year-month digits in the Gregorian form
                        // whatever the user's regional settings are.
                        missingReportsDisplay += $"{missingReport.Date.ToString("yyyy-MM", System.Globalization.CultureInfo.InvariantCulture)} ";
                    }
                    // Removes the space left after the last date, so the closing suffix attaches
                    // directly to it.
                    missingReportsDisplay = missingReportsDisplay.TrimEnd(new char[] { ' ', ',' });
                    // With four or more reports only three dates are shown and the text ends in
                    // "...; ". With one to three it ends in ";", so two reports give "Name yyyy-MM
                    // yyyy-MM;".
                    if (missingReports.Count > 3)
                    {
                        missingReportsDisplay += "...; ";
                    }
                    else
                    {
                        missingReportsDisplay += ";";
                    }

                    // The nth person with missing reports fills slot n. The slot's object stores
                    // the PersonID and the Date of the first report in the returned list as
                    // ReportMissingPerson and ReportMissingDate.
                    if (missingReportsPersonCount == 1)
                    {
                        FieldServiceGroupMissingReportPerson1 = new NavigatePublisherRecordViewObject()
                        {
                            ReportMissingPerson = person.PersonID,
                            ReportMissingDate = missingReports.First().Date
                        };
                        FieldServiceGroupMissingReportPerson1Display = $"{missingReportsDisplay}";
                    }
                    else if (missingReportsPersonCount == 2)
                    {
                        FieldServiceGroupMissingReportPerson2 = new NavigatePublisherRecordViewObject()
                        {
                            ReportMissingPerson = person.PersonID,
                            ReportMissingDate = missingReports.First().Date
                        };
                        FieldServiceGroupMissingReportPerson2Display = $"{missingReportsDisplay}";
                    }
                    else if (missingReportsPersonCount == 3)
                    {
                        FieldServiceGroupMissingReportPerson3 = new NavigatePublisherRecordViewObject()
                        {
                            ReportMissingPerson = person.PersonID,
                            ReportMissingDate = missingReports.First().Date
                        };
                        FieldServiceGroupMissingReportPerson3Display = $"{missingReportsDisplay}";
                    }
                    else if (missingReportsPersonCount == 4)
                    {
                        FieldServiceGroupMissingReportPerson4 = new NavigatePublisherRecordViewObject()
                        {
                            ReportMissingPerson = person.PersonID,
                            ReportMissingDate = missingReports.First().Date
                        };
                        FieldServiceGroupMissingReportPerson4Display = $"{missingReportsDisplay}";
                    }
                    else if (missingReportsPersonCount == 5)
                    {
                        FieldServiceGroupMissingReportPerson5 = new NavigatePublisherRecordViewObject()
                        {
                            ReportMissingPerson = person.PersonID,
                            ReportMissingDate = missingReports.First().Date
                        };
                        FieldServiceGroupMissingReportPerson5Display = $"{missingReportsDisplay}";
                    }
                    else if (missingReportsPersonCount == 6)
                    {
                        FieldServiceGroupMissingReportPerson6 = new NavigatePublisherRecordViewObject()
                        {
                            ReportMissingPerson = person.PersonID,
                            ReportMissingDate = missingReports.First().Date
                        };
                        FieldServiceGroupMissingReportPerson6Display = $"{missingReportsDisplay}";
                    }
                    else if (missingReportsPersonCount == 7)
                    {
                        // A seventh person gets no slot; slot six's text gains "..." once to show
                        // more exist. From the eighth person on nothing changes on screen, though
                        // their reports still add to the total.
                        FieldServiceGroupMissingReportPerson6Display = $"{FieldServiceGroupMissingReportPerson6Display}...";
                    }
                }
            }
            // This is set even when nothing is missing, giving "0" followed by SPACECHAR and the
            // MissingReports text. Two people with three missing reports each give 6.
            FieldServiceGroupMissingReportsDisplay = $"{missingReportsCount.ToString()}{_nwsDataObject.ProgramUI.SPACECHAR}{_nwsDataObject.ProgramUI.MissingReports}";
        }

        /// <summary>
        /// Two independent tallies run in one pass over every active person not marked
        /// Incarcerated. One covers missing personal information and one covers missing emergency
        /// contacts. Each has its own six slots, texts and summary, so a person lacking both takes
        /// a slot in each list.
        /// </summary>
        private void SetSecretaryMissingInfo()
        {
            // Each counter both numbers the people found so far and selects the slot the current
            // person goes into.
            int missingContactInfoCount = 0;
            Person missingContactInfoPerson = null;
            // Clearing first removes people left over from an earlier call, since slots are only
            // written for people found in this pass.
            SecretaryMissingContactInfoPerson6 = null;
            SecretaryMissingContactInfoPerson5 = SecretaryMissingContactInfoPerson4 = SecretaryMissingContactInfoPerson3 = SecretaryMissingContactInfoPerson2 = SecretaryMissingContactInfoPerson1 = missingContactInfoPerson;
            SecretaryMissingContactInfoPerson5Display = SecretaryMissingContactInfoPerson6Display = SecretaryMissingContactInfoPerson4Display = SecretaryMissingContactInfoPerson3Display = SecretaryMissingContactInfoPerson2Display = SecretaryMissingContactInfoPerson1Display = "";
            SecretaryMissingContactInfoDisplay = "";

            int missingEmergencyContactsCount = 0;
            Person missingEmergencyContactsPerson = null;
            SecretaryMissingEmergencyContactsPerson6 = null;
            SecretaryMissingEmergencyContactsPerson5 = SecretaryMissingEmergencyContactsPerson4 = SecretaryMissingEmergencyContactsPerson3 = SecretaryMissingEmergencyContactsPerson2 = SecretaryMissingEmergencyContactsPerson1 = missingEmergencyContactsPerson;
            SecretaryMissingEmergencyContactsPerson5Display = SecretaryMissingEmergencyContactsPerson6Display = SecretaryMissingEmergencyContactsPerson4Display = SecretaryMissingEmergencyContactsPerson3Display = SecretaryMissingEmergencyContactsPerson2Display = SecretaryMissingEmergencyContactsPerson1Display = "";
            SecretaryMissingEmergencyContactsDisplay = "";

            // Only the Incarcerated flag filters here, so people from every field service group
            // are checked.
            foreach (Person person in _nwsDataObject.PersonsListActive.Where(x => x.Incarcerated == false))
            {
                // A non-blank string from GetMissingPersonInformation marks the person as lacking
                // information. That same string is shown in parentheses after the name.
                string personalInformation = HelperMethods.GetMissingPersonInformation(_nwsDataObject, person);
                if (!string.IsNullOrWhiteSpace(personalInformation))
                {
                    missingContactInfoCount++;

                    // The six count checks are separate ifs, but the counter equals at most one
                    // value. So for counts 1 to 6 exactly one slot is written, and the else-if on
                    // 7 hangs off the check for 6.
                    if (missingContactInfoCount == 1)
                    {
                        SecretaryMissingContactInfoPerson1 = person;
                        SecretaryMissingContactInfoPerson1Display = $"{person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 2)
                    {
                        SecretaryMissingContactInfoPerson2 = person;
                        // Slots two to six begin with a leading space and slot one does not; the
                        // other tallies follow the same pattern.
                        SecretaryMissingContactInfoPerson2Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 3)
                    {
                        SecretaryMissingContactInfoPerson3 = person;
                        SecretaryMissingContactInfoPerson3Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 4)
                    {
                        SecretaryMissingContactInfoPerson4 = person;
                        SecretaryMissingContactInfoPerson4Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 5)
                    {
                        SecretaryMissingContactInfoPerson5 = person;
                        SecretaryMissingContactInfoPerson5Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 6)
                    {
                        SecretaryMissingContactInfoPerson6 = person;
                        SecretaryMissingContactInfoPerson6Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    else if (missingContactInfoCount == 7)
                    {
                        // The seventh person only appends "..." to slot six's text. Later people
                        // are still counted for the summary but shown nowhere.
                        SecretaryMissingContactInfoPerson6Display = $"{SecretaryMissingContactInfoPerson6Display}...";
                    }
                }

                // Contacts are gathered by PersonID for this person alone. An empty list is still
                // passed on, so the helper decides whether having none counts as missing.
                List<EmergencyContact> emergencyContacts = _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == person.PersonID).ToList();
                string emergencyContactsMissing = HelperMethods.GetEmergencyContactsMissing(_nwsDataObject, emergencyContacts);
                // As with personal information, any non-blank result counts the person. The
                // helper's text is shown in parentheses after the name.
                if (!string.IsNullOrWhiteSpace(emergencyContactsMissing))
                {
                    missingEmergencyContactsCount++;

                    // The slot rules repeat those of the personal-information tally, using this
                    // separate counter and separate properties.
                    if (missingEmergencyContactsCount == 1)
                    {
                        SecretaryMissingEmergencyContactsPerson1 = person;
                        SecretaryMissingEmergencyContactsPerson1Display = $"{person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 2)
                    {
                        SecretaryMissingEmergencyContactsPerson2 = person;
                        SecretaryMissingEmergencyContactsPerson2Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 3)
                    {
                        SecretaryMissingEmergencyContactsPerson3 = person;
                        SecretaryMissingEmergencyContactsPerson3Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 4)
                    {
                        SecretaryMissingEmergencyContactsPerson4 = person;
                        SecretaryMissingEmergencyContactsPerson4Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 5)
                    {
                        SecretaryMissingEmergencyContactsPerson5 = person;
                        SecretaryMissingEmergencyContactsPerson5Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 6)
                    {
                        SecretaryMissingEmergencyContactsPerson6 = person;
                        SecretaryMissingEmergencyContactsPerson6Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    else if (missingEmergencyContactsCount == 7)
                    {
                        // Past six people, slot six's text is marked with "..." once and later
                        // people are only counted.
                        SecretaryMissingEmergencyContactsPerson6Display = $"{SecretaryMissingEmergencyContactsPerson6Display}...";
                    }
                }
            }

            // The summary stays empty when nobody is missing information. A count of 1 picks the
            // singular label and any higher count the plural, so 3 gives "3", SPACECHAR, then
            // PersonsMissingPersonalInformation.
            if (missingContactInfoCount > 0)
                SecretaryMissingContactInfoDisplay = $"{missingContactInfoCount.ToString()}{_nwsDataObject.ProgramUI.SPACECHAR}{(missingContactInfoCount > 1 ? _nwsDataObject.ProgramUI.PersonsMissingPersonalInformation : _nwsDataObject.ProgramUI.PersonMissingPersonalInformation)}";
            // This uses the same empty, singular and plural rule, with the emergency-contact
            // labels.
            if (missingEmergencyContactsCount > 0)
                SecretaryMissingEmergencyContactsDisplay = $"{missingEmergencyContactsCount.ToString()}{_nwsDataObject.ProgramUI.SPACECHAR}{(missingEmergencyContactsCount > 1 ? _nwsDataObject.ProgramUI.PersonsMissingEmergencyContactInformation : _nwsDataObject.ProgramUI.PersonMissingEmergencyContactInformation)}";
        }

        /// <summary>
        /// This uses the same two tallies, slot rules and summaries as SetSecretaryMissingInfo. It
        /// covers only active persons in Me's field service group and writes to the
        /// FieldServiceGroup properties.
        /// </summary>
        private void SetFieldServiceGroupMissingInfo()
        {
            // Each counter numbers the people found and picks their slot. The clearing below
            // removes entries left from an earlier call.
            int missingContactInfoCount = 0;
            Person missingContactInfoPerson = null;
            FieldServiceGroupMissingContactInfoPerson6 = null;
            FieldServiceGroupMissingContactInfoPerson5 = FieldServiceGroupMissingContactInfoPerson4 = FieldServiceGroupMissingContactInfoPerson3 = FieldServiceGroupMissingContactInfoPerson2 = FieldServiceGroupMissingContactInfoPerson1 = missingContactInfoPerson;
            FieldServiceGroupMissingContactInfoPerson5Display = FieldServiceGroupMissingContactInfoPerson6Display = FieldServiceGroupMissingContactInfoPerson4Display = FieldServiceGroupMissingContactInfoPerson3Display = FieldServiceGroupMissingContactInfoPerson2Display = FieldServiceGroupMissingContactInfoPerson1Display = "";
            FieldServiceGroupMissingContactInfoDisplay = "";

            int missingEmergencyContactsCount = 0;
            Person missingEmergencyContactsPerson = null;
            FieldServiceGroupMissingEmergencyContactsPerson6 = null;
            FieldServiceGroupMissingEmergencyContactsPerson5 = FieldServiceGroupMissingEmergencyContactsPerson4 = FieldServiceGroupMissingEmergencyContactsPerson3 = FieldServiceGroupMissingEmergencyContactsPerson2 = FieldServiceGroupMissingEmergencyContactsPerson1 = missingEmergencyContactsPerson;
            FieldServiceGroupMissingEmergencyContactsPerson5Display = FieldServiceGroupMissingEmergencyContactsPerson6Display = FieldServiceGroupMissingEmergencyContactsPerson4Display = FieldServiceGroupMissingEmergencyContactsPerson3Display = FieldServiceGroupMissingEmergencyContactsPerson2Display = FieldServiceGroupMissingEmergencyContactsPerson1Display = "";
            FieldServiceGroupMissingEmergencyContactsDisplay = "";

            // Unlike the secretary pass, there is no Incarcerated filter, so every active group
            // member is checked.
            foreach (Person person in _nwsDataObject.PersonsListActive.Where(x => x.FieldServiceGroupID == Me.FieldServiceGroupID))
            {
                // A non-blank string from the helper marks the person and is shown in parentheses
                // after the name.
                string personalInformation = HelperMethods.GetMissingPersonInformation(_nwsDataObject, person);
                if (!string.IsNullOrWhiteSpace(personalInformation))
                {
                    missingContactInfoCount++;

                    // Separate ifs are used, but the counter matches at most one, so counts 1 to 6
                    // each fill exactly one slot. Slots two to six carry a leading space.
                    if (missingContactInfoCount == 1)
                    {
                        FieldServiceGroupMissingContactInfoPerson1 = person;
                        FieldServiceGroupMissingContactInfoPerson1Display = $"{person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 2)
                    {
                        FieldServiceGroupMissingContactInfoPerson2 = person;
                        FieldServiceGroupMissingContactInfoPerson2Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 3)
                    {
                        FieldServiceGroupMissingContactInfoPerson3 = person;
                        FieldServiceGroupMissingContactInfoPerson3Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 4)
                    {
                        FieldServiceGroupMissingContactInfoPerson4 = person;
                        FieldServiceGroupMissingContactInfoPerson4Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 5)
                    {
                        FieldServiceGroupMissingContactInfoPerson5 = person;
                        FieldServiceGroupMissingContactInfoPerson5Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    if (missingContactInfoCount == 6)
                    {
                        FieldServiceGroupMissingContactInfoPerson6 = person;
                        FieldServiceGroupMissingContactInfoPerson6Display = $" {person.DisplayName} ({personalInformation})";
                    }
                    else if (missingContactInfoCount == 7)
                    {
                        // A seventh group member with gaps only adds "..." to slot six. Any beyond
                        // that are counted but not shown.
                        FieldServiceGroupMissingContactInfoPerson6Display = $"{FieldServiceGroupMissingContactInfoPerson6Display}...";
                    }
                }

                // Only this person's contacts are passed on. An empty list still reaches the
                // helper, which decides whether that counts as missing.
                List<EmergencyContact> emergencyContacts = _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == person.PersonID).ToList();
                string emergencyContactsMissing = HelperMethods.GetEmergencyContactsMissing(_nwsDataObject, emergencyContacts);
                if (!string.IsNullOrWhiteSpace(emergencyContactsMissing))
                {
                    missingEmergencyContactsCount++;

                    // The emergency-contact slots are filled by their own counter, independent of
                    // the personal-information slots above.
                    if (missingEmergencyContactsCount == 1)
                    {
                        FieldServiceGroupMissingEmergencyContactsPerson1 = person;
                        FieldServiceGroupMissingEmergencyContactsPerson1Display = $"{person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 2)
                    {
                        FieldServiceGroupMissingEmergencyContactsPerson2 = person;
                        FieldServiceGroupMissingEmergencyContactsPerson2Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 3)
                    {
                        FieldServiceGroupMissingEmergencyContactsPerson3 = person;
                        FieldServiceGroupMissingEmergencyContactsPerson3Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 4)
                    {
                        FieldServiceGroupMissingEmergencyContactsPerson4 = person;
                        FieldServiceGroupMissingEmergencyContactsPerson4Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 5)
                    {
                        FieldServiceGroupMissingEmergencyContactsPerson5 = person;
                        FieldServiceGroupMissingEmergencyContactsPerson5Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    if (missingEmergencyContactsCount == 6)
                    {
                        FieldServiceGroupMissingEmergencyContactsPerson6 = person;
                        FieldServiceGroupMissingEmergencyContactsPerson6Display = $" {person.DisplayName} ({emergencyContactsMissing})";
                    }
                    else if (missingEmergencyContactsCount == 7)
                    {
                        // Slot six's text is marked once with "..." when a seventh person lacks
                        // contacts.
                        FieldServiceGroupMissingEmergencyContactsPerson6Display = $"{FieldServiceGroupMissingEmergencyContactsPerson6Display}...";
                    }
                }
            }

            // The summary is left empty at zero. A count of 1 picks the singular label and any
            // higher count the plural.
            if (missingContactInfoCount > 0)
                FieldServiceGroupMissingContactInfoDisplay = $"{missingContactInfoCount.ToString()}{_nwsDataObject.ProgramUI.SPACECHAR}{(missingContactInfoCount > 1 ? _nwsDataObject.ProgramUI.PersonsMissingPersonalInformation : _nwsDataObject.ProgramUI.PersonMissingPersonalInformation)}";
            // This follows the same rule for emergency contacts, so 2 gives "2", SPACECHAR, then
            // PersonsMissingEmergencyContactInformation.
            if (missingEmergencyContactsCount > 0)
                FieldServiceGroupMissingEmergencyContactsDisplay = $"{missingEmergencyContactsCount.ToString()}{_nwsDataObject.ProgramUI.SPACECHAR}{(missingEmergencyContactsCount > 1 ? _nwsDataObject.ProgramUI.PersonsMissingEmergencyContactInformation : _nwsDataObject.ProgramUI.PersonMissingEmergencyContactInformation)}";
        }
    }
}
