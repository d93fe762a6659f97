/*
 * Fills a document template with one congregation event's custom schedule and saves it as Word,
 * RTF, PDF or a PNG image. Placeholder texts in the template are replaced with the congregation
 * name, the event name and a printed-on line. The first paragraph of the first section gets the
 * event date, times and description appended. For each role of the schedule, that day's duties are
 * looked up position by position, and roles with at least one assignee name become rows of a
 * two-column table. The caller gets a success flag and the ids of the assigned people gathered
 * along the way.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ScheduleExporter2
{
    private readonly CongregationDataViewModel _viewModel;
    /// <summary>
    /// This is reset at the start of each export and filled as duties are found. Both results
    /// return it, so after a failure it holds only the ids gathered before the exception.
    /// </summary>
    private List<int> _assignedPersonIds;
    public ScheduleExporter2(CongregationDataViewModel viewModel)
    {
        _viewModel = viewModel;
    }
    public (bool, List<int>) ExportSchedule(Schedule schedule, CongregationEvent congregationEvent, NameFormat nameFormat, string templatePath, string outputPath, ExportFormat exportFormat)
    {
        try
        {
            _assignedPersonIds = new List<int>();
            var document = new Document();
            document.LoadFromFile(templatePath);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), _viewModel.Congregation.Name);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), congregationEvent.Name);
            string printedText = _viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(_viewModel.Settings.DateFormat);
            HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), printedText);
            // The event details are appended to the first paragraph of the template's first
            // section, so the template must have one.
            var header = document.Sections[0].Paragraphs[0];
            header.Format.AfterSpacing = 18f;
            // StartDate must have a value: reading Value on an empty nullable throws, which lands
            // in the catch block and gives a false result.
            string eventDate = congregationEvent.StartDate.Value.ToString(StringResolver.GetString(-280941436), _viewModel.ProgramLanguageCultureInfo);
            if (congregationEvent.StartTime.HasValue) eventDate += StringResolver.GetString(-280913476) + congregationEvent.StartTime.Value.ToString(_viewModel.Settings.TimeFormat);
            // Start and end times are each optional and are appended only when present.
            if (congregationEvent.EndTime.HasValue) eventDate += StringResolver.GetString(-280913405) + congregationEvent.EndTime.Value.ToString(_viewModel.Settings.TimeFormat);
            var dateText = header.AppendText(eventDate);
            dateText.CharacterFormat.Italic = true;
            dateText.CharacterFormat.FontSize = 12f;
            if (!string.IsNullOrWhiteSpace(congregationEvent.Description))
            {
                var descriptionText = header.AppendText(StringResolver.GetString(-280864037) + congregationEvent.Description);
                descriptionText.CharacterFormat.FontSize = 12f;
            }
            var roles = _viewModel.RolesList.Where(role => role.ScheduleID == schedule.ID).ToList();
            var rows = new List<(Role, List<string>)>();
            _viewModel.WaitingProgressPercent = 0d;
            // Progress advances evenly per role so it reaches 100 after the last role; for
            // example, 4 roles give steps of 25. With no roles the loop never runs and progress
            // stays at 0.
            double progressStep = CollectionHelpers.HasElements(roles) ? 100d / roles.Count : 100d;
            foreach (var role in roles)
            {
                _viewModel.WaitingProgressPercent += progressStep;
                var names = new List<string>();
                // Math.Max makes a role with zero or negative Positions still check position 1;
                // Positions 3 checks positions 1, 2 and 3.
                for (int position = 1; position <= Math.Max(1, role.Positions); position++)
                {
                    // This matches on the calendar day only, ignoring the time part of both dates,
                    // and takes the first matching duty for each position.
                    var duty = _viewModel.DutiesList.FirstOrDefault(a => a.Date.Date == congregationEvent.StartDate.Value.Date && a.Type == DutyTypes.CustomSchedule && a.CustomScheduleRoleID == role.ID && a.CustomSchedulePosition == position);
                    if (duty != null)
                    {
                        // Ids are added for every duty found, even when its name is blank or a
                        // duplicate, so the returned list can contain repeats.
                        _assignedPersonIds.AddRange(_viewModel.GetAssigneePersonIds(duty));
                        string name = _viewModel.GetAssigneeName(duty, nameFormat);
                        // Blank names are dropped, and a person who fills two positions of one
                        // role is listed once.
                        if (!string.IsNullOrWhiteSpace(name) && !names.Contains(name)) names.Add(name);
                    }
                }
                // Roles with no named assignee are left out of the table entirely.
                if (CollectionHelpers.HasElements(names)) rows.Add((role, names));
            }
            if (CollectionHelpers.HasElements(rows))
            {
                var table = document.Sections[0].AddTable(true);
                // There is one row per kept role: the first column holds the role name and the
                // second holds its names.
                table.ResetCells(rows.Count, 2);
                table.TableFormat.LayoutType = LayoutType.Fixed;
                table.TableFormat.Borders.BorderType = BorderStyle.None;
                table.TableFormat.Paddings.All = 0f;
                table.IndentFromLeft = 0f;
                // The fixed widths of 145 and 400 points add up to 545 points.
                table.SetColumnWidth(0, 145f, CellWidthType.Point);
                table.SetColumnWidth(1, 400f, CellWidthType.Point);
                for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
                {
                    var roleCell = table.Rows[rowIndex].Cells[0];
                    var namesCell = table.Rows[rowIndex].Cells[1];
                    roleCell.CellFormat.SamePaddingsAsTable = false;
                    roleCell.CellFormat.Paddings.All = 0f;
                    namesCell.CellFormat.SamePaddingsAsTable = false;
                    namesCell.CellFormat.Paddings.All = 0f;
                    // Only the names cell has a nonzero left padding, which leaves a 12-point gap
                    // after the right-aligned role name.
                    namesCell.CellFormat.Paddings.Left = 12f;
                    var roleParagraph = roleCell.AddParagraph();
                    roleParagraph.Format.HorizontalAlignment = HorizontalAlignment.Right;
                    roleParagraph.Format.AfterSpacing = 0f;
                    var roleText = roleParagraph.AppendText(rows[rowIndex].Item1.Name);
                    roleText.CharacterFormat.Bold = true;
                    roleText.CharacterFormat.FontSize = 12f;
                    var namesParagraph = namesCell.AddParagraph();
                    namesParagraph.Format.AfterSpacing = 0f;
                    // Each name goes on its own line within the single cell.
                    var namesText = namesParagraph.AppendText(string.Join(Environment.NewLine, rows[rowIndex].Item2));
                    namesText.CharacterFormat.FontSize = 12f;
                }
            }
            else
            {
                // With no rows, a single paragraph with the localized None text takes the place of
                // the table.
                var emptyParagraph = document.Sections[0].AddParagraph();
                var emptyText = emptyParagraph.AppendText(_viewModel.ProgramUI.None);
                emptyText.CharacterFormat.FontSize = 12f;
            }
            switch (exportFormat)
            {
                case ExportFormat.Word:
                    document.SaveToFile(outputPath, FileFormat.Docx);
                    break;
                case ExportFormat.RTF:
                    document.SaveToFile(outputPath, FileFormat.Rtf);
                    break;
                case ExportFormat.PDF:
                    document.SaveToFile(outputPath, FileFormat.PDF);
                    break;
                case ExportFormat.Image:
                    // Only the page at index 0, the first page, is rendered for the image format.
                    var image = document.SaveToImages(0, ImageType.Metafile);
                    image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
                    break;
                // An unlisted format writes no file, yet the method still returns true.
                default:
                    break;
            }
            document.Close();
            return (true, _assignedPersonIds);
        }
        catch (Exception ex)
        {
            // Any failure, including loading the template or saving the file, is reported and
            // gives a false result.
            HelperMethods.ReportException(ex, _viewModel.ProgramUI);
            return (false, _assignedPersonIds);
        }
    }
}
