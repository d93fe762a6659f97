using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal sealed class EmergencyContactFormatter
{
    private readonly CongregationDataViewModel _viewModel;

    public EmergencyContactFormatter(CongregationDataViewModel viewModel)
    {
        _viewModel = viewModel;
    }

    private string FormatNameEntry(EmergencyContact ec, NameFormat nameFormat)
    {
        if (ec.CongregationPersonID != 0)
        {
            // MatchesPersonIDOrID is used because the stored value may be either identifier; the
            // first match wins.
            var p = _viewModel.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(ec.CongregationPersonID));
            if (p != null)
            {
                var name = _viewModel.GetPersonLabel(p.ID, nameFormat, false);
                return name + StringResolver.GetString(-280916585) + ec.Relationship + StringResolver.GetString(-280914433);
            }
        }
        else // This else (meaning a 'name' needs to be used instead of the 'person ID') is added as a fail safe for times when a CPE entered a name instead of selecting from the "Choose from Persons in [Colloquial Congregation]" text box.
        {
            // This branch is reached only when no person is linked (ID is zero); a zero ID never
            // triggers a lookup, so Name and Relationship must be filled in for the entry to show.
            return ec.Name + StringResolver.GetString(-280916585) + ec.Relationship + StringResolver.GetString(-280914433);
        }

        // Reached when the linked person ID is no longer in PersonsListHere, so a removed person
        // yields an empty name rather than the stored Name.
        return string.Empty;
    }

    private string FormatContactDetails(EmergencyContact ec, bool includeAddress)
    {
        var theEntryAdditional = string.Empty;
        // Details come from the person record when linked; the contact's own Mobile, Phone and
        // Email are then ignored even if filled in.
        if (ec.CongregationPersonID != 0)
        {
            var p = _viewModel.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(ec.CongregationPersonID));

            if (p != null)
            {
                var address = _viewModel.GetPersonAddress(p);
                if (includeAddress && !string.IsNullOrWhiteSpace(address))
                {
                    // Line breaks are flattened so a multi-line address stays on one line of the
                    // list.
                    theEntryAdditional += address.Replace(StringResolver.GetString(-280985159), StringResolver.GetString(-280913476)).Replace('\r', ' ').Replace('\n', ' ') + StringResolver.GetString(-280916088);
                }
                if (!string.IsNullOrWhiteSpace(p.PhoneMobile))
                {
                    theEntryAdditional += p.PhoneMobile + StringResolver.GetString(-280913476) + _viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + StringResolver.GetString(-280913476);
                }
                if (!string.IsNullOrWhiteSpace(p.PhoneHome))
                {
                    theEntryAdditional += p.PhoneHome + StringResolver.GetString(-280913476) + _viewModel.CongregationLanguageUI.HomePhoneAbbreviation + StringResolver.GetString(-280913476);
                }
                if (!string.IsNullOrWhiteSpace(p.PhoneWork))
                {
                    theEntryAdditional += p.PhoneWork + StringResolver.GetString(-280913476) + _viewModel.CongregationLanguageUI.WorkPhoneAbbreviation + StringResolver.GetString(-280913476);
                }
                if (!string.IsNullOrWhiteSpace(p.Email))
                {
                    theEntryAdditional += p.Email + StringResolver.GetString(-280913476);
                }
            }
        }
        else
        {
            // Unlike the linked-person branch, the abbreviation comes before the number here, and
            // there is no work phone or address for an unlinked contact.
            if (!string.IsNullOrWhiteSpace(ec.Mobile)) { theEntryAdditional += _viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + ec.Mobile + StringResolver.GetString(-280913476); }
            if (!string.IsNullOrWhiteSpace(ec.Phone)) { theEntryAdditional += _viewModel.CongregationLanguageUI.HomePhoneAbbreviation + ec.Phone + StringResolver.GetString(-280913476); }
            if (!string.IsNullOrWhiteSpace(ec.Email)) { theEntryAdditional += ec.Email + StringResolver.GetString(-280913476); }
        }

        return theEntryAdditional;
    }

    /// <summary>
    /// True when p is the person recorded as the congregation's COBEPersonID.
    /// </summary>
    private bool IsCobePerson(Person p)
    {
        return p.MatchesPersonIDOrID(_viewModel.Congregation.COBEPersonID);
    }
}
