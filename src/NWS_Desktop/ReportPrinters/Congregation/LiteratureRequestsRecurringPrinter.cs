/*
 * Builds the recurring literature report from a Word template. It lists persons who receive
 * printed study editions, regular or large print, in four groups, plus other requests marked with
 * status 5. Save builds each list as newline-separated names sorted by reversed full name and
 * substitutes the lists and their counts into placeholders. It then strips every placeholder still
 * left and saves in the chosen format. All data and labels come from the NWSDataObject given to
 * the constructor, and nothing is kept between calls.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.Congregation
{
    class LiteratureRequestsRecurringPrinter
    {
        /// <summary>
        /// Provides persons, requests, literature items, localized labels, the date format and the
        /// error reporter.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        public LiteratureRequestsRecurringPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public bool Save(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                var personsStudyWatchtower = "";

                // Large print takes priority: a person flagged for both regular and large printed
                // copies is counted only in the large group, so no one appears twice.
                var personsForWatchtowerStudy = _nwsDataObject.PersonsListHere.Where(x => x.PrintedStudyWatchtower == true && x.PrintedStudyWatchtowerLarge == false);
                // The Where query is lazy, so each Count() here and in the headings, and the
                // foreach below, run the filter again over PersonsListHere.
                if (personsForWatchtowerStudy.Count() == 0)
                {
                    // An empty group shows the localized None text instead of an empty
                    // placeholder.
                    personsStudyWatchtower = _nwsDataObject.CongregationLanguageUI.None;
                }
                else
                {
                    foreach (Person person in personsForWatchtowerStudy.OrderBy(x => x.FullNameReverse))
                    {
                        // Every name ends with a line break, including the last one.
                        personsStudyWatchtower += HelperMethods.GetPersonName(person, nameFormat) + Environment.NewLine;
                    }
                }

                var personsStudyWatchtowerLarge = "";

                var personsForWatchtowerStudyLarge = _nwsDataObject.PersonsListHere.Where(x => x.PrintedStudyWatchtowerLarge == true);
                if (personsForWatchtowerStudyLarge.Count() == 0)
                {
                    personsStudyWatchtowerLarge = _nwsDataObject.CongregationLanguageUI.None;
                }
                else
                {
                    foreach (Person person in personsForWatchtowerStudyLarge.OrderBy(x => x.FullNameReverse))
                    {
                        personsStudyWatchtowerLarge += HelperMethods.GetPersonName(person, nameFormat) + Environment.NewLine;
                    }
                }

                var personsStudyMeetingWorkbook = "";

                // Same exclusion for the meeting workbook: the large-print flag removes a person
                // from the regular list.
                var personsForMeetingWorkbookStudy = _nwsDataObject.PersonsListHere.Where(x => x.PrintedMeetingWorkbook == true && x.PrintedMeetingWorkbookLarge == false);
                if (personsForMeetingWorkbookStudy.Count() == 0)
                {
                    personsStudyMeetingWorkbook = _nwsDataObject.CongregationLanguageUI.None;
                }
                else
                {
                    foreach (Person person in personsForMeetingWorkbookStudy.OrderBy(x => x.FullNameReverse))
                    {
                        personsStudyMeetingWorkbook += HelperMethods.GetPersonName(person, nameFormat) + Environment.NewLine;
                    }
                }

                var personsStudyMeetingWorkbookLarge = "";

                var personsForMeetingWorkbookStudyLarge = _nwsDataObject.PersonsListHere.Where(x => x.PrintedMeetingWorkbookLarge == true);
                if (personsForMeetingWorkbookStudyLarge.Count() == 0)
                {
                    personsStudyMeetingWorkbookLarge = _nwsDataObject.CongregationLanguageUI.None;
                }
                else
                {
                    foreach (Person person in personsForMeetingWorkbookStudyLarge.OrderBy(x => x.FullNameReverse))
                    {
                        personsStudyMeetingWorkbookLarge += HelperMethods.GetPersonName(person, nameFormat) + Environment.NewLine;
                    }
                }

                var otherReoccuringRequests = "";
                // Only requests with Status 5 are listed, in the order they have in
                // LiteratureRequestsList.
                foreach (LiteratureRequest item in _nwsDataObject.LiteratureRequestsList.Where(x => x.Status == 5))
                {
                    var itemTitle = item.LiteratureItemFreeText;
                    // Blank free text falls back to the catalogue item's FullTitle; an unknown
                    // LiteratureItemID keeps the blank text.
                    if (string.IsNullOrWhiteSpace(itemTitle))
                    {
                        LiteratureItem literatureItem = _nwsDataObject.LiteratureItemsList.FirstOrDefault(x => x.ID == item.LiteratureItemID);
                        if (literatureItem != null)
                        {
                            itemTitle = literatureItem.FullTitle;
                        }
                    }

                    // Each entry reads title, then language and quantity with localized labels,
                    // e.g. a title with language English and quantity 3 becomes "title, Language:
                    // English, Quantity: 3" followed by a line break.
                    otherReoccuringRequests += itemTitle + ", " + _nwsDataObject.CongregationLanguageUI.Language + ": " + item.Language + ", " + _nwsDataObject.CongregationLanguageUI.Quantity + ": " + item.Quantity.ToString() + Environment.NewLine;
                }

                var document = new Document();

                document.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.LiteratureRequestsRecurring);
                // Headings carry the group size in parentheses, such as "(3)", taken from the same
                // filters as the name lists.
                HelperMethods.ReplaceDocumentText(document, "<WATCHTOWER_STUDY>", _nwsDataObject.CongregationLanguageUI.PrintedStudyWatchtower + " (" + personsForWatchtowerStudy.Count().ToString() + ")");
                // SPACECHAR from the localized labels joins the heading and the large-print word.
                HelperMethods.ReplaceDocumentText(document, "<WATCHTOWER_STUDY_LARGE>", _nwsDataObject.CongregationLanguageUI.PrintedStudyWatchtower + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.LargePrint + " (" + personsForWatchtowerStudyLarge.Count().ToString() + ")");
                HelperMethods.ReplaceDocumentText(document, "<MEETING_WORKBOOK>", _nwsDataObject.CongregationLanguageUI.PrintedMeetingWorkbook + " (" + personsForMeetingWorkbookStudy.Count().ToString() + ")");
                HelperMethods.ReplaceDocumentText(document, "<MEETING_WORKBOOK_LARGE>", _nwsDataObject.CongregationLanguageUI.PrintedMeetingWorkbook + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.LargePrint + " (" + personsForMeetingWorkbookStudyLarge.Count().ToString() + ")");
                HelperMethods.ReplaceDocumentText(document, "<WATCHTOWER_STUDY_PERSONS>", personsStudyWatchtower);
                HelperMethods.ReplaceDocumentText(document, "<WATCHTOWER_STUDY_LARGE_PERSONS>", personsStudyWatchtowerLarge);
                HelperMethods.ReplaceDocumentText(document, "<MEETING_WORKBOOK_PERSONS>", personsStudyMeetingWorkbook);
                HelperMethods.ReplaceDocumentText(document, "<MEETING_WORKBOOK_LARGE_PERSONS>", personsStudyMeetingWorkbookLarge);

                // With no recurring requests, both placeholders are left for the cleanup below, so
                // the section title disappears too.
                if (!string.IsNullOrWhiteSpace(otherReoccuringRequests))
                {
                    HelperMethods.ReplaceDocumentText(document, "<OTHER_REOCCURING_REQUESTS_TITLE>", _nwsDataObject.CongregationLanguageUI.OtherLiteratureRequestsRecurring);
                    HelperMethods.ReplaceDocumentText(document, "<OTHER_REOCCURING_REQUESTS>", otherReoccuringRequests);
                }

                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // This must run after every substitution. The non-greedy pattern removes each
                // remaining <...> token within a line, including any angle-bracketed text that the
                // substituted names or titles contain.
                Regex regexText = new Regex("<.*?>");
                document.Replace(regexText, "");

                // An unmatched format writes no file; Image saves only the first page, encoded as
                // PNG.
                if (fileFormat == ReportFileFormats.Word)
                {
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    var first = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    first.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                document.Close();

                return true;
            }
            catch (Exception exce)
            {
                // Any failure is reported through ReportException and the method returns false;
                // success returns true after closing the document.
                HelperMethods.ReportException(exce, _nwsDataObject.ProgramUI);
            }

            return false;
        }
    }
}
