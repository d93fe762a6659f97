/*
 * Builds congregation exports from the data held by a CongregationDataViewModel.
 * DutyDocumentExporter loads a Word template with Spire.Doc, replaces its text placeholders with
 * localized captions, and fills two tables with each qualifying person's duties in a date range.
 * It then saves the result as DOCX, PDF, HTML or a PNG of the first page. While it runs it writes
 * the shared WaitingProgressPercent. PublicWitnessingExporter flattens locations and shifts into
 * two lists that serialize under short JSON names. ScheduleSelection only stores a number and a
 * date.
 */
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using MicroMvvm;
using NWS_Desktop.Helpers;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using NWS_Desktop.UI_Objects;

public sealed class DutyDocumentExporter
{
    /// <summary>
    /// Supplies persons, duties, localized strings and settings, and receives progress updates
    /// during an export.
    /// </summary>
    private readonly CongregationDataViewModel CominHesCoreLogic;

    public DutyDocumentExporter(CongregationDataViewModel HesCoreLogic)
    {
        CominHesCoreLogic = HesCoreLogic;
    }

    /// <summary>
    /// Returns true once the file is saved. Any exception thrown while loading, filling or saving
    /// is passed to HelperMethods.ReportException and gives false. Gend sets the format of each
    /// person label, and FromDate and ToDate bound the duties that are listed.
    /// </summary>
    public bool ExportDutySchedule(SelectableItem2 FromDate, SelectableItem2 ToDate, NameFormat Gend, string HistoryDocumentPath, string FinalDocumentPath, ExportFormat SaveOption)
    {
        // Each of these markers must appear verbatim in the template, because the calls below swap
        // every occurrence for a localized caption.
        const string PlaceholderBrothers = "#BROTHERS#";
        const string PlaceholderSisters = "#SISTERS#";
        const string PlaceholderUsers = "#USERS#";

        const string PlaceholderCongregationNames = "#CongregationNames#";

        const string PlaceholderFromToMonth = "#FromToMonth#";

        const string PlaceholderDutyCount = "#DutyCount#";

        const string PlaceholderDescription = "#Description#";
        const string PlaceholderResponsible = "#Responsible#";
        const string PlaceholderCount = "#Count#";

        const string PlaceholderPrinted = "#Printed#";

        bool ReturnValue;

        try
        {
            // True when any of the eight UseForDuty flags is set. This is the only test besides
            // gender that decides who gets a row in either table.
            bool IsBrother(Person person) => person.UseForDuty1 || person.UseForDuty2 || person.UseForDuty3 || person.UseForDuty4 || person.UseForDuty5 || person.UseForDuty6 || person.UseForDuty7 || person.UseForDuty8;
            CominHesCoreLogic.WaitingProgressPercent = 0d;
            // The progress step is 100 divided by the number of persons with CLMStudent set, so
            // four such persons give 25 per row written.
            double PercentPerEachEntry = 100d / (from Person in CominHesCoreLogic.PersonsListHere where Person.CLMStudent select Person).Count();

            string FromToMonthU = HelperMethods.GetMonthRangeString(FromDate, ToDate, CominHesCoreLogic.CongregationLanguageCultureInfo);

            Document DocumentHere = new Document();
            DocumentHere.LoadFromFile(HistoryDocumentPath);

            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderDutyCount, CominHesCoreLogic.CongregationLanguageUI.DutiesUsageHistory);
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderCongregationNames, CominHesCoreLogic.Congregation.Name);
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderFromToMonth, FromToMonthU);

            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderBrothers, CominHesCoreLogic.CongregationLanguageUI.Brothers);
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderSisters, CominHesCoreLogic.CongregationLanguageUI.Sisters);
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderUsers, CominHesCoreLogic.CongregationLanguageUI.Name);
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderDescription, CominHesCoreLogic.CongregationLanguageUI.Duties);
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderResponsible, CominHesCoreLogic.CongregationLanguageUI.Date);
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderCount, CominHesCoreLogic.CongregationLanguageUI.Count);

            // The printed line joins the localized label, a string from StringResolver and the
            // current time in the settings' DateFormat.
            HelperMethods.ReplaceDocumentText(DocumentHere, PlaceholderPrinted, $"{CominHesCoreLogic.CongregationLanguageUI.Printed}{StringResolver.GetString(-280913476)}{DateTime.Now.ToString(CominHesCoreLogic.Settings.DateFormat)}");

            // Tables is zero-based, so this fills the section's second table, and the first table
            // only gets its placeholders replaced.
            Table table = DocumentHere.Sections[0].Tables[1] as Table;
            // Max is the index of the row being written. Row 0 is left as the header row, whose
            // captions were replaced above.
            int Max = 1;

            List<Person> Persons = (from Person in CominHesCoreLogic.PersonsListHere where Person.Gender == Gender.Male && IsBrother(Person) select Person).ToList();

            for (int i = 0; i < (from Person in Persons select Person).Count(); i++)
            {
                CominHesCoreLogic.WaitingProgressPercent += PercentPerEachEntry;
                // The first person fills the template's existing data row and its existing
                // paragraph. Every later person appends a row first, which only lands at index Max
                // if the template table held just the header and one data row.
                if (Max == 1)
                {
                    table.Rows[Max].Cells[0].Paragraphs[0].Text = CominHesCoreLogic.GetPersonLabel(Persons[i].ID, Gend, false);
                }
                else
                {
                    table.AddRow();
                    table.Rows[Max].Cells[0].AddParagraph().Text = CominHesCoreLogic.GetPersonLabel(Persons[i].ID, Gend, false);
                }

                string UsageDates;
                string UsageDatesHistory;
                UsageDates = UsageDatesHistory = string.Empty;

                // Keeps platform duties assigned to this person whose date falls from FromDate up
                // to, but not including, one month after ToDate. A ToDate on the first of a month
                // therefore keeps that whole month. The results are sorted by date.
                List<Duty> TempUsage = (from Duty in CominHesCoreLogic.DutiesList where Duty.AssignTo == AssignToTypes.Person && Persons[i].MatchesPersonIDOrID(Duty.UserID) && HelperMethods.IsPlatformDuty(Duty.Type) && Duty.Date.Date >= FromDate.Date.Date && Duty.Date.Date < ToDate.Date.AddMonths(1).Date orderby Duty.Date select Duty).ToList();

                // Builds the name column and the date column in step, so line n of one belongs to
                // line n of the other. Entries are joined by newlines with none after the last, so
                // three duties give two line breaks in each cell.
                foreach (Duty Duty in TempUsage)
                {
                    if (Duty == TempUsage.Last())
                    {
                        UsageDates += CominHesCoreLogic.GetDutyName(Duty.Type);
                        UsageDatesHistory += Duty.Date.ToString(CominHesCoreLogic.Settings.DateFormat);
                    }
                    else
                    {
                        UsageDates += $"{CominHesCoreLogic.GetDutyName(Duty.Type)}{Environment.NewLine}";
                        UsageDatesHistory += $"{Duty.Date.ToString(CominHesCoreLogic.Settings.DateFormat)}{Environment.NewLine}";
                    }
                }

                if (Max == 1)
                {
                    table.Rows[Max].Cells[1].Paragraphs[0].Text = UsageDates;
                    table.Rows[Max].Cells[2].Paragraphs[0].Text = UsageDatesHistory;
                }
                else
                {
                    table.Rows[Max].Cells[1].AddParagraph().Text = UsageDates;
                    table.Rows[Max].Cells[2].AddParagraph().Text = UsageDatesHistory;
                }

                if (Max == 1)
                {
                    // The count is the number of matched duties. A person with none gets "0" and
                    // empty name and date cells.
                    table.Rows[Max].Cells[3].Paragraphs[0].Text = (TempUsage).Count().ToString();
                }
                else
                {
                    table.Rows[Max].Cells[3].AddParagraph().Text = (TempUsage).Count().ToString();
                }

                Max++;
            }

            // The second table is filled the same way, but for female persons who pass the same
            // duty-flag test.
            table = DocumentHere.Sections[0].Tables[2] as Table;
            Max = 1;
            Persons = (from Person in CominHesCoreLogic.PersonsListHere where Person.Gender == Gender.Female && IsBrother(Person) select Person).ToList();
            for (int i = 0; i < (from Person in Persons select Person).Count(); i++)
            {
                CominHesCoreLogic.WaitingProgressPercent += PercentPerEachEntry;
                if (Max == 1)
                {
                    table.Rows[Max].Cells[0].Paragraphs[0].Text = CominHesCoreLogic.GetPersonLabel(Persons[i].ID, Gend, false);
                }
                else
                {
                    table.AddRow();
                    table.Rows[Max].Cells[0].AddParagraph().Text = CominHesCoreLogic.GetPersonLabel(Persons[i].ID, Gend, false);
                }

                string UsageDates, UsageDatesHistory;
                UsageDates = UsageDatesHistory = string.Empty;

                List<Duty> TempUsage = (from Duty in CominHesCoreLogic.DutiesList where Duty.AssignTo == AssignToTypes.Person && Persons[i].MatchesPersonIDOrID(Duty.UserID) && HelperMethods.IsPlatformDuty(Duty.Type) && Duty.Date.Date >= FromDate.Date.Date && Duty.Date.Date < ToDate.Date.AddMonths(1).Date orderby Duty.Date select Duty).ToList();

                foreach (Duty Duty in TempUsage)
                {
                    if (Duty == TempUsage.Last())
                    {
                        UsageDates += CominHesCoreLogic.GetDutyName(Duty.Type);
                        UsageDatesHistory += Duty.Date.ToString(CominHesCoreLogic.Settings.DateFormat);
                    }
                    else
                    {
                        UsageDates += $"{CominHesCoreLogic.GetDutyName(Duty.Type)}{Environment.NewLine}";
                        UsageDatesHistory += $"{Duty.Date.ToString(CominHesCoreLogic.Settings.DateFormat)}{Environment.NewLine}";
                    }
                }

                if (Max == 1)
                {
                    table.Rows[Max].Cells[1].Paragraphs[0].Text = UsageDates;
                    table.Rows[Max].Cells[2].Paragraphs[0].Text = UsageDatesHistory;
                }
                else
                {
                    table.Rows[Max].Cells[1].AddParagraph().Text = UsageDates;
                    table.Rows[Max].Cells[2].AddParagraph().Text = UsageDatesHistory;
                }

                if (Max == 1)
                {
                    table.Rows[Max].Cells[3].Paragraphs[0].Text = (TempUsage).Count().ToString();
                }
                else
                {
                    table.Rows[Max].Cells[3].AddParagraph().Text = (TempUsage).Count().ToString();
                }

                Max++;
            }

            // By now Persons holds only the female list, so the third table is dropped when no
            // woman qualified. The first table stays even when no man qualified, and then keeps
            // its unfilled template row.
            if (Persons.Count == 0) { DocumentHere.Sections[0].Tables.RemoveAt(2); }

            // Png renders only page 0 as a bitmap and writes it as PNG, so later pages are not
            // exported in that format.
            if (SaveOption == ExportFormat.Docx) { DocumentHere.SaveToFile(FinalDocumentPath, FileFormat.Docx); }
            else if (SaveOption == ExportFormat.Pdf) { DocumentHere.SaveToFile(FinalDocumentPath, FileFormat.PDF); }
            else if (SaveOption == ExportFormat.Html) { DocumentHere.SaveToFile(FinalDocumentPath, FileFormat.Html); }
            else if (SaveOption == ExportFormat.Png)
            {
                Image imagepic = DocumentHere.SaveToImages(0, ImageType.Bitmap);
                imagepic.Save(FinalDocumentPath, ImageFormat.Png);
            }

            // Close is reached only when saving succeeded. The catch path leaves the document
            // open.
            DocumentHere.Close();
            ReturnValue = true;
        }
        catch (Exception Exception)
        {
            HelperMethods.ReportException(Exception, CominHesCoreLogic.ProgramUI);
            ReturnValue = false;
        }

        return ReturnValue;
    }
}

