/*
 * Fills a Word template through Spire.Doc with a table of persons for each field service group, or
 * one table for the whole list, and replaces the template's placeholder texts with localized
 * labels. It then saves the result as Word, PDF, HTML or a PNG of the first page.
 * BuildPersonsDocument picks the groups, orders each group's persons by reversed full name and
 * optionally by family, and writes one row per person. The private string and color helpers decide
 * each cell's text and run color. The returned list holds overseer IDs, never the IDs of the
 * persons written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Spire.Doc.Fields;

using NWS_Desktop.UI_Objects;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Table = Spire.Doc.Table;

internal sealed class PersonsDocumentBuilder
{
    /// <summary>
    /// Supplies persons, groups, labels and settings, and receives progress in
    /// WaitingProgressPercent while a document is built.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;
    public PersonsDocumentBuilder(CongregationDataViewModel dataViewModel) { viewModel = dataViewModel; }
    /// <summary>
    /// On success returns true with the collected overseer IDs. On any exception it reports through
    /// the view model's ProgramUI and returns false with the IDs collected up to then. With
    /// separateFiles each group gets its own file in the attachments folder and the outputPath
    /// argument is never used; otherwise all groups share one document saved to outputPath.
    /// </summary>
    public (bool, List<int>) BuildPersonsDocument(List<Person> persons,
        string groupName, bool byGroups, bool groupFamilies, bool separateFiles, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        List<int> orderedPersonIDs = new List<int>();

        try
        {
            viewModel.WaitingProgressPercent = 0;
            // Progress climbs one step per written row, so it reaches 100 only when every person
            // lands in a processed group; e.g. 40 persons give steps of 2.5. An empty list yields
            // an infinite step that no row ever adds.
            double progressStep = 100.0 / persons.Count();
            Document document = new Document();
            // Without byGroups this single pseudo-group stands for the whole list; its ID of -100
            // never filters anything, and only its Name fills the group placeholder.
            List<FieldServiceGroup> groups = new List<FieldServiceGroup>() { new FieldServiceGroup() { ID = -100, Name = groupName } };

            if (byGroups)
            {
                // Persons whose FieldServiceGroupID matches none of these groups are never
                // written.
                groups = viewModel.FieldServiceGroupsListWithUnassigned;
            }

            // isFirst means the template hasn't been loaded yet; sectionIndex counts groups
            // already written into the current document and picks the section whose table receives
            // rows.
            bool isFirst = true;
            int sectionIndex = 0;

            foreach (var group in groups)
            {
                List<Person> groupPersons = new List<Person>();

                Person overseer = null;
                if (byGroups)
                {
                    // The overseer is searched in all of PersonsListHere, not only the passed
                    // list, so it need not be one of the group's rows. Without byGroups overseer
                    // stays null, and with separateFiles nothing is then saved.
                    overseer = viewModel.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == group.ID && a.GroupResponsibility == GroupResponsibilities.Overseer);
                    if (overseer != null && persons.Any(a => a.FieldServiceGroupID == group.ID))
                    {
                        // The overseer is recorded only for a group that has persons, as a
                        // skipped group gets no section or file.
                        orderedPersonIDs.Add(overseer.ID);
                    }
                    // Members come from the passed list and are sorted by FullNameReverse, which
                    // fixes the row order before any family grouping.
                    groupPersons = persons.Where(a => a.FieldServiceGroupID == group.ID).OrderBy(a => a.FullNameReverse).ToList();
                }
                else
                {
                    groupPersons = persons.OrderBy(a => a.FullNameReverse).ToList();
                }

                // Empty groups are skipped before the document is touched, so they leave no
                // section, no file and no sectionIndex step.
                if (groupPersons.Count == 0)
                {
                    continue;
                }

                // Without groupFamilies the row order is the name order. With it, a family head is
                // followed at once by the other group members sharing its positive FamilyID, in
                // ascending DOB. Persons already placed, as decided by MatchesPersonIDOrID, are
                // skipped.
                List<Person> orderedPersons = new List<Person>();
                foreach (var current in groupPersons)
                {
                    if (orderedPersons.Any(a => current.MatchesPersonIDOrID(a.ID)))
                    {
                        continue;
                    }

                    if (groupFamilies)
                    {
                        if (current.FamilyHead)
                        {
                            orderedPersons.Add(current);

                            // Example: Ann and Bob with head Carl, all FamilyID 7: Ann and Bob are
                            // passed over at their own turns, then Carl is written and the others
                            // follow in DOB order. A head with FamilyID 0 or less pulls in no one.
                            foreach (Person familyMember in groupPersons.Where(a => a.FamilyID > 0 && a.FamilyID == current.FamilyID).OrderBy(a => a.DOB))
                            {
                                if (!orderedPersons.Any(a => a.MatchesPersonIDOrID(familyMember.ID)))
                                {
                                    orderedPersons.Add(familyMember);
                                }
                            }

                            continue;
                        }
                        else if (current.FamilyID <= 0 || (current.FamilyID > 0 && !groupPersons.Any(a => a.FamilyHead && a.FamilyID == current.FamilyID)))
                        {
                            orderedPersons.Add(current);
                        }
                    }
                    else
                    {
                        orderedPersons.Add(current);
                    }
                }

                // The template is loaded fresh for the first written group and, with
                // separateFiles, for every group, dropping what the Document held. In a shared
                // document each later group appends another template copy instead.
                if (isFirst || separateFiles)
                {
                    document.LoadFromFile(templatePath);
                    sectionIndex = 0;
                    isFirst = false;
                }
                else if (sectionIndex != 0)
                {
                    // Later code reads Sections[sectionIndex], so each appended template copy must
                    // add exactly one section.
                    document.InsertTextFromFile(templatePath, FileFormat.Docx);
                }

                // Replacements run over the whole document, but earlier sections already had their
                // placeholders replaced, so in a shared document only the newest copy changes.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), viewModel.CongregationLanguageUI.PersonsSpiritualSummary);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), viewModel.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280861201), group.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280856456), viewModel.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882161), viewModel.CongregationLanguageUI.Privilege);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280867664), viewModel.CongregationLanguageUI.Status);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882087), viewModel.CongregationLanguageUI.Pioneer);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882406), viewModel.CongregationLanguageUI.Baptized);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882326), viewModel.CongregationLanguageUI.Years);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280881218), viewModel.CongregationLanguageUI.CLMStudent);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280881270), viewModel.CongregationLanguageUI.Anointed);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280860098), viewModel.CongregationLanguageUI.Other);
                // The field service header puts the six-month-average label on a second line
                // between two resolved strings.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869792), viewModel.CongregationLanguageUI.FieldService + Environment.NewLine + StringResolver.GetString(-280914441) + viewModel.CongregationLanguageUI.SixMonthAvg + StringResolver.GetString(-280914433));
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869338), viewModel.CongregationLanguageUI.Date);
                // The printed stamp uses the current time in the settings' DateFormat, not
                // ShortDateFormat.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(viewModel.Settings.DateFormat));
                // Tables[1] is the section's second table; its row 0 is never written, and row 1
                // takes the first person.
                Table table = document.Sections[sectionIndex].Tables[1] as Table;

                int rowIndex = 1;

                foreach (Person person in orderedPersons)
                {
                    // Each written row adds one progress step.
                    viewModel.WaitingProgressPercent += progressStep;

                    // The first person fills the template's existing row: plain cells are set
                    // through Paragraphs[0].Text and keep the template's formatting, while colored
                    // columns get an appended 10-point run.
                    if (rowIndex == 1)
                    {
                        (table.Rows[rowIndex].Cells[0] as TableCell).Paragraphs[0].Text = viewModel.GetPersonLabel(person.ID, nameFormat, false);
                        var paragraph = (table.Rows[rowIndex].Cells[1] as TableCell).Paragraphs[0];
                        var textRange = paragraph.AppendText(NameString(person));
                        textRange.CharacterFormat.TextColor = NameColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[2] as TableCell).Paragraphs[0];
                        textRange = paragraph.AppendText(PrivilegeString(person));
                        textRange.CharacterFormat.TextColor = PrivColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        // Years since baptism are whole days divided by 365.25; e.g. 3653 days
                        // gives 10.0014, shown through a resolved format string.
                        if (person.DateOfBaptism != null)
                        {
                            (table.Rows[rowIndex].Cells[3] as TableCell).Paragraphs[0].Text = person.DateOfBaptism.Value.ToString(viewModel.Settings.ShortDateFormat) + Environment.NewLine + StringResolver.GetString(-280914441) + (DateTime.Now.Subtract(person.DateOfBaptism.Value).Days / 365.25).ToString(StringResolver.GetString(-280778013)) + StringResolver.GetString(-280914433);
                        }

                        paragraph = (table.Rows[rowIndex].Cells[4] as TableCell).Paragraphs[0];
                        textRange = paragraph.AppendText(PioneerString(person));
                        textRange.CharacterFormat.TextColor = PioneerColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[5] as TableCell).Paragraphs[0];
                        textRange = paragraph.AppendText(CLMString(person));
                        textRange.CharacterFormat.TextColor = CLMColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        (table.Rows[rowIndex].Cells[6] as TableCell).Paragraphs[0].Text = person.Anointed ? viewModel.CongregationLanguageUI.Anointed : viewModel.CongregationLanguageUI.OtherSheep;
                        (table.Rows[rowIndex].Cells[7] as TableCell).Paragraphs[0].Text = NotesString(person);

                    }
                    else
                    {
                        // AddRow appends at the end and rows are then addressed by rowIndex, so
                        // the template table must hold exactly row 0 and one data row.
                        table.AddRow(true);

                        // New rows get fresh paragraphs with alignment and 10-point size set here:
                        // left for the label and notes columns, centred for the rest.
                        Spire.Doc.Documents.Paragraph paragraph = (table.Rows[rowIndex].Cells[0] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                        TextRange textRange = paragraph.AppendText(viewModel.GetPersonLabel(person.ID, nameFormat, false));
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[1] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        textRange = paragraph.AppendText(NameString(person));
                        textRange.CharacterFormat.TextColor = NameColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[2] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        textRange = paragraph.AppendText(PrivilegeString(person));
                        textRange.CharacterFormat.TextColor = PrivColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[3] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;

                        // Without a baptism date the cell keeps an empty centred paragraph.
                        if (person.DateOfBaptism != null)
                        {
                            textRange = paragraph.AppendText(
                                person.DateOfBaptism.Value.ToString(viewModel.Settings.ShortDateFormat) +
                                Environment.NewLine +
                                StringResolver.GetString(-280914441) +
                                (DateTime.Now.Subtract(person.DateOfBaptism.Value).Days / 365.25).ToString(StringResolver.GetString(-280778013)) +
                                StringResolver.GetString(-280914433));

                            textRange.CharacterFormat.FontSize = 10;
                        }

                        paragraph = (table.Rows[rowIndex].Cells[4] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        textRange = paragraph.AppendText(PioneerString(person));
                        textRange.CharacterFormat.TextColor = PioneerColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[5] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        textRange = paragraph.AppendText(CLMString(person));
                        textRange.CharacterFormat.TextColor = CLMColor(person);
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[6] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Center;
                        textRange = paragraph.AppendText(person.Anointed ? viewModel.CongregationLanguageUI.Anointed : viewModel.CongregationLanguageUI.OtherSheep);
                        textRange.CharacterFormat.FontSize = 10;

                        paragraph = (table.Rows[rowIndex].Cells[7] as TableCell).AddParagraph();
                        paragraph.Format.HorizontalAlignment = Spire.Doc.Documents.HorizontalAlignment.Left;
                        textRange = paragraph.AppendText(NotesString(person));
                        textRange.CharacterFormat.FontSize = 10;
                    }

                    rowIndex++;
                }

                // In separateFiles mode each group is saved and closed at once. outputPath is
                // replaced by a path in the attachments folder built from the overseer ID, the
                // group name and the summary title, plus the extension for the export format.
                if (separateFiles)
                {
                    // A group without an overseer is closed unsaved, so no file appears for it.
                    if (overseer != null)
                    {
                        outputPath = ProgramConstants.ATTACHMENTS_FOLDER + overseer.ID.ToString() + StringResolver.GetString(-280919788) + group.Name + StringResolver.GetString(-280913476) + viewModel.CongregationLanguageUI.PersonsSpiritualSummary + HelperMethods.GetAttachmentExtension(exportFormat);

                        // An export format not matched below saves nothing, yet the document is
                        // still closed.
                        if (exportFormat == ExportFormat.Word)
                        {
                            document.SaveToFile(outputPath, FileFormat.Docx);
                        }
                        else if (exportFormat == ExportFormat.PDF)
                        {
                            document.SaveToFile(outputPath, FileFormat.PDF);
                        }
                        else if (exportFormat == ExportFormat.Html)
                        {
                            document.SaveToFile(outputPath, FileFormat.Html);
                        }
                        else if (exportFormat == ExportFormat.Image)
                        {
                            // Only page 0 is rendered, as a metafile, and written out as PNG.
                            Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                            image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }

                    // The same Document object is reloaded from the template for the next group.
                    document.Close();
                }

                // Only written groups advance sectionIndex.
                sectionIndex++;
            }

            // The shared document is saved once after all groups. If every group was skipped, the
            // template was never loaded and the newly constructed Document is saved as it is.
            if (!separateFiles)
            {
                if (exportFormat == ExportFormat.Word)
                {
                    document.SaveToFile(outputPath, FileFormat.Docx);
                }
                else if (exportFormat == ExportFormat.PDF)
                {
                    document.SaveToFile(outputPath, FileFormat.PDF);
                }
                else if (exportFormat == ExportFormat.Html)
                {
                    document.SaveToFile(outputPath, FileFormat.Html);
                }
                else if (exportFormat == ExportFormat.Image)
                {
                    Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                    image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                }

                document.Close();
            }

            // The list holds one overseer ID for each written group that has an overseer, in group
            // order.
            return (true, orderedPersonIDs);
        }
        catch (Exception ex)
        {
            // Any failure is reported here rather than thrown, including a template without the
            // expected section or table. The IDs gathered before it are still returned.
            HelperMethods.ReportException(ex, viewModel.ProgramUI);
            return (false, orderedPersonIDs);
        }
    }

    /// <summary>
    /// Removed persons get the Removed label; all others get the privilege label from
    /// UiLabelResolver.
    /// </summary>
    private string NameString(Person person)
    {
        if (person.Removed)
        {
            return viewModel.CongregationLanguageUI.Removed;
        }

        return UiLabelResolver.GetPrivilegeLabel(viewModel.CongregationLanguageUI, person.Privilege, false, String.Empty);
    }

    private string PioneerString(Person person)
    {
        // A null label from the resolver becomes an empty string.
        string text = UiLabelResolver.GetPioneerStatusLabel(viewModel.CongregationLanguageUI, person.PioneerStatus, false, viewModel.CongregationLanguageUI.No) ?? String.Empty;
        string dates = String.Empty;

        // Dates are added only for persons whose pioneer status isn't No.
        if (person.PioneerStatus != PioneerStatusTypes.No)
        {
            if (person.DateOfRP != null)
            {
                // The RP date ends with a resolved separator; if no school date follows, the
                // TrimEnd below strips trailing spaces and commas.
                dates += viewModel.CongregationLanguageUI.Date + StringResolver.GetString(-280913476) + person.DateOfRP.Value.ToString(viewModel.Settings.ShortDateFormat) + StringResolver.GetString(-280914452);
            }

            if (person.DateOfPioneerSchool != null)
            {
                dates += viewModel.CongregationLanguageUI.School + StringResolver.GetString(-280913476) + person.DateOfPioneerSchool.Value.ToString(viewModel.Settings.ShortDateFormat);
            }
        }

        if (!String.IsNullOrWhiteSpace(dates))
        {
            // TrimEnd removes trailing spaces first and then trailing commas, so text ending in ",
            // " loses both, while text ending in " ," keeps the space.
            text += $"{Environment.NewLine}{StringResolver.GetString(-280914441)}{dates.TrimEnd(' ').TrimEnd(',')}{StringResolver.GetString(-280914433)}";
        }

        return text;
    }

    /// <summary>
    /// Persons with Privilege.No get an empty cell, though PrivColor still colors the empty run;
    /// others get the activity status from Active and Regular.
    /// </summary>
    private string PrivilegeString(Person person)
    {
        if (person.Privilege == Privilege.No)
        {
            return string.Empty;
        }

        return UiLabelResolver.GetActivityStatusLabel(viewModel.CongregationLanguageUI, person.Active, person.Regular);
    }

    /// <summary>
    /// A CLM student gets Yes, plus the hall label on a second line between resolved strings when
    /// AllowedHall is a defined HallTypes value; an undefined value adds nothing.
    /// </summary>
    private string CLMString(Person person)
    {
        if (person.CLMStudent)
        {
            string text = viewModel.CongregationLanguageUI.Yes;

            if (Enum.IsDefined(typeof(HallTypes), person.AllowedHall))
            {
                text += $"{Environment.NewLine}{StringResolver.GetString(-280914441)}{UiLabelResolver.GetHallTypeLabel(viewModel.CongregationLanguageUI, (HallTypes)person.AllowedHall)}{StringResolver.GetString(-280914433)}";
            }

            return text;
        }

        return viewModel.CongregationLanguageUI.No;
    }

    /// <summary>
    /// Adds one line per set flag in a fixed order: branch reporting, removed, hall key, then the
    /// seven custom items. Each custom item carries its date (items 1 to 3 and 7) or its text
    /// (items 4 to 6) in resolved wrappers when present. Free spiritual notes come last, without a
    /// line break.
    /// </summary>
    private string NotesString(Person person)
    {
        string notes = string.Empty;

        if (person.DoesNotReportHere)
        {
            notes += viewModel.CongregationLanguageUI.ReportsDirectlyToBranch + Environment.NewLine;
        }

        if (person.Removed)
        {
            notes += viewModel.CongregationLanguageUI.Removed + Environment.NewLine;
        }

        if (person.KingdomHallKey)
        {
            notes += viewModel.CongregationLanguageUI.KingdomHallKey;

            if (!string.IsNullOrWhiteSpace(person.KHKeyNumber))
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.KHKeyNumber}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (person.CustomSpiritual1)
        {
            notes += viewModel.Congregation.CustomPersonSpiritual1;

            if (person.CustomSpiritual1Date != null)
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.CustomSpiritual1Date.Value.ToString(viewModel.Settings.ShortDateFormat)}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (person.CustomSpiritual2)
        {
            notes += viewModel.Congregation.CustomPersonSpiritual2;

            if (person.CustomSpiritual2Date != null)
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.CustomSpiritual2Date.Value.ToString(viewModel.Settings.ShortDateFormat)}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (person.CustomSpiritual3)
        {
            notes += viewModel.Congregation.CustomPersonSpiritual3;

            if (person.CustomSpiritual3Date != null)
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.CustomSpiritual3Date.Value.ToString(viewModel.Settings.ShortDateFormat)}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (person.CustomSpiritual4)
        {
            notes += viewModel.Congregation.CustomPersonSpiritual4;

            if (!string.IsNullOrWhiteSpace(person.CustomSpiritual4Text))
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.CustomSpiritual4Text}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (person.CustomSpiritual5)
        {
            notes += viewModel.Congregation.CustomPersonSpiritual5;

            if (!string.IsNullOrWhiteSpace(person.CustomSpiritual5Text))
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.CustomSpiritual5Text}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (person.CustomSpiritual6)
        {
            notes += viewModel.Congregation.CustomPersonSpiritual6;

            if (!string.IsNullOrWhiteSpace(person.CustomSpiritual6Text))
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.CustomSpiritual6Text}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (person.CustomSpiritual7)
        {
            notes += viewModel.Congregation.CustomPersonSpiritual7;

            if (person.CustomSpiritual7Date != null)
            {
                notes += $"{StringResolver.GetString(-280916585)}{person.CustomSpiritual7Date.Value.ToString(viewModel.Settings.ShortDateFormat)}{StringResolver.GetString(-280914433)}";
            }

            notes += Environment.NewLine;
        }

        if (!string.IsNullOrWhiteSpace(person.NotesSpiritual))
        {
            notes += person.NotesSpiritual;
        }

        // Trim drops CR and LF at both ends, so the break after the last flagged item goes, along
        // with any at the ends of the free notes. E.g. a hall key numbered 12 alone yields the key
        // label and the wrapped 12 with no trailing break.
        return notes.Trim('\r', '\n');
    }

    /// <summary>
    /// Removed overrides privilege: E is blue, MS deep sky blue and Privilege.No black, while any
    /// other privilege value falls to gray.
    /// </summary>
    private Color NameColor(Person person)
    {
        if (person.Removed)
        {
            return Color.Gray;
        }
        else if (person.Privilege == Privilege.E)
        {
            return Color.Blue;
        }
        else if (person.Privilege == Privilege.MS)
        {
            return Color.DeepSkyBlue;
        }
        else if (person.Privilege == Privilege.No)
        {
            return Color.Black;
        }
        else
        {
            return Color.Gray;
        }
    }

    /// <summary>
    /// An inactive person is red whatever Regular holds; active but irregular is dark orange;
    /// otherwise dark green.
    /// </summary>
    private Color PrivColor(Person person)
    {
        if (!person.Active)
        {
            return Color.Red;
        }
        else if (!person.Regular)
        {
            return Color.DarkOrange;
        }
        else
        {
            return Color.DarkGreen;
        }
    }

    /// <summary>
    /// Special and regular pioneers share dark green, auxiliary pioneers are green, and every other
    /// status is black.
    /// </summary>
    private Color PioneerColor(Person person)
    {
        if (person.PioneerStatus == PioneerStatusTypes.SpecialPioneer || person.PioneerStatus == PioneerStatusTypes.RegularPioneer)
        {
            return Color.DarkGreen;
        }
        else if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
        {
            return Color.Green;
        }
        else
        {
            return Color.Black;
        }
    }
    /// <summary>
    /// Follows the CLMStudent flag as CLMString does: dark green for students, black otherwise.
    /// </summary>
    private Color CLMColor(Person person)
    {
        if (person.CLMStudent)
        {
            return Color.DarkGreen;
        }
        else
        {
            return Color.Black;
        }
    }
}
