using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace NWS_Desktop.Tests
{
    /// <summary>
    /// For each report family, the printer the print screen calls (ReportViewModel.GenerateReport.cs,
    /// GenerateReport) fills the shipped template in Word format from data made here; the docx is
    /// read back through DocumentFormat.OpenXml.
    /// </summary>
    public class ReportPrinterTests
    {
        // The data object, given what the printers read.
        private static CongregationDataViewModel Data(params Person[] persons)
        {
            var data = new CongregationDataViewModel();
            data.Settings = new Settings();
            data.ProgramUI = new ProgramUI();
            data.CongregationLanguageUI = data.ProgramUI;
            data.CongregationLanguageCultureInfo = CultureInfo.GetCultureInfo("en-US");
            data.Congregation = new Congregation { Name = "Riverside" };
            data.Persons = new ObservableCollection<Person>(persons);
            return data;
        }

        private static Person Person(int id, string first, string last) =>
            new Person { ID = id, FirstName = first, LastName = last, Privilege = Privilege.PUB, Active = true };

        private static string Template(string reportType) => Path.Combine(AppContext.BaseDirectory, "Templates", "en", reportType, "Default.docx");

        // Runs the printer on a new output file and returns the docx's text: a line for each
        // paragraph and for each table row, whose cells are joined by " | "; a line break is "\n".
        private static string Print(Func<string, bool> print)
        {
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string output = Path.Combine(folder, "report.docx");
            Assert.True(print(output));
            using var word = WordprocessingDocument.Open(output, false);
            static string Text(W.Paragraph paragraph) => string.Concat(paragraph.Descendants().Select(e => e is W.Text t ? t.Text : e is W.Break ? "\n" : ""));
            return string.Join("\n", word.MainDocumentPart.Document.Body.Elements().Select(element => element is W.Table table
                ? string.Join("\n", table.Elements<W.TableRow>().Select(row => string.Join(" | ", row.Elements<W.TableCell>().Select(cell =>
                    string.Join(" ", cell.Elements<W.Paragraph>().Select(Text).Where(t => t.Length > 0))))))
                : element is W.Paragraph paragraph ? Text(paragraph) : element.InnerText));
        }

        [Fact]
        public void Congregation_announcements_print_the_current_ones_with_title_and_text()
        {
            var data = Data();
            data.CongregationAnnouncements = new ObservableCollection<CongregationAnnouncement>
            {
                new CongregationAnnouncement { Title = "Hall cleaning", Announcement = "Bring gloves", ExpiryDate = DateTime.Now.AddDays(3) },
                new CongregationAnnouncement { Title = "Old notice", Announcement = "Gone", ExpiryDate = DateTime.Now.AddDays(-3) },
                new CongregationAnnouncement { Title = "Parking", Announcement = "Use the back lot" },
            };

            string text = Print(output => new AnnouncementDocumentExporter(data).ExportAnnouncements(Template("CongregationAnnouncements"), output, ExportFormat.Word));

            Assert.Contains("Riverside", text);
            Assert.Contains(DateTime.Now.ToString(data.Settings.DateFormat), text);
            Assert.Contains("Hall cleaning", text);
            Assert.Contains("Bring gloves", text);
            Assert.DoesNotContain("Old notice", text);
            // One with no expiry date runs until it is removed.
            Assert.Contains("Use the back lot", text);
        }

        [Fact]
        public void Duties_person_list_names_and_counts_the_persons_of_each_duty()
        {
            var ann = Person(1, "Ann", "Berg");
            var carl = Person(2, "Carl", "Dahl");
            var eva = Person(3, "Eva", "Falk");
            ann.UseForDuty1 = carl.UseForDuty1 = eva.UseForDuty2 = true;
            var data = Data(ann, carl, eva);
            data.CongregationSchedule = new CongregationSchedule { Duty1Name = "Microphones", Duty2Name = "Attendants" };

            string text = Print(output => new ScheduleExporter3(data).ExportSchedule(NameFormat.FirstLast, Template("DutiesPersonList"), output, ExportFormat.Word));

            Assert.Contains("Microphones\nAttendants", text);
            Assert.Contains("Ann Berg\nCarl Dahl\n2\nEva Falk\n1", text);
        }

        [Fact]
        public void Field_service_assignments_list_names_and_counts_the_persons_of_each_assignment()
        {
            var ann = Person(1, "Ann", "Berg");
            var carl = Person(2, "Carl", "Dahl");
            var eva = Person(3, "Eva", "Falk");
            ann.UseForPublicWitnessing = eva.UseForPublicWitnessing = carl.UseForConductFSGroups = true;
            var data = Data(ann, carl, eva);
            data.CongregationSchedule = new CongregationSchedule();

            string text = Print(output => new DocumentExporter(data).ExportFieldServiceDocument(NameFormat.FirstLast, Template("FieldServiceAssignmentsPersonList"), output, ExportFormat.Word));

            Assert.Contains("Riverside", text);
            Assert.Contains("Ann Berg\nEva Falk\n2\nCarl Dahl\n1", text);
        }

        [Fact]
        public void Non_school_usage_history_dates_and_counts_each_brothers_parts()
        {
            var carl = Person(7, "Carl", "Dahl");
            carl.Privilege = Privilege.E;
            var data = Data(carl);
            data.CLMAssignments = new ObservableCollection<CLMAssignment>
            {
                new CLMAssignment { PersonID = 7, Date = new DateTime(2026, 3, 9), PartType = PartTypes.Chairman },
                new CLMAssignment { PersonID = 7, Date = new DateTime(2026, 3, 23), PartType = PartTypes.Chairman },
            };

            string text = Print(output => new ScheduleExporter4(data).ExportScheduleDocument(new Month { Date = new DateTime(2026, 3, 1) }, new Month { Date = new DateTime(2026, 4, 1) },
                NameFormat.FirstLast, Template("NonSchoolUsageHistory"), output, ExportFormat.Word));

            Assert.Contains("Riverside", text);
            Assert.Contains("Carl Dahl |  | March 09, 2026\nMarch 23, 2026 | : 2", text);
        }

        [Fact]
        public void Yearly_maintenance_schedule_puts_each_task_and_its_assignee_under_the_month()
        {
            var data = Data(Person(4, "Ida", "Juhl"));
            data.MaintenanceTaskCategories = new ObservableCollection<MaintenanceTaskCategory> { new MaintenanceTaskCategory { ID = 1, Name = "Roof" } };
            data.MaintenanceTasks = new ObservableCollection<MaintenanceTask> { new MaintenanceTask { ID = 2, CategoryID = 1, Name = "Clean gutters" } };
            data.Duties = new ObservableCollection<Duty> { new Duty { MaintenanceTaskID = 2, AssignTo = AssignToTypes.Person, UserID = 4, Date = new DateTime(2026, 10, 1) } };

            string text = Print(output => new MaintenanceScheduleExporter(data).ExportSchedule(2026, NameFormat.FirstLast, Template("MaintenanceScheduleYearly"), output, ExportFormat.Word));

            string[] lines = text.Split('\n');
            int months = Array.FindIndex(lines, line => line.StartsWith("January | "));
            Assert.Contains("Riverside |  | 2026", text);
            Assert.Equal("Roof | Clean gutters", lines[months - 1].Split(" |  | ")[0]);
            Assert.Equal("October", lines[months].Split(" | ")[9]);
            Assert.Equal("Ida Juhl", lines[months + 1].Split(" | ")[9]);
        }

        [Fact]
        public void Kingdom_hall_key_list_names_every_key_holder_with_the_key_number()
        {
            var ann = Person(1, "Ann", "Berg");
            var carl = Person(2, "Carl", "Dahl");
            var eva = Person(3, "Eva", "Falk");
            ann.KingdomHallKey = carl.KingdomHallKey = true;
            ann.KHKeyNumber = "K-17";
            carl.KHKeyNumber = "K-23";
            var data = Data(ann, carl, eva);

            string text = Print(output => new KingdomHallKeyReportExporter(data).ExportKingdomHallKeys(NameFormat.FirstLast, Template("PersonsWithKingdomHallKey"), output, ExportFormat.Word));

            Assert.Contains("Riverside", text);
            Assert.Contains("Ann Berg | K-17\nCarl Dahl | K-23", text);
            Assert.DoesNotContain("Eva", text);
        }

        // Each person gets a copy of the template; a blank e-mail or address in the first copy
        // must not take the next person's.
        [Fact]
        public void Person_details_of_several_persons_show_each_ones_own_email_and_address()
        {
            var ann = Person(1, "Ann", "Berg");
            var carl = Person(2, "Carl", "Dahl");
            carl.Email = "carl@example.org";
            carl.Address = "2 Elm St";
            var data = Data(ann, carl);

            string text = Print(output => new PersonDocumentExporter(data).ExportPersons(new List<Person> { ann, carl }, false, false, NameFormat.FirstLast, Template("PersonDetailedInformation"), output, ExportFormat.Word));

            Assert.Contains("Ann Berg", text);
            Assert.Equal(new[] { 1, 1 }, new[] { "carl@example.org", "2 Elm St" }.Select(value => text.Split(value).Length - 1));
        }

        [Fact]
        public void Person_details_with_tasks_show_a_return_visit_assignment_as_return_visit()
        {
            var ann = Person(1, "Ann", "Berg");
            ann.UseForApplyRV = true;
            var data = Data(ann);
            data.ProgramUI.InitialCall = "Initial call";
            data.ProgramUI.ReturnVisit = "Return visit";

            string text = Print(output => new PersonDocumentExporter(data).ExportPersons(new List<Person> { ann }, false, true, NameFormat.FirstLast, Template("PersonDetailedInformation"), output, ExportFormat.Word));

            Assert.Contains("Return visit", text);
            Assert.DoesNotContain("Initial call", text);
        }

        [Fact]
        public void Public_talk_history_dates_each_outline_under_the_year_it_was_given()
        {
            var data = Data();
            data.CongregationLanguageOutlines = new List<Outline> { new Outline { Number = 1, Title = "How well do you know God?", Updated = "3/23" } };
            var given = new DateTime(DateTime.Now.Year - 1, 2, 11);
            data.Assignments = new ObservableCollection<Assignment> { new Assignment { Type = AssignmentTypes.LocalPublicTalk, LanguageGroupID = 0, OutlineNumber = 1, Date = given } };

            string text = Print(output => new AssignmentFilter(data).ExportPublicTalkHistory(new OtherGroup { ID = 0 }, Template("PublicTalkHistory"), output, ExportFormat.Word));

            int year = DateTime.Now.Year;
            Assert.Contains("Riverside", text);
            Assert.Contains($" |  | {year - 3} | {year - 2} | {year - 1} | {year} | {year + 1}", text);
            Assert.Contains("1 - How well do you know God? | 3/23 |  |  | " + given.ToString(data.Settings.DayMonthFormat) + " |  | ", text);
        }

        // An away talk is kept under its weekend's Saturday: 28 February 2026 is the talk of Sunday
        // 1 March, and 1 August the talk of 2 August.
        [Fact]
        public void Public_talk_assignments_list_the_away_talks_of_the_weekends_of_the_months_chosen()
        {
            var carl = Person(2, "Carl", "Dahl");
            carl.UseForPublicTalksAway = true;
            var data = Data(carl);
            data.ProgramUI.Pending = "Pending";
            data.CongregationLanguageOutlines = new List<Outline>();
            data.Assignments = new ObservableCollection<Assignment>
            {
                new Assignment { Type = AssignmentTypes.AwayPublicTalk, UserID = 2, Date = new DateTime(2026, 2, 28), OtherCongregationName = "Hillside" },
                new Assignment { Type = AssignmentTypes.AwayPublicTalk, UserID = 2, Date = new DateTime(2026, 8, 1), OtherCongregationName = "Lakeside" },
            };

            string text = Print(output => new PublicTalkDocumentExporter(data).BuildPublicTalkDocument(new Month { Date = new DateTime(2026, 3, 1) }, new Month { Date = new DateTime(2026, 7, 1) },
                false, NameFormat.FirstLast, Template("PublicTalkAssignments"), output, ExportFormat.Word).success);

            Assert.Contains("Hillside", text);
            Assert.DoesNotContain("Lakeside", text);
        }

        [Fact]
        public void Baptized_a_year_ago_list_gives_name_phone_baptism_date_and_years()
        {
            var ann = Person(1, "Ann", "Berg");
            var carl = Person(2, "Carl", "Dahl");
            ann.PhoneMobile = "555-0101";
            ann.PhoneHome = "";
            ann.DateOfBaptism = DateTime.Now.Date.AddDays(-365);
            carl.DateOfBaptism = DateTime.Now.Date.AddYears(-3);
            var eva = Person(3, "Eva", "Lund");
            eva.PhoneMobile = "555-0103";
            eva.PhoneHome = "";
            eva.DateOfBaptism = DateTime.Now.Date.AddDays(-300);
            var data = Data(ann, carl, eva);

            string text = Print(output => new BaptismListExporter(data).ExportBaptismList(NameFormat.FirstLast, Template("Baptized1Year"), output, ExportFormat.Word));

            // The years column is formatted by a hidden format string, so only name, phone and date are checked.
            Assert.Contains("Riverside", text);
            Assert.Contains("Ann Berg | 555-0101 | " + ann.DateOfBaptism.Value.ToString(data.Settings.ShortDateFormat) + " | ", text);
            // A later row, on a row of its own, gives the mobile number once.
            Assert.Contains("Eva Lund | 555-0103 | " + eva.DateOfBaptism.Value.ToString(data.Settings.ShortDateFormat) + " | ", text);
            Assert.DoesNotContain("Carl", text);
        }

        [Fact]
        public void Territory_campaigns_report_gives_each_campaigns_dates_and_its_share_of_territories()
        {
            var data = Data();
            data.Territories = new ObservableCollection<Territory> { new Territory { ID = 1, Number = 12 }, new Territory { ID = 2, Number = 13 }, new Territory { ID = 3, Number = 14 }, new Territory { ID = 4, Number = 15 } };
            data.TerritoryCampaigns = new ObservableCollection<TerritoryCampaign> { new TerritoryCampaign { ID = 9, Name = "Memorial invitations", StartDate = new DateTime(2026, 3, 2), EndDate = new DateTime(2026, 3, 24) } };
            data.TerritoryAssignments = new ObservableCollection<TerritoryAssignment>
            {
                new TerritoryAssignment { TerritoryID = 1, CampaignID = 9, DateAssigned = new DateTime(2026, 3, 2), DateCompleted = new DateTime(2026, 3, 20) },
                new TerritoryAssignment { TerritoryID = 2, CampaignID = 9, DateAssigned = new DateTime(2026, 3, 2) },
                new TerritoryAssignment { TerritoryID = 3, DateAssigned = new DateTime(2026, 3, 2) },
            };

            string text = Print(output => new TerritoryCampaignReport(data).ExportCampaignReport(Template("Campaigns"), output, ExportFormat.Word));

            Assert.Contains("Riverside", text);
            Assert.Contains("Memorial invitations | March 02, 2026 | March 24, 2026 | 2 (50%) | 1 (25%)", text);
        }

        [Fact]
        public void Recurring_literature_requests_without_other_literature_leave_no_placeholder()
        {
            var anna = Person(1, "Anna", "Berg");
            anna.PrintedStudyWatchtower = true;
            var data = Data(anna);

            string text = Print(output => new LiteratureReportBuilder(data).GenerateLiteratureDocument(NameFormat.FullName, Template("LiteratureRequestsRecurring"), output, ExportFormat.Word));

            Assert.Contains("Berg", text);
            Assert.DoesNotContain("<other-lit", text);
        }

        [Fact]
        public void Regular_pioneer_hours_of_a_pioneer_starting_this_month_average_this_months_hours()
        {
            var month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            var anna = Person(1, "Anna", "Berg");
            anna.PioneerStatus = PioneerStatusTypes.RegularPioneer;
            anna.DateOfRP = month;
            var data = Data(anna);
            data.PublisherReports.Add(new PublisherReport { ID = 1, PersonID = 1, Date = month, Hours = 30, Credit = 0 });
            var serviceYear = new NumberedSelection { Number = month.Month >= 9 ? month.Year + 1 : month.Year, IsSelected = true };

            string text = Print(output => new ServiceReportExporter(data).ExportReport(serviceYear, NameFormat.FullName, Template("RegularPioneerHours"), output, ExportFormat.Word));

            Assert.Contains("| 30 | 0 | 30 | " + 30d.ToString("F2") + " |", text);
        }

        [Fact]
        public void Congregation_field_service_summary_averages_only_each_months_latest_submitted_report()
        {
            var month = new DateTime(2026, 3, 1);
            CongregationFieldServiceReport Report(DateTime date, int publishers, long timestamp, bool submitted = true) =>
                new CongregationFieldServiceReport { Date = date, PublishersCount = publishers, TotalCount = publishers, Timestamp = timestamp, Submitted = submitted };
            string Summary(params CongregationFieldServiceReport[] more)
            {
                var data = Data();
                foreach (var report in new[] { Report(month.AddMonths(-1), 40, 2), Report(month, 42, 2) }.Concat(more))
                    data.CongregationFieldServiceReports.Add(report);
                return Print(output => new FieldServiceReportExporter3(data).ExportReport(new Month { Date = month }, new byte[0], Template("CongregationFieldServiceSummary"), output, ExportFormat.Word));
            }

            // February's earlier copy and January's unsent draft change no figure.
            Assert.Equal(Summary(), Summary(Report(month.AddMonths(-1), 10, 1), Report(month.AddMonths(-2), 90, 1, false)));
        }

        [Fact]
        public void Congregation_summary_counts_the_removals_of_the_last_3_6_and_12_months_up_to_the_selected_one()
        {
            var ann = Person(1, "Ann", "Berg");
            var carl = Person(2, "Carl", "Dahl");
            ann.Removed = carl.Removed = true;
            ann.DateOfRemoved = new DateTime(2024, 1, 15);
            carl.DateOfRemoved = new DateTime(2024, 3, 10);
            var data = Data(ann, carl);
            var april = new DateTime(2024, 4, 1);
            data.CongregationFieldServiceReports = new ObservableCollection<CongregationFieldServiceReport> { new CongregationFieldServiceReport { Date = april, Submitted = true } };
            data.MeetingAttendanceRecords = new ObservableCollection<MeetingAttendanceRecord>();
            data.ProgramUI.NA = "n/a";

            string text = Print(output => new CongregationSummaryReport(data).ExportReport(new Month { Date = april }, Template("CongregationSummary"), output, ExportFormat.Word));

            // Removed in April, in February to April, in November to April, in May to April.
            Assert.Contains(" | 0 | 1* | 2* | 2*", text);
        }

        // The main congregation's chairman holds the same date; the language group's worksheet is
        // counselled by, and printed for, the group's own chairman.
        [Fact]
        public void School_worksheets_of_a_language_group_are_for_the_groups_own_chairman()
        {
            var data = Data(Person(1, "Ann", "Berg"), Person(2, "Carl", "Dahl"));
            var monday = new DateTime(2026, 3, 9);
            var spanish = new OtherGroup { ID = 7, Name = "Spanish", IsLanguageGroup = true, HasMidweekMeeting = true, LanguageUI = data.ProgramUI, LanguageCultureInfo = data.CongregationLanguageCultureInfo };
            data.OtherGroups.Add(spanish);
            data.CLMSchedules.Add(new CLMSchedule { Date = monday, LanguageGroupID = 7, Apply3Type = (int)ApplyPartTypes.Talk, Apply4Type = (int)ApplyPartTypes.Talk });
            data.CLMAssignments = new ObservableCollection<CLMAssignment>
            {
                new CLMAssignment { PersonID = 1, Date = monday, PartType = PartTypes.Chairman, School = 1, LanguageGroupID = -2 },
                new CLMAssignment { PersonID = 2, Date = monday, PartType = PartTypes.Chairman, School = 1, LanguageGroupID = 7 },
            };
            List<int> persons = null;

            string text = Print(output =>
            {
                (bool success, persons) = new GroupSchoolResolver(data).ExportSchoolWorksheets(spanish, new List<Week> { new Week { Date = monday, IsSelected = true } },
                    false, NameFormat.FirstLast, Template("SchoolWorksheets"), output, ExportFormat.Word);
                return success;
            });

            Assert.Contains("Carl Dahl", text);
            Assert.Equal(new[] { 2 }, persons);
        }

        [Fact]
        public void Approved_clm_assignments_by_person_heads_the_reader_column_with_the_study_and_reader_words()
        {
            var ann = Person(1, "Ann", "Berg");
            ann.UseForChairman = true;
            var data = Data(ann);
            data.ProgramUI.CongregationBibleStudyAbbreviation = "CBS";
            data.ProgramUI.Reader = "Reader";

            string text = Print(output => new ServiceReportExporter2(data).ExportAssignmentsDocument(new List<Person> { ann }, "All", false, NameFormat.FirstLast, Template("ApprovedCLMAssignmentsByPerson"), output, ExportFormat.Word));

            Assert.Contains("CBS Reader", text);
            Assert.DoesNotContain("<CBS>", text);
        }

        [Fact]
        public void Approved_clm_assignments_by_person_chosen_as_pdf_are_saved_as_pdf()
        {
            var ann = Person(1, "Ann", "Berg");
            var data = Data(ann);
            string output = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"), "report.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(output));

            Assert.True(new ServiceReportExporter2(data).ExportAssignmentsDocument(new List<Person> { ann }, "All", false, NameFormat.FirstLast, Template("ApprovedCLMAssignmentsByPerson"), output, ExportFormat.PDF));

            Assert.True(File.Exists(output));
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(output).Take(4).ToArray()));
        }

        // Combined, every territory's copy of the template is a section of its own with its own
        // header: each header's column row loses the hidden columns as its addresses table does,
        // and a territory without category or notes shows none of the next one's.
        [Fact]
        public void Territory_addresses_of_several_territories_give_each_one_its_own_header()
        {
            var data = Data();
            data.ProgramUI.Available = "Available";
            data.CongregationTerritory = new CongregationTerritory { TerritoriesNotAtHomeAttempts = 3, CustomTerritoryNotes1 = "Access" };
            data.TerritoryCategories = new ObservableCollection<TerritoryCategory> { new TerritoryCategory { ID = 5, Code = "B", Name = "Business" } };
            var first = new Territory { ID = 1, Number = 12 };
            var second = new Territory { ID = 2, Number = 13, CategoryID = 5, CustomNotes1 = "Gate code 40" };
            data.Territories = new ObservableCollection<Territory> { first, second };
            data.TerritoryAddresses = new ObservableCollection<TerritoryAddress>
            {
                new TerritoryAddress { ID = 1, TerritoryID = 1, Number = "2", Street = "Elm St", Name = "", Phone = "555-0102", Notes = "" },
                new TerritoryAddress { ID = 2, TerritoryID = 2, Number = "9", Street = "Oak St", Name = "", Phone = "555-0109", Notes = "" },
            };
            string template = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N") + ".docx");
            Directory.CreateDirectory(Path.GetDirectoryName(template));
            var document = new Spire.Doc.Document();
            var section = document.AddSection();
            foreach (string line in new[] { "<MAP_NUMBER>", "<CATEGORY>", "<CUSTOM1_HEADING>: <CUSTOM1_TEXT>", "<PRINTED_DATE>" })
                section.HeadersFooters.Header.AddParagraph().AppendText(line);
            string[] tags = { "<ADDRESS>", "<STATUS>", "<DATE>", "<NAME>", "<PHONE>", "<NOTES>", "<NOT_HOME>", "<HOME>", "<NH>", "<H>" };
            foreach (var table in new[] { section.HeadersFooters.Header.AddTable(), section.Body.AddTable() })
            {
                table.ResetCells(1, tags.Length);
                for (int i = 0; i < tags.Length; i++)
                    table.Rows[0].Cells[i].Paragraphs[0].Text = tags[i];
            }
            document.SaveToFile(template, Spire.Doc.FileFormat.Docx);
            string output = Path.ChangeExtension(template, ".out.docx");

            Assert.True(new NWS_Desktop.ReportPrinters.TerritoryPrinters.TerritoryAddressesPrinter(data).Save(new List<Territory> { first, second }, 0, true, false, true, false, false, false, false,
                false, true, false, false, template, output, ReportFileFormats.Word).success);

            var sections = new Spire.Doc.Document(output).Sections.Cast<Spire.Doc.Section>().ToList();
            Assert.Equal(2, sections.Count);
            // Address, status, date and phone stay; name, notes and the four visit columns go.
            Assert.All(sections, s => Assert.Equal(4, ((Spire.Doc.Table)s.HeadersFooters.Header.ChildObjects[4]).Rows[0].Cells.Count));
            Assert.All(sections, s => Assert.Equal(4, s.Body.Tables[0].Rows[0].Cells.Count));
            string firstHeader = string.Join("\n", sections[0].HeadersFooters.Header.Paragraphs.Cast<Spire.Doc.Documents.Paragraph>().Select(p => p.Text));
            Assert.Contains("12", firstHeader);
            Assert.DoesNotContain("Business", firstHeader);
            Assert.DoesNotContain("Gate code 40", firstHeader);
            Assert.Contains("B: Business\nAccess: Gate code 40", string.Join("\n", sections[1].HeadersFooters.Header.Paragraphs.Cast<Spire.Doc.Documents.Paragraph>().Select(p => p.Text)));
        }

        // Each talk's block fills the hall address, online meeting, assistant and hospitality values
        // before their labels are put in the interface language, so a translated label leaves the
        // longer value placeholder that holds it whole.
        [Fact]
        public void Visiting_speaker_invitation_with_translated_labels_fills_the_kingdom_hall_address()
        {
            var data = Data();
            data.Congregation.KingdomHallAddress = "12 Elm Road";
            data.ProgramUI.KingdomHallAddress = "Adresse de la Salle";
            data.PublicSpeakerCongregations = new ObservableCollection<PublicSpeakerCongregation> { new PublicSpeakerCongregation { ID = "7", Name = "Hillside" } };
            data.Assignments = new ObservableCollection<Assignment>
            {
                new Assignment { Type = AssignmentTypes.LocalPublicTalk, PublicSpeakerCongregationID = "7", Date = new DateTime(2026, 3, 7), VisitingSpeakerName = "Carl Dahl", OutlineName = "Hope" },
            };
            string template = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N") + ".docx");
            Directory.CreateDirectory(Path.GetDirectoryName(template));
            var document = new Spire.Doc.Document();
            var section = document.AddSection();
            section.Body.AddTable().ResetCells(1, 1);
            var block = section.Body.AddTable();
            string[] rows = { "Date|Day and Time", "|", "|", "Kingdom Hall Address|Kingdom Hall Address Value", "Online Meetings|Online Meetings QR Code",
                "Public Talk Coordinator|PTC Phone", "Assistant|PTC Assistant Phone", "Hospitality|Hospitality Name" };
            block.ResetCells(rows.Length, 2);
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < 2; j++)
                    block.Rows[i].Cells[j].Paragraphs[0].Text = rows[i].Split('|')[j];
            document.SaveToFile(template, Spire.Doc.FileFormat.Docx);
            var month = new Month { Date = new DateTime(2026, 3, 1) };

            string text = Print(output => new VisitingSpeakerInvitationBuilder(data).CreateInvitations(month, month, false, false, false, NameFormat.FirstLast, template, output, ExportFormat.Word).Item1);

            Assert.Contains("Adresse de la Salle | 12 Elm Road", text);
        }
    }
}
