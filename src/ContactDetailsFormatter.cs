/*
 * Turns a congregation's person and emergency-contact records into multi-line text blocks and
 * passes information-check exports through to a report printer. Labels come from the view model's
 * UI language strings, and dates use its configured short format. All data comes from the one view
 * model handed to the constructor, which is kept for the object's lifetime. The emergency-contact
 * formatters first look for a linked congregation person by ID and read that person's details. An
 * unlinked contact uses the name, phones and email stored on the contact itself.
 */
using NWS_Desktop.Models;
using System;
using System.Linq;

internal sealed class ContactDetailsFormatter
{
    private readonly CongregationDataViewModel viewModel;

    public ContactDetailsFormatter(CongregationDataViewModel model)
    {
        viewModel = model;
    }

    /// <summary>
    /// Builds a printer over the same view model and lets it save the export for the given persons.
    /// ReportPersonKeys.ToPersonIDs then turns what the printer returns into the flag and the list
    /// of person IDs. The name format is cast to the printer's own NameFormats enum by its
    /// underlying value, so the two enums must keep matching values.
    /// </summary>
    public (bool, System.Collections.Generic.List<int>) ExportInformationCheck(System.Collections.Generic.List<Person> persons, bool sendIndividually, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.Persons.PersonInformationCheckPrinter(viewModel).SaveSchedule(persons, sendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, templatePath, outputPath, format));
    }

    private string FormatPersonDetails(Person person)
    {
        // The name line always comes first. Each later line is added only when its value is
        // present, in this order: birth date, home phone, mobile phone, work phone, then email.
        string details = person.FullNameReverseComma + Environment.NewLine;
        if (person.DOB.HasValue)
        {
            details = details + viewModel.CongregationLanguageUI.DateOfBirth + StringResolver.GetString(-280916254) + person.DOB.Value.ToString(viewModel.Settings.ShortDateFormat) + Environment.NewLine;
        }
        // Each phone is compared only with the empty string, so a phone holding just spaces still
        // gets a line.
        if (person.PhoneHome != string.Empty)
        {
            details = details + viewModel.CongregationLanguageUI.Home + StringResolver.GetString(-280916254) + person.PhoneHome + Environment.NewLine;
        }
        if (person.PhoneMobile != string.Empty)
        {
            details = details + viewModel.CongregationLanguageUI.Mobile + StringResolver.GetString(-280916254) + person.PhoneMobile + Environment.NewLine;
        }
        if (person.PhoneWork != string.Empty)
        {
            details = details + viewModel.CongregationLanguageUI.Work + StringResolver.GetString(-280916254) + person.PhoneWork + Environment.NewLine;
        }
        // Both addresses share one line, joined by a resolved separator, and the line is skipped
        // only when the combined text is blank.
        string email = person.Email;
        if (!string.IsNullOrWhiteSpace(person.Email2))
        {
            email = email + StringResolver.GetString(-280806829) + person.Email2;
        }
        if (!string.IsNullOrWhiteSpace(email))
        {
            details = details + viewModel.CongregationLanguageUI.Email + StringResolver.GetString(-280916254) + email + Environment.NewLine;
        }
        // Every appended line ends in a newline, and trimming removes the one after the last line.
        // A person with only a mobile number yields two lines, name then mobile, with no trailing
        // break.
        return details.TrimEnd('\r', '\n');
    }

    private string FormatEmergencyContactName(EmergencyContact contact)
    {
        // A nonzero ID links the contact to a congregation person. If no person in PersonsListHere
        // matches that ID, the method falls through and returns an empty string rather than the
        // stored name.
        if (contact.CongregationPersonID != 0)
        {
            Person person = viewModel.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(contact.CongregationPersonID));
            if (person != null)
            {
                return person.FullNameReverseComma + StringResolver.GetString(-280916585) + contact.Relationship + StringResolver.GetString(-280914433);
            }
        }
        else
        {
            return contact.Name + StringResolver.GetString(-280916585) + contact.Relationship + StringResolver.GetString(-280914433);
        }
        return string.Empty;
    }

    private string FormatEmergencyContactDetails(EmergencyContact contact)
    {
        string details = string.Empty;
        if (contact.CongregationPersonID != 0)
        {
            Person person = viewModel.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(contact.CongregationPersonID));
            if (person != null)
            {
                string address = viewModel.GetPersonAddress(person);
                if (address != string.Empty)
                {
                    // The address's own line breaks are replaced by a resolved string, so the
                    // whole address fits on one line of the block.
                    details = details + address.Replace(Environment.NewLine, StringResolver.GetString(-280913476)) + Environment.NewLine;
                }
                if (person.PhoneHome != string.Empty)
                {
                    details = details + viewModel.CongregationLanguageUI.Home + StringResolver.GetString(-280916254) + person.PhoneHome + Environment.NewLine;
                }
                if (person.PhoneMobile != string.Empty)
                {
                    details = details + viewModel.CongregationLanguageUI.Mobile + StringResolver.GetString(-280916254) + person.PhoneMobile + Environment.NewLine;
                }
                if (person.PhoneWork != string.Empty)
                {
                    details = details + viewModel.CongregationLanguageUI.Work + StringResolver.GetString(-280916254) + person.PhoneWork + Environment.NewLine;
                }
                string email = person.Email;
                if (!string.IsNullOrWhiteSpace(person.Email2))
                {
                    email = email + StringResolver.GetString(-280806829) + person.Email2;
                }
                if (!string.IsNullOrWhiteSpace(email))
                {
                    details = details + viewModel.CongregationLanguageUI.Email + StringResolver.GetString(-280916254) + email + Environment.NewLine;
                }
                // Notes are appended last and without a newline, so any line breaks they hold stay
                // as written.
                if (contact.Notes != string.Empty)
                {
                    details += contact.Notes;
                }
            }
        }
        else
        {
            // An unlinked contact has a single stored phone, and it is shown under the Home label.
            // This branch has no work phone line.
            if (contact.Phone != string.Empty)
            {
                details = details + viewModel.CongregationLanguageUI.Home + StringResolver.GetString(-280916254) + contact.Phone + Environment.NewLine;
            }
            if (contact.Mobile != string.Empty)
            {
                details = details + viewModel.CongregationLanguageUI.Mobile + StringResolver.GetString(-280916254) + contact.Mobile + Environment.NewLine;
            }
            if (contact.Email != string.Empty)
            {
                details = details + viewModel.CongregationLanguageUI.Email + StringResolver.GetString(-280916254) + contact.Email + Environment.NewLine;
            }
            if (contact.Notes != string.Empty)
            {
                details += contact.Notes;
            }
        }
        // A linked ID with no matching person leaves the text empty, so the method returns an
        // empty string.
        return details.TrimEnd('\r', '\n');
    }
}
