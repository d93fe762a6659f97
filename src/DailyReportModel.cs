/*
 * Builds an events report from a document template and defines two data holders used around it.
 * EventDocumentExporter loads the template, fills four header placeholders from the view model,
 * and appends one paragraph per congregation event whose start date falls between the two chosen
 * months, sorted by start date. It then saves the result in the requested format. DailyReportModel
 * keeps up to nine sections of text lines with a visibility flag each, and joins each section's
 * lines into one text. CalendarEventItem carries a nullable date span and a label for the event
 * calendar control's interface.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Spire.Doc;
using Spire.Doc.Documents;

/// <summary>
/// Fills a template document from one view model; each export call reads the view model's current
/// events, settings and language strings at call time.
/// </summary>
internal sealed class EventDocumentExporter
{
    /// <summary>
    /// Held by reference and never checked for null; every member read in TryExportEvents comes
    /// through it.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;

    public EventDocumentExporter(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// Returns true once the document has been built and handed to the save step, and false after
    /// any exception, which has already been reported to the user by then. Callers only get the
    /// bool, so they should not expect an exception to reach them.
    /// </summary>
    public bool TryExportEvents(SelectableItem2 startMonth, SelectableItem2 endMonth, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        try
        {
            // The template must load before any replacement; a missing or unreadable path throws
            // and ends up in the catch below.
            Spire.Doc.Document document = new Spire.Doc.Document();
            document.LoadFromFile(templatePath);
            string monthRange = NWS_Desktop.Helpers.HelperMethods.GetMonthRangeString(startMonth, endMonth, this.viewModel.CongregationLanguageCultureInfo);
            // All four header placeholders are replaced before any event paragraph is appended, so
            // text from event names or descriptions is never itself scanned for placeholders.
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), this.viewModel.Congregation.Name);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), this.viewModel.CongregationLanguageUI.CongregationEvents);
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869338), monthRange);
            // The printed stamp uses the current local time formatted with the user's date format,
            // so two exports of the same data differ in this line.
            NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), this.viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + System.DateTime.Now.ToString(this.viewModel.Settings.DateFormat));

            // Events without a start date are dropped. The remaining ones are kept when the date
            // part of their start lies between startMonth.Date and endMonth.Date, with both ends
            // inclusive, and are then ordered by start date.
            System.Linq.IOrderedEnumerable<NWS_Desktop.Models.CongregationEvent> events = this.viewModel.CongregationEventsList
                .Where(congregationEvent => congregationEvent.StartDate.HasValue
                    && congregationEvent.StartDate.Value.Date >= startMonth.Date
                    && congregationEvent.StartDate.Value.Date <= endMonth.Date)
                .OrderBy(congregationEvent => congregationEvent.StartDate);

            // The query is lazy: Count() runs the filter and sort once, and the foreach below runs
            // them again over the same list.
            if (events.Count() == 0)
            {
                // New paragraphs go at the end of the first section, so the template needs at
                // least one section; here a single "none" line in size 12 stands in for the list.
                Spire.Doc.Documents.Paragraph emptyParagraph = document.Sections[0].AddParagraph();
                Spire.Doc.Fields.TextRange noneText = emptyParagraph.AppendText(this.viewModel.CongregationLanguageUI.None);
                noneText.CharacterFormat.FontSize = 12f;
            }
            else
            {
                foreach (NWS_Desktop.Models.CongregationEvent congregationEvent in events)
                {
                    Spire.Doc.Documents.Paragraph paragraph = document.Sections[0].AddParagraph();
                    // The event type is turned into an index into the localized type names.
                    int typeIndex = NWS_Desktop.Helpers.HelperMethods.EventTypeToIndex(congregationEvent.Type);
                    // ElementAtOrDefault yields null for an index outside the list, and
                    // concatenating null adds nothing, so such a title becomes just the separator
                    // followed by the name.
                    string title = this.viewModel.CongregationLanguageUI.EventTypes.ElementAtOrDefault(typeIndex) + StringResolver.GetString(-280998240) + congregationEvent.Name;
                    // The title run ends with a separator string and is set bold at size 14; the
                    // next runs are added to the same paragraph.
                    Spire.Doc.Fields.TextRange textRange = paragraph.AppendText(title + StringResolver.GetString(-280864037));
                    textRange.CharacterFormat.Bold = true;
                    textRange.CharacterFormat.FontSize = 14f;

                    string dateText;
                    // A multi-day event with an end date shows only the formatted date range, and
                    // its times are not used. Otherwise the start date is shown, followed by the
                    // start time if it is set and then the end time if it is set. For example, an
                    // event with a start time but no end time shows the date, a separator and the
                    // start time.
                    if (congregationEvent.EndDate.HasValue)
                    {
                        dateText = NWS_Desktop.Helpers.HelperMethods.GetDateRangeString(congregationEvent.StartDate.Value, congregationEvent.EndDate.Value, this.viewModel.Settings.DateRangeFormat, this.viewModel.CongregationLanguageCultureInfo, false, true);
                    }
                    else
                    {
                        dateText = congregationEvent.StartDate.Value.ToString(this.viewModel.Settings.DateFormat);
                        if (congregationEvent.StartTime.HasValue)
                        {
                            dateText = dateText + StringResolver.GetString(-280913476) + congregationEvent.StartTime.Value.ToString(this.viewModel.Settings.TimeFormat);
                        }

                        if (congregationEvent.EndTime.HasValue)
                        {
                            dateText = dateText + StringResolver.GetString(-280913405) + congregationEvent.EndTime.Value.ToString(this.viewModel.Settings.TimeFormat);
                        }
                    }

                    // The date run is italic at size 12 and ends with the same separator used
                    // after the title.
                    textRange = paragraph.AppendText(dateText + StringResolver.GetString(-280864037));
                    textRange.CharacterFormat.Italic = true;
                    textRange.CharacterFormat.FontSize = 12f;
                    textRange = paragraph.AppendText(congregationEvent.Description);
                    // Bold is set false explicitly, and the run for the description has its own
                    // format, so the title's bold does not apply to it.
                    textRange.CharacterFormat.Bold = false;
                    textRange.CharacterFormat.FontSize = 12f;
                }
            }

            // Exactly one branch saves the file. A format that matches none of the four branches
            // writes nothing, yet the method still returns true.
            if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.Docx)
            {
                document.SaveToFile(outputPath, Spire.Doc.FileFormat.Docx);
            }
            else if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.Pdf)
            {
                document.SaveToFile(outputPath, (Spire.Doc.FileFormat)19);
            }
            else if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.Html)
            {
                document.SaveToFile(outputPath, (Spire.Doc.FileFormat)25);
            }
            else if (format == NWS_Desktop.UI_Objects.Enums.ExportFormat.Image)
            {
                // Only page index 0 is rendered, and it is saved as PNG whatever extension
                // outputPath has, so later pages of a long list are not in the image.
                System.Drawing.Image image = document.SaveToImages(0, (Spire.Doc.Documents.ImageType)7);
                image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Close runs only on the success path, after the save.
            document.Close();
            return true;
        }
        catch (System.Exception exception)
        {
            // Any failure in loading, filling or saving is reported through the program UI rather
            // than thrown to the caller.
            NWS_Desktop.Helpers.HelperMethods.ReportException(exception, this.viewModel.ProgramUI);
            return false;
        }
    }
}

/// <summary>
/// Holds the text for one day's report, split into nine sections of line properties, a visibility
/// flag for each section, and a combined text property per section. Only the combined text
/// properties compute anything; everything else is a plain stored value, and nothing in the class
/// updates one value from another.
/// </summary>
public sealed class DailyReportModel
{
    /// <summary>
    /// Date and DisplayDate are stored separately, and DisplayDate is not derived from Date, so
    /// whoever fills the model must keep them in step.
    /// </summary>
    private System.DateTime date;
    /// <summary>
    /// The string fields start as empty strings, so the combined text getters work on a fresh
    /// instance without any setter being called.
    /// </summary>
    private string displayDate = string.Empty;
    private string section1Line1 = string.Empty;
    private string section1Line2 = string.Empty;
    private bool section1Visible;
    private string section2Line1 = string.Empty;
    private string section2Line2 = string.Empty;
    private bool section2Visible;
    private string section3Line1 = string.Empty;
    private string section3Line2 = string.Empty;
    private bool section3Visible;
    private string section4Line1 = string.Empty;
    private string section4Line2 = string.Empty;
    private string section4Line3 = string.Empty;
    private string section4Line4 = string.Empty;
    private bool section4Visible;
    private string section5Line1 = string.Empty;
    private string section5Line2 = string.Empty;
    private bool section5Visible;
    private string section6Line1 = string.Empty;
    private string section6Line2 = string.Empty;
    private bool section6Visible;
    private string section7Line1 = string.Empty;
    private string section7Line2 = string.Empty;
    private bool section7Visible;
    private string section8Line1 = string.Empty;
    private string section8Line2 = string.Empty;
    private bool section8Visible;
    private string section9Line1 = string.Empty;
    private string section9Line2 = string.Empty;
    private bool section9Visible;
    private bool hasEvent;

    public DailyReportModel()
    {
    }

    public System.DateTime Date
    {
        get
        {
            return this.date;
        }

        set
        {
            this.date = value;
        }
    }

    public string DisplayDate
    {
        get
        {
            return this.displayDate;
        }

        set
        {
            this.displayDate = value;
        }
    }

    public string Section1Line1
    {
        get
        {
            return this.section1Line1;
        }

        set
        {
            this.section1Line1 = value;
        }
    }

    public string Section1Line2
    {
        get
        {
            return this.section1Line2;
        }

        set
        {
            this.section1Line2 = value;
        }
    }

    /// <summary>
    /// Starts from Line1 and adds Line2 on a new line only when Line2 has non-whitespace content,
    /// then removes trailing CR and LF characters. For example, Line1 "A\r\n" with Line2 "  " gives
    /// "A". A blank Line1 is kept as is, so Line1 "" with Line2 "B" gives a newline followed by
    /// "B".
    /// </summary>
    public string Section1Text
    {
        get
        {
            string a = this.Section1Line1;
            if (!string.IsNullOrWhiteSpace(this.Section1Line2))
            {
                a = a + System.Environment.NewLine + this.Section1Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    /// <summary>
    /// Visibility is set from outside and does not depend on whether the section text is empty.
    /// </summary>
    public bool Section1Visible
    {
        get
        {
            return this.section1Visible;
        }

        set
        {
            this.section1Visible = value;
        }
    }

    public string Section2Line1
    {
        get
        {
            return this.section2Line1;
        }

        set
        {
            this.section2Line1 = value;
        }
    }

    public string Section2Line2
    {
        get
        {
            return this.section2Line2;
        }

        set
        {
            this.section2Line2 = value;
        }
    }

    public string Section2Text
    {
        get
        {
            string a = this.Section2Line1;
            if (!string.IsNullOrWhiteSpace(this.Section2Line2))
            {
                a = a + System.Environment.NewLine + this.Section2Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section2Visible
    {
        get
        {
            return this.section2Visible;
        }

        set
        {
            this.section2Visible = value;
        }
    }

    public string Section3Line1
    {
        get
        {
            return this.section3Line1;
        }

        set
        {
            this.section3Line1 = value;
        }
    }

    public string Section3Line2
    {
        get
        {
            return this.section3Line2;
        }

        set
        {
            this.section3Line2 = value;
        }
    }

    public string Section3Text
    {
        get
        {
            string a = this.Section3Line1;
            if (!string.IsNullOrWhiteSpace(this.Section3Line2))
            {
                a = a + System.Environment.NewLine + this.Section3Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section3Visible
    {
        get
        {
            return this.section3Visible;
        }

        set
        {
            this.section3Visible = value;
        }
    }

    public string Section4Line1
    {
        get
        {
            return this.section4Line1;
        }

        set
        {
            this.section4Line1 = value;
        }
    }

    public string Section4Line2
    {
        get
        {
            return this.section4Line2;
        }

        set
        {
            this.section4Line2 = value;
        }
    }

    public string Section4Line3
    {
        get
        {
            return this.section4Line3;
        }

        set
        {
            this.section4Line3 = value;
        }
    }

    public string Section4Line4
    {
        get
        {
            return this.section4Line4;
        }

        set
        {
            this.section4Line4 = value;
        }
    }

    public string Section4Text
    {
        get
        {
            string a = this.Section4Line1;
            if (!string.IsNullOrWhiteSpace(this.Section4Line2))
            {
                a = a + System.Environment.NewLine + this.Section4Line2;
            }

            if (!string.IsNullOrWhiteSpace(this.Section4Line3))
            {
                a = a + System.Environment.NewLine + this.Section4Line3;
            }

            if (!string.IsNullOrWhiteSpace(this.Section4Line4))
            {
                a = a + System.Environment.NewLine + this.Section4Line4;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section4Visible
    {
        get
        {
            return this.section4Visible;
        }

        set
        {
            this.section4Visible = value;
        }
    }

    public string Section5Line1
    {
        get
        {
            return this.section5Line1;
        }

        set
        {
            this.section5Line1 = value;
        }
    }

    public string Section5Line2
    {
        get
        {
            return this.section5Line2;
        }

        set
        {
            this.section5Line2 = value;
        }
    }

    public string Section5Text
    {
        get
        {
            string a = this.Section5Line1;
            if (!string.IsNullOrWhiteSpace(this.Section5Line2))
            {
                a = a + System.Environment.NewLine + this.Section5Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section5Visible
    {
        get
        {
            return this.section5Visible;
        }

        set
        {
            this.section5Visible = value;
        }
    }

    public string Section6Line1
    {
        get
        {
            return this.section6Line1;
        }

        set
        {
            this.section6Line1 = value;
        }
    }

    public string Section6Line2
    {
        get
        {
            return this.section6Line2;
        }

        set
        {
            this.section6Line2 = value;
        }
    }

    public string Section6Text
    {
        get
        {
            string a = this.Section6Line1;
            if (!string.IsNullOrWhiteSpace(this.Section6Line2))
            {
                a = a + System.Environment.NewLine + this.Section6Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section6Visible
    {
        get
        {
            return this.section6Visible;
        }

        set
        {
            this.section6Visible = value;
        }
    }

    public string Section7Line1
    {
        get
        {
            return this.section7Line1;
        }

        set
        {
            this.section7Line1 = value;
        }
    }

    public string Section7Line2
    {
        get
        {
            return this.section7Line2;
        }

        set
        {
            this.section7Line2 = value;
        }
    }

    public string Section7Text
    {
        get
        {
            string a = this.Section7Line1;
            if (!string.IsNullOrWhiteSpace(this.Section7Line2))
            {
                a = a + System.Environment.NewLine + this.Section7Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section7Visible
    {
        get
        {
            return this.section7Visible;
        }

        set
        {
            this.section7Visible = value;
        }
    }

    public string Section8Line1
    {
        get
        {
            return this.section8Line1;
        }

        set
        {
            this.section8Line1 = value;
        }
    }

    public string Section8Line2
    {
        get
        {
            return this.section8Line2;
        }

        set
        {
            this.section8Line2 = value;
        }
    }

    public string Section8Text
    {
        get
        {
            string a = this.Section8Line1;
            if (!string.IsNullOrWhiteSpace(this.Section8Line2))
            {
                a = a + System.Environment.NewLine + this.Section8Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section8Visible
    {
        get
        {
            return this.section8Visible;
        }

        set
        {
            this.section8Visible = value;
        }
    }

    public string Section9Line1
    {
        get
        {
            return this.section9Line1;
        }

        set
        {
            this.section9Line1 = value;
        }
    }

    public string Section9Line2
    {
        get
        {
            return this.section9Line2;
        }

        set
        {
            this.section9Line2 = value;
        }
    }

    public string Section9Text
    {
        get
        {
            string a = this.Section9Line1;
            if (!string.IsNullOrWhiteSpace(this.Section9Line2))
            {
                a = a + System.Environment.NewLine + this.Section9Line2;
            }

            return a.TrimEnd(new char[] { '\n', '\r' });
        }
    }

    public bool Section9Visible
    {
        get
        {
            return this.section9Visible;
        }

        set
        {
            this.section9Visible = value;
        }
    }

    /// <summary>
    /// A flag stored independently of the section values; nothing in this class sets it.
    /// </summary>
    public bool HasEvent
    {
        get
        {
            return this.hasEvent;
        }

        set
        {
            this.hasEvent = value;
        }
    }
}

/// <summary>
/// Adapts a date span and a label to the calendar control's event interface. No check ties DateTo
/// to DateFrom, so either date may be null or the span may be reversed.
/// </summary>
public sealed class CalendarEventItem : WPF.EventCalendar.ICalendarEvent
{
    /// <summary>
    /// Both ends are nullable and are passed through unchanged; any handling of a missing date is
    /// left to whatever reads the interface.
    /// </summary>
    private System.Nullable<System.DateTime> dateFrom;
    private System.Nullable<System.DateTime> dateTo;
    /// <summary>
    /// Unlike the report model's strings, the label starts as null until it is set.
    /// </summary>
    private string label;

    public CalendarEventItem()
    {
    }

    public System.Nullable<System.DateTime> DateFrom
    {
        get
        {
            return this.dateFrom;
        }

        set
        {
            this.dateFrom = value;
        }
    }

    public System.Nullable<System.DateTime> DateTo
    {
        get
        {
            return this.dateTo;
        }

        set
        {
            this.dateTo = value;
        }
    }

    public string Label
    {
        get
        {
            return this.label;
        }

        set
        {
            this.label = value;
        }
    }
}
