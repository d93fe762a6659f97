/*
 * Fills a Word template's angle-bracket placeholders with localized labels and service-year
 * statistics for one congregation, then saves the result as Word, PDF, HTML or a single PNG page.
 * All data, labels and settings come from the view model handed to the constructor. GenerateReport
 * loads the template, replaces tags one by one, then strips any tag still left before saving. Any
 * exception is reported to the program UI and turns into a false result instead of propagating.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed class CongregationReportGenerator
{
	/// <summary>
	/// Returns true once the file is written, or once every step ran without an exception (an
	/// unhandled format saves nothing); returns false after any exception, which may leave no
	/// output file.
	/// </summary>
	public bool GenerateReport(NumberedSelection serviceYear, bool includeCustomMeetings, string templatePath, string outputPath, ExportFormat format)
	{
		bool result;
		try
		{
			Document document = new Document();
			document.LoadFromFile(templatePath);
			// The first group of replacements puts localized captions and the congregation's
			// identity into the template; the statistics that follow replace the numeric
			// placeholders.
			HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_ANALYSIS_REPORT_HEADER>", this.instance.CongregationLanguageUI.CongregationAnalysisReport);
			HelperMethods.ReplaceDocumentText(document, "<MARKED_YEAR>", serviceYear.Number.ToString());
			// Today's date uses the user's short date format from settings rather than the system
			// culture.
			HelperMethods.ReplaceDocumentText(document, "<TODAY_DATE>", DateTime.Now.ToString(this.instance.Settings.ShortDateFormat));
			HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", this.instance.CongregationLanguageUI.CongregationName);
			HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NUMBER>", this.instance.CongregationLanguageUI.CongregationNumber);
			HelperMethods.ReplaceDocumentText(document, "<AVERAGE_MEETING_ATTENDANCE>", this.instance.CongregationLanguageUI.AverageMeetingAttendance);
			HelperMethods.ReplaceDocumentText(document, "<WEEKEND_MEETING>", this.instance.CongregationLanguageUI.WeekendMeeting);
			HelperMethods.ReplaceDocumentText(document, "<MIDWEEK_MEETING>", this.instance.CongregationLanguageUI.MidweekMeeting);
			HelperMethods.ReplaceDocumentText(document, "<ACTIVE_PUBLISHERS>", this.instance.CongregationLanguageUI.ActivePublishers);
			HelperMethods.ReplaceDocumentText(document, "<INACTIVE_PUBLISHERS>", this.instance.CongregationLanguageUI.InactivePublishers);
			HelperMethods.ReplaceDocumentText(document, "<REACTIVATED_PUBLISHERS>", this.instance.CongregationLanguageUI.ReactivatedPublishers);
			HelperMethods.ReplaceDocumentText(document, "<DEAF_PUBLISHERS>", this.instance.CongregationLanguageUI.DeafPublishers);
			HelperMethods.ReplaceDocumentText(document, "<BLIND_PUBLISHERS>", this.instance.CongregationLanguageUI.BlindPublishers);
			HelperMethods.ReplaceDocumentText(document, "<INCARCERATED_PUBLISHERS>", this.instance.CongregationLanguageUI.IncarceratedPublishers);
			HelperMethods.ReplaceDocumentText(document, "<TOTAL_NUMBER_OF_TERRITORIES>", this.instance.CongregationLanguageUI.TotalNumberOfTerritories);
			HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_NOT_COMPLETED>", this.instance.CongregationLanguageUI.TerritoriesNotCompletedDuringPastServiceYear);
			HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_NOT_WORKED>", this.instance.CongregationLanguageUI.TerritoriesNotWorkedDuringPastServiceYear);
			HelperMethods.ReplaceDocumentText(document, "<COORDINATOR_OF_BODY_OF_ELDERS>", this.instance.CongregationLanguageUI.CoordinatorOfTheBodyOfElders);
			HelperMethods.ReplaceDocumentText(document, "<SECRETARY>", this.instance.CongregationLanguageUI.Secretary);
			HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME_HERE>", this.instance.Congregation.Name);
			HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NUMBER_HERE>", this.instance.Congregation.Number);
			// num and num3 hold the midweek attendance sum and the count of weeks that had
			// attendance; num2 and num4 do the same for the weekend meeting.
			double num = 0.0;
			double num2 = 0.0;
			int num3 = 0;
			int num4 = 0;
			// The service year numbered N runs from September of N-1 through August of N, so
			// months 9 to 12 are taken from the previous calendar year. For N = 2024, i = 10
			// selects October 2023 and i = 3 selects March 2024.
			for (int i = 1; i <= 12; i++)
			{
				List<MeetingAttendanceRecord> list;
				if (i >= 9)
				{
					// Records are matched by a date equal to the first day of the month, so a
					// record dated any other day is never picked up.
					list = (from MeetingAttendanceRecord rec in this.instance.MeetingAttendanceRecords
							where rec.Date.Date == new DateTime(serviceYear.Number - 1, i, 1).Date
							select rec).ToList<MeetingAttendanceRecord>();
				}
				else
				{
					list = (from MeetingAttendanceRecord rec in this.instance.MeetingAttendanceRecords
							where rec.Date.Date == new DateTime(serviceYear.Number, i, 1).Date
							select rec).ToList<MeetingAttendanceRecord>();
				}
				// Each month has up to five weekly slots (index 0 to 4); each slot is summed over
				// all of that month's records.
				for (int j = 0; j < 5; j++)
				{
					// A week's total adds in-person and online attendance, plus custom meetings
					// only when includeCustomMeetings is set; null entries count as zero.
					int num5 = list.Sum((MeetingAttendanceRecord x) => x.MidweekMeetings[j].GetValueOrDefault(0) + x.MidweekOnlineMeetings[j].GetValueOrDefault(0) + ((!includeCustomMeetings) ? 0 : x.MidweekCustomMeetings[j].GetValueOrDefault(0)));
					int num6 = list.Sum((MeetingAttendanceRecord x) => x.WeekendMeetings[j].GetValueOrDefault(0) + x.WeekendOnlineMeetings[j].GetValueOrDefault(0) + ((!includeCustomMeetings) ? 0 : x.WeekendCustomMeetings[j].GetValueOrDefault(0)));
					// Only weeks with a positive total enter the average, so weeks without a
					// meeting don't pull it down. Weekly totals 100, 0 and 110 give (100 + 110) /
					// 2 = 105.00.
					if (num5 > 0)
					{
						num += (double)num5;
						num3++;
					}
					if (num6 > 0)
					{
						num2 += (double)num6;
						num4++;
					}
				}
			}

			// Averages use the "N2" format (two decimals, culture group separators) and become
			// 0.00 when no week had attendance.
			HelperMethods.ReplaceDocumentText(document, "<WEEKEND_MEETING>", ((num4 > 0) ? (num2 / (double)num4) : 0.0).ToString("N2"));
			HelperMethods.ReplaceDocumentText(document, "<MIDWEEK_MEETING>", ((num3 > 0) ? (num / (double)num3) : 0.0).ToString("N2"));
			// Active publishers are people not removed, with a privilege other than No, who have
			// at least one report marked SharedInMinistry dated the first of March through August
			// of year N, the last six months of the service year.
			List<Person> list2 = (from Person per in this.instance.PersonsListReportHere
								  where !per.Removed && per.Privilege != Privilege.No && this.instance.PublisherReportsList.Any((PublisherReport rep) => per.MatchesPersonIDOrID(new int?(rep.PersonID)) && ((rep.Date.Date == new DateTime(serviceYear.Number, 8, 1).Date && rep.SharedInMinistry) || (rep.Date.Date == new DateTime(serviceYear.Number, 7, 1).Date && rep.SharedInMinistry) || (rep.Date.Date == new DateTime(serviceYear.Number, 6, 1).Date && rep.SharedInMinistry) || (rep.Date.Date == new DateTime(serviceYear.Number, 5, 1).Date && rep.SharedInMinistry) || (rep.Date.Date == new DateTime(serviceYear.Number, 4, 1).Date && rep.SharedInMinistry) || (rep.Date.Date == new DateTime(serviceYear.Number, 3, 1).Date && rep.SharedInMinistry)))
								  select per).ToList<Person>();
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_ACTIVE_PUBLISHERS_IN_LAST_6_MONTHS>", list2.Count<Person>().ToString());
			int num7 = 0;
			// Sums the monthly new-inactive counts from congregation reports dated from September
			// 1 of N-1 up to, but not including, September 1 of N.
			foreach (CongregationFieldServiceReport congregationFieldServiceReport in
				from x in this.instance.CongregationFieldServiceReports
				where x.Date.Date >= new DateTime(serviceYear.Number - 1, 9, 1).Date && x.Date.Date < new DateTime(serviceYear.Number, 9, 1).Date
				select x)
			{
				num7 += congregationFieldServiceReport.NewInactivePublishersCount;
			}
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_INACTIVE_PUBLISHERS>", num7.ToString());
			int num8 = 0;
			// Same service-year window as above, summing reactivated counts instead.
			foreach (CongregationFieldServiceReport congregationFieldServiceReport2 in
				from x in this.instance.CongregationFieldServiceReports
				where x.Date.Date >= new DateTime(serviceYear.Number - 1, 9, 1).Date && x.Date.Date < new DateTime(serviceYear.Number, 9, 1).Date
				select x)
			{
				num8 += congregationFieldServiceReport2.ReactivatedPublishersCount;
			}
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_REACTIVATED_PUBLISHERS>", num8.ToString());
			// The deaf, blind and incarcerated counts describe the current person list; they don't
			// depend on the selected service year.
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_DEAF_PUBLISHERS>", this.instance.PersonsListReportHere.Count((Person x) => !x.Removed && x.Privilege != Privilege.No && x.Deaf).ToString());
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_BLIND_PUBLISHERS>", this.instance.PersonsListReportHere.Count((Person x) => !x.Removed && x.Privilege != Privilege.No && x.Blind).ToString());
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_INCARCERATED_PUBLISHERS>", this.instance.PersonsListReportHere.Count((Person x) => !x.Removed && x.Privilege != Privilege.No && x.Incarcerated).ToString());
			// Only in-person territories are counted here and in both loops below.
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_TERRITORIES>", this.instance.TerritoriesList.Count((Territory x) => x.Type == TerritoryTypes.InPerson).ToString());
			int num9 = 0;
			foreach (Territory territory in from x in this.instance.TerritoriesList
											where x.Type == TerritoryTypes.InPerson
											select x)
			{
				// A territory counts as not completed when none of its assignments has a
				// completion date inside the service-year window.
				if (!this.instance.TerritoryAssignmentsList.Any((TerritoryAssignment x) => x.TerritoryID == territory.ID && x.DateCompleted != null && x.DateCompleted.Value.Date >= new DateTime(serviceYear.Number - 1, 9, 1).Date && x.DateCompleted.Value.Date < new DateTime(serviceYear.Number, 9, 1).Date))
				{
					num9++;
				}
			}
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_TERRITORIES_NOT_COMPLETED>", num9.ToString());
			int num10 = 0;
			foreach (Territory territory2 in from x in this.instance.TerritoriesList
											 where x.Type == TerritoryTypes.InPerson
											 select x)
			{
				// A territory counts as not worked when no assignment was either assigned or
				// completed inside the window. An assignment given before September of N-1 and
				// completed after August of N therefore doesn't count as work in that year.
				if (!this.instance.TerritoryAssignmentsList.Any((TerritoryAssignment x) => x.TerritoryID == territory2.ID && ((x.DateAssigned != null && x.DateAssigned.Value.Date >= new DateTime(serviceYear.Number - 1, 9, 1).Date && x.DateAssigned.Value.Date < new DateTime(serviceYear.Number, 9, 1).Date) || (x.DateCompleted != null && x.DateCompleted.Value.Date >= new DateTime(serviceYear.Number - 1, 9, 1).Date && x.DateCompleted.Value.Date < new DateTime(serviceYear.Number, 9, 1).Date))))
				{
					num10++;
				}
			}
			HelperMethods.ReplaceDocumentText(document, "<NUMBER_OF_TERRITORIES_NOT_WORKED>", num10.ToString());
			// Coordinator and secretary are looked up in PersonsListHere by their stored person
			// IDs; when no one matches, the placeholder is filled with an empty string.
			Person person = this.instance.PersonsListHere.FirstOrDefault((Person x) => x.MatchesPersonIDOrID(new int?(this.instance.Congregation.COBEPersonID)));
			HelperMethods.ReplaceDocumentText(document, "<COORDINATOR_NAME>", (person != null) ? person.DisplayName : string.Empty);
			Person person2 = this.instance.PersonsListHere.FirstOrDefault((Person x) => x.MatchesPersonIDOrID(new int?(this.instance.Congregation.SecretaryPersonID)));
			HelperMethods.ReplaceDocumentText(document, "<SECRETARY_NAME>", (person2 != null) ? person2.DisplayName : string.Empty);
			// The lazy pattern removes each remaining "<...>" tag on its own, so any placeholder
			// the steps above didn't fill disappears. It also removes any other angle-bracket text
			// in the template.
			Regex tagRegex = new Regex("<.*?>");
			document.Replace(tagRegex, string.Empty);
			// Formats other than the four handled here write no file, yet the method still returns
			// true.
			if (format == ExportFormat.Word)
			{
				document.SaveToFile(outputPath, FileFormat.Docx);
			}
			else if (format == ExportFormat.PDF)
			{
				document.SaveToFile(outputPath, FileFormat.PDF);
			}
			else if (format == ExportFormat.Html)
			{
				document.SaveToFile(outputPath, FileFormat.Html);
			}
			else if (format == ExportFormat.Image)
			{
				// Only the first page (index 0) is rendered; the bitmap is saved as PNG to
				// outputPath.
				Image image = document.SaveToImages(0, ImageType.Bitmap);
				image.Save(outputPath, ImageFormat.Png);
			}
			result = true;
		}
		catch (Exception ex)
		{
			// Every failure, from loading the template to saving, ends here and yields false.
			HelperMethods.ReportException(ex, this.instance.ProgramUI);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The view model passed in is kept for the life of the generator and supplies every value the
	/// report reads.
	/// </summary>
	public CongregationReportGenerator(CongregationDataViewModel Instance)
	{
		this.instance = Instance;
	}

	private readonly CongregationDataViewModel instance;
}
