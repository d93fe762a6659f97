/*
 * Fills a Word template with one year's maintenance calendar and saves it as Word, PDF, XPS or a
 * PNG image. GenerateCalendar loads the template, adds two paragraph styles and replaces the
 * header placeholders. It then clones the second table of the first section once for each category
 * that has tasks, writing one row per task and a mark in each month column. Finally it removes the
 * template table, replaces the month placeholders with names from the congregation's culture, and
 * saves. All data comes from the CongregationDataViewModel given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;

internal sealed class MaintenanceCalendarExporter
{
	/// <summary>
	/// Supplies categories, tasks, duties, language strings, settings, date format, culture and the
	/// UI used for error reports.
	/// </summary>
	private readonly CongregationDataViewModel CongregationManager;

	/// <summary>
	/// Appended to a month cell when the task has an assigned duty that month but no completion.
	/// </summary>
	private const string blankSquare = "¡";

	/// <summary>
	/// Appended to a month cell when the task was completed that month; it takes precedence over
	/// the duty mark.
	/// </summary>
	private const string strokedSquare = "ü";

	public MaintenanceCalendarExporter(CongregationDataViewModel congregationManager)
	{
		this.CongregationManager = congregationManager;
	}

	/// <summary>
	/// Returns true once the switch on savetype has run, or false after reporting any exception, in
	/// which case nothing is saved. The template's first section needs at least two tables, and the
	/// second needs a name column followed by twelve month columns, with row 1 as the first task
	/// row.
	/// </summary>
	public bool GenerateCalendar(int year, string docFile, string saveFile, ExportFormat savetype)
	{
		bool result;
		try
		{
			Document doc = new Document();
			doc.LoadFromFile(docFile);
			//----ADAPTING STYLES---
			ParagraphStyle ightStyle = new ParagraphStyle(doc);
			// Applied to task names in added rows; the first task reuses the template cell's own
			// formatting.
			ightStyle.Name = StringResolver.GetString(-280855995);
			ightStyle.CharacterFormat.FontSize = 10f;
			doc.Styles.Add(ightStyle);
			// Centred style that both month marks use, so its font decides how the mark characters
			// look.
			ParagraphStyle grayStyle = new ParagraphStyle(doc);
			grayStyle.Name = StringResolver.GetString(-280861233);
			grayStyle.CharacterFormat.FontName = StringResolver.GetString(-280861217);
			grayStyle.CharacterFormat.FontSize = 12f;
			grayStyle.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
			doc.Styles.Add(grayStyle);

			// These replacements run over the whole document; the printed line joins the localized
			// label, a separator and the current time in the settings' date format.
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280864497), this.CongregationManager.Congregation.Name);
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280864461), this.CongregationManager.CongregationLanguageUI.MaintenanceCalendar);
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860493), year.ToString());
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280864661), this.CongregationManager.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(this.CongregationManager.Settings.DateFormat));

			// Index 1 is the second table; it serves only as a pattern and is removed after
			// cloning.
			Table table = (doc.Sections[0].Tables[1] as Table);
			// Makes every table after the first emitted one start with an empty spacer paragraph.
			bool flag = true;
			Paragraph par;
			foreach (MaintenanceTaskCategory taskCat in this.CongregationManager.MaintenanceTaskCategoriesList)
			{
				IEnumerable<MaintenanceTask> tasks = from mt in this.CongregationManager.MaintenanceTasksList
					where mt.CategoryID == taskCat.ID
					select mt;
				// A category without tasks gets no table and leaves flag unchanged.
				if (tasks.Count<MaintenanceTask>() == 0)
				{
					continue;
				}
				if (flag)
				{
					flag = false;
				}
				else
				{
					par = doc.Sections[0].AddParagraph();
				}
				Table table2 = table.Clone();
				doc.Sections[0].Tables.Add(table2);
				// Replaces the category placeholder in this clone only, so the template keeps it
				// for the next category.
				table2.Replace(StringResolver.GetString(-280860538), taskCat.Name, true, true);
				// j is the row index: the first task fills the existing row 1, and each later task
				// adds a row that is then addressed as row j.
				int j = 1;
				foreach (MaintenanceTask task in tasks)
				{
					if (j == 1)
					{
						((Body)table2.Rows[j].Cells[0]).Paragraphs[0].Text = task.Name;
					}
					else
					{
						table2.AddRow(true);
						Paragraph par2 = ((Body)table2.Rows[j].Cells[0]).AddParagraph();
						par2.ApplyStyle(ightStyle.Name);
						par2.AppendText(task.Name);
					}
					for (int month = 1; month <= 12; month++)
					{
						// Only a completion dated on the first of the month counts; for example, 1
						// March of the year marks March, but 15 March marks nothing.
						if (task.DatesCompleted.Any((DateTime t) => t.Date == new DateTime(year, month, 1).Date))
						{
							// Row 1 writes into the template cell's existing paragraph; added rows
							// get a new paragraph in the cell.
							if (j == 1)
							{
								par = ((Body)table2.Rows[j].Cells[month]).Paragraphs[0];
							}
							else
							{
								par = ((Body)table2.Rows[j].Cells[month]).AddParagraph();
							}
							par.ApplyStyle(grayStyle.Name);
							par.AppendText(strokedSquare);
						}
						else
						{
							// With no completion, the code looks for a duty on the first of the
							// month for this task that is assigned to a user (UserID above zero)
							// or to a neighbor congregation; the four lookups differ only in the
							// maintenance duty type.
							Duty dorm1 = this.CongregationManager.DutiesList.FirstOrDefault(delegate(Duty p)
							{
								if (p.Date.Date == new DateTime(year, month, 1).Date)
								{
									if (p.UserID > 0 || !string.IsNullOrEmpty(p.NeighborCongregationID))
									{
										if (p.MaintenanceTaskID == task.ID)
										{
											return p.Type == DutyTypes.MaintenanceTaskU1;
										}
									}
								}
								return false;
							});
							Duty dorm2 = this.CongregationManager.DutiesList.FirstOrDefault(delegate(Duty p)
							{
								if (p.Date.Date == new DateTime(year, month, 1).Date)
								{
									if (p.UserID > 0 || !string.IsNullOrEmpty(p.NeighborCongregationID))
									{
										if (p.MaintenanceTaskID == task.ID)
										{
											return p.Type == DutyTypes.MaintenanceTaskU2;
										}
									}
								}
								return false;
							});
							Duty dorm3 = this.CongregationManager.DutiesList.FirstOrDefault(delegate(Duty p)
							{
								if (p.Date.Date == new DateTime(year, month, 1).Date)
								{
									if (p.UserID > 0 || !string.IsNullOrEmpty(p.NeighborCongregationID))
									{
										if (p.MaintenanceTaskID == task.ID)
										{
											return p.Type == DutyTypes.MaintenanceTaskU3;
										}
									}
								}
								return false;
							});
							Duty dorm4 = this.CongregationManager.DutiesList.FirstOrDefault(delegate(Duty p)
							{
								if (p.Date.Date == new DateTime(year, month, 1).Date)
								{
									if (p.UserID > 0 || !string.IsNullOrEmpty(p.NeighborCongregationID))
									{
										if (p.MaintenanceTaskID == task.ID)
										{
											return p.Type == DutyTypes.MaintenanceTaskU4;
										}
									}
								}
								return false;
							});
							// A match of any one of the four types is enough for the duty mark; a
							// month with neither a completion nor a duty stays empty.
							if (dorm1 != null || dorm2 != null || dorm3 != null || dorm4 != null)
							{
								if (j == 1)
								{
									par = ((Body)table2.Rows[j].Cells[month]).Paragraphs[0];
								}
								else
								{
									par = ((Body)table2.Rows[j].Cells[month]).AddParagraph();
								}
								par.ApplyStyle(grayStyle.Name);
								par.AppendText(blankSquare);
							}
						}
					}
					j++;
				}
			}
			// Removes the template so that only the filled clones, and not its unfilled
			// placeholders, reach the output.
			doc.Sections[0].Tables.Remove(table);
			// Runs after cloning so that the month headers of every table get the culture's names.
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860527), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(1));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860443), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(2));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860439), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(3));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860419), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(4));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860479), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(5));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860457), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(5));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860453), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(6));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860625), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(7));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860621), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(8));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860665), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(9));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860661), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(10));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860641), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(11));
			HelperMethods.ReplaceDocumentText(doc, StringResolver.GetString(-280860573), this.CongregationManager.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(12));
			// A savetype outside these four writes no file, but the document is still closed and
			// the method returns true.
			if (savetype == ExportFormat.Word)
			{
				doc.SaveToFile(saveFile, FileFormat.Docx);
			}
			else if (savetype == ExportFormat.PDF)
			{
				doc.SaveToFile(saveFile, FileFormat.PDF);
			}
			else if (savetype == ExportFormat.XPS)
			{
				doc.SaveToFile(saveFile, FileFormat.XPS);
			}
			else if (savetype == ExportFormat.Image)
			{
				// Renders only the first page; that bitmap is then written to saveFile in PNG
				// format.
				System.Drawing.Image image = doc.SaveToImages(0, ImageType.Bitmap);
				image.Save(saveFile, System.Drawing.Imaging.ImageFormat.Png);
			}
			doc.Close();
			result = true;
		}
		catch (Exception ex)
		{
			// Failures in loading, filling or saving all end here and are reported through the
			// program UI.
			HelperMethods.ReportException(ex, this.CongregationManager.ProgramUI);
			result = false;
		}
		return result;
	}
}
