/*
 * Fills a Spire.Doc template with a list of people and saves it as Word, RTF, PDF or a PNG of the
 * first page. ExportPersonDocument replaces the header placeholders and sorts the list, grouped by
 * family when filter 1 is selected. It then builds one text block of labels, optionally followed
 * by privilege and pioneer lines from GetPublisherDetailsInt, and puts it in place of the
 * publishers placeholder. Progress goes to the shared view model, and any exception is reported
 * and turned into a false result.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


internal sealed class PersonListExporter(CongregationDataViewModel f)
{
    private readonly CongregationDataViewModel mw = f; // Reference to the congregation data

    // Method to export the person list
    public bool ExportPersonDocument(List<Person> personList, string addressType, bool showMargins, NameFormat bType, string inputFile, string outputFile, ExportFormat ftType)
    {
        try
        {
            mw.WaitingProgressPercent = 0; // Set progress to zero for printing

            // Each person adds an equal share of 100 percent, e.g. 4 people give 25 each. With an
            // empty list the share is infinite, but the loop never runs, so progress stays at 0.
            double oneUnit = 100 / (double)personList.Count;
            // Load the document template
            Document doc = new();
            doc.LoadFromFile(inputFile);

            // The filter caption is looked up by the selected filter index, so that index must be
            // valid for the caption collection.
            HelperMethods.ReplaceDocumentText(doc, ("{FILTERS}"), mw.PersonsViewFiltersCongregationUI![mw.SelectedPersonFilter]);
            HelperMethods.ReplaceDocumentText(doc, ("{CONGREGATION}"), mw.Congregation!.Name!);
            // The placeholder here comes from the string resolver rather than a literal, and the
            // caller's address type replaces it.
            HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280861201), addressType);
            HelperMethods.ReplaceDocumentText(doc, ("{PRINTED}"), $"{mw.CongregationLanguageUI!.Printed!}: {DateTime.Now.ToString(mw.Settings.DateFormat!)}");

            string allDocumentText = string.Empty;
            if (mw.SelectedPersonFilter == 1)
            {
                // People of one FamilyID stay together, and the head sorts first because a
                // descending sort puts true before false. The rest follow by reversed name.
                personList = personList.OrderBy(on => on.FamilyID).ThenByDescending(a => a.FamilyHead).ThenBy(on => on.FullNameReverse).ToList();
            }
            else
            {
                personList = personList.OrderBy(on => on.FullNameReverse).ToList();
            }
            foreach (Person person in personList)
            {
                mw.WaitingProgressPercent += oneUnit;
                // In family mode, members who are not the head get an extra leading line break
                // before their label.
                if (mw.SelectedPersonFilter == 1 && !person.FamilyHead)
                {
                    allDocumentText += "\n" + mw.GetPersonLabel(person.ID, bType, false);
                }
                else
                {
                    allDocumentText += mw.GetPersonLabel(person.ID, bType, false);
                }
                // Add other publisher details
                if (showMargins)
                {
                    // The details line is empty when the person has neither a listed privilege nor
                    // a pioneer status, which leaves a blank line.
                    allDocumentText += "\n" + GetPublisherDetailsInt(person) + "\n";
                }
                else
                {
                    allDocumentText += "\n";
                }
            }

            // Replace text
            HelperMethods.ReplaceDocumentText(doc, ("\n{PUBLISHERS}"), allDocumentText);

            // Save the final document
            if (ftType == ExportFormat.Word)
            {
                doc.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
            }
            else if (ftType == ExportFormat.RTF)
            {
                doc.SaveToFile(outputFile, Spire.Doc.FileFormat.Rtf);
            }
            else if (ftType == ExportFormat.PDF)
            {
                doc.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
            }
            else if (ftType == ExportFormat.Image)
            {
                // Only the first page is rendered, and it is saved as PNG whatever the file
                // extension.
                Image image = doc.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                image.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
            }

            doc.Close();
            return true;
        }
        catch (Exception ex)
        {
            // Handle any exceptions
            HelperMethods.ReportException(ex, mw.ProgramUI);
            // The exception is reported through the program UI and not rethrown, so callers only
            // see false.
            return false;
        }
    }

    // Method to generate publisher details
    private string GetPublisherDetailsInt(Person person)
    {
        string returnStr = string.Empty;
        // Only these four privileges produce an entry, wrapped in resolved prefix and suffix
        // strings; any other privilege adds nothing.
        if (person.Privilege == Privilege.E || person.Privilege == Privilege.MS || person.Privilege == Privilege.PUB || person.Privilege == Privilege.UBP)
        {
            returnStr += StringResolver.GetString(-280914441) + UiLabelResolver.GetPrivilegeLabel(mw.CongregationLanguageUI!, person.Privilege, true, string.Empty) + StringResolver.GetString(-280914433);
        }

        // Pioneer status
        if (person.PioneerStatus == PioneerStatusTypes.SpecialPioneer)
        {
            // The three pioneer branches build the same text from the status label, and any other
            // status adds nothing. Without a listed privilege the result starts with the
            // separator.
            returnStr += " - " + UiLabelResolver.GetPioneerStatusLabel(mw.CongregationLanguageUI!, person.PioneerStatus, true, string.Empty) + StringResolver.GetString(-280914433);
        }
        else if (person.PioneerStatus == PioneerStatusTypes.RegularPioneer)
        {
            returnStr += " - " + UiLabelResolver.GetPioneerStatusLabel(mw.CongregationLanguageUI!, person.PioneerStatus, true, string.Empty) + StringResolver.GetString(-280914433);
        }
        else if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
        {
            returnStr += " - " + UiLabelResolver.GetPioneerStatusLabel(mw.CongregationLanguageUI!, person.PioneerStatus, true, string.Empty) + StringResolver.GetString(-280914433);
        }
        return returnStr;
    }
}