public sealed class PublicWitnessingExporter
{
    /// <summary>
    /// The short property names pWL and pWS are the keys in the serialized JSON.
    /// </summary>
    [JsonProperty(PropertyName = "pWL")]
    public List<SyncRecord2> PublicWitnessingLocations { get; set; }

    [JsonProperty(PropertyName = "pWS")]
    public List<WitnessingSlot> PublicWitnessingShifts { get; set; }

    /// <summary>
    /// Rebuilds both lists from the view model. When Restrict is set, shifts carry no raw times and
    /// the lists stay empty if the app does not show public witnessing.
    /// </summary>
    public void BuildPublicWitnessingData(CongregationDataViewModel HesCoreLogic, bool Restrict)
    {
        // The lists are reset before the early return, so callers always get empty lists rather
        // than null or stale data.
        PublicWitnessingLocations = new List<SyncRecord2>();
        PublicWitnessingShifts = new List<WitnessingSlot>();

        if (Restrict && !HesCoreLogic.CongregationApp.AppShowPublicWitnessing)
        {
            return;
        }

        // Locations with no shifts are skipped. The rest are ordered by the same display text used
        // for their names.
        foreach (PublicWitnessingLocation PublicWitnessingLocation in HesCoreLogic.PublicWitnessingLocationsList.Where(a => a.PublicWitnessingShifts.Count > 0).OrderBy(a => HesCoreLogic.GetLocationDisplayText(a.LocationID, false)))
        {
            string LocationName = HesCoreLogic.GetLocationDisplayText(PublicWitnessingLocation.LocationID, false);
            if (!string.IsNullOrWhiteSpace(PublicWitnessingLocation.CartNumber))
            {
                // A location shown as "Park" with CartNumber 2 becomes "Park (Cart #2)".
                LocationName += " (Cart #" + PublicWitnessingLocation.CartNumber + ")";
            }

            List<string> DisabledDates = new List<string>();
            foreach (DateTime DateTime in PublicWitnessingLocation.DisabledDates)
            {
                // Invariant yyyy-MM-dd keeps the dates independent of the user's culture.
                DisabledDates.Add(DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }

            string Address = string.Empty;
            string Link = string.Empty;
            // Address and link stay empty when no field service location has a matching ID.
            FieldServiceLocation FieldServiceLocation = HesCoreLogic.FieldServiceLocationsList.FirstOrDefault(a => a.ID == PublicWitnessingLocation.LocationID);
            if (FieldServiceLocation != null)
            {
                Address = FieldServiceLocation.Address;
                Link = HelperMethods.CreateLink(FieldServiceLocation.Link);
            }

            // SyncRecord2's general fields are reused: Summary holds AvailableFrom, Description
            // holds AvailableTo, Location holds the link and Items holds the disabled dates.
            PublicWitnessingLocations.Add(new SyncRecord2
            {
                ID = PublicWitnessingLocation.ID,
                Name = LocationName,
                Address = Address,
                Location = Link,
                Summary = PublicWitnessingLocation.AvailableFrom.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Description = PublicWitnessingLocation.AvailableTo.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Notes = PublicWitnessingLocation.Notes,
                Items = DisabledDates
            });

            // Only shifts with both times set and MaxPersons above zero are kept, sorted by start
            // time of day. This filter is what makes the .Value calls below safe.
            foreach (WitnessingSlot PublicWitnessingShift in PublicWitnessingLocation.PublicWitnessingShifts.Where(a => a.StartTime != null && a.EndTime != null && a.MaxPersons > 0).OrderBy(a => a.StartTimeTimeOfDay))
            {
                int Day = PublicWitnessingShift.DayOfWeek;
                // Day 0 is remapped to 7, so exported days run from 1 to 7 and the former 0 sorts
                // last. Only the copy changes, and the source shift keeps 0.
                if (PublicWitnessingShift.DayOfWeek == 0)
                { Day = 7; }

                PublicWitnessingShifts.Add(new WitnessingSlot
                {
                    ID = PublicWitnessingShift.ID,
                    DayOfWeek = Day,
                    StartTime = Restrict ? null : PublicWitnessingShift.StartTime,
                    EndTime = Restrict ? null : PublicWitnessingShift.EndTime,
                    StartTimeString = PublicWitnessingShift.StartTime.Value.ToString("HH':'mm", CultureInfo.InvariantCulture),
                    StartTimeStringLocalDisplay = $"{PublicWitnessingShift.StartTime.Value.ToString(HesCoreLogic.Settings.TimeFormat)}",
                    EndTimeStringLocalDisplay = $"{PublicWitnessingShift.EndTime.Value.ToString(HesCoreLogic.Settings.TimeFormat)}",
                    KeyPersons = PublicWitnessingShift.KeyPersons,
                    MaxPersons = PublicWitnessingShift.MaxPersons,
                    PublicWitnessingLocationID = PublicWitnessingLocation.ID
                });
            }
        }
    }
}

/// <summary>
/// Holds a selected number and date through explicit getters and setters. Until they are set, they
/// read as 0 and default(DateTime).
/// </summary>
public sealed class ScheduleSelection
{
    private int selectedNumber;
    private DateTime selectedDate;

    public int GetSelectedNumber()
    {
        return selectedNumber;
    }

    public void SetSelectedNumber(int value)
    {
        selectedNumber = value;
    }

    public DateTime GetSelectedDate()
    {
        return selectedDate;
    }

    public void SetSelectedDate(DateTime value)
    {
        selectedDate = value;
    }
}
