/*
 * Builds a people report from a Word template with Spire.Doc and saves it as Word, PDF, XPS or a
 * PNG of the first page. SaveSchedule walks a list of groups: either one group named by the filter
 * text, or every field service group when splitting by group. For each group that has people, it
 * loads or appends a template copy, fills its placeholders, and writes one table row per person.
 * The private helpers turn a Person into the localized cell text and color for each column.
 * Progress is reported through the shared data object as people are written.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Persons
{
    /// <summary>
    /// Keeps no state besides the shared data object, so repeated calls on one instance do not
    /// affect each other.
    /// </summary>
    class PersonsSpiritualSummaryPrinter
    {
        #region Constructor

        /// <summary>
        /// Supplies localized labels, date formats, the congregation, the person and group lists,
        /// and the progress value the UI reads.
        /// </summary>
        readonly NWSDataObject _nwsDataObject;

        public PersonsSpiritualSummaryPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        #endregion Constructor

        /// <summary>
        /// Returns whether the save finished without an exception, plus the
        /// "congregationID-overseerID" keys gathered for groups that have an overseer. The keys are
        /// gathered even when sendIndividually is false. The outputFile argument is used only for
        /// the combined save; per-group files build their own path.
        /// </summary>
        public (bool success, List<string> fileNames) SaveSchedule(List<Person> persons, string filterText, bool separateByGroup, bool groupByFamily, bool sendIndividually,
            Enums.NameFormats nameFormat, string templateFilePath, string outputFile, Enums.ReportFileFormats fileFormat)
        {
            var fileList = new List<string>();

            try
            {
                // Reset first so that the per-person increments below add up from zero for this
                // run.
                _nwsDataObject.WaitingProgressPercent = 0;

                // Each written person adds this share, e.g. 40 persons gives 2.5 per row. With an
                // empty list this is double division, so the result is Infinity instead of an
                // exception.
                var progressIncrement = 100.0 / (double)persons.Count();

                var outDoc = new Document();

                // Without group splitting there is one group whose name is only the filter text
                // shown in the <FILTER> heading. Its ID of -100 is used only for this pseudo
                // group, and no overseer is looked up for it.
                var groups = new List<FieldServiceGroup> {
                new FieldServiceGroup { ID = -100, Name = filterText } };

                if (separateByGroup)
                {
                    groups = _nwsDataObject.FieldServiceGroupsListWithUnassigned;
                }

                // needsLoad is true until the first non-empty group loads the template. i is the
                // index of the section that belongs to the current group, so it selects which
                // section's table gets filled.
                var needsLoad = true;
                int i = 0;
                foreach (var group in groups)
                {
                    var groupPersons = new List<Person>();

                    Person nbh = null;
                    if (separateByGroup)
                    {
                        // The overseer is searched in the full PersonsListHere, not in the
                        // filtered persons argument, so a group can have an overseer who is not
                        // printed.
                        nbh = _nwsDataObject.PersonsListHere.FirstOrDefault(x => (x.FieldServiceGroupID == group.ID) && (x.GroupResponsibility == GroupResponsibilities.Overseer));
                        if (nbh != null)
                        {
                            // Added before the empty-group check below, so a group with an
                            // overseer but no matching persons still contributes a key.
                            fileList.Add(_nwsDataObject.Congregation.ID + "-" + nbh.ID);
                        }

                        groupPersons = persons.Where(x => x.FieldServiceGroupID == group.ID).OrderBy(x => x.FullNameReverse).ToList();
                    }
                    else
                    {
                        groupPersons = persons.OrderBy(x => x.FullNameReverse).ToList();
                    }

                    // Empty groups add no section and do not advance i.
                    if (groupPersons.Count != 0)
                    {
                        var personList = new List<Person>();

                        foreach (var person in groupPersons)
                        {
                            // Skips anyone already placed, for example a family member pulled in
                            // earlier by their head.
                            if (!personList.Any(x => x.ID == person.ID))
                            {
                                // With family grouping, a member whose head is in this group is
                                // not added at their own alphabetical spot. They are added right
                                // after the head, wherever the head falls in name order.
                                if (groupByFamily)
                                {
                                    if (person.FamilyHead)
                                    {
                                        personList.Add(person);

                                        // Members are taken only from this group's people and
                                        // ordered by date of birth. The head also matches this
                                        // query but is skipped by the check below because it was
                                        // just added. A head with FamilyID 0 or less gets no
                                        // members here.
                                        var fam = groupPersons.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID).OrderBy(x => x.DOB);
                                        foreach (var familyPerson in fam)
                                        {
                                            if (!personList.Any(x => x.ID == familyPerson.ID))
                                            {
                                                personList.Add(familyPerson);
                                            }
                                        }
                                    }
                                    else if (person.FamilyID <= 0)
                                    {
                                        // Not part of any family, so the person stays at their
                                        // alphabetical spot.
                                        personList.Add(person);
                                    }
                                    else if (person.FamilyID > 0 && !groupPersons.Any(x => x.FamilyHead && x.FamilyID == person.FamilyID))
                                    {
                                        // The family has members here but no head in this group,
                                        // so nobody would pull this person in later. They are
                                        // added in name order instead.
                                        personList.Add(person);
                                    }
                                }
                                else
                                {
                                    personList.Add(person);
                                }
                            }
                        }

                        // The first non-empty group, or every group when sending individually,
                        // starts from a fresh copy of the template with i reset to 0. That makes
                        // each individual file hold exactly one group's section.
                        if (needsLoad || sendIndividually)
                        {
                            outDoc.LoadFromFile(templateFilePath);

                            i = 0;
                            needsLoad = false;
                        }
                        else
                        {
                            if (i > 0)
                            {
                                // For combined output, later groups append another template copy
                                // as a new section. At this point i is already that section's
                                // index, e.g. 1 for the second group.
                                outDoc.InsertTextFromFile(templateFilePath, Spire.Doc.FileFormat.Docx);
                            }
                        }

                        // Placeholders are filled after the new copy is added, so the tags still
                        // in the document are those of the newest copy. Earlier sections keep the
                        // values they received, including their own group name in <FILTER>.
                        outDoc.ReplaceDocumentText("<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PersonsSpiritualSummary);
                        outDoc.ReplaceDocumentText("<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                        outDoc.ReplaceDocumentText("<FILTER>", group.Name);
                        outDoc.ReplaceDocumentText("<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                        outDoc.ReplaceDocumentText("<PRIVILEGE>", _nwsDataObject.CongregationLanguageUI.Privilege);
                        outDoc.ReplaceDocumentText("<STATUS>", _nwsDataObject.CongregationLanguageUI.Status);
                        outDoc.ReplaceDocumentText("<PIONEER>", _nwsDataObject.CongregationLanguageUI.Pioneer);
                        outDoc.ReplaceDocumentText("<BAPTISM>", _nwsDataObject.CongregationLanguageUI.Baptized);
                        outDoc.ReplaceDocumentText("<YEARS>", _nwsDataObject.CongregationLanguageUI.Years);
                        outDoc.ReplaceDocumentText("<CLM_STUDENT>", _nwsDataObject.CongregationLanguageUI.CLMStudent);
                        outDoc.ReplaceDocumentText("<ANOINTED>", _nwsDataObject.CongregationLanguageUI.Anointed);
                        outDoc.ReplaceDocumentText("<OTHER>", _nwsDataObject.CongregationLanguageUI.Other);
                        // Puts the six-month-average note on a second line under the field service
                        // heading.
                        outDoc.ReplaceDocumentText("<FIELD_SERVICE>", _nwsDataObject.CongregationLanguageUI.FieldService + Environment.NewLine + "(" + _nwsDataObject.CongregationLanguageUI.SixMonthAvg + ")");
                        outDoc.ReplaceDocumentText("<DATE>", _nwsDataObject.CongregationLanguageUI.Date);
                        // The printed date is the current time in the user's long date format.
                        outDoc.ReplaceDocumentText("<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                        // Takes the second table of the current section. Only row 1 onward is
                        // written, so the template's row 0 stays as it is.
                        var table = outDoc.Sections[i].Tables[1] as Table;

                        // j is both the person counter and the table row index.
                        var j = 1;

                        foreach (var person in personList)
                        {
                            // Counted per written person, so the total reaches 100 only when each
                            // person in the list lands in exactly one processed group.
                            _nwsDataObject.WaitingProgressPercent += progressIncrement;

                            // The first person goes into the data row that already exists in the
                            // template, reusing its paragraphs and formatting. Assigning Text
                            // replaces the template text; AppendText adds a run that can be
                            // colored.
                            if (j == 1)
                            {
                                table.Rows[j].Cells[0].Paragraphs[0].Text = _nwsDataObject.GetPersonName(person.ID, nameFormat);

                                var privText = table.Rows[j].Cells[1].Paragraphs[0].AppendText(GetPrivilegeString(person));
                                privText.CharacterFormat.TextColor = GetPrivilegeColor(person);
                                privText.CharacterFormat.FontSize = 10;

                                var statText = table.Rows[j].Cells[2].Paragraphs[0].AppendText(GetActiveString(person));
                                statText.CharacterFormat.TextColor = GetActiveColor(person);
                                statText.CharacterFormat.FontSize = 10;

                                if (person.DateOfBaptism.HasValue)
                                {
                                    // Years since baptism come from whole days divided by 365.25
                                    // and formatted to one decimal, e.g. 1000 days gives 2.7378,
                                    // shown as "(2.7)".
                                    table.Rows[j].Cells[3].Paragraphs[0].Text = person.DateOfBaptism.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine + "(" + ((DateTime.Now.Subtract(person.DateOfBaptism.Value).Days) / 365.25).ToString("0.0") + ")";
                                }

                                var pioText = table.Rows[j].Cells[4].Paragraphs[0].AppendText(GetPioneerString(person));
                                pioText.CharacterFormat.TextColor = GetPioneerColor(person);
                                pioText.CharacterFormat.FontSize = 10;

                                var clmText = table.Rows[j].Cells[5].Paragraphs[0].AppendText(GetCLMString(person));
                                clmText.CharacterFormat.TextColor = GetCLMColor(person);
                                clmText.CharacterFormat.FontSize = 10;

                                // Every person gets one of the two labels; there is no empty case.
                                table.Rows[j].Cells[6].Paragraphs[0].Text = person.Anointed ? _nwsDataObject.CongregationLanguageUI.Anointed : _nwsDataObject.CongregationLanguageUI.OtherSheep;

                                table.Rows[j].Cells[7].Paragraphs[0].Text = GetOtherSpiritualString(person);
                            }
                            else
                            {
                                // Each later person needs a new row. Its cells are filled through
                                // new paragraphs, with alignment and the 10-point size set
                                // explicitly rather than relying on the template row.
                                table.AddRow();

                                // The name and the "other" column are left-aligned; the status
                                // columns in between are centered.
                                var cell0Par = table.Rows[j].Cells[0].AddParagraph();
                                cell0Par.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                var text0 = cell0Par.AppendText(_nwsDataObject.GetPersonName(person.ID, nameFormat));
                                text0.CharacterFormat.FontSize = 10;

                                var cell1Par = table.Rows[j].Cells[1].AddParagraph();
                                cell1Par.Format.HorizontalAlignment = HorizontalAlignment.Center;
                                var text1 = cell1Par.AppendText(GetPrivilegeString(person));
                                text1.CharacterFormat.TextColor = GetPrivilegeColor(person);
                                text1.CharacterFormat.FontSize = 10;

                                var cell2 = table.Rows[j].Cells[2].AddParagraph();
                                cell2.Format.HorizontalAlignment = HorizontalAlignment.Center;
                                var text2 = cell2.AppendText(GetActiveString(person));
                                text2.CharacterFormat.TextColor = GetActiveColor(person);
                                text2.CharacterFormat.FontSize = 10;

                                var cell3 = table.Rows[j].Cells[3].AddParagraph();
                                cell3.Format.HorizontalAlignment = HorizontalAlignment.Center;
                                if (person.DateOfBaptism.HasValue)
                                {
                                    // Without a baptism date the paragraph still exists but stays
                                    // empty, keeping the row's cell layout the same.
                                    cell3.AppendText(person.DateOfBaptism.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine + "(" + ((DateTime.Now.Subtract(person.DateOfBaptism.Value).Days) / 365.25).ToString("0.0") + ")").CharacterFormat.FontSize = 10;
                                }

                                var cell4 = table.Rows[j].Cells[4].AddParagraph();
                                cell4.Format.HorizontalAlignment = HorizontalAlignment.Center;
                                var text4 = cell4.AppendText(GetPioneerString(person));
                                text4.CharacterFormat.TextColor = GetPioneerColor(person);
                                text4.CharacterFormat.FontSize = 10;

                                var cell5 = table.Rows[j].Cells[5].AddParagraph();
                                cell5.Format.HorizontalAlignment = HorizontalAlignment.Center;
                                var text5 = cell5.AppendText(GetCLMString(person));
                                text5.CharacterFormat.TextColor = GetCLMColor(person);
                                text5.CharacterFormat.FontSize = 10;

                                var cell6 = table.Rows[j].Cells[6].AddParagraph();
                                cell6.Format.HorizontalAlignment = HorizontalAlignment.Center;
                                cell6.AppendText(person.Anointed ? _nwsDataObject.CongregationLanguageUI.Anointed : _nwsDataObject.CongregationLanguageUI.OtherSheep).CharacterFormat.FontSize = 10;

                                var cell7 = table.Rows[j].Cells[7].AddParagraph();
                                cell7.Format.HorizontalAlignment = HorizontalAlignment.Left;
                                cell7.AppendText(GetOtherSpiritualString(person)).CharacterFormat.FontSize = 10;
                            }

                            j++;
                        }

                        // In individual mode each group's section is saved and closed right away.
                        // A group with no overseer is built but never written to a file.
                        if (sendIndividually)
                        {
                            if (nbh != null)
                            {
                                // Files go to the attachments folder and are named from the
                                // overseer's ID, the group name and the localized report name. The
                                // extension comes from the chosen format.
                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + nbh.ID + "_" + group.Name + " " + _nwsDataObject.CongregationLanguageUI.PersonsSpiritualSummary + HelperMethods.GetAttachmentExtension(fileFormat);

                                if (fileFormat == Enums.ReportFileFormats.Word)
                                {
                                    outDoc.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                                }
                                else if (fileFormat == Enums.ReportFileFormats.PDF)
                                {
                                    outDoc.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                                }
                                else if (fileFormat == Enums.ReportFileFormats.XPS)
                                {
                                    outDoc.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                                }
                                else if (fileFormat == Enums.ReportFileFormats.Image)
                                {
                                    // Only page 0 is rendered, so longer reports lose their later
                                    // pages in image form.
                                    outDoc.SaveToImages(0, ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                                }
                            }

                            // Closing here is followed by a fresh LoadFromFile for the next group,
                            // because needsLoad or sendIndividually forces a reload.
                            outDoc.Close();
                        }

                        // Advanced only for written groups, so it keeps pointing at the next
                        // section to be appended.
                        i++;
                    }
                }

                // The combined document holds one section per non-empty group and goes to the
                // caller's outputFile. If no group had people, the empty Document created earlier
                // is what gets saved.
                if (!sendIndividually)
                {
                    if (fileFormat == Enums.ReportFileFormats.Word)
                    {
                        outDoc.SaveToFile(outputFile, Spire.Doc.FileFormat.Docx);
                    }
                    else if (fileFormat == Enums.ReportFileFormats.PDF)
                    {
                        outDoc.SaveToFile(outputFile, Spire.Doc.FileFormat.PDF);
                    }
                    else if (fileFormat == Enums.ReportFileFormats.XPS)
                    {
                        outDoc.SaveToFile(outputFile, Spire.Doc.FileFormat.XPS);
                    }
                    else if (fileFormat == Enums.ReportFileFormats.Image)
                    {
                        // As with the per-group save, the image output contains only the first
                        // page.
                        outDoc.SaveToImages(0, ImageType.Bitmap).Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                    }

                    outDoc.Close();
                }

                // The file list holds overseer keys, not file paths.
                return (true, fileList);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing template table or an unwritable path, is
                // reported to the UI. The method then returns the keys gathered so far with false.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, fileList);
            }
        }

        /// <summary>
        /// A removed person shows "Removed" whatever their privilege. A privilege outside the four
        /// listed values gives an empty cell.
        /// </summary>
        private string GetPrivilegeString(Person person)
        {
            if (person.Removed)
            {
                return _nwsDataObject.CongregationLanguageUI.Removed;
            }
            else if (person.Privilege == Enums.Privilege.E)
            {
                return _nwsDataObject.CongregationLanguageUI.Elder;
            }
            else if (person.Privilege == Enums.Privilege.MS)
            {
                return _nwsDataObject.CongregationLanguageUI.MinisterialServant;
            }
            else if (person.Privilege == Enums.Privilege.PUB)
            {
                return _nwsDataObject.CongregationLanguageUI.Publisher;
            }
            else if (person.Privilege == Enums.Privilege.UBP)
            {
                return _nwsDataObject.CongregationLanguageUI.UnbaptizedPublisher;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the pioneer label with an optional second line in parentheses that holds the
        /// start date and the school date.
        /// </summary>
        private string GetPioneerString(Person person)
        {
            var text = "";

            if (person.PioneerStatus == Enums.PioneerStatusTypes.FieldMissionary)
            {
                text += _nwsDataObject.CongregationLanguageUI.FieldMissionary;
            }
            else if (person.PioneerStatus == Enums.PioneerStatusTypes.SpecialPioneer)
            {
                text += _nwsDataObject.CongregationLanguageUI.SpecialPioneer;
            }
            else if (person.PioneerStatus == Enums.PioneerStatusTypes.RegularPioneer)
            {
                text += _nwsDataObject.CongregationLanguageUI.RegularPioneer;
            }
            else if (person.PioneerStatus == Enums.PioneerStatusTypes.AuxiliaryPioneer)
            {
                text += _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneer;
            }
            else
            {
                // Any status other than the four named ones shows the localized "No".
                text += _nwsDataObject.CongregationLanguageUI.No;
            }

            var pioneerSinceText = "";
            // The dates are shown only for someone with a pioneer status.
            if (person.PioneerStatus != Enums.PioneerStatusTypes.No)
            {
                if (person.DateOfRP.HasValue)
                {
                    // Each date part ends in ", " so the school date can follow. The trailing
                    // separator is removed when no school date comes after it.
                    pioneerSinceText += _nwsDataObject.CongregationLanguageUI.Date + " " + person.DateOfRP.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", ";
                }

                if (person.DateOfPioneerSchool.HasValue)
                {
                    pioneerSinceText += _nwsDataObject.CongregationLanguageUI.School + " " + person.DateOfPioneerSchool.Value.ToString(_nwsDataObject.Settings.ShortDateFormat);
                }
            }

            if (!String.IsNullOrWhiteSpace(pioneerSinceText))
            {
                // With both dates the line reads "(Date d1, School d2)". With only the first,
                // "Date d1, " loses its trailing space and comma. With neither date, the label
                // stands alone.
                text += Environment.NewLine + "(" + pioneerSinceText.TrimEnd(' ').TrimEnd(',') + ")";
            }

            return text;
        }

        /// <summary>
        /// Someone with no privilege gets a blank status. Otherwise inactive comes first, and then
        /// regular or irregular decides between Active and Irregular.
        /// </summary>
        private string GetActiveString(Person person)
        {
            if (person.Privilege == Enums.Privilege.No)
            {
                return "";
            }
            else if (!person.Active)
            {
                return _nwsDataObject.CongregationLanguageUI.Inactive;
            }
            else
            {
                if (person.Regular)
                {
                    return _nwsDataObject.CongregationLanguageUI.Active;
                }
                else
                {
                    return _nwsDataObject.CongregationLanguageUI.Irregular;
                }
            }
        }

        /// <summary>
        /// A student gets "Yes" plus a line naming which school they may be assigned to. An
        /// AllowedHall value other than 0, 1 or 2 leaves just "Yes".
        /// </summary>
        private string GetCLMString(Person person)
        {
            var text = "";
            if (person.CLMStudent)
            {
                text = _nwsDataObject.CongregationLanguageUI.Yes;

                if (person.AllowedHall == 0)
                {
                    text += Environment.NewLine + "(" + _nwsDataObject.CongregationLanguageUI.AllSchools + ")";
                }
                else if (person.AllowedHall == 1)
                {
                    text += Environment.NewLine + "(" + _nwsDataObject.CongregationLanguageUI.MainOnly + ")";
                }
                else if (person.AllowedHall == 2)
                {
                    text += Environment.NewLine + "(" + _nwsDataObject.CongregationLanguageUI.AuxiliaryAbbreviationOnly + ")";
                }
            }
            else
            {
                text = _nwsDataObject.CongregationLanguageUI.No;
            }

            return text;
        }

        /// <summary>
        /// Collects one line per set flag in a fixed order, ending with the free-text notes. An
        /// empty string is returned when nothing applies.
        /// </summary>
        private string GetOtherSpiritualString(Person person)
        {
            var text = "";
            if (person.DoesNotReportHere)
            {
                text += _nwsDataObject.CongregationLanguageUI.ReportsDirectlyToBranch + Environment.NewLine;
            }

            if (person.Removed)
            {
                text += _nwsDataObject.CongregationLanguageUI.Removed + Environment.NewLine;
            }

            // The key number is added in parentheses only if it is not blank.
            if (person.KingdomHallKey)
            {
                text += _nwsDataObject.CongregationLanguageUI.KingdomHallKey;
                if (!String.IsNullOrWhiteSpace(person.KHKeyNumber))
                {
                    text += " (" + person.KHKeyNumber + ")";
                }
                text += Environment.NewLine;
            }

            // The labels for the custom items come from the congregation's own names. Items 1 to 3
            // and 7 carry an optional date.
            if (person.CustomSpiritual1)
            {
                text += _nwsDataObject.Congregation.CustomPersonSpiritual1;
                if (person.CustomSpiritual1Date.HasValue)
                {
                    text += " (" + person.CustomSpiritual1Date.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + ")";
                }
                text += Environment.NewLine;
            }

            if (person.CustomSpiritual2)
            {
                text += _nwsDataObject.Congregation.CustomPersonSpiritual2;
                if (person.CustomSpiritual2Date.HasValue)
                {
                    text += " (" + person.CustomSpiritual2Date.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + ")";
                }
                text += Environment.NewLine;
            }

            if (person.CustomSpiritual3)
            {
                text += _nwsDataObject.Congregation.CustomPersonSpiritual3;
                if (person.CustomSpiritual3Date.HasValue)
                {
                    text += " (" + person.CustomSpiritual3Date.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + ")";
                }
                text += Environment.NewLine;
            }

            // Items 4 to 6 carry optional free text instead of a date.
            if (person.CustomSpiritual4)
            {
                text += _nwsDataObject.Congregation.CustomPersonSpiritual4;
                if (!String.IsNullOrWhiteSpace(person.CustomSpiritual4Text))
                {
                    text += " (" + person.CustomSpiritual4Text + ")";
                }
                text += Environment.NewLine;
            }

            if (person.CustomSpiritual5)
            {
                text += _nwsDataObject.Congregation.CustomPersonSpiritual5;
                if (!String.IsNullOrWhiteSpace(person.CustomSpiritual5Text))
                {
                    text += " (" + person.CustomSpiritual5Text + ")";
                }
                text += Environment.NewLine;
            }

            if (person.CustomSpiritual6)
            {
                text += _nwsDataObject.Congregation.CustomPersonSpiritual6;
                if (!String.IsNullOrWhiteSpace(person.CustomSpiritual6Text))
                {
                    text += " (" + person.CustomSpiritual6Text + ")";
                }
                text += Environment.NewLine;
            }

            if (person.CustomSpiritual7)
            {
                text += _nwsDataObject.Congregation.CustomPersonSpiritual7;
                if (person.CustomSpiritual7Date.HasValue)
                {
                    text += " (" + person.CustomSpiritual7Date.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + ")";
                }
                text += Environment.NewLine;
            }

            // The notes are added last with no newline after them.
            if (!String.IsNullOrWhiteSpace(person.NotesSpiritual))
            {
                text += person.NotesSpiritual;
            }

            // Every earlier line ends in a newline, so trimming removes the trailing one. Leading
            // or trailing line breaks in the notes are trimmed as well.
            return text.Trim('\r', '\n');
        }

        /// <summary>
        /// Mirrors the privilege text. Removed, unbaptized and unknown privileges all show gray.
        /// </summary>
        private Color GetPrivilegeColor(Person person)
        {
            if (person.Removed)
            {
                return Color.Gray;
            }
            else if (person.Privilege == Enums.Privilege.E)
            {
                return Color.Blue;
            }
            else if (person.Privilege == Enums.Privilege.MS)
            {
                return Color.DeepSkyBlue;
            }
            else if (person.Privilege == Enums.Privilege.PUB)
            {
                return Color.Black;
            }
            else
            {
                return Color.Gray;
            }
        }

        /// <summary>
        /// Does not check for no privilege. For those people the status text is empty, so the color
        /// has no visible effect.
        /// </summary>
        private Color GetActiveColor(Person person)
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
        /// Regular and special pioneers share dark green and auxiliary pioneers use green. Field
        /// missionaries and non-pioneers stay black.
        /// </summary>
        private Color GetPioneerColor(Person person)
        {
            if (person.PioneerStatus == Enums.PioneerStatusTypes.SpecialPioneer || person.PioneerStatus == Enums.PioneerStatusTypes.RegularPioneer)
            {
                return Color.DarkGreen;
            }
            else if (person.PioneerStatus == Enums.PioneerStatusTypes.AuxiliaryPioneer)
            {
                return Color.Green;
            }
            else
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// Only students are highlighted; everyone else is black.
        /// </summary>
        private Color GetCLMColor(Person person)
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
}
