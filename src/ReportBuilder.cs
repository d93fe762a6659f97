using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Interface;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;

/// <summary>
/// Fills Word documents built with the Spire.Doc library, such as student assignment slips,
/// by replacing template placeholders and marking checkbox tables.
/// </summary>
internal sealed class ReportBuilder
{
    private readonly CongregationDataViewModel _server;
    private Document _document;
    private ParagraphStyle _checkboxStyle;
    private List<int> _partNumbers;
    private OtherGroup _languageGroup;

    public ReportBuilder(CongregationDataViewModel server)
    {
        _server = server;
    }

    /// <summary>
    /// Replaces the placeholders of an assignment slip template with the values of the given assignment.
    /// </summary>
    private void FillAssignmentSlip(Document document, ProgramUI ui)
    {
        if (ui == null)
            return;

        // The two heading lines are set only when both have text; otherwise the heading
        // placeholder stays as it is in the template.
        if (!string.IsNullOrWhiteSpace(ui.S89HeadingLine1) && !string.IsNullOrWhiteSpace(ui.S89HeadingLine2))
        {
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860741), ui.S89HeadingLine1 + Environment.NewLine + ui.S89HeadingLine2);
        }

        // Each call replaces one template placeholder. A slip missing a placeholder just has
        // nothing replaced for it.
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280856456), ui.Name);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861472), ui.AssistantCLM);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869338), ui.Date);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860677), ui.PartNo);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860725), ui.Assignment);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861324), ui.BibleReading);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860892), ui.ToBeGivenIn);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280868732), ui.MainHall);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860867), ui.AuxiliaryClassroom1);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860909), ui.AuxiliaryClassroom2);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860815), ui.S89NoteToStudent);
        // The two message parts are joined by ui.SPACECHAR into the single text that fills this
        // placeholder.
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860844), ui.S89NoteToStudentMessagePart1 + ui.SPACECHAR + ui.S89NoteToStudentMessagePart2);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861002), StringResolver.GetString(-280861051));
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861042), StringResolver.GetString(-280861032));
    }

    /// <summary>
    /// Writes a checked box into the first cell of the selected row (1-based) and unchecked boxes into the other two rows.
    /// </summary>
    private void MarkCheckboxRows(ITable table, int selectedRow)
    {
        // The table must have at least three rows with a paragraph in the first cell of each. A
        // selectedRow outside 1 to 3 leaves all three boxes unchecked.
        for (int row = 0; row <= 2; row++)
        {
            string symbol = row + 1 == selectedRow ? GetCheckedSymbol() : '¨'.ToString();
            Paragraph paragraph = ((Body)table[row, 0]).Paragraphs[0];
            // The symbol is appended, so running this twice on the same table leaves two symbols
            // in each cell.
            paragraph.AppendText(symbol);
            // _checkboxStyle must be set before this is called, because its font is what draws
            // these characters as boxes.
            paragraph.ApplyStyle(_checkboxStyle.Name);
        }
    }

    private string GetCheckedSymbol()
    {
        return 'þ'.ToString();
    }
}
