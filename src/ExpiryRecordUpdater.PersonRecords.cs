/*
 * Repairs inconsistent person, away-period and emergency-contact records of one congregation in
 * place, and returns a readable log of what was changed or removed. Each method builds its log
 * inside a named DiagnosticLogHelper operation and appends one line per repair to a string that
 * starts empty. The methods loop over ToList copies of their collections, so records can be
 * deleted during the loop. Away periods and emergency contacts are kept only when their PersonID
 * is found in PersonsListHere; the others are logged and deleted.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;

internal static partial class ExpiryRecordUpdater
{

#region Fix Data Congregation

    /// <summary>
    /// Runs an ordered series of checks on each person, writing fixes straight onto the person
    /// objects. The family steps depend on their order: FamilyID -1 becomes 0, 0 triggers a lookup
    /// by name, and a FamilyID still 0 after the lookup turns off address linking.
    /// </summary>
    private static string BuildPersonIssuesLog(CongregationDataViewModel congregation)
    {
        var message = string.Empty;
        using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation("GetCongregationesDataIssues"))
            foreach (var vi in congregation.PersonsList.ToList())
            {
                var person = vi;
                if (person.CongregationID != congregation.Congregation.ID)
                {
                    person.CongregationID = congregation.Congregation.ID;
                    message = $"{message}Person: " + person.DisplayName + " (" + person.ID + "), fixed missing Congregation ID: " + congregation.Congregation.ID + Environment.NewLine;
                }
                if (string.IsNullOrWhiteSpace(person.FullName))
                {
                    // The placeholder is built from the upper-cased UI language name with a
                    // trailing space. For example, with the language "English" the first name
                    // becomes "EMPTY FIRST NAME ENGLISH ".
                    person.FirstName = "EMPTY FIRST NAME " + congregation.CongregationLanguageUI.Name.ToUpper() + " ";
                    message = $"{message}Person, fixed missing First Name: " + person.FirstName + " (" + person.ID + ")" + Environment.NewLine;
                }
                if (person.ExpiryDate != null)
                {
                    // Only the year is compared, so an expiry in 2010 or earlier counts as "never
                    // expires" and is cleared: 2010-12-31 is cleared, while 2011-01-01 is kept.
                    // MarkChanged flags the congregation as modified for this repair.
                    if (person.ExpiryDate.Value.Date.Year <= 2010)
                    {
                        message = $"{message}Member wasn't suppose to expire: " + person.ExpiryDate?.ToString("yyyyMM", System.Globalization.CultureInfo.InvariantCulture) + " " + person.DisplayName + " (" + person.ID + "), fixed expiry date." + Environment.NewLine;
                        person.ExpiryDate = null;
                        congregation.MarkChanged();
                    }
                }
                if (person.CongregationID != congregation.Congregation.ID)
                {
                    person.CongregationID = congregation.Congregation.ID;
                    message = $"{message}Person: " + person.DisplayName + " (" + person.ID + "), fixed missing Congregation ID: " + congregation.Congregation.ID + Environment.NewLine;
                }
                // Normalises -1 to 0 so the name-based family lookup below also runs for these
                // persons.
                if (person.FamilyID == -1)
                {
                    person.FamilyID = 0;
                    message = $"{message}No family for: " + person.DisplayName + " (" + person.ID + "), fixed family unassigned." + Environment.NewLine;
                }
                if (person.FamilyID == 0)
                {
                    // Builds the key as "LastName, FirstName " with a trailing space. For example,
                    // "Smith, John " matches a family named "SMITH, JOHN " because the comparison
                    // ignores case. Families with ID 0 or below are skipped, and the first match
                    // wins.
                    var key = person.LastName + ", " + person.FirstName + " ";
                    var family = congregation.FamiliesList.FirstOrDefault(ex => ex.ID > 0 && string.Equals(ex.Name, key, StringComparison.OrdinalIgnoreCase));
                    if (family != null)
                    {
                        person.FamilyID = family.ID;
                        message = $@"{message}No family for: {person.DisplayName}, fixed family is: {family.Name}{Environment.NewLine}";
                    }
                }
                // Reached when no family was assigned or found by the lookup above, so the address
                // cannot be linked to a family.
                if (person.FamilyID == 0 && person.LinkAddressToFamily)
                {
                    person.LinkAddressToFamily = false;
                    message = $@"{message}Unable to link address, no family for: {person.DisplayName}{Environment.NewLine}";
                }
                if (string.IsNullOrWhiteSpace(person.FullName))
                {
                    person.FirstName = "EMPTY FIRST NAME " + congregation.CongregationLanguageUI.Name.ToUpper() + " ";
                    message = $"{message}Person, fixed missing First Name: " + person.FirstName + " (" + person.ID + ")" + Environment.NewLine;
                }
                if (person.ExpiryDate != null)
                {
                    if (person.ExpiryDate.Value.Date.Year <= 2010)
                    {
                        message = $"{message}Member wasn't suppose to expire: " + person.ExpiryDate?.ToString("yyyyMM", System.Globalization.CultureInfo.InvariantCulture) + " " + person.DisplayName + " (" + person.ID + "), fixed expiry date." + Environment.NewLine;
                        person.ExpiryDate = null;
                    }
                }
                // Collects the text returned by each enum helper. Each call passes a setter lambda
                // so the helper can write a value back onto the person. The FromType variants are
                // given the enum type explicitly. A header line with the person's ID and name is
                // added only when at least one helper returned non-blank text.
                var memberFixes = string.Empty;
                memberFixes += NWS_Desktop.Helpers.HelperMethods.BuildUndefinedEnumMessage("Gender", person.Gender, x => person.Gender = x);
                memberFixes += NWS_Desktop.Helpers.HelperMethods.BuildUndefinedEnumMessage("Privilege", person.Privilege, x => person.Privilege = x);
                memberFixes += NWS_Desktop.Helpers.HelperMethods.BuildUndefinedEnumMessageFromType("Congregation Type", typeof(HallTypes), person.AllowedHall, x => person.AllowedHall = x);
                memberFixes += NWS_Desktop.Helpers.HelperMethods.BuildUndefinedEnumMessage("Pioneer Status", person.PioneerStatus, x => person.PioneerStatus = x);
                memberFixes += NWS_Desktop.Helpers.HelperMethods.BuildUndefinedEnumMessage("Group Responsibility", person.GroupResponsibility, x => person.GroupResponsibility = x);
                memberFixes += NWS_Desktop.Helpers.HelperMethods.BuildUndefinedEnumMessageFromType("Away Frequency", typeof(AwayFrequencyTypes), person.AwayFrequencyType, x => person.AwayFrequencyType = x);
                memberFixes += NWS_Desktop.Helpers.HelperMethods.BuildUndefinedEnumMessageFromType("Duty Type", typeof(DutyAvailableMeetings), person.DutyAvailableMeetings, x => person.DutyAvailableMeetings = x);
                if (!string.IsNullOrWhiteSpace(memberFixes))
                    message = $@"{message}Person: {person.ID}, {person.FullNameNoMiddle}{Environment.NewLine}{memberFixes}";
            }
        return message;
    }

    /// <summary>
    /// Checks every away period twice: first its expiry date, then whether its person is still
    /// present. A record can get both an expiry fix and a deletion line in the same pass.
    /// </summary>
    private static string BuildAwayPeriodsLog(CongregationDataViewModel congregation)
    {
        var message = string.Empty;
        using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation("GetCongregationAwayPeriodDataIssues"))
        {
            // Takes one snapshot of the present persons and uses it for every away period, rather
            // than re-reading PersonsListHere.
            var hereList = congregation.PersonsListHere.ToList();
            // Loops over a copy, so deleting through DeleteAwayPeriod does not change the
            // collection being enumerated.
            foreach (var awayPeriod in congregation.AwayPeriodsList.ToList())
            {
                if (!NWS_Desktop.Helpers.HelperMethods.HasValidExpiryDate(awayPeriod.ExpiryDate))
                {
                    // SetExpiryDate fills in the date. The message then reads ExpiryDate.Value,
                    // which is formatted with the congregation's short date format.
                    awayPeriod.SetExpiryDate();
                    message = $"{message}Away record {awayPeriod.FromDate.ToString(congregation.Settings.ShortDateFormat)} - {awayPeriod.ToDate.ToString(congregation.Settings.ShortDateFormat)}, for {congregation.GetPersonLabel(awayPeriod.PersonID, NameFormat.ChangesMany, false)} ({awayPeriod.PersonID}), fixed expiry of {awayPeriod.ExpiryDate.Value.ToString(congregation.Settings.ShortDateFormat)}" + Environment.NewLine;
                }

                // The log line is built before DeleteAwayPeriod, so GetPersonLabel is called while
                // the away record still exists.
                if (!hereList.Any(person => person.ID == awayPeriod.PersonID))
                {
                    message = $"{message}Away record {awayPeriod.FromDate.ToString(congregation.Settings.ShortDateFormat)} - {awayPeriod.ToDate.ToString(congregation.Settings.ShortDateFormat)}, for {congregation.GetPersonLabel(awayPeriod.PersonID, NameFormat.ChangesMany, false)} ({awayPeriod.PersonID}), has been deleted." + Environment.NewLine;
                    congregation.DeleteAwayPeriod(awayPeriod.ID);
                }
            }
        }
        return message;
    }

    /// <summary>
    /// Deletes contacts whose owning person is absent. The remaining contacts get the checks in
    /// order: blank name, stale link to a congregation person, contact details on a linked contact,
    /// and an old expiry date.
    /// </summary>
    private static string BuildEmergencyContactsLog(CongregationDataViewModel congregation)
    {
        var message = string.Empty;
        using (NWS_Desktop.Helpers.DiagnosticLogHelper.BeginOperation("GetCongregationEmergencyContactDataIssues"))
        {
            var hereList = congregation.PersonsListHere.ToList();
            foreach (var emergencyContact in congregation.EmergencyContactsList.ToList())
            {
                // A contact that is deleted here skips all the repair checks in the else branch.
                if (!hereList.Any(person => person.ID == emergencyContact.PersonID))
                {
                    message = $"{message}Emergency Contact record {emergencyContact.Name}, for {congregation.GetPersonLabel(emergencyContact.PersonID, NameFormat.ChangesMany, false)} ({emergencyContact.PersonID}), ID: {emergencyContact.ID}, has been deleted." + Environment.NewLine;
                    congregation.DeleteEmergencyContact(emergencyContact.ID);
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(emergencyContact.Name))
                    {
                        // Uses the same upper-cased placeholder format as blank person names,
                        // including the trailing space.
                        emergencyContact.Name = "EMPTY FIRST NAME " + congregation.CongregationLanguageUI.Name.ToUpper() + " ";
                        message = $"{message}Emergency Contact record, fixed missing Name: {emergencyContact.Name}, for {congregation.GetPersonLabel(emergencyContact.PersonID, NameFormat.ChangesMany, false)} ({emergencyContact.PersonID}), ID: {emergencyContact.ID}." + Environment.NewLine;
                    }

                    // Clears the link when the contact has a positive CongregationPersonID but its
                    // CongregationPerson flag is false, or when the linked person is not in the
                    // present list. For example, ID 42 with the flag false is reset to 0.
                    if (emergencyContact.CongregationPersonID > 0 && (!emergencyContact.CongregationPerson || !hereList.Any(person => person.ID == emergencyContact.CongregationPersonID)))
                    {
                        emergencyContact.CongregationPersonID = 0;
                        message = $"{message}Emergency Contact record, fixed no longer related to Congregation Publisher: {emergencyContact.Name}, for {congregation.GetPersonLabel(emergencyContact.PersonID, NameFormat.ChangesMany, false)} ({emergencyContact.PersonID}), ID: {emergencyContact.ID}." + Environment.NewLine;
                    }

                    // Only contacts that still have a link after the check above reach this point.
                    // Their Email, Phone and Mobile are blanked if any of the three has text.
                    if (emergencyContact.CongregationPersonID > 0 && emergencyContact.CongregationPerson == true)
                    {
                        if (!string.IsNullOrEmpty(emergencyContact.Email) || !string.IsNullOrEmpty(emergencyContact.Phone) || !string.IsNullOrEmpty(emergencyContact.Mobile))
                        {
                            // The chained assignment sets all three fields to the empty string in
                            // one statement.
                            emergencyContact.Email = emergencyContact.Phone = emergencyContact.Mobile = string.Empty;
                            message = $"{message}Emergency Contact record, fixed related to Congregation Publisher but has contact information: {emergencyContact.Name}, for {congregation.GetPersonLabel(emergencyContact.PersonID, NameFormat.ChangesMany, false)} ({emergencyContact.PersonID}), ID: {emergencyContact.ID}." + Environment.NewLine;
                        }
                    }

                    if (emergencyContact.ExpiryDate != null)
                    {
                        // Applies the same 2010-or-earlier rule as for persons. This branch flags
                        // the change with MarkEmergencyContactsDirty instead of MarkChanged.
                        if (emergencyContact.ExpiryDate.Value.Date.Year <= 2010)
                        {
                            message = $"{message}Member wasn't suppose to expire: " + emergencyContact.ExpiryDate?.ToString("yyyyMM", System.Globalization.CultureInfo.InvariantCulture) + " Emergency Contact: " + emergencyContact.Name + ", for " + congregation.GetPersonLabel(emergencyContact.PersonID, NameFormat.ChangesMany, false) + " (" + emergencyContact.PersonID + "), ID: " + emergencyContact.ID + ", fixed expiry date." + Environment.NewLine;
                            emergencyContact.ExpiryDate = null;
                            congregation.MarkEmergencyContactsDirty();
                        }
                    }
                }
            }
        }
        return message;
    }
#endregion

}
