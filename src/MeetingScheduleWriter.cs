/*
 * Builds a field service meeting schedule with Spire.Doc and saves it as Word, PDF, XPS or PNG.
 * ExportSchedule works out the Monday of each week to print and adds one template copy per week.
 * It fills the placeholders and day headers, then hands each day's meetings to
 * FieldServiceMeetingSummary. That method picks the column and the morning or afternoon row, and
 * FormatFieldServiceMeetingSummary writes the details. overseerIds is reset for each export,
 * filled while meetings are formatted and returned with a success flag.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Linq;

// This class handles all the Field Service Meeting Summary creation code
internal sealed class MeetingScheduleWriter
{
    private readonly CongregationDataViewModel driver;
    private Document document;
    /// <summary>
    /// Holds the person IDs of printed conductors and custom assignees. An ID is added once per
    /// meeting it appears in, so repeats are kept.
    /// </summary>
    private List<int> overseerIds;

    public MeetingScheduleWriter(CongregationDataViewModel driverInput)
    {
        driver = driverInput;
    }

    public (bool, List<int>) ExportWeeklySchedule(List<ServiceWeek> weeks, bool showTerritory, bool showAddress, bool showDone, bool noGroups, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat format)
    {
        return ExportSchedule(null, weeks, showTerritory, showAddress, showDone, noGroups, nameFormat, templatePath, outputPath, format);
    }

    /// <summary>
    /// One copy of the template per week (every week touching the month when a month is given).
    /// The first table of each copy has the days Monday to Sunday as columns, the headers in row 0
    /// and the morning and afternoon meetings in rows 1 and 2. Returns the conductors and custom
    /// assignees printed.
    /// </summary>
    public (bool, List<int>) ExportSchedule(SelectableItem2 month, List<ServiceWeek> weeks, bool showTerritory, bool showAddress, bool showDone, bool noGroups, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat format)
    {
        overseerIds = new List<int>();
        try
        {
            List<DateTime> weekStarts = new List<DateTime>();
            if (month != null)
            {
                // ((int)DayOfWeek + 6) % 7 counts days back to Monday, so Sunday (0) gives 6 and
                // Wednesday gives 2. Take a 31-day month whose 1st is a Wednesday: the Mondays
                // fall 2 days before the 1st and on days 6, 13, 20 and 27. Day 34 is not before
                // the 1st of the next month, so that month prints five weeks.
                for (DateTime day = month.Date.AddDays(-(((int)month.Date.DayOfWeek + 6) % 7)); day < month.Date.AddMonths(1); day = day.AddDays(7))
                {
                    weekStarts.Add(day.Date);
                }
            }
            else
            {
                // Weeks are neither sorted nor de-duplicated, so two entries in one calendar week
                // print that week twice.
                weekStarts = weeks.Select(w => w.Date.Date.AddDays(-(((int)w.Date.DayOfWeek + 6) % 7))).ToList();
            }

            var culture = driver.CongregationLanguageCultureInfo;
            document = new Document();
            for (int section = 0; section < weekStarts.Count; section++)
            {
                // The first pass loads the template and later passes append it. Sections[section]
                // reaches this week's copy as long as each insert adds exactly one section.
                if (section == 0) document.LoadFromFile(templatePath);
                else document.InsertTextFromFile(templatePath, FileFormat.Docx);
                // Placeholders are replaced across the whole document after every insert. Earlier
                // copies no longer contain them, so the text lands in the copy just added.
                NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", driver.CongregationLanguageUI.FieldServiceSchedule);
                NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", driver.Congregation.Name);
                NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<WEEK>", weekStarts[section].ToString(driver.Settings.ShortDateFormat, culture) + " - " + weekStarts[section].AddDays(6).ToString(driver.Settings.ShortDateFormat, culture));
                // No culture is passed here, so the current thread culture formats the printed
                // date.
                NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", driver.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(driver.Settings.ShortDateFormat));
                Table table = document.Sections[section].Tables[0] as Table;
                for (int day = 0; day < 7; day++)
                {
                    DateTime date = weekStarts[section].AddDays(day);
                    table.Rows[0].Cells[day].Paragraphs[0].Text = culture.DateTimeFormat.GetDayName(date.DayOfWeek) + " " + date.ToString(driver.Settings.ShortDateFormat, culture);
                    // Meetings are matched on calendar date only. With offerDuplex true the column
                    // follows the weekday, which matches the header because day 0 is Monday.
                    FieldServiceMeetingSummary(table, driver.FieldServiceMeetingsList.Where(m => m.DateAndTime.Date == date).ToList(), showAddress, showTerritory, showDone, noGroups, true, nameFormat);
                }
            }

            // A format value other than these four saves nothing and still returns true. Image
            // output renders page 0 only.
            if (format == ExportFormat.Word) document.SaveToFile(outputPath, FileFormat.Docx);
            else if (format == ExportFormat.PDF) document.SaveToFile(outputPath, FileFormat.PDF);
            else if (format == ExportFormat.XPS) document.SaveToFile(outputPath, FileFormat.XPS);
            else if (format == ExportFormat.Image) document.SaveToImages(0, ImageType.Bitmap).Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            document.Close();
            return (true, overseerIds);
        }
        catch (Exception ex)
        {
            // The IDs collected before the failure are still returned, alongside false.
            NWS_Desktop.Helpers.HelperMethods.ReportException(ex, driver.ProgramUI);
            return (false, overseerIds);
        }
    }

    /// <summary>
    /// Writes one day's meetings into its column; the column comes from the first meeting alone, so
    /// mtgList should hold a single day. An empty list leaves the cells as the template has them.
    /// </summary>
    private void FieldServiceMeetingSummary(Table table, List<FieldServiceMeeting> mtgList, bool showAddress, bool showTerritory, bool showDone, bool noGroups, 
        bool offerDuplex, NameFormat nameFormat)
    {
        int col = 0;

        if (mtgList.Count == 0) return;

        // Gets the correct column in the Summary where the meeting belongs
        if (mtgList.First().DateAndTime.DayOfWeek == DayOfWeek.Sunday)
        {
            col = 6;  // Weird things go on here for Sundays
        }
        else
        {
            // Monday is 1 in DayOfWeek, so it lands in column 0, Thursday (4) in column 3 and
            // Saturday in column 5. Sunday is 0 and would give -1, so the branch above sends it to
            // column 6.
            col = (int)mtgList.First().DateAndTime.DayOfWeek - 1;
        }

        // Without duplex, Friday, Saturday and Sunday move to columns 0, 1 and 2, while Monday to
        // Thursday keep their column.
        if (offerDuplex == false)
        {
            if (mtgList.First().DateAndTime.DayOfWeek == DayOfWeek.Friday)
            {
                col = 0; // Monday is only used for Duplex
            }
            else if (mtgList.First().DateAndTime.DayOfWeek == DayOfWeek.Saturday)
            {
                col = 1; // Tuesday is not used without Duplex
            }
            else if (mtgList.First().DateAndTime.DayOfWeek == DayOfWeek.Sunday)
            {
                col = 2; // Wednesday is not used without Duplex
            }
        }

        // Pass m writes to row m + 1: row 1 takes the morning meetings and row 2 the afternoon
        // ones.
        for (int m = 0; m <= 1; m++) // This is so we can loop twice to get both morning and afternoon data
        {
            string line;
            string line2;
            bool first = true;
            List<FieldServiceMeeting> sList = new List<FieldServiceMeeting>();
            Paragraph paragraph;
            TextRange textRange;

            if (m == 0) // AM
            {
                // 11:59 counts as morning and 12:00 as afternoon; each half is printed in time
                // order.
                sList = mtgList.Where(x => x.DateAndTime.Hour < 12)
                        .OrderBy(x => x.DateAndTime).ToList();
            }
            else // PM
            {
                sList = mtgList.Where(x => x.DateAndTime.Hour >= 12)
                    .OrderBy(x => x.DateAndTime).ToList();
            }

            if (sList.Count > 0)
            {
                for (int i = 0; i < sList.Count; i++)
                {
                    // With noGroups set, any meeting linked to a group is skipped entirely.
                    if (!noGroups || sList[i].FieldServiceGroupIDs == null || sList[i].FieldServiceGroupIDs.Count <= 0)
                    {
                        line = string.Empty;
                        line2 = string.Empty;
                        line = sList[i].DateAndTime.ToString(driver.Settings.TimeFormat);
                        string groupString = string.Empty;

                        // A null FieldServiceGroupIDs list gets past the check above and is
                        // treated as empty here.
                        foreach (int id in sList[i].FieldServiceGroupIDs ?? Enumerable.Empty<int>())
                        {
                            var name = driver.GetFieldServiceGroupName(id);

                            if (!string.IsNullOrEmpty(name))
                            {
                                groupString += name + ", ";
                            }
                        }

                        // With showDone and at least one named group, the detail line is only the
                        // group names plus the group arrangements text.
                        // FormatFieldServiceMeetingSummary is not called, so that meeting adds no
                        // IDs to overseerIds.
                        if (!string.IsNullOrWhiteSpace(groupString) && showDone)
                        {
                            // The two trims turn "A, B, " into "A, B," and then "A, B".
                            line2 = groupString.TrimEnd(new char[] { ' ' }).TrimEnd(new char[] { ',' }) + driver.CongregationLanguageUI.SPACECHAR + driver.CongregationLanguageUI.GroupArrangements;
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(groupString))
                            {
                                // The group names join the time line, e.g. "09:30: A, B: ".
                                line += ": " + groupString.TrimEnd(new char[] { ' ' }).TrimEnd(new char[] { ',' }) + ": ";
                            }
                            line2 = FormatFieldServiceMeetingSummary(sList[i], showAddress, showTerritory, nameFormat);
                        }

                        // The first meeting in a slot overwrites the cell's existing paragraph and
                        // keeps the template's formatting. Later meetings get a new paragraph with
                        // the time in bold.
                        if (first)
                        {
                            first = false;
                            table.Rows[m + 1].Cells[col].Paragraphs[0].Text = line;
                            paragraph = table.Rows[m + 1].Cells[col].AddParagraph();
                            paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            paragraph.Text = line2 + Environment.NewLine;
                        }
                        else
                        {
                            paragraph = table.Rows[m + 1].Cells[col].AddParagraph();
                            textRange = paragraph.AppendText(line);
                            textRange.CharacterFormat.Bold = true;
                            paragraph = table.Rows[m + 1].Cells[col].AddParagraph();
                            paragraph.Text = line2 + Environment.NewLine;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the text in this order: location, address, conductor, custom assignee, territories,
    /// notes. Each part after the location name starts with a line break, so text with no matched
    /// location begins with one. A null meeting gives an empty string.
    /// </summary>
    private string FormatFieldServiceMeetingSummary(FieldServiceMeeting meeting, bool showAddress, bool showTerritory, NameFormat nameFormat)
    {
        string info = string.Empty;

        if (meeting != null)
        {
            FieldServiceLocation loc = driver.FieldServiceLocationsList.FirstOrDefault(a => a.ID == meeting.LocationID);

            if (loc != null)
            {
                info = loc.Name;

                if (showAddress && !string.IsNullOrWhiteSpace(loc.Address))
                {
                    info += Environment.NewLine + loc.Address;
                }
            }

            Person condPerson = driver.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(meeting.ConductorPersonID));

            // For the circuit overseer ID, the lookup result is replaced by a Person built from
            // that ID and the localized circuit overseer text. This means a conductor line is
            // written even when no person matches.
            if (meeting.ConductorPersonID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
            {
                condPerson = new Person()
                {
                    ID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER,
                    FirstName = driver.ProgramUI.CircuitOverseer
                };
            }

            if (condPerson != null)
            {
                info += Environment.NewLine + driver.CongregationLanguageUI.Conductor + ": " + driver.GetPersonLabel(condPerson.ID, nameFormat, false);
                overseerIds.Add(condPerson.ID);
            }

            Person customPerson = driver.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(meeting.CustomAssignmentPersonID));

            if (customPerson != null)
            {
                info += Environment.NewLine + driver.CongregationSchedule.CustomFSAssignmentName + ": " + driver.GetPersonLabel(customPerson.ID, nameFormat, false);
                overseerIds.Add(customPerson.ID);
            }

            string terrStr = string.Empty;

            if (showTerritory)
            {
                // Only IDs above zero are shown. With IDs 1 and 2 set, "12, 15, " is trimmed to
                // "12, 15".
                if (meeting.TerritoryID1 > 0)
                {
                    terrStr = terrStr + driver.GetDbTerritoryDisplayNumberById(meeting.TerritoryID1, null) + ", ";
                }

                if (meeting.TerritoryID2 > 0)
                {
                    terrStr = terrStr + driver.GetDbTerritoryDisplayNumberById(meeting.TerritoryID2, null) + ", ";
                }

                if (meeting.TerritoryID3 > 0)
                {
                    terrStr += driver.GetDbTerritoryDisplayNumberById(meeting.TerritoryID3, null);
                }

                terrStr = terrStr.TrimEnd(new char[] { ' ' }).TrimEnd(new char[] { ',' });
            }

            if (string.IsNullOrWhiteSpace(terrStr) == false)
            {
                info = info + Environment.NewLine + driver.CongregationLanguageUI.Territories + ": " + terrStr;
            }

            if (string.IsNullOrWhiteSpace(meeting.Notes) == false)
            {
                info += Environment.NewLine + meeting.Notes;
            }
        }

        return info;
    }

    /// <summary>
    /// Counts the days in time.Date's month that fall on the given weekday, stepping day by day
    /// from the 1st; firstThursday holds the 1st whatever its weekday. For a 31-day month starting
    /// on a Monday, Monday gives 5 and Thursday gives 4.
    /// </summary>
    private static int NumberOfOccurancesOfDayOfWeekInMonth(SelectableItem2 time, DayOfWeek day)
    {
        int numberOfOccurances = 0;
        DateTime firstThursday = new DateTime(time.Date.Year, time.Date.Month, 1);

        for (int i = 0; i < DateTime.DaysInMonth(time.Date.Year, time.Date.Month); i++)
        {
            if (firstThursday.AddDays(i).DayOfWeek == day)
            {
                numberOfOccurances++;
            }
        }

        return numberOfOccurances;
    }

    /// <summary>
    /// Shows a modal dialog with the file-already-exists message, owned by the main window; it
    /// blocks until closed.
    /// </summary>
    private void ShowWordMessageBox()
    {
        MessageDialog errWin = new MessageDialog(driver.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty)
        {
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = this
        };

        errWin.ShowDialog();
    }
}
