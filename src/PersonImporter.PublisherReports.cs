/*
 * Reads rows from a CSV file and turns each into a publisher report for a matching person, saving
 * those that pass the access check and building a text log of the outcome. Each row is matched by
 * its First and Last columns, dated from its Date column or else Month, and filled from optional
 * columns. Rows with no matching person or no usable date are only logged. An exception ends the
 * loop and is appended to the same log, which is returned instead of thrown.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.IO;
using System.Linq;

internal sealed partial class PersonImporter
{
    #region PublisherReports

    /// <summary>
    /// Returns the newline-separated log, which stays empty when the file has no rows and no error
    /// occurs.
    /// </summary>
    private static string BuildReportsFromCsv(CongregationDataViewModel nwsData
                                              , string fileName
                                              , string dateFormat)
    {
        string status = string.Empty;

        try
        {
            // Records are dynamic, so columns are looked up at run time; each read is guarded by
            // HasProperty so that a missing column leaves the default value in place.
            var records = HelperMethods.GetCSVRecords(fileName, false, false);

            foreach (dynamic record in records)
            {
                string firstName = string.Empty;
                string lastName = string.Empty;

                if (HelperMethods.HasProperty(record, "First"))
                {
                    firstName = record.First;
                }

                if (HelperMethods.HasProperty(record, "Last"))
                {
                    lastName = record.Last;
                }

                // Missing name columns pass empty strings to NameMatch, and the first matching
                // person in the list wins.
                Person p = nwsData.PersonsList.FirstOrDefault(x => x.NameMatch(firstName, lastName));

                if (p != null)
                {
                    // The default DateTime is the "no date" marker tested below, so a row with
                    // neither Date nor Month, or one whose parsed value is that default, is logged
                    // as not imported.
                    DateTime d = new DateTime();
                    string valString = string.Empty;
                    if (HelperMethods.HasProperty(record, "Date"))
                    {
                        valString = record.Date;
                        d = HelperMethods.GetDateFromString(valString, dateFormat).Item1;
                    }
                    else if (HelperMethods.HasProperty(record, "Month"))
                    {
                        valString = record.Month;
                        d = HelperMethods.GetDateFromString(valString, dateFormat).Item1;
                    }

                    if (d != new DateTime())
                    {
                        var rptRecord = new PublisherReport()
                        {
                            PersonID = p.ID,
                            Date = d
                        };

                        if (HelperMethods.HasProperty(record, "ShareInMinistry"))
                        {
                            // Only the first character is checked after upper-casing, so "yes" or
                            // "y" sets true and any other text leaves the flag false.
                            if (((string)record.ShareInMinistry.ToUpper()).FirstOrDefault() == 'Y')
                            {
                                rptRecord.SharedInMinistry = true;
                            }
                        }

                        if (HelperMethods.HasProperty(record, "Hours"))
                        {
                            float f;
                            // A failed parse leaves f at 0, so blank, non-numeric, zero or
                            // negative hours all leave Hours unset; for example, "2.5" gives 2.5
                            // and "-1" gives nothing.
                            float.TryParse(record.Hours, out f);
                            if (f > 0f)
                            {
                                rptRecord.Hours = f;
                            }
                        }

                        if (HelperMethods.HasProperty(record, "BibleStudies"))
                        {
                            int i;
                            int.TryParse(record.BibleStudies, out i);
                            if (i > 0)
                            {
                                rptRecord.BibleStudies = i;
                            }
                        }

                        if (HelperMethods.HasProperty(record, "Credit"))
                        {
                            int i;
                            int.TryParse(record.Credit, out i);
                            if (i > 0)
                            {
                                rptRecord.Credit = i;
                            }
                        }

                        if (HelperMethods.HasProperty(record, "Remarks"))
                        {
                            rptRecord.Remarks = record.Remarks;
                        }

                        if (HelperMethods.HasProperty(record, "AP"))
                        {
                            // The comparison is case-sensitive and exact, so "true" or "yes" leave
                            // AP false.
                            if ((record.AP == "TRUE")
                                || (record.AP == "Y"))
                            {
                                rptRecord.AP = true;
                            }
                        }

                        // Reports that fail this check are skipped without a log line.
                        if (AccessRules.CanAccessPublisherReport(nwsData, rptRecord))
                        {
                            nwsData.SavePublisherReport(rptRecord, false);
                            status += "Updated: "
                                      + p.DisplayName
                                      + " - " + d.ToString(nwsData.Settings.ShortDateFormat)
                                      + Environment.NewLine;
                        }
                    }
                    else
                    {
                        status += "Couldn't import the report for " + valString
                                  + Environment.NewLine;
                    }
                }
                else
                {
                    status += "Couldn't find " + firstName + " " + lastName
                              + Environment.NewLine;
                }
            }
        }
        catch (IOException)
        {
            status += Environment.NewLine
                     + "The file could not be imported because it was in use."
                     + Environment.NewLine
                     + "Please close the file if it is open and try again."
                     + Environment.NewLine;
        }
        catch (Exception e)
        {
            status += Environment.NewLine
                     + "The following error occurred while the file was being imported: "
                     + Environment.NewLine + e.ToString()
                     + Environment.NewLine;
        }
        return status;
    }

    #endregion PublisherReports
}
