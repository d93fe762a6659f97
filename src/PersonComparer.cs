/*
 * Orders people for a non-generic sort. People with FamilyID 0 come first, then the rest by family
 * name, with family heads ahead within a family. Ties go by date of birth, known dates first, and
 * then by display name. Text comparisons are culture-aware and ignore case.
 */
using NWS_Desktop.Models;
using System.Collections;
using System;

public sealed class PersonComparer : IComparer
{
    private readonly CongregationDataViewModel appState;

    public PersonComparer(CongregationDataViewModel state)
    {
        appState = state;
    }

    public int Compare(object a, object b)
    {
        Person x = a as Person;
        Person y = b as Person;

        // Anything that is not a Person counts as equal to everything.
        if (x is null || y is null)
        {
            return 0;
        }

        // A FamilyID of 0 sorts before any nonzero one; two zeros fall through to the family name
        // comparison.
        if (x.FamilyID == 0 && y.FamilyID != 0)
        {
            return -1;
        }

        if (x.FamilyID != 0 && y.FamilyID == 0)
        {
            return 1;
        }

        var familyNameComparison = String.Compare(appState.GetFamilyName(x.FamilyID), appState.GetFamilyName(y.FamilyID), StringComparison.CurrentCultureIgnoreCase);

        if (familyNameComparison != 0)
        {
            return familyNameComparison;
        }

        // The arguments are swapped so the larger FamilyHead value sorts first.
        var personFamilyHeadComparison = y.FamilyHead.CompareTo(x.FamilyHead);

        if (personFamilyHeadComparison != 0)
        {
            return personFamilyHeadComparison;
        }

        // x has dob but y doesn't, x should be first
        if (x.DOB != null && y.DOB != null)
        {
            // Earlier dates of birth sort first.
            var personAgeComparison = x.DOB.Value.CompareTo(y.DOB.Value);

            if (personAgeComparison != 0)
            {
                return personAgeComparison;
            }
        }
        else if (x.DOB != null)
        {
            return -1;
        }
        else if (y.DOB != null)
        {
            return 1;
        }

        return String.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCultureIgnoreCase);
    }
}
