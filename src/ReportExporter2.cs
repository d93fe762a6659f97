/*
 * Builds a utilization report from a Word template with Spire.Doc and saves it as Word, PDF, XPS
 * or a PNG image. ExportReport loads the template and fills the document-wide placeholders. It
 * then clones the template's second table once per public witnessing location, giving each clone
 * one row per shift and a bold totals row with the share of capacity reserved in the current month
 * and each of the three before it. Progress is written into the view model as locations are
 * processed. Failures are shown in dialogs on the WPF dispatcher thread and make the method return
 * false.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;

internal sealed class ReportExporter2
{
	/// <summary>
	/// Supplies the locations, shifts, reservations, culture, formats and UI strings, and receives
	/// progress updates.
	/// </summary>
	private readonly CongregationDataViewModel viewModel;

	/// <summary>
	/// Document being built; each ExportReport call replaces it with a freshly loaded template.
	/// </summary>
	private Document document;

	public ReportExporter2(CongregationDataViewModel viewModel)
	{
		this.viewModel = viewModel;
	}

	/// <summary>
	/// Returns true once the file has been written. An IOException and every other exception are
	/// caught, shown to the user and turned into false, so callers never see a throw.
	/// </summary>
	public bool ExportReport(string templatePath, string outputPath, ExportFormat format)
	{
		viewModel.WaitingProgressPercent = 0.0;
		// Each location adds this step to the progress, so four locations add 25 each and end at
		// 100. With an empty list the double division gives infinity, not an exception.
		double progressStep = 100.0 / (double)viewModel.PublicWitnessingLocationsList.Count();
		try
		{
			document = new Document();
			document.LoadFromFile(templatePath);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), viewModel.CongregationLanguageUI.PublicWitnessingLocationsUtilization);
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), viewModel.Congregation.Name);
			// First days of the current month and the three months before it. AddMonths rolls the
			// year over, so in February the third one is November of the previous year.
			DateTime currentMonthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			DateTime previousMonthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
			DateTime twoMonthsAgoStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);
			DateTime threeMonthsAgoStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-3);
			// The first section's second table is the per-location template. It must stay in the
			// document until every clone has been made and is only removed after the loop.
			Table templateTable = document.Sections[0].Tables[1] as Table;
			foreach (PublicWitnessingLocation publicWitnessingLocation in viewModel.PublicWitnessingLocations)
			{
				viewModel.WaitingProgressPercent += progressStep;
				Table locationTable = templateTable.Clone();
				document.Sections[0].Tables.Add(locationTable);
				// Adds a paragraph after each appended clone so that the next clone does not
				// follow it directly.
				document.Sections[0].AddParagraph();
				// Fills the location name, then the four month headers, formatted with one shared
				// format string in the congregation's culture.
				locationTable.Replace(StringResolver.GetString(-280855979), viewModel.GetLocationDisplayText(publicWitnessingLocation.LocationID, false), true, true);
				((BodyRegion)locationTable).Replace(StringResolver.GetString(-280861276), currentMonthStart.ToString(StringResolver.GetString(-280861259), viewModel.CongregationLanguageCultureInfo), true, true);
				((BodyRegion)locationTable).Replace(StringResolver.GetString(-280861256), previousMonthStart.ToString(StringResolver.GetString(-280861259), viewModel.CongregationLanguageCultureInfo), true, true);
				((BodyRegion)locationTable).Replace(StringResolver.GetString(-280861303), twoMonthsAgoStart.ToString(StringResolver.GetString(-280861259), viewModel.CongregationLanguageCultureInfo), true, true);
				((BodyRegion)locationTable).Replace(StringResolver.GetString(-280861282), threeMonthsAgoStart.ToString(StringResolver.GetString(-280861259), viewModel.CongregationLanguageCultureInfo), true, true);
				// Per-location sums across all shifts; suffix 1 is the current month, 2 the
				// previous, 3 two months ago and 4 three months ago.
				int monthCapacity1 = 0;
				int monthCapacity2 = 0;
				int monthCapacity3 = 0;
				int monthReserved1 = 0;
				int monthReserved2 = 0;
				int monthCapacity4 = 0;
				int monthReserved3 = 0;
				int monthReserved4 = 0;
				// The clone's row 1 already exists and is filled in place for the first shift;
				// each later shift appends a row.
				bool isFirstRow = true;
				int rowIndex = 1;
				// Sorts by the stored day number, which is cast to DayOfWeek where Sunday is 0, so
				// Sunday shifts come first, each day in start-time order.
				foreach (WitnessingSlot shift in publicWitnessingLocation.PublicWitnessingShifts.OrderBy((WitnessingSlot slot) => slot.DayOfWeek).ThenBy((WitnessingSlot slot) => slot.StartTime))
				{
					// A shift without both times gets no row and adds nothing to the totals.
					if (!shift.StartTime.HasValue || !shift.EndTime.HasValue)
					{
						continue;
					}
					// Row label: the localized day name, then the start and end times in the
					// settings' time format.
					string shiftText = viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName((DayOfWeek)shift.DayOfWeek) + StringResolver.GetString(-280913476) + shift.StartTime.Value.ToString(viewModel.Settings.TimeFormat) + StringResolver.GetString(-280916328) + shift.EndTime.Value.ToString(viewModel.Settings.TimeFormat);
					int shiftCapacity1 = 0;
					// Walks the weeks from the weekday returned for the month start until the
					// month changes. If that day is the 3rd, the dates are 3, 10, 17, 24 and 31.
					// Each date within AvailableFrom..AvailableTo (inclusive, by date) and not
					// disabled adds MaxPersons, so MaxPersons 2 on five such dates gives 10.
					DateTime nextWeekday = HelperMethods.GetNextWeekday(currentMonthStart, (DayOfWeek)shift.DayOfWeek);
					for (DateTime date = nextWeekday; date.Month == nextWeekday.Month; date = date.AddDays(7.0))
					{
						if (date.Date >= publicWitnessingLocation.AvailableFrom.Date && date.Date <= publicWitnessingLocation.AvailableTo.Date && !publicWitnessingLocation.DisabledDates.Any((DateTime disabled) => disabled.Date == date.Date))
						{
							shiftCapacity1 += shift.MaxPersons;
							monthCapacity1 += shift.MaxPersons;
						}
					}
					// A reservation counts for this month only when its date, formatted with the
					// same format string, equals the formatted month start.
					int shiftReserved1 = viewModel.PublicWitnessingReservationsList.Count((PublicWitnessingReservation reservation) => reservation.ShiftID == shift.ID && reservation.Date.ToString(StringResolver.GetString(-280911684)) == currentMonthStart.ToString(StringResolver.GetString(-280911684)));
					monthReserved1 += shiftReserved1;
					// Rounds to the nearest even number on a tie, so 1 of 8 (12.5) gives 12 and 7
					// of 10 gives 70. Zero capacity gives NaN or infinity rather than an
					// exception, and that text is replaced just below.
					double percent1 = (double)shiftReserved1 / (double)shiftCapacity1 * 100.0;
					percent1 = Math.Round(percent1);
					string percentText1 = percent1.ToString() + StringResolver.GetString(-280949905);
					if (shiftCapacity1 == 0)
					{
						percentText1 = StringResolver.GetString(-280913405);
					}
					// The same capacity, count and percentage steps for the previous month; the
					// two blocks that follow repeat them for two and three months ago.
					int shiftCapacity2 = 0;
					DateTime nextWeekday2 = HelperMethods.GetNextWeekday(previousMonthStart, (DayOfWeek)shift.DayOfWeek);
					for (DateTime date = nextWeekday2; date.Month == nextWeekday2.Month; date = date.AddDays(7.0))
					{
						if (date.Date >= publicWitnessingLocation.AvailableFrom.Date && date.Date <= publicWitnessingLocation.AvailableTo.Date && !publicWitnessingLocation.DisabledDates.Any((DateTime disabled) => disabled.Date == date.Date))
						{
							shiftCapacity2 += shift.MaxPersons;
							monthCapacity2 += shift.MaxPersons;
						}
					}
					int shiftReserved2 = viewModel.PublicWitnessingReservationsList.Count((PublicWitnessingReservation reservation) => reservation.ShiftID == shift.ID && reservation.Date.ToString(StringResolver.GetString(-280911684)) == previousMonthStart.ToString(StringResolver.GetString(-280911684)));
					monthReserved2 += shiftReserved2;
					double percent2 = (double)shiftReserved2 / (double)shiftCapacity2 * 100.0;
					percent2 = Math.Round(percent2);
					string percentText2 = percent2.ToString() + StringResolver.GetString(-280949905);
					if (shiftCapacity2 == 0)
					{
						percentText2 = StringResolver.GetString(-280913405);
					}
					int shiftCapacity3 = 0;
					DateTime nextWeekday3 = HelperMethods.GetNextWeekday(twoMonthsAgoStart, (DayOfWeek)shift.DayOfWeek);
					for (DateTime date = nextWeekday3; date.Month == nextWeekday3.Month; date = date.AddDays(7.0))
					{
						if (date.Date >= publicWitnessingLocation.AvailableFrom.Date && date.Date <= publicWitnessingLocation.AvailableTo.Date && !publicWitnessingLocation.DisabledDates.Any((DateTime disabled) => disabled.Date == date.Date))
						{
							shiftCapacity3 += shift.MaxPersons;
							monthCapacity3 += shift.MaxPersons;
						}
					}
					int shiftReserved3 = viewModel.PublicWitnessingReservationsList.Count((PublicWitnessingReservation reservation) => reservation.ShiftID == shift.ID && reservation.Date.ToString(StringResolver.GetString(-280911684)) == twoMonthsAgoStart.ToString(StringResolver.GetString(-280911684)));
					monthReserved3 += shiftReserved3;
					double percent3 = (double)shiftReserved3 / (double)shiftCapacity3 * 100.0;
					percent3 = Math.Round(percent3);
					string percentText3 = percent3.ToString() + StringResolver.GetString(-280949905);
					if (shiftCapacity3 == 0)
					{
						percentText3 = StringResolver.GetString(-280913405);
					}
					int shiftCapacity4 = 0;
					DateTime nextWeekday4 = HelperMethods.GetNextWeekday(threeMonthsAgoStart, (DayOfWeek)shift.DayOfWeek);
					for (DateTime date = nextWeekday4; date.Month == nextWeekday4.Month; date = date.AddDays(7.0))
					{
						if (date.Date >= publicWitnessingLocation.AvailableFrom.Date && date.Date <= publicWitnessingLocation.AvailableTo.Date && !publicWitnessingLocation.DisabledDates.Any((DateTime disabled) => disabled.Date == date.Date))
						{
							shiftCapacity4 += shift.MaxPersons;
							monthCapacity4 += shift.MaxPersons;
						}
					}
					int shiftReserved4 = viewModel.PublicWitnessingReservationsList.Count((PublicWitnessingReservation reservation) => reservation.ShiftID == shift.ID && reservation.Date.ToString(StringResolver.GetString(-280911684)) == threeMonthsAgoStart.ToString(StringResolver.GetString(-280911684)));
					monthReserved4 += shiftReserved4;
					double percent4 = (double)shiftReserved4 / (double)shiftCapacity4 * 100.0;
					percent4 = Math.Round(percent4);
					string percentText4 = percent4.ToString() + StringResolver.GetString(-280949905);
					if (shiftCapacity4 == 0)
					{
						percentText4 = StringResolver.GetString(-280913405);
					}
					// The first row writes into the template's existing paragraphs and keeps their
					// formatting. Each later row copies the last row's format and gets new
					// paragraphs that are centered explicitly.
					if (isFirstRow)
					{
						isFirstRow = false;
						Paragraph paragraph = locationTable.Rows[rowIndex].Cells[0].Paragraphs[0];
						paragraph.Text = shiftText;
						paragraph = locationTable.Rows[rowIndex].Cells[1].Paragraphs[0];
						paragraph.Text = percentText1;
						paragraph = locationTable.Rows[rowIndex].Cells[2].Paragraphs[0];
						paragraph.Text = percentText2;
						paragraph = locationTable.Rows[rowIndex].Cells[3].Paragraphs[0];
						paragraph.Text = percentText3;
						paragraph = locationTable.Rows[rowIndex].Cells[4].Paragraphs[0];
						paragraph.Text = percentText4;
					}
					else
					{
						locationTable.AddRow(true);
						Paragraph paragraph = locationTable.Rows[rowIndex].Cells[0].AddParagraph();
						paragraph.Text = shiftText;
						paragraph = locationTable.Rows[rowIndex].Cells[1].AddParagraph();
						paragraph.Text = percentText1;
						paragraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
						paragraph = locationTable.Rows[rowIndex].Cells[2].AddParagraph();
						paragraph.Text = percentText2;
						paragraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
						paragraph = locationTable.Rows[rowIndex].Cells[3].AddParagraph();
						paragraph.Text = percentText3;
						paragraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
						paragraph = locationTable.Rows[rowIndex].Cells[4].AddParagraph();
						paragraph.Text = percentText4;
						paragraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
					}
					// Advances only for shifts that produced a row, because skipped shifts
					// continue before this point.
					rowIndex++;
				}
				// Monthly totals divide summed reservations by summed capacity, so shifts at 9/10
				// and 1/10 give 10/20 = 50%, weighted by capacity rather than averaged per shift.
				double ratio = (double)monthReserved1 / (double)monthCapacity1 * 100.0;
				double rounded = Math.Round(ratio);
				string totalText1 = rounded.ToString() + StringResolver.GetString(-280949905);
				if (monthCapacity1 == 0)
				{
					totalText1 = StringResolver.GetString(-280913405);
				}
				ratio = (double)monthReserved2 / (double)monthCapacity2 * 100.0;
				rounded = Math.Round(ratio);
				string totalText2 = rounded.ToString() + StringResolver.GetString(-280949905);
				if (monthCapacity2 == 0)
				{
					totalText2 = StringResolver.GetString(-280913405);
				}
				ratio = (double)monthReserved3 / (double)monthCapacity3 * 100.0;
				rounded = Math.Round(ratio);
				string totalText3 = rounded.ToString() + StringResolver.GetString(-280949905);
				if (monthCapacity3 == 0)
				{
					totalText3 = StringResolver.GetString(-280913405);
				}
				ratio = (double)monthReserved4 / (double)monthCapacity4 * 100.0;
				rounded = Math.Round(ratio);
				string totalText4 = rounded.ToString() + StringResolver.GetString(-280949905);
				if (monthCapacity4 == 0)
				{
					totalText4 = StringResolver.GetString(-280913405);
				}
				// Totals row: text is appended as runs so that it can be bolded, and the number
				// columns are centered.
				locationTable.AddRow(true);
				Paragraph totalParagraph = locationTable.Rows[rowIndex].Cells[0].AddParagraph();
				TextRange textRange = totalParagraph.AppendText(viewModel.CongregationLanguageUI.Total);
				textRange.CharacterFormat.Bold = true;
				totalParagraph = locationTable.Rows[rowIndex].Cells[1].AddParagraph();
				textRange = totalParagraph.AppendText(totalText1);
				textRange.CharacterFormat.Bold = true;
				totalParagraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
				totalParagraph = locationTable.Rows[rowIndex].Cells[2].AddParagraph();
				textRange = totalParagraph.AppendText(totalText2);
				textRange.CharacterFormat.Bold = true;
				totalParagraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
				totalParagraph = locationTable.Rows[rowIndex].Cells[3].AddParagraph();
				textRange = totalParagraph.AppendText(totalText3);
				textRange.CharacterFormat.Bold = true;
				totalParagraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
				totalParagraph = locationTable.Rows[rowIndex].Cells[4].AddParagraph();
				textRange = totalParagraph.AppendText(totalText4);
				textRange.CharacterFormat.Bold = true;
				totalParagraph.Format.HorizontalAlignment = HorizontalAlignment.Center;
			}
			// All clones are in place, so the template table can be dropped.
			document.Sections[0].Tables.Remove(templateTable);
			// Fills the printed label followed by today's date in the settings' date format.
			HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(viewModel.Settings.DateFormat));
			// After all substitutions, deletes every match of the resolved pattern anywhere in the
			// document.
			Regex regex = new Regex(StringResolver.GetString(-280989252));
			document.Replace(regex, string.Empty);
			// Only these four formats write a file.
			switch (format)
			{
			case ExportFormat.Word:
				document.SaveToFile(outputPath, FileFormat.Docx);
				break;
			case ExportFormat.PDF:
				document.SaveToFile(outputPath, FileFormat.PDF);
				break;
			case ExportFormat.XPS:
				document.SaveToFile(outputPath, FileFormat.XPS);
				break;
			case ExportFormat.Image:
			{
				// Only the first page (index 0) is rendered, as a metafile, then saved as PNG.
				Image image = document.SaveToImages(0, ImageType.Metafile);
				image.Save(outputPath, ImageFormat.Png);
				break;
			}
			}
			return true;
		}
		catch (IOException)
		{
			// Dispatcher.Invoke runs the dialog on the UI thread and waits until it closes before
			// false is returned.
			System.Windows.Application.Current.Dispatcher.Invoke((Action)ShowFileInUseDialog);
			return false;
		}
		catch (Exception ex)
		{
			// In an exception's trace the last frame is the method that caught it, so the number
			// points into this method; it is 0 when no symbol file is available.
			StackTrace stackTrace = new StackTrace(ex, fNeedFileInfo: true);
			int lineNumber = stackTrace.GetFrame(stackTrace.FrameCount - 1).GetFileLineNumber();
			System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
			{
				PublicSpeakerSharing.ErrorDetailsDialog errorDialog = new PublicSpeakerSharing.ErrorDetailsDialog(StringResolver.GetString(-280816440) + lineNumber + Environment.NewLine + ex.ToString());
				errorDialog.Owner = System.Windows.Application.Current.MainWindow;
				errorDialog.DataContext = this;
				errorDialog.ShowDialog();
			});
			return false;
		}
	}

	/// <summary>
	/// Tells the user the output file is in use. It creates a WPF window, so it has to run on the
	/// UI thread, which is why ExportReport calls it through the dispatcher.
	/// </summary>
	private void ShowFileInUseDialog()
	{
		PublicSpeakerSharing.MessageDialog obj = new PublicSpeakerSharing.MessageDialog(viewModel.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty)
		{
			Owner = System.Windows.Application.Current.MainWindow,
			DataContext = this
		};
		obj.ShowDialog();
	}
}
