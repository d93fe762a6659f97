/*
 * Builds a literature-request report from a template document. It collects four name lists: people
 * wanting printed Watchtower or workbook copies, each in regular or large print. It also lists
 * other requests, then writes the counts, lists, congregation name and print date into the
 * template's placeholder tokens. The filled document is saved in the chosen export format, and any
 * failure is reported and signalled by a false return.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

internal sealed class LiteratureReportBuilder
{
    /// <summary>
    /// Shared view model that supplies the people, requests, literature items, localized labels and
    /// settings the report reads.
    /// </summary>
    private readonly CongregationDataViewModel State;

    public LiteratureReportBuilder(CongregationDataViewModel state)
    {
        this.State = state;
    }

    /// <summary>
    /// Returns true after filling the template at filePath and saving it to saveFilePath, or false
    /// if any step throws; personListType only affects how each name is rendered.
    /// </summary>
    public bool GenerateLiteratureDocument(NameFormat personListType, string filePath, string saveFilePath, ExportFormat fileType)
    {
        try
        {
            // Each of the four blocks below yields either the localized None text or one display
            // name per line, sorted by FullNameReverse, with a newline after every name including
            // the last.
            var litRequestsString = String.Empty;
            // Regular-print requesters exclude anyone flagged for large print, so a person with
            // both flags appears only in the large-print list. persons1 is a deferred query, so
            // each later Count() re-enumerates PersonsListHere.
            var persons1 = State.PersonsListHere.Where(a => a.PrintedStudyWatchtower && !a.PrintedStudyWatchtowerLarge);
            if (persons1.Count() == 0)
            {
                litRequestsString = State.CongregationLanguageUI.None;
            }
            else
            {
                foreach (var pub in persons1.OrderBy(a => a.FullNameReverse))
                {
                    litRequestsString += HelperMethods.GetPersonDisplayName(pub, personListType) + Environment.NewLine;
                }
            }
            var litRequestsString2 = string.Empty;
            var persons2 = State.PersonsListHere.Where(a => a.PrintedStudyWatchtowerLarge);
            if (persons2.Count() == 0)
            {
                litRequestsString2 = State.CongregationLanguageUI.None;
            }
            else
            {
                foreach (var pub in persons2.OrderBy(a => a.FullNameReverse))
                {
                    litRequestsString2 += HelperMethods.GetPersonDisplayName(pub, personListType) + Environment.NewLine;
                }
            }
            var litRequestsString3 = string.Empty;
            // Same split for workbooks: the regular list excludes large-print requesters, and the
            // large-print list takes everyone with that flag.
            var persons3 = State.PersonsListHere.Where(a => a.PrintedMeetingWorkbook && !a.PrintedMeetingWorkbookLarge);
            if (persons3.Count() == 0)
            {
                litRequestsString3 = State.CongregationLanguageUI.None;
            }
            else
            {
                foreach (var pub in persons3.OrderBy(a => a.FullNameReverse))
                {
                    litRequestsString3 += HelperMethods.GetPersonDisplayName(pub, personListType) + Environment.NewLine;
                }
            }
            var litRequestsString4 = string.Empty;
            var persons4 = State.PersonsListHere.Where(a => a.PrintedMeetingWorkbookLarge);
            if (persons4.Count() == 0)
            {
                litRequestsString4 = State.CongregationLanguageUI.None;
            }
            else
            {
                foreach (var pub in persons4.OrderBy(a => a.FullNameReverse))
                {
                    litRequestsString4 += HelperMethods.GetPersonDisplayName(pub, personListType) + Environment.NewLine;
                }
            }
            var otherLitsString = string.Empty;
            // Only requests whose Status equals 5 are listed. Each becomes one line of title,
            // localized Language label and value, and localized Quantity label and value,
            // separated by commas.
            foreach (LiteratureRequest request in State.LiteratureRequestsList.Where(a => a.Status == 5))
            {
                var litTitle = request.LiteratureItemFreeText;
                // Free text wins over the catalogue entry. When it is blank, the title comes from
                // LiteratureItemsList by ID; if no item matches, the blank free text stays and the
                // line starts with an empty title.
                if (String.IsNullOrWhiteSpace(litTitle))
                {
                    var litItem = State.LiteratureItemsList.FirstOrDefault(a => a.ID == request.LiteratureItemID);
                    if (litItem != null)
                    {
                        litTitle = litItem.FullTitle;
                    }
                }
                otherLitsString += $"{litTitle}, {State.CongregationLanguageUI.Language}: {request.Language}, {State.CongregationLanguageUI.Quantity}: {request.Quantity}{Environment.NewLine}";
            }
            var _Document = new Document();
            _Document.LoadFromFile(filePath);
            _Document.ReplaceDocumentText("<originated-date>", State.CongregationLanguageUI.LiteratureRequestsRecurring);
            _Document.ReplaceDocumentText("<congregation-name>", State.Congregation.Name);
            // Count() re-runs the deferred query, so three matching people put the localized label
            // followed by ": 3" into the token.
            _Document.ReplaceDocumentText("<watchtowers1>", $"{State.CongregationLanguageUI.PrintedStudyWatchtower}: {persons1.Count()}");
            _Document.ReplaceDocumentText("<watchtowers2>", $"{State.CongregationLanguageUI.PrintedStudyWatchtower}{State.CongregationLanguageUI.SPACECHAR}{State.CongregationLanguageUI.LargePrint}: {persons2.Count()}");
            _Document.ReplaceDocumentText("<workbooks1>", $"{State.CongregationLanguageUI.PrintedMeetingWorkbook}: {persons3.Count()}");
            _Document.ReplaceDocumentText("<workbooks2>", $"{State.CongregationLanguageUI.PrintedMeetingWorkbook}{State.CongregationLanguageUI.SPACECHAR}{State.CongregationLanguageUI.LargePrint}: {persons4.Count()}");
            // The -counter tokens receive the regular-print name lists and the -count tokens the
            // large-print lists.
            _Document.ReplaceDocumentText("<watchtower-publishers-counter>", litRequestsString);
            _Document.ReplaceDocumentText("<watchtower-publishers-count>", litRequestsString2);
            _Document.ReplaceDocumentText("<workbook-publishers-counter>", litRequestsString3);
            _Document.ReplaceDocumentText("<workbook-publishers-count>", litRequestsString4);
            // When there are no other requests, both the heading and the list placeholders are
            // cleared.
            if (!String.IsNullOrWhiteSpace(otherLitsString))
            {
                _Document.ReplaceDocumentText("<other-lit-text>", State.CongregationLanguageUI.OtherLiteratureRequestsRecurring);
                _Document.ReplaceDocumentText("<other-lit>", otherLitsString);
            }
            else
            {
                _Document.ReplaceDocumentText("<other-lit-text>", string.Empty);
                _Document.ReplaceDocumentText("<other-lit>", string.Empty);
            }
            _Document.ReplaceDocumentText("<Printed-On>", $"{State.CongregationLanguageUI.Printed}: {DateTime.Now.ToString(State.Settings.DateFormat)}");
            // The <month-date> token is cleared through the regex overload of Replace rather than
            // ReplaceDocumentText.
            Regex regex = new Regex($@"<month-date>");
            _Document.Replace(regex, string.Empty);

            // Word, ODT and RTF are saved directly. The jpeg choice renders page 0 to an image and
            // writes it with PNG encoding. Any other format value saves nothing but still returns
            // true.
            if (fileType == ExportFormat.word)
            {
                _Document.SaveToFile(saveFilePath, FileFormat.Docx);
            }
            else if (fileType == ExportFormat.odt)
            {
                _Document.SaveToFile(saveFilePath, FileFormat.Odt);
            }
            else if (fileType == ExportFormat.rtf)
            {
                _Document.SaveToFile(saveFilePath, FileFormat.Rtf);
            }
            else if (fileType == ExportFormat.jpeg)
            {
                var imageFile = _Document.SaveToImages(0, ImageType.Bitmap);
                imageFile.Save(saveFilePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            _Document.Close();
            return true;
        }
        catch (Exception ex)
        {
            // Errors go to the program UI's exception reporter instead of propagating, so the
            // caller sees only false.
            HelperMethods.ReportException(ex, State.ProgramUI);
            return false;
        }
    }
}
