/*
 * Fills a Word template with a year of maintenance assignments, one table per task, and saves it
 * as Word, PDF, XPS or a PNG image. For each category that has tasks, it clones the template's
 * second table once per task and fills twelve month cells on row 2. Each cell lists everyone
 * assigned to that task on the first day of that month. Month-name placeholders are replaced
 * across the whole document only after all clones are added, so one pass fills every copy; the
 * template table is removed before saving.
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
	internal class MaintenanceScheduleYearlyPrinter
	{
		/// <summary>
		/// Source of the congregation, culture, settings and the category, task and duty lists;
		/// this class only reads it.
		/// </summary>
		private readonly NWSDataObject _nwsDataObject;
		public MaintenanceScheduleYearlyPrinter(NWSDataObject nwsDataObject)
		{
			_nwsDataObject = nwsDataObject;
		}

		/// <summary>
		/// Duties are matched only when dated the first day of a month in the given year. Any
		/// exception is reported through ReportException, and the method then returns
		/// false.
		/// </summary>
		public bool SaveSchedule(int year,
								 NameFormats nameFormat,
								 string templateFilePath,
								 string outputFile,
								 ReportFileFormats fileFormat)
		{
			try
			{
				Document document = new Document();
				document.LoadFromFile(templateFilePath);

				// A 9-point style is added to the document; it is never applied here, since cells
				// are filled by setting existing paragraph text.
				var paragraphStyle = new ParagraphStyle(document);
				paragraphStyle.Name = "FontStyle";
				paragraphStyle.CharacterFormat.FontSize = 9f;
				document.Styles.Add(paragraphStyle);

				HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
				HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.MaintenanceScheduleYearly);
				HelperMethods.ReplaceDocumentText(document, "<YEAR>", year.ToString());
				HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

				// The template must be the second table of the first section; otherwise this
				// throws and the method returns false.
				Table templateTable = document.Sections[0].Tables[1] as Table;
				Table table;
				bool firstRun = true;
				foreach (var maintenanceTaskCategory in _nwsDataObject.MaintenanceTaskCategoriesList)
				{
					var maintenanceTasksFiltered = _nwsDataObject.MaintenanceTasksList.Where(x => x.CategoryID == maintenanceTaskCategory.ID);
					if (maintenanceTasksFiltered.Count() == 0)
						continue;

					// Unlike the monthly report, each task gets its own table, so the table count
					// equals the number of tasks in non-empty categories.
					foreach(var maintenanceTask in maintenanceTasksFiltered)
					{
						// Separator paragraph before every table but the first.
						if (firstRun)
							firstRun = false;
						else
							document.Sections[0].AddParagraph();

						table = templateTable.Clone();
						document.Sections[0].Tables.Add(table);
						table.Replace("<CATEGORY>", maintenanceTaskCategory.Name, true, true);
						table.Replace("<TASK>", maintenanceTask.Name, true, true);
						// i is the month number, and i - 1 is the zero-based column on row 2.
						for (short i = 1; i <= 12; i++)
						{
							// Matches every duty for this task dated the first of month i, with no
							// filter on duty type or on whether anyone is assigned; a year outside
							// the DateTime range throws here and leads to false.
							var dutyU1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == new DateTime(year, i, 1).Date
																			  && x.MaintenanceTaskID == maintenanceTask.ID);
							var assignedTo = "";
							// Names are concatenated in list order, each followed by a line break,
							// so one cell can show several assignees.
							foreach(var duty in dutyU1)
							{
								if (duty.AssignTo == AssignToTypes.Person)
									assignedTo += _nwsDataObject.GetPersonName(duty.UserID, nameFormat) + Environment.NewLine;
								else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
									assignedTo += _nwsDataObject.GetFieldServiceGroupName(duty.UserID) + Environment.NewLine;
								else if (duty.AssignTo == AssignToTypes.OtherGroup)
									assignedTo += _nwsDataObject.GetOtherGroupName(duty.UserID) + Environment.NewLine;
								else if (duty.AssignTo == AssignToTypes.NeighborCongregation)
									assignedTo += _nwsDataObject.GetPublicSpeakerCongregationName(duty.NeighborCongregationID) + Environment.NewLine;
								else if (duty.AssignTo == AssignToTypes.MyCongregation)
									assignedTo += _nwsDataObject.Congregation.Name;
							}

							// Trailing line breaks are trimmed: two people in March give
							// "A\r\nB\r\n", which is stored as "A\r\nB" in column 2.
							table.Rows[2].Cells[i - 1].Paragraphs[0].Text = assignedTo.TrimEnd('\r', '\n');
						}
					}
				}

				// Removed only after every task has been cloned from it.
				document.Sections[0].Tables.Remove(templateTable);

				// Abbreviated month names come from the congregation's culture.
				HelperMethods.ReplaceDocumentText(document, "<JAN>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(1));
				HelperMethods.ReplaceDocumentText(document, "<FEB>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(2));
				HelperMethods.ReplaceDocumentText(document, "<MAR>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(3));
				HelperMethods.ReplaceDocumentText(document, "<APR>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(4));
				HelperMethods.ReplaceDocumentText(document, "<MAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(5));
				HelperMethods.ReplaceDocumentText(document, "<JUN>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(6));
				HelperMethods.ReplaceDocumentText(document, "<JUL>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(7));
				HelperMethods.ReplaceDocumentText(document, "<AUG>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(8));
				HelperMethods.ReplaceDocumentText(document, "<SEP>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(9));
				HelperMethods.ReplaceDocumentText(document, "<OCT>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(10));
				HelperMethods.ReplaceDocumentText(document, "<NOV>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(11));
				HelperMethods.ReplaceDocumentText(document, "<DEC>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedMonthName(12));

				// Full month names come from the same culture, using GetMonthName.
				HelperMethods.ReplaceDocumentText(document, "<JANUARY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(1));
				HelperMethods.ReplaceDocumentText(document, "<FEBRUARY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(2));
				HelperMethods.ReplaceDocumentText(document, "<MARCH>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(3));
				HelperMethods.ReplaceDocumentText(document, "<APRIL>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(4));
				HelperMethods.ReplaceDocumentText(document, "<MAY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(5));
				HelperMethods.ReplaceDocumentText(document, "<JUNE>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(6));
				HelperMethods.ReplaceDocumentText(document, "<JULY>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(7));
				HelperMethods.ReplaceDocumentText(document, "<AUGUST>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(8));
				HelperMethods.ReplaceDocumentText(document, "<SEPTEMBER>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(9));
				HelperMethods.ReplaceDocumentText(document, "<OCTOBER>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(10));
				HelperMethods.ReplaceDocumentText(document, "<NOVEMBER>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(11));
				HelperMethods.ReplaceDocumentText(document, "<DECEMBER>", _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetMonthName(12));

				// Other format values write nothing but still return true.
				if (fileFormat == ReportFileFormats.Word)
					document.SaveToFile(outputFile, FileFormat.Docx);
				else if (fileFormat == ReportFileFormats.PDF)
					document.SaveToFile(outputFile, FileFormat.PDF);
				else if (fileFormat == ReportFileFormats.XPS)
					document.SaveToFile(outputFile, FileFormat.XPS);
				else if (fileFormat == ReportFileFormats.Image)
				{
					// Only the first page is rendered and then saved as PNG.
					var image = document.SaveToImages(0, ImageType.Metafile);
					image.Save(outputFile, ImageFormat.Png);
				}

				document.Close();
				return true;
			}
			catch (Exception ex)
			{
				// Exceptions are reported to the UI rather than thrown, and the caller receives
				// false.
				HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
				return false;
			}
		}
	}
}
