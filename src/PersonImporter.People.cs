/*
 * Turns the CSV text in d into Person records, one for each row that has a first or last name.
 * Optional columns, each checked by HasProperty, fill in gender, group, privilege, status,
 * address, phones, email, dates and the anointed flag. Group names are matched trimmed and
 * case-folded, first against s1's existing groups and then against groups made earlier in this
 * import; an unmatched name becomes a new group. Any exception ends the whole loop and becomes
 * text in the returned message, but people and groups collected before the failure are still
 * returned.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

internal sealed partial class PersonImporter
{
    /// <summary>
    /// Returns the error message (empty when no exception occurs), the new people and only the
    /// newly created groups; neither list is added to s1 here.
    /// </summary>
    private static (string submission, List<Person> People, List<FieldServiceGroup> FieldServiceGroups) ImportPeople(CongregationDataViewModel s1, string d)
    {
        string submission = string.Empty;
        List<Person> p = [];
        List<FieldServiceGroup> g = [];
        Person i;
        FieldServiceGroup temp;
        string E, N;
        List<object> o;
        try
        {
            o = HelperMethods.GetCSVRecords(d, false, false);
            // Each record is dynamic, so column names resolve at run time; reading a column
            // without the HasProperty check would throw when that column is absent.
            foreach (dynamic s in o)
            {
                FieldServiceGroup y;
                DateTime a = default, b = default;
                E = string.Empty;
                N = string.Empty;
                //  First name and last name, without this, there is no person.
                if (HelperMethods.HasProperty(s, "C_FNForName"))
                    E = s.C_FNForName;
                if (HelperMethods.HasProperty(s, "C_LNForName"))
                    N = s.C_LNForName;

                // One name is enough to make a person; a row with both names blank is skipped
                // without any message.
                if (!string.IsNullOrWhiteSpace(E) || !string.IsNullOrWhiteSpace(N))
                {
                    i = new()
                    {
                        ID = s1.GenerateUniquePersonId(),
                        FirstName = E,
                        LastName = N
                    };

                    string gender = HelperMethods.HasProperty(s, "CG") ? s.CG : string.Empty;

                    // Only "m", after trimming and case folding, gives Male, so " M " is Male
                    // while "x", a blank cell or a missing column all give Female.
                    if (gender.Trim().ToLower() == "m")
                        i.Gender = Gender.Male;
                    else
                        i.Gender = Gender.Female;

                    // A blank group cell leaves the person in no group, as a missing column does.
                    if (HelperMethods.HasProperty(s, "CFN") && !string.IsNullOrWhiteSpace((string)s.CFN))
                    {
                        string fieldServiceGroup = s.CFN;

                        // Both sides are trimmed and lowercased, so a cell " North " matches an
                        // existing group named "north".
                        temp = s1.FieldServiceGroupsList.FirstOrDefault(x => x.Name.Trim().ToLower() == fieldServiceGroup.Trim().ToLower());
                        if (temp != null)
                            i.FieldServiceGroupID = temp.ID;
                        else
                        {
                            // Searching g as well keeps a second row with the same new group name
                            // from creating a duplicate group.
                            temp = g.FirstOrDefault(x => x.Name.Trim().ToLower() == fieldServiceGroup.Trim().ToLower());
                            if (temp != null)
                                i.FieldServiceGroupID = temp.ID;
                            else
                            {
                                // The stored name is trimmed, and the compare above trims too, so
                                // later rows with padded spellings still find it.
                                temp = new()
                                {
                                    ID = s1.NextFreeGroupId(),
                                    Name = fieldServiceGroup.Trim()
                                };
                                y = temp;
                                g.Add(y);
                                i.FieldServiceGroupID = y.ID;
                            }
                        }
                    }

                    if (HelperMethods.HasProperty(s, "CP"))
                    {
                        string privilege = s.CP;

                        // Privilege codes match exactly and are case-sensitive, so "E" or " e"
                        // leaves the privilege unchanged.
                        if (privilege == "e")
                            i.Privilege = Privilege.E;
                        else if (privilege == "ms")
                            i.Privilege = Privilege.MS;
                        else if (privilege == "pub")
                            i.Privilege = Privilege.PUB;
                        else if (privilege == "ubp")
                            i.Privilege = Privilege.UBP;
                        else if (privilege == "no")
                            i.Privilege = Privilege.No;
                    }

                    if (HelperMethods.HasProperty(s, "CA"))
                    {
                        string publishers = s.CA;

                        // "inactive" only clears Active and leaves pioneer status alone, while the
                        // pioneer values never touch Active.
                        if (publishers == "inactive")
                            i.Active = false;
                        else if (publishers == "auxiliary")
                            i.PioneerStatus = PioneerStatusTypes.AuxiliaryPioneer;
                        else if (publishers == "regular")
                            i.PioneerStatus = PioneerStatusTypes.RegularPioneer;
                        else if (publishers == "special")
                            i.PioneerStatus = PioneerStatusTypes.SpecialPioneer;
                    }

                    if (HelperMethods.HasProperty(s, "CPA"))
                        i.Address = s.CPA;

                    // City and postal code are appended with ", " even when the street is empty,
                    // so an empty street with city "Oslo" gives ", Oslo".
                    if (HelperMethods.HasProperty(s, "CCity"))
                        i.Address += ", " + s.CCity;

                    if (HelperMethods.HasProperty(s, "CPostalCode"))
                        i.Address += ", " + s.CPostalCode;

                    if (HelperMethods.HasProperty(s, "CHP"))
                        i.PhoneHome = s.CHP;

                    if (HelperMethods.HasProperty(s, "CCP"))
                        i.PhoneMobile = s.CCP;

                    if (HelperMethods.HasProperty(s, "CE"))
                        i.Email = s.CE;

                    if (HelperMethods.HasProperty(s, "CBD"))
                    {
                        // On a failed parse TryParse sets a to DateTime.MinValue, so an unreadable
                        // date leaves DOB untouched; a and b are reset for each row.
                        DateTime.TryParse(s.CBD, CultureInfo.InvariantCulture, DateTimeStyles.None, out a);
                        if (a != DateTime.MinValue)
                            i.DOB = a;
                    }

                    if (HelperMethods.HasProperty(s, "C_DB"))
                    {
                        DateTime.TryParse(s.C_DB, CultureInfo.InvariantCulture, DateTimeStyles.None, out b);
                        if (b != DateTime.MinValue)
                            i.DateOfBaptism = b;
                    }

                    if (HelperMethods.HasProperty(s, "CIA"))
                    {
                        string anointed = s.CIA;
                        // Any non-blank text, even "no", marks the person as anointed.
                        if (string.IsNullOrWhiteSpace(anointed) == false)
                            i.Anointed = true;
                    }

                    p.Add(i);
                }
            }
        }
        catch (System.IO.IOException)
        {
            // An IOException is reported as the file being open in another program.
            submission += Environment.NewLine + "Somehow you have the file you're trying to upload opened in the background." + Environment.NewLine + "\t\t    Please close the file and try again.";
        }
        catch (Exception E0)
        {
            submission += Environment.NewLine + "The following error has occurred while trying to import the records" + Environment.NewLine + E0.ToString();
        }

        return (submission, p, g);
    }
}
