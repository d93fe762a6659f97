/*
 * Builds printable midweek assignment slips by copying a Word template once per assignment and
 * filling its placeholders through Spire.Doc. ExportAssignmentSlips walks the chosen weeks'
 * schedules and decides who gets a slip. For each person it loads or appends the template, calls
 * FillAssignmentSlip for the fixed labels, replaces the per-person values and marks the classroom
 * boxes with MarkCheckboxRows. The current document and its checkbox style are fields shared by
 * these methods. The style must therefore exist before any box is marked, and SaveSlips, which
 * closes the document, must run only after every slip meant for that file.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Interface;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Fills Word documents built with the Spire.Doc library, such as student assignment slips,
/// by replacing template placeholders and marking checkbox tables.
/// </summary>
internal sealed class ReportBuilder
{
    /// <summary>
    /// Source of the schedules, assignments, person labels, settings and language resources used
    /// throughout the export.
    /// </summary>
    private readonly CongregationDataViewModel _server;
    /// <summary>
    /// The document being built. It is replaced for every slip when slips are sent individually;
    /// otherwise all slips share it until SaveSlips writes and closes it.
    /// </summary>
    private Document _document;
    /// <summary>
    /// Style using the Wingdings font, added to each newly created document; MarkCheckboxRows
    /// applies it by name so the box characters show as symbols.
    /// </summary>
    private ParagraphStyle _checkboxStyle;
    private List<int> _partNumbers;
    /// <summary>
    /// Language group of the current export, set at the start of ExportAssignmentSlips and used for
    /// every schedule and assignment lookup.
    /// </summary>
    private OtherGroup _languageGroup;

    public ReportBuilder(CongregationDataViewModel server)
    {
        _server = server;
    }

    /// <summary>
    /// One slip (one copy of the template) per assignment of the selected weeks: the students of the
    /// Bible reading and the apply parts, their assistants, or the other parts of the meeting, as
    /// the slip option says. The first table of each slip holds the three classroom check boxes.
    /// Sent individually, each slip is saved to the attachments folder on its own.
    /// </summary>
    public (bool, List<int>) ExportAssignmentSlips(OtherGroup selectedLanguageGroup, List<ServiceWeek> weeks, AssignmentSlipOption slipOption, bool showContactDetails, bool sendIndividually, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat format)
    {
        // Filled as slips are made, so on failure the caller still gets the people whose slips
        // were built before the exception.
        List<int> personIDs = new List<int>();
        try
        {
            // Without a selection, the first midweek language group is used. A group ID above zero
            // takes that group's interface text and culture; otherwise the congregation's are
            // used.
            _languageGroup = selectedLanguageGroup ?? _server.LanguageGroupsMidweekMeeting.FirstOrDefault();
            ProgramUI ui = _languageGroup.ID > 0 ? _languageGroup.LanguageUI : _server.CongregationLanguageUI;
            var culture = _languageGroup.ID > 0 ? _languageGroup.LanguageCultureInfo : _server.CongregationLanguageCultureInfo;
            // Example: AssistantSlips gives students false, assistants true and others false,
            // while AllSlips sets all three.
            bool students = slipOption != AssignmentSlipOption.AssistantSlips && slipOption != AssignmentSlipOption.NonStudentSlips;
            bool assistants = slipOption == AssignmentSlipOption.AssistantSlips || slipOption == AssignmentSlipOption.StudentAndAssistantSlips || slipOption == AssignmentSlipOption.AllSlips;
            bool others = slipOption == AssignmentSlipOption.NonStudentSlips || slipOption == AssignmentSlipOption.AllSlips;
            int slips = 0;
            // Schedules are matched on the date part only and on the language group, so weeks
            // without a schedule for the group yield no slips.
            foreach (var schedule in weeks.Select(w => _server.CLMSchedulesList.FirstOrDefault(s => s.Date.Date == w.Date.Date && s.LanguageGroupID == _languageGroup.ID)).Where(s => s != null))
            {
                // Bible reading is part 3, and apply parts count up from 4 in order.
                var parts = new List<(PartTypes part, PartTypes assistant, int number, string title)> { (PartTypes.BibleReading, PartTypes.Unknown, 3, ui.BibleReading) };
                int number = 4;
                foreach (var (part, assistant, type) in new[] { (PartTypes.Apply1, PartTypes.Apply1Assistant, schedule.Apply1Type), (PartTypes.Apply2, PartTypes.Apply2Assistant, schedule.Apply2Type), (PartTypes.Apply3, PartTypes.Apply3Assistant, schedule.Apply3Type), (PartTypes.Apply4, PartTypes.Apply4Assistant, schedule.Apply4Type) })
                {
                    // An apply part whose type is 0 gets no entry and uses up no number.
                    if (type != 0) parts.Add((part, assistant, number++, _server.GetCLMPartTitle(schedule.Date, part, _languageGroup.ID)));
                }
                var otherParts = new List<(PartTypes part, PartTypes assistant, int number, string title)> { (PartTypes.TreasuresTalk, PartTypes.Unknown, 1, ui.TreasuresTalk), (PartTypes.SpiritualGems, PartTypes.Unknown, 2, ui.SpiritualGems) };
                // The counter carries on after the last apply part. With only Apply1 and Apply2 (4
                // and 5), Living1 to CBS become 6, 7, 8 and 9, while the Treasures talk and
                // Spiritual gems stay 1 and 2.
                foreach (var part in new[] { PartTypes.Living1, PartTypes.Living2, PartTypes.Living3, PartTypes.CBS })
                {
                    otherParts.Add((part, PartTypes.Unknown, number++, _server.GetCLMPartTitle(schedule.Date, part, _languageGroup.ID)));
                }

                // Non-student parts join the loop only when the option includes them.
                foreach (var (part, assistant, partNumber, title) in parts.Concat(others ? otherParts : new()))
                {
                    // Student parts are looked up for all three classrooms, other parts only for
                    // the first.
                    for (int school = 1; school <= (otherParts.Any(p => p.part == part) ? 1 : 3); school++)
                    {
                        int studentID = _server.GetCLMAssignmentPersonID(schedule.Date, part, school, _languageGroup.ID);
                        int assistantID = assistant == PartTypes.Unknown ? 0 : _server.GetCLMAssignmentPersonID(schedule.Date, assistant, school, _languageGroup.ID);
                        bool isOther = otherParts.Any(p => p.part == part);
                        // Each assignment yields up to two candidates: the student with the
                        // assistant as partner, and the assistant with the student as partner. A
                        // zero ID, from an unassigned part or a role the option excludes, is
                        // skipped. Other parts have no assistant, so only their first candidate
                        // can make a slip.
                        foreach (var (personID, partnerID) in new[] { ((isOther && others) || (!isOther && students) ? studentID : 0, assistantID), (!isOther && assistants ? assistantID : 0, studentID) })
                        {
                            if (personID == 0) continue;
                            // The first slip, or every slip when sent individually, starts a fresh
                            // document from the template and adds the checkbox style. Later slips
                            // append another copy of the template to the same document.
                            if (slips == 0 || sendIndividually)
                            {
                                _document = new Document();
                                _document.LoadFromFile(templatePath);
                                _checkboxStyle = new ParagraphStyle(_document) { Name = "CheckboxStyle" };
                                _checkboxStyle.CharacterFormat.FontName = "Wingdings";
                                _document.Styles.Add(_checkboxStyle);
                            }
                            else
                            {
                                _document.InsertTextFromFile(templatePath, FileFormat.Docx);
                            }
                            // Replacements search the whole document, which works because each
                            // earlier copy has already been filled and no longer holds
                            // placeholders.
                            FillAssignmentSlip(_document, ui);
                            HelperMethods.ReplaceDocumentText(_document, "<NAME_VALUE>", _server.GetPersonLabel(personID, nameFormat, showContactDetails));
                            HelperMethods.ReplaceDocumentText(_document, "<ASSISTANT_VALUE>", partnerID != 0 ? _server.GetPersonLabel(partnerID, nameFormat, false) : string.Empty);
                            HelperMethods.ReplaceDocumentText(_document, "<DATE_VALUE>", HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(schedule.Date, _server, _languageGroup).ToString(_server.Settings.DateFormat, culture));
                            HelperMethods.ReplaceDocumentText(_document, "<PART_NO_VALUE>", partNumber.ToString());
                            HelperMethods.ReplaceDocumentText(_document, "<ASSIGNMENT_VALUE>", title);
                            // The newest copy is taken to be the last section, whose first table
                            // holds the three classroom rows; the school number, 1 to 3, picks the
                            // checked row.
                            MarkCheckboxRows(_document.Sections[_document.Sections.Count - 1].Tables[0], school);
                            personIDs.Add(personID);
                            slips++;
                            if (sendIndividually)
                            {
                                // The attachment name joins the person ID, the slips label, the
                                // week date as yyyy-MM-dd and the part number, cleaned for use as
                                // a file name.
                                SaveSlips(ProgramConstants.ATTACHMENTS_FOLDER + HelperMethods.CleanFileName(personID + "_" + ui.AssignmentSlips + " " + schedule.Date.ToString("yyyy-MM-dd") + " " + partNumber) + HelperMethods.GetAttachmentExtension(format), format);
                            }
                        }
                    }
                }
            }
            // A combined file is written only if at least one slip was made. With none, nothing is
            // saved and the result is still true.
            if (!sendIndividually && slips > 0)
            {
                SaveSlips(outputPath, format);
            }
            return (true, personIDs);
        }
        catch (Exception ex)
        {
            // Any exception is reported and ends the export, returning false with the IDs gathered
            // so far.
            HelperMethods.ReportException(ex, _server.ProgramUI);
            return (false, personIDs);
        }
    }

    /// <summary>
    /// Writes the current document in the requested format, then closes it. Image saves only the
    /// page at index 0, as PNG. Any other format value writes nothing but still closes the
    /// document.
    /// </summary>
    private void SaveSlips(string path, ExportFormat format)
    {
        if (format == ExportFormat.Word) _document.SaveToFile(path, FileFormat.Docx);
        else if (format == ExportFormat.PDF) _document.SaveToFile(path, FileFormat.PDF);
        else if (format == ExportFormat.XPS) _document.SaveToFile(path, FileFormat.XPS);
        else if (format == ExportFormat.Image) _document.SaveToImages(0, ImageType.Bitmap).Save(path, System.Drawing.Imaging.ImageFormat.Png);
        _document.Close();
    }

    /// <summary>
    /// Replaces the placeholders of an assignment slip template with the values of the given assignment.
    /// </summary>
    private void FillAssignmentSlip(Document document, ProgramUI ui)
    {
        // Without interface text, the template labels are left unreplaced.
        if (ui == null)
            return;

        // The heading is replaced only when both lines have text, and the lines are joined by a
        // line break.
        if (!string.IsNullOrWhiteSpace(ui.S89HeadingLine1) && !string.IsNullOrWhiteSpace(ui.S89HeadingLine2))
        {
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860741), ui.S89HeadingLine1 + Environment.NewLine + ui.S89HeadingLine2);
        }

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
        // The two note parts are joined with the interface's space character.
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860844), ui.S89NoteToStudentMessagePart1 + ui.SPACECHAR + ui.S89NoteToStudentMessagePart2);
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861002), StringResolver.GetString(-280861051));
        HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861042), StringResolver.GetString(-280861032));
    }

    /// <summary>
    /// Writes a checked box into the first cell of the selected row (1-based) and unchecked boxes into the other two rows.
    /// </summary>
    private void MarkCheckboxRows(ITable table, int selectedRow)
    {
        // Row indexes 0 to 2 match schools 1 to 3; school 2, for example, checks row index 1 and
        // leaves 0 and 2 unchecked. The table needs at least three rows, and the symbol is
        // appended after any text already in each cell's first paragraph.
        for (int row = 0; row <= 2; row++)
        {
            string symbol = row + 1 == selectedRow ? GetCheckedSymbol() : '¨'.ToString();
            Paragraph paragraph = ((Body)table[row, 0]).Paragraphs[0];
            paragraph.AppendText(symbol);
            paragraph.ApplyStyle(_checkboxStyle.Name);
        }
    }

    /// <summary>
    /// Returns the character that the Wingdings checkbox style shows as the checked box.
    /// </summary>
    private string GetCheckedSymbol()
    {
        return 'þ'.ToString();
    }
}
