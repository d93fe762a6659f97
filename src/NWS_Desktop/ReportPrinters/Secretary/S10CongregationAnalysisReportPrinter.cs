/*
 * Fills a Word template with a congregation analysis for one service year and saves it as Word,
 * PDF, XPS or an image. Label placeholders get localized strings from the view model's language
 * object. Value placeholders get figures computed from its attendance records, publisher reports,
 * field service reports, person lists and territory assignments. The service year runs from
 * September 1 of the previous calendar year up to, but not including, September 1 of the given
 * year. Once every placeholder is filled, leftover angle-bracket tokens are stripped and the
 * document is written out.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    /// <summary>
    /// Builds the congregation analysis report from the data held by one view model, which is read
    /// but never modified here.
    /// </summary>
    internal class S10CongregationAnalysisReportPrinter
    {

        //Constructor
        readonly CongregationDataViewModel _nwsDataObject;
        /// <summary>
        /// Keeps the view model whose lists, settings and language strings supply every value in
        /// the report.
        /// </summary>
        public S10CongregationAnalysisReportPrinter(CongregationDataViewModel nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true when the document was filled and saved, and false when an exception inside
        /// the try block was caught and reported. The template is loaded before the try, so a
        /// failure while loading reaches the caller instead.
        /// </summary>
        public bool SaveSchedule(Models.Year year, string templateFilePath, string outputFile, UI_Objects.Enums.ReportFileFormats fileFormat)
        {
            Document document = new Document();
            document.LoadFromFile(Path.Combine(templateFilePath));
            try
            {
                // Placeholders without the _TEXT suffix are headings and labels, filled from the
                // localized UI strings.
                Helpers.HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationAnalysisReport);
                // The report date is the bare year number, which names the service year that ends
                // in August of that year.
                Helpers.HelperMethods.ReplaceDocumentText(document, "<DATE>", year.Number.ToString());
                // The print date follows the short date format chosen in the settings.
                Helpers.HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", DateTime.Now.ToString(_nwsDataObject.Settings.ShortDateFormat));

                Helpers.HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.CongregationLanguageUI.CongregationName);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NUMBER>", _nwsDataObject.CongregationLanguageUI.CongregationNumber);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<AVERAGE_MEETING_ATTENDANCE>", _nwsDataObject.CongregationLanguageUI.AverageMeetingAttendance);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<WEEKEND_MEETING>", _nwsDataObject.CongregationLanguageUI.WeekendMeeting);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<MIDWEEK_MEETING>", _nwsDataObject.CongregationLanguageUI.MidweekMeeting);

                Helpers.HelperMethods.ReplaceDocumentText(document, "<ACTIVE_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.ActivePublishers);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<INACTIVE_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.InactivePublishers);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<REACTIVATED_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.ReactivatedPublishers);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<DEAF_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.DeafPublishers);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<BLIND_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.BlindPublishers);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<INCARCERATED_PUBLISHERS>", _nwsDataObject.CongregationLanguageUI.IncarceratedPublishers);

                Helpers.HelperMethods.ReplaceDocumentText(document, "<TOTAL_NUMBER_OF_TERRITORIES>", _nwsDataObject.CongregationLanguageUI.TotalNumberOfTerritories);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_NOT_COMPLETED_IN_LAST_SERVICE_YEAR>", _nwsDataObject.CongregationLanguageUI.TerritoriesNotCompletedDuringPastServiceYear);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_NOT_WORKED_IN_LAST_SERVICE_YEAR>", _nwsDataObject.CongregationLanguageUI.TerritoriesNotWorkedDuringPastServiceYear);

                Helpers.HelperMethods.ReplaceDocumentText(document, "<COBE>", _nwsDataObject.CongregationLanguageUI.CoordinatorOfTheBodyOfElders);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<SECRETARY>", _nwsDataObject.CongregationLanguageUI.Secretary);

                // The _TEXT placeholders carry the data itself, starting with the congregation's
                // own name and number.
                Helpers.HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME_TEXT>", _nwsDataObject.Congregation.Name);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NUMBER_TEXT>", _nwsDataObject.Congregation.Number);

                // Running totals over the whole service year, later divided by the number of
                // months that have records.
                double weekendMeetingAttendance = 0;
                double midweekMeetingAttendance = 0;
                int totalMonths = 0;

                // Months 9 to 12 belong to the previous calendar year and months 1 to 8 to the
                // given one. For year 2024, i = 9 selects September 2023 and i = 8 selects August
                // 2024. A record matches only when its date is exactly the first day of that
                // month.
                for (int i = 1; i <= 12; i++)
                {
                    List<Models.MeetingAttendanceRecord> attendanceRecords;

                    if (i >= 9)
                        attendanceRecords = _nwsDataObject.MeetingAttendanceRecords.Where(x => x.Date.Date == new DateTime(year.Number - 1, i, 1).Date).ToList();
                    else
                        attendanceRecords = _nwsDataObject.MeetingAttendanceRecords.Where(x => x.Date.Date == new DateTime(year.Number, i, 1).Date).ToList();

                    foreach (Models.MeetingAttendanceRecord attendanceRecord in attendanceRecords)
                    {
                        // Null averages count as zero, and in-person and online figures are added
                        // together into a single attendance figure.
                        midweekMeetingAttendance += (attendanceRecord.AverageMidweek ?? 0) + (attendanceRecord.AverageMidweekOnline ?? 0);
                        weekendMeetingAttendance += (attendanceRecord.AverageWeekend ?? 0) + (attendanceRecord.AverageWeekendOnline ?? 0);
                    }
                    // A month counts once however many records it has, so the result is averaged
                    // over the months that reported. For example, a weekend total of 600 over 6
                    // reported months gives 100.
                    if (attendanceRecords.Count > 0) totalMonths++;
                }

                // Format "0" rounds to a whole number. With no reported months the text is "0",
                // because dividing a double by zero would give NaN.
                Helpers.HelperMethods.ReplaceDocumentText(document, "<WEEKEND_MEETING_TEXT>", totalMonths > 0 ? (weekendMeetingAttendance / totalMonths).ToString("0") : "0");
                Helpers.HelperMethods.ReplaceDocumentText(document, "<MIDWEEK_MEETING_TEXT>", totalMonths > 0 ? (midweekMeetingAttendance / totalMonths).ToString("0") : "0");

                // A person is active when not removed, has a privilege other than No, and has a
                // report marked SharedInMinistry dated the first of any month from March to August
                // of the given year, the last six months of the service year. Filtering the person
                // list means each person is counted at most once.
                List<Models.Person> activePublishers = _nwsDataObject.PersonsListReportHere.Where(x => x.Removed == false
                                    && x.Privilege != UI_Objects.Enums.Privilege.No
                                    && _nwsDataObject.PublisherReportsList.Any(z =>
                                    (z.PersonID == x.ID
                                        && z.Date.Date == new DateTime(year.Number, 8, 1).Date
                                        && z.SharedInMinistry)
                                    || (z.PersonID == x.ID && z.Date.Date == new DateTime(year.Number, 7, 1).Date && z.SharedInMinistry)
                                    || (z.PersonID == x.ID && z.Date.Date == new DateTime(year.Number, 6, 1).Date && z.SharedInMinistry)
                                    || (z.PersonID == x.ID && z.Date.Date == new DateTime(year.Number, 5, 1).Date && z.SharedInMinistry)
                                    || (z.PersonID == x.ID && z.Date.Date == new DateTime(year.Number, 4, 1).Date && z.SharedInMinistry)
                                    || (z.PersonID == x.ID && z.Date.Date == new DateTime(year.Number, 3, 1).Date && z.SharedInMinistry))).ToList();

                Helpers.HelperMethods.ReplaceDocumentText(document, "<ACTIVE_PUBLISHERS_TEXT>", activePublishers.Count().ToString());

                int inactivePublishers = 0;
                // Adds up the new inactive counts from every congregation field service report
                // dated within the service year.
                foreach (var fsr in _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date >= new DateTime(year.Number - 1, 9, 1).Date
                                                                                        && x.Date.Date < new DateTime(year.Number, 9, 1).Date))
                {
                    inactivePublishers += fsr.NewInactivePublishersCount;
                }

                Helpers.HelperMethods.ReplaceDocumentText(document, "<INACTIVE_PUBLISHERS_TEXT>", inactivePublishers.ToString());

                int reactivatedPublishers = 0;
                // Applies the same service-year date window to add up the reactivated counts.
                foreach (var fsr in _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date >= new DateTime(year.Number - 1, 9, 1).Date
                                                                                        && x.Date.Date < new DateTime(year.Number, 9, 1).Date))
                {
                    reactivatedPublishers += fsr.ReactivatedPublishersCount;
                }

                Helpers.HelperMethods.ReplaceDocumentText(document, "<REACTIVATED_PUBLISHERS_TEXT>", reactivatedPublishers.ToString());

                // The deaf, blind and incarcerated counts use the current person flags, limited to
                // people who are not removed and whose privilege is not No. The report year plays
                // no part in these counts.
                Helpers.HelperMethods.ReplaceDocumentText(document, "<DEAF_PUBLISHERS_TEXT>", _nwsDataObject.PersonsListReportHere.Count(x => x.Removed == false && x.Privilege != UI_Objects.Enums.Privilege.No && x.Deaf == true).ToString());
                Helpers.HelperMethods.ReplaceDocumentText(document, "<BLIND_PUBLISHERS_TEXT>", _nwsDataObject.PersonsListReportHere.Count(x => x.Removed == false && x.Privilege != UI_Objects.Enums.Privilege.No && x.Blind == true).ToString());
                Helpers.HelperMethods.ReplaceDocumentText(document, "<INCARCERATED_PUBLISHERS_TEXT>", _nwsDataObject.PersonsListReportHere.Count(x => x.Removed == false && x.Privilege != UI_Objects.Enums.Privilege.No && x.Incarcerated == true).ToString());

                // Only in-person territories are counted, and this same filter is used for both
                // territory counts below.
                Helpers.HelperMethods.ReplaceDocumentText(document, "<TOTAL_NUMBER_OF_TERRITORIES_TEXT>", _nwsDataObject.TerritoriesList.Count(x => x.Type == UI_Objects.Enums.TerritoryTypes.InPerson).ToString());

                int totalNotCompleted = 0;
                foreach (var territory in _nwsDataObject.TerritoriesList.Where(x => x.Type == UI_Objects.Enums.TerritoryTypes.InPerson))
                {
                    // A territory counts as not completed when none of its assignments has a
                    // completion date inside the service year.
                    if (!_nwsDataObject.TerritoryAssignmentsList.Any(x => x.TerritoryID == territory.ID && (x.DateCompleted != null
                                                        && x.DateCompleted!.Value.Date >= new DateTime(year.Number - 1, 9, 1).Date
                                                        && x.DateCompleted!.Value.Date < new DateTime(year.Number, 9, 1).Date)))
                    {
                        totalNotCompleted++;
                    }
                }
                Helpers.HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_NOT_COMPLETED_IN_LAST_SERVICE_YEAR_TEXT>", totalNotCompleted.ToString());

                int totalNotAssigned = 0;
                foreach (var territory in _nwsDataObject.TerritoriesList.Where(x => x.Type == UI_Objects.Enums.TerritoryTypes.InPerson))
                {
                    // A territory counts as not worked when none of its assignments has either an
                    // assigned date or a completed date inside the service year. Only these two
                    // dates are compared, so an assignment with both dates outside the window does
                    // not count as work.
                    if (!_nwsDataObject.TerritoryAssignmentsList.Any(x => x.TerritoryID == territory.ID
                                && ((x.DateAssigned != null && x.DateAssigned!.Value.Date >= new DateTime(year.Number - 1, 9, 1).Date && x.DateAssigned!.Value.Date < new DateTime(year.Number, 9, 1).Date)
                                || ((x.DateCompleted != null && x.DateCompleted!.Value.Date >= new DateTime(year.Number - 1, 9, 1).Date && x.DateCompleted!.Value.Date < new DateTime(year.Number, 9, 1).Date)))))
                    {
                        totalNotAssigned++;
                    }
                }
                Helpers.HelperMethods.ReplaceDocumentText(document, "<TERRITORIES_NOT_WORKED_IN_LAST_SERVICE_YEAR_TEXT>", totalNotAssigned.ToString());

                // The coordinator's name is looked up in PersonsListHere by ID. When no one
                // matches, the placeholder is emptied.
                Models.Person? cobePerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.COBEPersonID);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<COBE_TEXT>", cobePerson != null ? cobePerson.DisplayName : "");

                // The secretary's name is found the same way, and an empty string is used when no
                // person has that ID.
                Models.Person? secretaryPerson = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == _nwsDataObject.Congregation.SecretaryPersonID);
                Helpers.HelperMethods.ReplaceDocumentText(document, "<SECRETARY_TEXT>", secretaryPerson != null ? secretaryPerson.DisplayName : "");


                //Removes all fields
                Regex regex = new("<.*?>");
                // The lazy pattern removes each token on its own, so "<A> x <B>" leaves " x ".
                // This step has to come after every fill, or the placeholders would be erased
                // before they get their values.
                document.Replace(regex, "");

                // A format value outside these four writes no file, yet the method still returns
                // true.
                if (fileFormat == UI_Objects.Enums.ReportFileFormats.Word)
                    document.SaveToFile((outputFile), FileFormat.Docx);
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.PDF)
                    document.SaveToFile((outputFile), FileFormat.PDF);
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.XPS)
                    document.SaveToFile((outputFile), FileFormat.XPS);
                else if (fileFormat == UI_Objects.Enums.ReportFileFormats.Image)
                {
                    // Only the first page, index 0, is rendered as a metafile, which is then
                    // written to disk in PNG format.
                    var bmp = document.SaveToImages(0, ImageType.Metafile);
                    bmp.Save(outputFile, ImageFormat.Png);
                }

            }
            catch (Exception ex)
            {
                // Shows the error through the program's UI object, and returning false tells the
                // caller that the report was not produced.
                Helpers.HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }

            return true;
        }
    }
}
