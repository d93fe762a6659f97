/*
 * Exports a Life and Ministry schedule through a printer and checks that one section of an open
 * Spire.Doc template holds the expected tables and row counts. The layout check reads the workbook
 * field. On a mismatch it logs the counts, shows a modal message on the UI thread and closes the
 * document before returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;
using PublicSpeakerSharing;
using Spire.Doc;

internal sealed class DocumentTableValidator
{
    private readonly CongregationDataViewModel viewModel;
    private List<int> workbookTableCounts;
    /// <summary>
    /// Must hold an open document before HasExpectedTableLayout runs, because that method closes it
    /// whenever it returns false.
    /// </summary>
    private Document workbook;
    private OtherGroup otherGroup;

    /// <summary>
    /// Creates a template audit helper for the current workbook session.
    /// </summary>
    public DocumentTableValidator(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
        this.workbookTableCounts = null;
        this.workbook = null;
        this.otherGroup = null;
    }

    public (bool, List<int>) ExportLifeAndMinistrySchedule(OtherGroup selectedLanguageGroup, List<ServiceWeek> weeks, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, ReportTemplate template, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        // Casts the NameFormat value to NameFormats and passes the printer's result through
        // ReportPersonKeys.ToPersonIDs.
        return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.LifeAndMinistryMeeting.LifeAndMinistrySchedulePrinter(viewModel).SaveSchedule(selectedLanguageGroup, weeks, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, template, outputPath, format));
    }

    /// <summary>
    /// Returns whether a template section has the expected tables and rows, and warns the user when it does not.
    /// </summary>
    private bool HasExpectedTableLayout(int sectionIndex, string templatePath, int tableCount, int rowCount)
    {
        // A row count of zero means there is no layout to check, so the template passes without
        // the document being read.
        if (rowCount == 0)
            return true;

        // The section must be the document's last one. Example: sectionIndex 0, tableCount 3 and
        // rowCount 5 pass only with one section holding four tables whose last three each have
        // five rows.
        if (this.workbook.Sections.Count == sectionIndex + 1)
        {
            if (tableCount == 0 || this.workbook.Sections[sectionIndex].Tables.Count == tableCount + 1)
            {
                // The first table is skipped. With tableCount 0 the number of tables is not
                // checked, but the rows still are.
                if (this.workbook.Sections[sectionIndex].Tables.Cast<Table>().Skip(1).All(table => table.Rows.Count == rowCount))
                    return true;
            }
        }

        var compareText = sectionIndex < this.workbook.Sections.Count
            ? string.Join(", ", this.workbook.Sections[sectionIndex].Tables.Cast<Table>().Select(table => table.Rows.Count))
            : string.Empty;
        DiagnosticLogger.WriteErrorLog(
            string.Format("Workbook Outline: ({0}, section: {1}, with sections: {2}, tables in section: {3}, midweek frames: {4} vs workbook location rows: {5})",
                templatePath, sectionIndex, this.workbook.Sections.Count, tableCount, rowCount, compareText),
            null,
            "Template Layout Check",
            false);
        // Invoke waits for the dialog to close, so a caller on a background thread blocks until
        // the user answers.
        Application.Current.Dispatcher.Invoke(() =>
        {
            new TwoLineMessageWindow(this.viewModel.ProgramUI.TemplateLayoutIncompatibleMessage, templatePath) { Owner = Application.Current.MainWindow }.ShowDialog();
        });
        this.workbook.Close();
        return false;
    }
}
