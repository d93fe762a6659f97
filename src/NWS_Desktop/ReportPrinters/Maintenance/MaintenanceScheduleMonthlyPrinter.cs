/*
 * Fills a Word template with one month's maintenance assignments and saves it as Word, PDF, XPS or
 * a PNG image. It loads the template, replaces the header placeholders, then clones the template's
 * second table once per category that has tasks. Each task gets one row listing its task name and
 * whoever is assigned to duty slots U1 to U4 on the given day. After every clone is filled, the
 * template table itself is removed so only the filled copies remain, and the document is written
 * in the requested format.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using Spire.Doc.Tables;
using System;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.Maintenance
{
	internal class MaintenanceScheduleMonthlyPrinter
	{
		/// <summary>
		/// Source of the congregation, language strings, settings and the category, task and duty
		/// lists; this class only reads it.
		/// </summary>
		private readonly NWSDataObject _nwsDataObject;
		public MaintenanceScheduleMonthlyPrinter(NWSDataObject nwsDataObject)
		{
			_nwsDataObject = nwsDataObject;
		}

		/// <summary>
		/// Only duties whose date equals month.Date are found, so the caller must pass the same day
		/// the duties are stored under, not any day in the month. On any exception it reports
		/// through ReportException and returns false instead of throwing.
		/// </summary>
		public bool SaveSchedule(DateTime month,
								 NameFormats nameFormat,
								 string templateFilePath,
								 string outputFile,
								 ReportFileFormats fileFormat)
		{
			try
			{
				Document document = new Document();
				document.LoadFromFile(templateFilePath);

				// Used only for paragraphs added to rows created by AddRow; the template's own
				// first row keeps its formatting because text is written into its existing
				// paragraph.
				var paragraphStyle = new ParagraphStyle(document);
				paragraphStyle.Name = "FontStyle";
				paragraphStyle.CharacterFormat.FontSize = 10f;
				document.Styles.Add(paragraphStyle);

				HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
				HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.MaintenanceScheduleMonthly);
				// Formatted in the congregation's culture as the full month name followed by the
				// four-digit year.
				document.Replace("<DATE>", month.ToString("MMMM yyyy", _nwsDataObject.CongregationLanguageCultureInfo), true, true);
				HelperMethods.ReplaceDocumentText(document, "<ASSIGNED_TO>", _nwsDataObject.CongregationLanguageUI.AssignedTo);
				// Stamped with the current clock time, not with the reported month.
				HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

				// The second table of the first section is the row template; a template with fewer
				// than two tables throws here and SaveSchedule returns false.
				Table templateTable = document.Sections[0].Tables[1] as Table;
				Table table;
				bool firstRun = true;
				foreach (var maintenanceTaskCategory in _nwsDataObject.MaintenanceTaskCategoriesList)
				{
					// Categories with no tasks produce no table and no separator paragraph.
					var maintenanceTasksFiltered = _nwsDataObject.MaintenanceTasksList.Where(x => x.CategoryID == maintenanceTaskCategory.ID);
					if (maintenanceTasksFiltered.Count() == 0)
						continue;

					// A paragraph goes before every table except the first, so consecutive cloned
					// tables never sit directly against each other.
					if (firstRun)
						firstRun = false;
					else
						document.Sections[0].AddParagraph();

					// The clone is appended after the template, which stays untouched until the
					// loop ends so every category clones the original placeholders.
					table = templateTable.Clone();
					document.Sections[0].Tables.Add(table);
					table.Replace("<CATEGORY>", maintenanceTaskCategory.Name, true, true);

					// Row 0 stays as in the template; task rows start at index 1.
					int row = 1;
					foreach (var maintenanceTask in maintenanceTasksFiltered)
					{
						// The first task reuses the template's existing row, so a category with
						// one task adds no rows.
						if (row == 1)
						{
							table.Rows[row].Cells[0].Paragraphs[0].Text = maintenanceTask.Name;
						}
						else
						{
							// Each later task adds exactly one row while row rises by one per
							// task, so the new row is always at index row; for the third task, row
							// is 3.
							table.AddRow(true);
							Paragraph p = table.Rows[row].Cells[0].AddParagraph();
							p.ApplyStyle(paragraphStyle.Name);
							p.AppendText(maintenanceTask.Name);
						}

						// A duty counts only when it falls on the same day as month, is actually
						// assigned (positive UserID or a neighbor congregation ID), belongs to
						// this task and has the U1 type; if several match, only the first in list
						// order is shown.
						Duty dutyU1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date
																				&& (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
																				&& x.MaintenanceTaskID == maintenanceTask.ID
																				&& x.Type == DutyTypes.MaintenanceTaskU1);

						Duty dutyU2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date
																				&& (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
																				&& x.MaintenanceTaskID == maintenanceTask.ID
																				&& x.Type == DutyTypes.MaintenanceTaskU2);

						Duty dutyU3 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date
																				&& (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
																				&& x.MaintenanceTaskID == maintenanceTask.ID
																				&& x.Type == DutyTypes.MaintenanceTaskU3);

						Duty dutyU4 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == month.Date
																				&& (x.UserID > 0 || !string.IsNullOrEmpty(x.NeighborCongregationID))
																				&& x.MaintenanceTaskID == maintenanceTask.ID
																				&& x.Type == DutyTypes.MaintenanceTaskU4);

						// An empty string leaves the cell blank when no duty matches or when
						// AssignTo is none of the five handled kinds.
						var assignedToU1 = "";
						var assignedToU2 = "";
						var assignedToU3 = "";
						var assignedToU4 = "";

						// UserID is read as a person, field service group or other group ID
						// depending on AssignTo; neighbor congregations are looked up by
						// NeighborCongregationID instead.
						if (dutyU1 != null)
						{
							if (dutyU1.AssignTo == AssignToTypes.Person)
								assignedToU1 = _nwsDataObject.GetPersonName(dutyU1.UserID, nameFormat);
							else if (dutyU1.AssignTo == AssignToTypes.FieldServiceGroup)
								assignedToU1 = _nwsDataObject.GetFieldServiceGroupName(dutyU1.UserID);
							else if (dutyU1.AssignTo == AssignToTypes.OtherGroup)
								assignedToU1 = _nwsDataObject.GetOtherGroupName(dutyU1.UserID);
							else if (dutyU1.AssignTo == AssignToTypes.NeighborCongregation)
								assignedToU1 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU1.NeighborCongregationID);
							else if (dutyU1.AssignTo == AssignToTypes.MyCongregation)
								assignedToU1 = _nwsDataObject.Congregation.Name;
						}

						if (dutyU2 != null)
						{
							if (dutyU2.AssignTo == AssignToTypes.Person)
								assignedToU2 = _nwsDataObject.GetPersonName(dutyU2.UserID, nameFormat);
							else if (dutyU2.AssignTo == AssignToTypes.FieldServiceGroup)
								assignedToU2 = _nwsDataObject.GetFieldServiceGroupName(dutyU2.UserID);
							else if (dutyU2.AssignTo == AssignToTypes.OtherGroup)
								assignedToU2 = _nwsDataObject.GetOtherGroupName(dutyU2.UserID);
							else if (dutyU2.AssignTo == AssignToTypes.NeighborCongregation)
								assignedToU2 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU2.NeighborCongregationID);
							else if (dutyU2.AssignTo == AssignToTypes.MyCongregation)
								assignedToU2 = _nwsDataObject.Congregation.Name;
						}

						if (dutyU3 != null)
						{
							if (dutyU3.AssignTo == AssignToTypes.Person)
								assignedToU3 = _nwsDataObject.GetPersonName(dutyU3.UserID, nameFormat);
							else if (dutyU3.AssignTo == AssignToTypes.FieldServiceGroup)
								assignedToU3 = _nwsDataObject.GetFieldServiceGroupName(dutyU3.UserID);
							else if (dutyU3.AssignTo == AssignToTypes.OtherGroup)
								assignedToU3 = _nwsDataObject.GetOtherGroupName(dutyU3.UserID);
							else if (dutyU3.AssignTo == AssignToTypes.NeighborCongregation)
								assignedToU3 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU3.NeighborCongregationID);
							else if (dutyU3.AssignTo == AssignToTypes.MyCongregation)
								assignedToU3 = _nwsDataObject.Congregation.Name;
						}

						if (dutyU4 != null)
						{
							if (dutyU4.AssignTo == AssignToTypes.Person)
								assignedToU4 = _nwsDataObject.GetPersonName(dutyU4.UserID, nameFormat);
							else if (dutyU4.AssignTo == AssignToTypes.FieldServiceGroup)
								assignedToU4 = _nwsDataObject.GetFieldServiceGroupName(dutyU4.UserID);
							else if (dutyU4.AssignTo == AssignToTypes.OtherGroup)
								assignedToU4 = _nwsDataObject.GetOtherGroupName(dutyU4.UserID);
							else if (dutyU4.AssignTo == AssignToTypes.NeighborCongregation)
								assignedToU4 = _nwsDataObject.GetPublicSpeakerCongregationName(dutyU4.NeighborCongregationID);
							else if (dutyU4.AssignTo == AssignToTypes.MyCongregation)
								assignedToU4 = _nwsDataObject.Congregation.Name;
						}

						// Column 0 holds the task name and columns 1 to 4 hold slots U1 to U4 in
						// order.
						if (row == 1)
						{
							table.Rows[row].Cells[1].Paragraphs[0].Text = assignedToU1;
							table.Rows[row].Cells[2].Paragraphs[0].Text = assignedToU2;
							table.Rows[row].Cells[3].Paragraphs[0].Text = assignedToU3;
							table.Rows[row].Cells[4].Paragraphs[0].Text = assignedToU4;
						}
						else
						{
							// Rows from AddRow get a new paragraph in the 10-point style instead
							// of writing into Paragraphs[0].
							Paragraph p = table.Rows[row].Cells[1].AddParagraph();
							p.ApplyStyle(paragraphStyle.Name);
							p.AppendText(assignedToU1);

							p = table.Rows[row].Cells[2].AddParagraph();
							p.ApplyStyle(paragraphStyle.Name);
							p.AppendText(assignedToU2);

							p = table.Rows[row].Cells[3].AddParagraph();
							p.ApplyStyle(paragraphStyle.Name);
							p.AppendText(assignedToU3);

							p = table.Rows[row].Cells[4].AddParagraph();
							p.ApplyStyle(paragraphStyle.Name);
							p.AppendText(assignedToU4);
						}

						row++;
					}
				}

				// Removed only after all clones exist, leaving only filled tables in the output.
				document.Sections[0].Tables.Remove(templateTable);

				// For a format other than these four, no file is written, yet the method still
				// returns true.
				if (fileFormat == ReportFileFormats.Word)
					document.SaveToFile(outputFile, FileFormat.Docx);
				else if (fileFormat == ReportFileFormats.PDF)
					document.SaveToFile(outputFile, FileFormat.PDF);
				else if (fileFormat == ReportFileFormats.XPS)
					document.SaveToFile(outputFile, FileFormat.XPS);
				else if (fileFormat == ReportFileFormats.Image)
				{
					// Only the first page (index 0) is rendered, then saved as PNG.
					var image = document.SaveToImages(0, ImageType.Metafile);
					image.Save(outputFile, ImageFormat.Png);
				}

				document.Close();
				return true;
			}
			catch (Exception ex)
			{
				// Any failure, from loading the template to saving, ends here and the caller sees
				// false.
				HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
				return false;
			}
		}
	}
}
