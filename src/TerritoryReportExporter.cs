/*
 * Fills a document template with a coverage summary of territories and saves it as Word, PDF, XPS
 * or a PNG image. GenerateReport first narrows the view model's territories by type, category and
 * area, and gathers their addresses, apartments and assignments. It then replaces %...%
 * placeholders in the loaded document with localized labels and with counts, percentages and
 * averages computed from that selection. An optional logo goes into a fixed table cell before the
 * save. Any exception thrown on the way is handed to ReportException and turns into a false
 * return.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using static NWS_Desktop.Helpers.HelperMethods;

/// <summary>
/// Builds one report per GenerateReport call; it keeps no state between calls apart from the
/// injected view model.
/// </summary>
internal sealed class TerritoryReportExporter(CongregationDataViewModel nwsManager)
{
    /// <summary>
    /// Every list, label, setting and culture the report reads comes from this view model.
    /// </summary>
    private readonly CongregationDataViewModel _nwsManager = nwsManager;

    /// <summary>
    /// The filters treat 0 (type, areaPosition) and an ID of -1 (category) as "all". A non-zero
    /// type is shifted down by one before it is compared with the territory type enum. It returns
    /// true once the save branch finishes and false if anything throws.
    /// </summary>
    public bool GenerateReport(byte[] congLogoArray,
        int type,
        TerritoryCategory category,
        int areaPosition,
        string templateDocumentPath,
        string outputDocumentPath,
        ExportFormat exportFormat)
    {
        try
        {
            Document document = new Document();

            // The template has to be loaded before any replacement, because every placeholder
            // below is searched for in its text.
            document.LoadFromFile(templateDocumentPath);

            // Example: type 2 keeps territories whose (int)Type is 1. areaPosition indexes
            // TerritoryAreasListWithAll, whose first entry stands for all areas, and the same
            // index is used again for the %AREA% name. Type likewise indexes TerritoryTypesWithAll
            // for %CATEGORY_NAME%.
            List<Territory> TerritoriesToPrint = _nwsManager.TerritoriesList.Where(e => (type == 0 || (int)e.Type == type - 1) && (category.ID == -1 || e.CategoryID == category.ID) && (areaPosition == 0 || e.AreaID == _nwsManager.TerritoryAreasListWithAll.ElementAt(areaPosition).ID)).ToList();
            // A hash set of the selected territory IDs keeps the membership tests in the next
            // queries cheap.
            HashSet<int> TerritoriesToPrintIDList = TerritoriesToPrint.Select(e => e.ID).ToHashSet();
            // Holds the IDs of addresses that own at least one apartment inside the selected
            // territories.
            HashSet<int> TerritoryAddressesApartmentsIDListToPrint = _nwsManager.TerritoryAddressApartmentsList.Where(e => TerritoriesToPrintIDList.Contains(e.TerritoryID)).Select(e => e.TerritoryAddressID).ToHashSet();

            // An address with AddressType 1 is left out when it has apartments here, so that its
            // apartments are counted in its place. Example: such an address with four apartments
            // adds 4 to the total, not 5.
            List<TerritoryAddress> TerritoryAddressesListToPrint = _nwsManager.TerritoryAddressesList.Where(e => TerritoriesToPrintIDList.Contains(e.TerritoryID) && (e.AddressType != 1 || !TerritoryAddressesApartmentsIDListToPrint.Contains(e.ID))).ToList();
            List<TerritoryAddressApartment> TerritoryAddressesApartmentsListToPrint = _nwsManager.TerritoryAddressApartmentsList.Where(e => TerritoriesToPrintIDList.Contains(e.TerritoryID)).ToList();
            // This stays a lazy query with a linear Any over TerritoriesToPrint, so each later
            // enumeration runs the filter again.
            IEnumerable<TerritoryAssignment> TerritoryAssignmentsListToPrint = _nwsManager.TerritoryAssignmentsList.Where(e => TerritoriesToPrint.Any(e2 => e2.ID == e.TerritoryID));

            // Each placeholder ends with %, so a label token such as %TOTAL_TERRITORIES% never
            // matches inside its numeric twin %TOTAL_TERRITORIES_NR%.
            HelperMethods.ReplaceDocumentText(document, "%CONGREGATION_NAME%", _nwsManager.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, "%CONGREGATION_TERRITORY_COVERAGE%", _nwsManager.CongregationLanguageUI.TerritoryCoverage);
            HelperMethods.ReplaceDocumentText(document, "%CATEGORY_NAME%", _nwsManager.CongregationLanguageUI.TerritoryTypesWithAll.ElementAt(type));
            HelperMethods.ReplaceDocumentText(document, "%CATEGORY%", category.DisplayName);
            HelperMethods.ReplaceDocumentText(document, "%AREA%", _nwsManager.TerritoryAreasListWithAll.ElementAt(areaPosition).Name);
            // The date is formatted with the congregation's culture here, while %PRINTED_ON% below
            // uses the current thread culture with the same format string.
            document.Replace("%CURRENT_DATE%", DateTime.Now.ToString(_nwsManager.Settings.DateFormat, _nwsManager.CongregationLanguageCultureInfo), true, true);
            HelperMethods.ReplaceDocumentText(document, "%TOTAL_TERRITORIES%", _nwsManager.CongregationLanguageUI.TotalTerritories);
            HelperMethods.ReplaceDocumentText(document, "%IN_PERSON%", _nwsManager.CongregationLanguageUI.InPerson);
            HelperMethods.ReplaceDocumentText(document, "%BUSINESS%", _nwsManager.CongregationLanguageUI.Business);
            HelperMethods.ReplaceDocumentText(document, "%TELEPHONE%", _nwsManager.CongregationLanguageUI.Phone);
            HelperMethods.ReplaceDocumentText(document, "%LETTER_WRITING%", _nwsManager.CongregationLanguageUI.LetterWriting);
            HelperMethods.ReplaceDocumentText(document, "%TOTAL_ADDRESSES%", _nwsManager.CongregationLanguageUI.TotalAddresses);
            HelperMethods.ReplaceDocumentText(document, "%STATUSES%", _nwsManager.CongregationLanguageUI.Status);
            HelperMethods.ReplaceDocumentText(document, "%LANGUAGES%", _nwsManager.CongregationLanguageUI.Language);
            HelperMethods.ReplaceDocumentText(document, "%STATUS_BEING_WORKED%", _nwsManager.CongregationLanguageUI.CurrentlyBeingWorked);
            HelperMethods.ReplaceDocumentText(document, "%STATUS_COMPLETED_LAST_6_MONTHS%", _nwsManager.CongregationLanguageUI.CompletedLast6Months);
            HelperMethods.ReplaceDocumentText(document, "%STATUS_COMPLETED_LAST_12_MONTHS%", _nwsManager.CongregationLanguageUI.CompletedLast12Months);
            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_COMPLETED_LAST_6_MONTHS%", _nwsManager.CongregationLanguageUI.NotCompletedLast6Months);
            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_COMPLETED_LAST_12_MONTHS%", _nwsManager.CongregationLanguageUI.NotCompletedLast12Months);
            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_WORKED_LAST_6_MONTHS%", _nwsManager.CongregationLanguageUI.NotWorkedLast6Months);
            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_WORKED_LAST_12_MONTHS%", _nwsManager.CongregationLanguageUI.NotWorkedLast12Months);
            HelperMethods.ReplaceDocumentText(document, "%ESTIMATED_TIME_TO_COMPLETE_TERRITORY%", _nwsManager.CongregationLanguageUI.EstimatedTimeToCompleteTerritory);
            HelperMethods.ReplaceDocumentText(document, "%AVERAGE_TIME_TO_COMPLETE_TERRITORY%", _nwsManager.CongregationLanguageUI.AverageTimeToCompleteATerritory);
            HelperMethods.ReplaceDocumentText(document, "%PRINTED_ON%", _nwsManager.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsManager.Settings.DateFormat));

            // The per-type counts that follow use the same filtered list as the total.
            HelperMethods.ReplaceDocumentText(document, "%TOTAL_TERRITORIES_NR%", TerritoriesToPrint.Count().ToString());
            HelperMethods.ReplaceDocumentText(document, "%IN_PERSON_TERRITORIES_NR%", TerritoriesToPrint.Where(e => e.Type == TerritoryTypes.InPerson).Count().ToString());
            HelperMethods.ReplaceDocumentText(document, "%BUSINESS_TERRITORIES_NR%", TerritoriesToPrint.Where(e => e.Type == TerritoryTypes.Business).Count().ToString());
            HelperMethods.ReplaceDocumentText(document, "%TELEPHONE_TERRITORIES_NR%", TerritoriesToPrint.Where(e => e.Type == TerritoryTypes.Phone).Count().ToString());
            HelperMethods.ReplaceDocumentText(document, "%LETTERWRITING_TERRITORIES_NR%", TerritoriesToPrint.Where(e => e.Type == TerritoryTypes.LetterWriting).Count().ToString());
            // The total adds the kept addresses to all apartments, which matches the exclusion
            // made when the address list was built.
            HelperMethods.ReplaceDocumentText(document, "%TOTAL_ADDRESSES_NR%", (TerritoryAddressesListToPrint.Count() + TerritoryAddressesApartmentsListToPrint.Count()).ToString());

            // Address and apartment statuses are pooled so that each status code is counted once
            // across both kinds.
            List<int> allAddresses = [.. TerritoryAddressesListToPrint.Select(e => e.Status), .. TerritoryAddressesApartmentsListToPrint.Select(e => e.Status)];
            // Status 3 is labelled with the do-not-call abbreviation, and statuses 5, 6 and 7 with
            // the three custom button texts. Any other status is not listed.
            var doNotCallAddresses = allAddresses.Count(e => e == 3);
            var CustomOneAddresses = allAddresses.Count(e => e == 5);
            var CustomTwoAddresses = allAddresses.Count(e => e == 6);
            var CustomThreeAddresses = allAddresses.Count(e => e == 7);

            // A line is added only for a status with a non-zero count, and the trailing newline is
            // trimmed afterwards. If every count is zero, the placeholder becomes empty.
            var statusText = string.Empty;
            if (doNotCallAddresses > 0) statusText += _nwsManager.CongregationLanguageUI.DoNotCallAbbreviation + ": " + doNotCallAddresses.ToString() + Environment.NewLine;
            if (CustomOneAddresses > 0) statusText += _nwsManager.CongregationTerritory.AppTerritoryMapCustom1ButtonText + ": " + CustomOneAddresses.ToString() + Environment.NewLine;
            if (CustomTwoAddresses > 0) statusText += _nwsManager.CongregationTerritory.AppTerritoryMapCustom2ButtonText + ": " + CustomTwoAddresses.ToString() + Environment.NewLine;
            if (CustomThreeAddresses > 0) statusText += _nwsManager.CongregationTerritory.AppTerritoryMapCustom3ButtonText + ": " + CustomThreeAddresses.ToString() + Environment.NewLine;
            statusText = statusText.TrimEnd(new char[] { '\r', '\n' });
            HelperMethods.ReplaceDocumentText(document, "%STATUS_LIST%", statusText.ToString());

            // Language IDs are pooled the same way as statuses.
            List<int> allLanguages = [.. TerritoryAddressesListToPrint.Select(e => e.LanguageID), .. TerritoryAddressesApartmentsListToPrint.Select(e => e.LanguageID)];

            var languageText = string.Empty;
            // Lines follow the order of TerritoryAddressLanguages. A language ID that is absent
            // from that list is never shown.
            foreach (Language language in _nwsManager.TerritoryAddressLanguages)
            {
                int Count = allLanguages.Count(e => e == language.ID);

                if (Count > 0)
                {
                    languageText += language.Name + ": " + Count.ToString() + Environment.NewLine;
                }
            }

            languageText = languageText.TrimEnd(new char[] { '\r', '\n' });
            HelperMethods.ReplaceDocumentText(document, "%LANGUAGE_LIST%", languageText);

            // This count is taken from the unfiltered area list, so it does not depend on the
            // selected type, category or area.
            HelperMethods.ReplaceDocumentText(document, "%CATEGORIES_NR%", _nwsManager.TerritoryAreasList.Count.ToString());
            // This counts open assignments (assigned but without a completion date), not
            // territories. A territory with two open assignments therefore adds 2.
            HelperMethods.ReplaceDocumentText(document, "%STATUS_BEING_WORKED_NR%", TerritoryAssignmentsListToPrint.Where(e => e.DateAssigned != null && e.DateCompleted == null).Count().ToString());

            // A territory counts when any of its assignments was completed on or after the
            // calendar date six months before now. Only dates are compared, so the time of day is
            // ignored.
            var completedTerritoriesWithinSixMonths = TerritoriesToPrint.Where(e => TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateCompleted != null && e2.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-6).Date)).Count();
            var completedTerritoriesWithinTwelveMonths = TerritoriesToPrint.Where(e => TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateCompleted != null && e2.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-12).Date)).Count();

            // These are exact complements of the completed counts, so completed plus not completed
            // always equals the total for the same window.
            var NotwCompletedTerritoriesWithinSixMonths = TerritoriesToPrint.Where(e => !TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateCompleted != null && e2.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-6).Date)).Count();
            var NotwCompletedTerritoriesWithinTwelveMonths = TerritoriesToPrint.Where(e => !TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateCompleted != null && e2.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-12).Date)).Count();

            // Each value prints as the count, a newline, then a rounded percentage of the selected
            // territories. Example: 3 of 8 gives 37.5, and Math.Round's default to-even rounding
            // makes it 38%. With no territories selected, 0 / 0.0 is NaN, and that text is what
            // gets written.
            HelperMethods.ReplaceDocumentText(document, "%STATUS_COMPLETED_LAST_6_MONTHS_NR%", completedTerritoriesWithinSixMonths + Environment.NewLine + Math.Round((completedTerritoriesWithinSixMonths / (double)TerritoriesToPrint.Count()) * 100.0d, 0) + "%");
            HelperMethods.ReplaceDocumentText(document, "%STATUS_COMPLETED_LAST_12_MONTHS_NR%", completedTerritoriesWithinTwelveMonths + Environment.NewLine + Math.Round((completedTerritoriesWithinTwelveMonths / (double)TerritoriesToPrint.Count()) * 100.0d, 0) + "%");
            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_COMPLETED_LAST_6_MONTHS_NR%", NotwCompletedTerritoriesWithinSixMonths + Environment.NewLine + Math.Round((NotwCompletedTerritoriesWithinSixMonths / (double)TerritoriesToPrint.Count()) * 100.0d, 0) + "%");
            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_COMPLETED_LAST_12_MONTHS_NR%", NotwCompletedTerritoriesWithinTwelveMonths + Environment.NewLine + Math.Round((NotwCompletedTerritoriesWithinTwelveMonths / (double)TerritoriesToPrint.Count()) * 100.0d, 0) + "%");

            // A territory counts as not worked when, within the window, it has no completion and
            // also no assignment start.
            var territoriesNotWorkedSixMonths = TerritoriesToPrint.Where(e => !TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateCompleted != null && e2.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-6).Date)
                                                                                  && !TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateAssigned != null && e2.DateAssigned.Value.Date >= DateTime.Now.AddMonths(-6).Date)).Count();

            var territoriesNotWorkedTwelveMonths = TerritoriesToPrint.Where(e => !TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateCompleted != null && e2.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-12).Date)
                                                                                    && !TerritoryAssignmentsListToPrint.Any(e2 => e2.TerritoryID == e.ID && e2.DateAssigned != null && e2.DateAssigned.Value.Date >= DateTime.Now.AddMonths(-12).Date)).Count();

            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_WORKED_LAST_6_MONTHS_NR%", territoriesNotWorkedSixMonths + Environment.NewLine + Math.Round((territoriesNotWorkedSixMonths / (double)TerritoriesToPrint.Count()) * 100.0d, 0) + "%");
            HelperMethods.ReplaceDocumentText(document, "%STATUS_NOT_WORKED_LAST_12_MONTHS_NR%", territoriesNotWorkedTwelveMonths + Environment.NewLine + Math.Round((territoriesNotWorkedTwelveMonths / (double)TerritoriesToPrint.Count()) * 100.0d, 0) + "%");

            // Collects the whole-day duration of each finished assignment so they can be averaged.
            var territoriesAssignedAndCompleted = new List<int>();

            // Assignments with a null or DateTime.MinValue date at either end are skipped, so
            // placeholder dates do not produce huge spans.
            foreach (var territory in TerritoryAssignmentsListToPrint.Where(e => e.DateCompleted != null && e.DateCompleted != DateTime.MinValue && e.DateAssigned != null && e.DateAssigned != DateTime.MinValue))
            {
                // TimeSpan.Days keeps only whole days. Example: 10 days and 20 hours gives 10.
                territoriesAssignedAndCompleted.Add((territory.DateCompleted.Value - territory.DateAssigned.Value).Days);
            }

            // The average is rounded to whole days. When no assignment qualifies, the placeholder
            // is cleared rather than averaging an empty list, which would throw.
            HelperMethods.ReplaceDocumentText(document, "%AVERAGE_TIME_TO_COMPLETE_TERRITORY_NR%", territoriesAssignedAndCompleted.Count > 0 ? Math.Round(territoriesAssignedAndCompleted.Average()).ToString() + " " + _nwsManager.CongregationLanguageUI.Days : string.Empty);

            // add is the completion rate per month over the last six months, and the estimate is
            // the territory count divided by that rate. Example: 12 territories with 3 completed
            // gives 0.5 per month, so 24 months.
            double add = completedTerritoriesWithinSixMonths / 6d;
            var result = (int)(TerritoriesToPrint.Count() / add);

            // Any result that is not positive clears the placeholder instead of printing a month
            // count.
            if (result > 0)
            {
                HelperMethods.ReplaceDocumentText(document, "%ESTIMATED_TIME_TO_COMPLETE_TERRITORY_NR%", result.ToString() + " " + _nwsManager.CongregationLanguageUI.Months);
            }
            else
            {
                HelperMethods.ReplaceDocumentText(document, "%ESTIMATED_TIME_TO_COMPLETE_TERRITORY_NR%", string.Empty);
            }

            // The logo is added only when bytes are supplied. It goes into the first paragraph of
            // the first cell in the third table of the first section, so the template needs at
            // least three tables there; otherwise the lookup throws and the method returns false.
            if (congLogoArray != null && congLogoArray.Length > 0)
            {
                var table1 = (document.Sections[0].Tables[2]) as Spire.Doc.Table;

                var paragraph1 = table1.Rows[0].Cells[0].Paragraphs[0];

                // The picture is appended after any existing content of that paragraph.
                paragraph1.AppendPicture(System.Drawing.Image.FromStream(new MemoryStream(congLogoArray)));
            }

            // A format matching none of the four branches saves nothing, yet the method still
            // returns true.
            if (exportFormat == ExportFormat.Word)
            {
                document.SaveToFile(outputDocumentPath, Spire.Doc.FileFormat.Docx);
            }
            else if (exportFormat == ExportFormat.PDF)
            {
                document.SaveToFile(outputDocumentPath, Spire.Doc.FileFormat.PDF);
            }
            else if (exportFormat == ExportFormat.XPS)
            {
                document.SaveToFile(outputDocumentPath, Spire.Doc.FileFormat.XPS);
            }
            else if (exportFormat == ExportFormat.Image)
            {
                // Only the first page is rendered, as a metafile, and it is then written out in
                // PNG format.
                var image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                image.Save(outputDocumentPath, ImageFormat.Png);
            }

            // Closing happens only after the save, because the save still needs the open document.
            document.Close();

            return true;
        }
        catch (Exception e)
        {
            // The exception goes to the program UI for reporting, and the false return tells the
            // caller that no file should be expected.
            ReportException(e, _nwsManager.ProgramUI);

            return false;
        }
    }
}
