/*
 * Fills a Word template with one table of persons per group using Spire.Doc, and saves the result
 * as DOCX, PDF, HTML or PNG. GroupDocumentExporter walks the view model's field service groups, or
 * one synthetic group when not grouping. For each group it removes duplicate persons, sorts them,
 * replaces header tokens and writes one table row per person. With separateFiles each group
 * reloads the template and is saved under the attachments folder with its overseer's ID in the
 * name; otherwise each later group appends another copy of the template and the whole document is
 * saved once. AvTypeAssignments is a plain bag of integer properties and a date string, and
 * SpeakerList exposes twelve speaker strings with change notification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
#nullable enable
/// <summary>
/// A plain property holder with thirty-five integer properties and one string property, and no
/// behavior of its own.
/// </summary>
public sealed class AvTypeAssignments
{
    public int av_type1_id { get; set; }
    public int av_type1_id1 { get; set; }
    public int av_type1_id2 { get; set; }
    public int av_type1_id3 { get; set; }
    public int av_type1_id4 { get; set; }
    public int av_type2_id { get; set; }
    public int av_type2_id1 { get; set; }
    public int av_type2_id2 { get; set; }
    public int av_type2_id3 { get; set; }
    public int av_type2_id4 { get; set; }
    public int av_type3_id { get; set; }
    public int av_type3_id1 { get; set; }
    public int av_type3_id2 { get; set; }
    public int av_type3_id3 { get; set; }
    public int av_type3_id4 { get; set; }
    public int av_type4_id { get; set; }
    public int av_type4_id1 { get; set; }
    public int av_type4_id2 { get; set; }
    public int av_type4_id3 { get; set; }
    public int av_type4_id4 { get; set; }
    public int av_type5_id { get; set; }
    public int av_type5_id1 { get; set; }
    public int av_type5_id2 { get; set; }
    public int av_type5_id3 { get; set; }
    public int av_type5_id4 { get; set; }
    public int av_type6_id { get; set; }
    public int av_type6_id1 { get; set; }
    public int av_type6_id2 { get; set; }
    public int av_type6_id3 { get; set; }
    public int av_type6_id4 { get; set; }
    public int av_type7_id { get; set; }
    public int av_type7_id1 { get; set; }
    public int av_type7_id2 { get; set; }
    public int av_type7_id3 { get; set; }
    public int av_type7_id4 { get; set; }
    public string date { get; set; }
}
internal sealed class GroupDocumentExporter
{
    /// <summary>
    /// Supplies the groups, the full person list, UI strings, settings and congregation name, and
    /// is also used for person labels and exception reporting.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;
    public GroupDocumentExporter(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }
    /// <summary>
    /// Returns a success flag plus the IDs of overseers whose group had at least one person in
    /// persons. When byGroup is false, all of persons is written as one block under
    /// unassignedGroupName. outputPath is the save target only when separateFiles is false.
    /// </summary>
    public (bool, List<int>) GenerateGroupDocuments(List<Person> persons, string unassignedGroupName, bool byGroup, bool separateFiles, bool additionalOption, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        // Declared before the try so the catch can still return the IDs gathered up to the
        // failure.
        List<int> overseerIds = new List<int>();
        try
        {
            Document document = new Document();
            document.LoadFromFile(templatePath);
            // The default is a single pseudo-group with ID -100, so the loop runs once over all
            // persons when byGroup is false; its Name fills the group token.
            List<FieldServiceGroup> groups = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = unassignedGroupName } };
            if (byGroup)
                groups = viewModel.FieldServiceGroupsListWithUnassigned;
            // firstDocument forces a fresh template load for the first non-empty group;
            // sectionIndex is the section of the document that holds the current group's table.
            bool firstDocument = true;
            int sectionIndex = 0;
            int row;
            Table table;
            using (List<FieldServiceGroup>.Enumerator groupEnumerator = groups.GetEnumerator())
            {
                while (groupEnumerator.MoveNext())
                {
                    FieldServiceGroup group = groupEnumerator.Current;
                    Person? overseer = null;
                    List<Person> groupPersons;
                    if (byGroup)
                    {
                        // The overseer is looked up in the view model's full person list, not in
                        // persons, so it is found even when the overseer was not selected for
                        // export.
                        overseer = viewModel.PersonsListHere.FirstOrDefault(p => p.FieldServiceGroupID == group.ID && p.GroupResponsibility == GroupResponsibilities.Overseer);
                        // The ID is recorded only when the export contains someone from that
                        // group, which is exactly when the group produces output below.
                        if (overseer is object && persons.Any(p => p.FieldServiceGroupID == group.ID))
                            overseerIds.Add(overseer.ID);
                        groupPersons = persons.Where(p => p.FieldServiceGroupID == group.ID).OrderBy(p => p.FullNameReverse).ToList();
                    }
                    else
                        groupPersons = persons;
                    // Groups with no selected persons are skipped entirely: no template load, no
                    // section, and sectionIndex is not advanced.
                    if (groupPersons.Count == 0)
                        continue;
                    List<Person> uniquePersons = new List<Person>();
                    using (IEnumerator<Person> personEnumerator = groupPersons.OrderBy(p => p.FullNameReverseComma).GetEnumerator())
                    {
                        while (personEnumerator.MoveNext())
                        {
                            Person person = personEnumerator.Current;
                            // Keeps the first person in FullNameReverseComma order and drops any
                            // later one for which MatchesPersonIDOrID returns true against an
                            // already kept person's ID. Example: with A, B, C in that order and B
                            // matching A's ID, the table gets A and C.
                            if (!uniquePersons.Any(tag => person.MatchesPersonIDOrID(tag.ID)))
                                uniquePersons.Add(person);
                        }
                    }
                    // The first group, and every group in separate-file mode, starts from a fresh
                    // copy of the template at section 0.
                    if (firstDocument || separateFiles)
                    {
                        document.LoadFromFile(templatePath);
                        sectionIndex = 0;
                        firstDocument = false;
                    }
                    else
                    {
                        // Reached only for the second and later groups in combined mode, when
                        // sectionIndex is already at least 1; the template content is inserted
                        // again so this group has its own section to fill.
                        if (sectionIndex != 0)
                            document.InsertTextFromFile(templatePath, FileFormat.Docx);
                    }
                    // Each token comes from StringResolver; the printed-by value joins the
                    // printed-by label, a space, the program name, a resolved separator and
                    // today's date in the configured format.
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), viewModel.CongregationLanguageUI.LastVisited);
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), viewModel.Congregation.Name);
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), viewModel.CongregationLanguageUI.PrintedBy + viewModel.CongregationLanguageUI.SPACECHAR + viewModel.CongregationLanguageUI.ProgramName + StringResolver.GetString(-280913476) + DateTime.Now.ToString(viewModel.Settings.DateFormat));
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861201), group.Name);
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280856456), viewModel.CongregationLanguageUI.Name);
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869338), viewModel.CongregationLanguageUI.Date);
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280881896), viewModel.CongregationLanguageUI.SpiritualNotes);
                    // The person table is the second table (index 1) of the current section; row 0
                    // is left untouched and row 1 is the template's first data row.
                    table = document.Sections[sectionIndex].Tables[1] as Table;
                    row = 1;
                    foreach (Person person in uniquePersons)
                    {
                        // A missing last-visit date becomes an empty cell rather than an error.
                        string lastVisited = person.DateLastVisited?.ToString(viewModel.Settings.ShortDateFormat) ?? string.Empty;
                        // Row 1 already exists in the template, so its first paragraphs are
                        // overwritten; every later person gets a new row.
                        if (row == 1)
                        {
                            ((Body)table.Rows[row].Cells[0]).Paragraphs[0].Text = viewModel.GetPersonLabel(person.ID, nameFormat, false);
                            ((Body)table.Rows[row].Cells[1]).Paragraphs[0].Text = lastVisited;
                            ((Body)table.Rows[row].Cells[2]).Paragraphs[0].Text = person.NotesSpiritual;
                        }
                        else
                        {
                            // AddRow(true) copies formatting from the existing rows, and each new
                            // cell is filled by adding a paragraph to it.
                            table.AddRow(true);
                            ((Body)table.Rows[row].Cells[0]).AddParagraph().Text = viewModel.GetPersonLabel(person.ID, nameFormat, false);
                            ((Body)table.Rows[row].Cells[1]).AddParagraph().Text = lastVisited;
                            ((Body)table.Rows[row].Cells[2]).AddParagraph().Text = person.NotesSpiritual;
                        }
                        // With three persons, row goes 1, 2, 3, and rows 2 and 3 are the ones
                        // added.
                        row++;
                    }
                    if (separateFiles)
                    {
                        // Without an overseer, the group's filled document is not saved, though it
                        // is still closed below.
                        if (overseer is object)
                        {
                            // The name joins the overseer ID, a resolved separator, the group
                            // name, another separator and a UI label, passes through
                            // CleanFileName, and then gets the extension for the chosen format.
                            string fileName = HelperMethods.CleanFileName(overseer.ID.ToString() + StringResolver.GetString(-280919788) + group.Name + StringResolver.GetString(-280913476) + viewModel.CongregationLanguageUI.EmergencyContactList) + HelperMethods.GetAttachmentExtension(exportFormat);
                            // In separate-file mode the outputPath argument is replaced, so each
                            // group's file goes to the attachments folder whatever the caller
                            // passed.
                            outputPath = ProgramConstants.ATTACHMENTS_FOLDER + fileName;
                            switch (exportFormat)
                            {
                                case ExportFormat.Docx:
                                    document.SaveToFile(outputPath, FileFormat.Docx);
                                    break;
                                case ExportFormat.Pdf:
                                    document.SaveToFile(outputPath, FileFormat.PDF);
                                    break;
                                case ExportFormat.Html:
                                    document.SaveToFile(outputPath, FileFormat.Html);
                                    break;
                                case ExportFormat.Png:
                                    // Only page 0 is rendered, so a PNG shows just the first page
                                    // of the group's document.
                                    Image groupImage = document.SaveToImages(0, ImageType.Bitmap);
                                    groupImage.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                                    break;
                            }
                        }
                        // The next group reopens the template through the fresh-load branch above.
                        document.Close();
                    }
                    // Advanced only for groups that produced output, so in combined mode it
                    // matches the section the next group's inserted template will occupy.
                    sectionIndex++;
                }
            }
            // Combined mode saves once after all groups, to the caller's outputPath. If every
            // group was empty, the template loaded before the loop is saved with no tokens
            // replaced.
            if (!separateFiles)
            {
                switch (exportFormat)
                {
                    case ExportFormat.Docx:
                        document.SaveToFile(outputPath, FileFormat.Docx);
                        break;
                    case ExportFormat.Pdf:
                        document.SaveToFile(outputPath, FileFormat.PDF);
                        break;
                    case ExportFormat.Html:
                        document.SaveToFile(outputPath, FileFormat.Html);
                        break;
                    case ExportFormat.Png:
                        // As in separate mode, only the first page becomes the PNG, even when the
                        // combined document spans several groups.
                        Image documentImage = document.SaveToImages(0, ImageType.Bitmap);
                        documentImage.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                }
                document.Close();
            }
            return (true, overseerIds);
        }
        catch (Exception ex)
        {
            // Any failure, such as a template without a second table, is reported through the view
            // model's UI and yields a false flag; the IDs found so far are still returned.
            HelperMethods.ReportException(ex, viewModel.ProgramUI);
            return (false, overseerIds);
        }
    }
}
/// <summary>
/// Twelve speaker names as bindable properties that notify listeners through ObservableObject.
/// </summary>
public sealed class SpeakerList : ObservableObject
{
    /// <summary>
    /// Backing fields start empty rather than null, so bindings read an empty string before any
    /// assignment.
    /// </summary>
    private string speaker1 = string.Empty;
    private string speaker2 = string.Empty;
    private string speaker3 = string.Empty;
    private string speaker4 = string.Empty;
    private string speaker5 = string.Empty;
    private string speaker6 = string.Empty;
    private string speaker7 = string.Empty;
    private string speaker8 = string.Empty;
    private string speaker9 = string.Empty;
    private string speaker10 = string.Empty;
    private string speaker11 = string.Empty;
    private string speaker12 = string.Empty;
    public string Speaker1
    {
        get => speaker1;
        set
        {
            // Strings compare by value, so assigning equal text raises nothing; as in every setter
            // here, the notified property name comes from StringResolver.
            if (speaker1 != value)
            {
                speaker1 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806758));
            }
        }
    }
    public string Speaker2
    {
        get => speaker2;
        set
        {
            if (speaker2 != value)
            {
                speaker2 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806677));
            }
        }
    }
    public string Speaker3
    {
        get => speaker3;
        set
        {
            if (speaker3 != value)
            {
                speaker3 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806664));
            }
        }
    }
    public string Speaker4
    {
        get => speaker4;
        set
        {
            if (speaker4 != value)
            {
                speaker4 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806711));
            }
        }
    }
    public string Speaker5
    {
        get => speaker5;
        set
        {
            if (speaker5 != value)
            {
                speaker5 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806690));
            }
        }
    }
    public string Speaker6
    {
        get => speaker6;
        set
        {
            if (speaker6 != value)
            {
                speaker6 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806865));
            }
        }
    }
    public string Speaker7
    {
        get => speaker7;
        set
        {
            if (speaker7 != value)
            {
                speaker7 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806852));
            }
        }
    }
    public string Speaker8
    {
        get => speaker8;
        set
        {
            if (speaker8 != value)
            {
                speaker8 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806899));
            }
        }
    }
    public string Speaker9
    {
        get => speaker9;
        set
        {
            if (speaker9 != value)
            {
                speaker9 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806894));
            }
        }
    }
    public string Speaker10
    {
        get => speaker10;
        set
        {
            if (speaker10 != value)
            {
                speaker10 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806813));
            }
        }
    }
    public string Speaker11
    {
        get => speaker11;
        set
        {
            if (speaker11 != value)
            {
                speaker11 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806797));
            }
        }
    }
    public string Speaker12
    {
        get => speaker12;
        set
        {
            if (speaker12 != value)
            {
                speaker12 = value;
                base.RaisePropertyChanged(StringResolver.GetString(-280806845));
            }
        }
    }
}
