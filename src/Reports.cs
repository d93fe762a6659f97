/*
 * Fills Word templates loaded with Spire.Doc with localized text and table data, then saves each
 * result in the chosen export format. The public witnessing schedule walks each day of one month
 * and writes the day number and that day's locations, shifts and reserved people into a
 * Monday-first calendar grid. Two other schedule methods hand week lists to a separate printer and
 * convert its result. The campaign report writes one table row per campaign, with its assignment
 * counts and their share of all territories. Both report classes catch any exception, report it
 * through HelperMethods.ReportException and return a failure value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spire.Doc.Documents;
using Spire.Doc.Fields;

/// <summary>
/// Every method reads its language text, culture, settings, reservations and person labels from the
/// view model given to the constructor. Doc and the reservation ID list are set again on each
/// GenerateScheduleDocument call.
/// </summary>
internal sealed class PublicWitnessingScheduleDocument
{
	private readonly CongregationDataViewModel MainWindowHandle;
	private Spire.Doc.Document Doc;
	/// <summary>
	/// Set to a new empty list at the start of GenerateScheduleDocument and returned on both the
	/// success and the failure path.
	/// </summary>
	private List<int> RemovePublicWitnessingReservationIDList;
	public PublicWitnessingScheduleDocument(CongregationDataViewModel mainWindowHandle)
	{
		MainWindowHandle = mainWindowHandle;
	}

	/// <summary>
	/// The NameFormat value is cast by its underlying number to the printer's NameFormats enum. The
	/// printer's result then passes through ReportPersonKeys.ToPersonIDs to become the returned
	/// flag and ID list.
	/// </summary>
	public (bool, List<int>) GenerateWeeklyScheduleDocument(List<ServiceWeek> weeks, bool showReservedShiftsOnly, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat fileType)
	{
		return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.FieldService.PublicWitnessingSchedulePrinter(MainWindowHandle).SaveScheduleWeek(weeks, showReservedShiftsOnly, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, templatePath, outputPath, fileType));
	}

	/// <summary>
	/// Same path as GenerateWeeklyScheduleDocument, but calls the printer's SaveScheduleWeeks
	/// method.
	/// </summary>
	public (bool, List<int>) GenerateWeekListScheduleDocument(List<ServiceWeek> weeks, bool showReservedShiftsOnly, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat fileType)
	{
		return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.FieldService.PublicWitnessingSchedulePrinter(MainWindowHandle).SaveScheduleWeeks(weeks, showReservedShiftsOnly, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, templatePath, outputPath, fileType));
	}

	/// <summary>
	/// When notifyPublishers is true, shifts with no reservation are left out and the shift
	/// capacity is not printed. When it is false, every shift is listed with its capacity in
	/// parentheses.
	/// </summary>
	public (bool Success, List<int> RemovePublicWitnessingReservationIDList) GenerateScheduleDocument(SelectableItem2 publicWitnessing, bool notifyPublishers, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat fileType)
	{
		// Created before the try so the catch block can return it too.
		RemovePublicWitnessingReservationIDList = new List<int>();
		try
		{
			Doc = new Spire.Doc.Document();
			Doc.LoadFromFile(templatePath);
			// A new style with its own name at 9 pt is added to the template's styles, and day text
			// is styled by that name.
			var paragraphStyle = new ParagraphStyle(Doc)
			{
				Name = "PublicWitnessingDayText"
			};
			paragraphStyle.CharacterFormat.FontSize = 9f;
			Doc.Styles.Add(paragraphStyle);
			// Day-name placeholders are filled from the congregation culture, so a French culture
			// writes "lundi" for the Monday heading.
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "PublicWitnessingScheduleUI", MainWindowHandle.CongregationLanguageUI.PublicWitnessingSchedule);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "CongregationName", MainWindowHandle.Congregation.Name);
			System.DateTime firstDate = publicWitnessing.Date;
			// Gives the full month name and four-digit year of the start date in the congregation
			// culture.
			string monthYear = firstDate.ToString("MMMM yyyy", MainWindowHandle.CongregationLanguageCultureInfo);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "CurrentMonth", monthYear);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Monday", MainWindowHandle.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Monday));
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Tuesday", MainWindowHandle.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Tuesday));
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Wednesday", MainWindowHandle.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Wednesday));
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Thursday", MainWindowHandle.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Thursday));
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Friday", MainWindowHandle.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Friday));
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Saturday", MainWindowHandle.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Saturday));
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Sunday", MainWindowHandle.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Sunday));
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(Doc, "Printed", MainWindowHandle.CongregationLanguageUI.Printed + ": " + System.DateTime.Now.ToString(MainWindowHandle.Settings.DateFormat));
			// The calendar is the second table of the first section. Row 0 is left as the template
			// has it, and week rows start at index 1. If that element is not a table, the cast
			// gives null and the first cell write throws into the catch.
			Spire.Doc.Table table = Doc.Sections[0].Tables[1] as Spire.Doc.Table;
			PublicWitnessingExporter publicWitnessingCopy = new PublicWitnessingExporter();
			publicWitnessingCopy.BuildPublicWitnessingData(MainWindowHandle, false);
			// i is the current week row. It moves down only after a Sunday, because the grid runs
			// Monday to Sunday.
			int i = 1;
			// Runs from the start date up to, but not including, the same day one month later. The
			// start date is therefore taken as the first day of the month that gets printed.
			for (System.DateTime date = publicWitnessing.Date; date < publicWitnessing.Date.AddMonths(1); date = date.AddDays(1.0))
			{
				// Maps DayOfWeek to a grid column and to the 1-7 weekday numbers that shifts use.
				// Monday (1) goes to column 0 as day 1, Saturday (6) to column 5. Sunday (0) is
				// special-cased to column 6 as day 7.
				int columnsNumber = (int)date.DayOfWeek - 1;
				int dayOfWeekNumber = (int)date.DayOfWeek;
				if (date.DayOfWeek == DayOfWeek.Sunday)
				{
					columnsNumber = 6;
					dayOfWeekNumber = 7;
				}
				// The day number overwrites the first paragraph of the cell.
				table.Rows[i].Cells[columnsNumber].Paragraphs[0].Text = date.Day.ToString();
				// dayText gathers every location for the day. text and _location hold one location
				// at a time and are cleared for each location that passes the date checks.
				string dayText = string.Empty;
				string text = string.Empty;
				string _location = string.Empty;
				System.Collections.Generic.List<SyncRecord2> source = publicWitnessingCopy.PublicWitnessingLocations;
				IEnumerable<SyncRecord2> enumerable = source;
				foreach (SyncRecord2 item in enumerable)
				{
					System.DateTime activeFromDateTime;
					// Summary holds the active-from date and Description the active-to date, both
					// in yyyy-MM-dd form. A failed parse leaves DateTime.MinValue. An unparsable
					// from-date sets no lower bound, while an unparsable to-date excludes the
					// location on every day.
					System.DateTime.TryParseExact(item.Summary, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out activeFromDateTime);
					System.DateTime activeToDateTime;
					System.DateTime.TryParseExact(item.Description, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out activeToDateTime);
					// Both ends of the active range are inclusive.
					if (activeFromDateTime.Date > date.Date || activeToDateTime.Date < date.Date)
					{
						continue;
					}
					bool inactive = false;
					// Items lists single dates on which the location is closed. Any match drops
					// the location for this day. An entry that cannot be parsed becomes MinValue
					// and so matches no day of the month.
					System.Collections.Generic.List<string> inactivesList = item.Items;
					IEnumerable<string> enumerable2 = inactivesList;
					foreach (string inactive2 in enumerable2)
					{
						System.DateTime inactiveDateTime;
						System.DateTime.TryParseExact(inactive2, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out inactiveDateTime);
						if (inactiveDateTime.Date == date.Date)
						{
							inactive = true;
						}
					}
					if (inactive)
					{
						continue;
					}
					_location = string.Empty;
					text = string.Empty;
					// Keeps this location's shifts for the current weekday, ordered by start time
					// of day. A shift with no StartTime throws here, and the whole export then
					// fails through the catch.
					System.Collections.Generic.List<WitnessingSlot> _shiftsFiltered = publicWitnessingCopy.PublicWitnessingShifts.Where((WitnessingSlot _shift) => _shift.PublicWitnessingLocationID == item.ID && _shift.DayOfWeek == dayOfWeekNumber).OrderBy((WitnessingSlot _shift) => _shift.StartTime.Value.TimeOfDay).ToList();
					if (_shiftsFiltered == null || _shiftsFiltered.Count <= 0)
					{
						continue;
					}
					// The location name sits on its own line above its shifts.
					_location = item.Name + System.Environment.NewLine;
					System.Collections.Generic.List<WitnessingSlot> source2 = _shiftsFiltered;
					IEnumerable<WitnessingSlot> enumerable3 = source2;
					foreach (WitnessingSlot shift in enumerable3)
					{
						// Reservations must match the exact calendar date and the shift. Entries
						// with PersonID 0 are ignored.
						System.Collections.Generic.List<NWS_Desktop.Models.PublicWitnessingReservation> _reservationsFiltered = MainWindowHandle.PublicWitnessingReservationsList.Where((NWS_Desktop.Models.PublicWitnessingReservation _reservation) => _reservation.Date.Date == date.Date && _reservation.ShiftID == shift.ID && _reservation.PersonID != 0).ToList();
						if (_reservationsFiltered.Count <= 0 && notifyPublishers)
						{
							continue;
						}
						if (notifyPublishers)
						{
							text = text + shift.StartTimeStringLocalDisplay + " - " + shift.EndTimeStringLocalDisplay + System.Environment.NewLine;
						}
						else
						{
							// Example: a 09:00-11:00 shift for 3 with two people booked gives
							// "09:00 - 11:00 (3): " on one line and "A, B" on the next. The
							// trailing ", " is trimmed away. With nobody booked, the trims find a
							// newline at the end, so an empty line follows the header.
							text = text + shift.StartTimeStringLocalDisplay + " - " + shift.EndTimeStringLocalDisplay + " (" + shift.MaxPersons + "): " + System.Environment.NewLine;
						}
						foreach (NWS_Desktop.Models.PublicWitnessingReservation _reservation2 in _reservationsFiltered)
						{
							text = text + MainWindowHandle.GetPersonLabel(_reservation2.PersonID, nameFormat, false) + ", ";
						}
						text = text.TrimEnd(' ').TrimEnd(',') + System.Environment.NewLine;
					}
					// In notify mode, a location whose shifts all lack reservations produces no
					// text, and so no heading.
					if (!string.IsNullOrWhiteSpace(text))
					{
						dayText += _location;
						dayText += text;
					}
				}
				// The day's text goes into a new paragraph under the day number and uses the 9 pt
				// style added above.
				Spire.Doc.Documents.Paragraph dayParagraph = table.Rows[i].Cells[columnsNumber].AddParagraph();
				dayParagraph.ApplyStyle(paragraphStyle.Name);
				dayParagraph.AppendText(dayText);
				// Sunday closes a Monday-first week, so the next date starts a new row.
				if (date.DayOfWeek == DayOfWeek.Sunday)
				{
					i++;
				}
			}
			// Row 6 is the sixth week row. It is needed only when a month has five Mondays and
			// five Sundays. For example, a 31-day month that starts on a Sunday fills rows 1 to 6,
			// with day 1 alone in row 1 and days 30-31 in row 6. A 30-day month that starts on a
			// Monday has four Sundays, so the row is removed.
			if (CountDayOfWeekInMonth(publicWitnessing, DayOfWeek.Monday) < 5 || CountDayOfWeekInMonth(publicWitnessing, DayOfWeek.Sunday) < 5)
			{
				table.Rows.RemoveAt(6);
			}
			// Removes text of the form HYPERLINK "..." throughout the document. The lazy group
			// stops at the first closing quote.
			Regex removeHyperLinks = new Regex("HYPERLINK \"(.*?)\"");
			Doc.Replace(removeHyperLinks, string.Empty);
			switch (fileType)
			{
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.Word:
				Doc.SaveToFile(outputPath, Spire.Doc.FileFormat.Docx);
				break;
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.PDF:
				Doc.SaveToFile(outputPath, Spire.Doc.FileFormat.PDF);
				break;
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.ODT:
				Doc.SaveToFile(outputPath, (Spire.Doc.FileFormat)25);
				break;
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.Image:
			{
				// Only the first page (index 0) is rendered, and it is written out as PNG.
				System.Drawing.Image image = Doc.SaveToImages(0, (Spire.Doc.Documents.ImageType)7);
				image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
				break;
			}
			}
			return (Success: true, RemovePublicWitnessingReservationIDList: RemovePublicWitnessingReservationIDList);
		}
		catch (System.Exception ex)
		{
			// The exception is shown with the program's UI text, and Success is false. The list
			// returned is the one created at entry.
			NWS_Desktop.Helpers.HelperMethods.ReportException(ex, MainWindowHandle.ProgramUI);
			return (Success: false, RemovePublicWitnessingReservationIDList: RemovePublicWitnessingReservationIDList);
		}
	}
	/// <summary>
	/// Lays out one day across two rows of the day's column. Shifts starting before noon go to row
	/// 1 and later ones to row 2, so an 11:30 start lands in row 1 and a 12:00 start in row 2.
	/// Shifts without an EndTime are skipped. Location filtering and shift text follow the same
	/// rules as the monthly loop in GenerateScheduleDocument.
	/// </summary>
	private void FillDayCell(Spire.Doc.Table table, System.DateTime date, PublicWitnessingExporter publicWitnessingCopy, bool notifyPublishers, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat)
	{
		int columnsNumber;
		int dayOfWeekNumber = (int)date.DayOfWeek;
		if (dayOfWeekNumber == 0)
		{
			dayOfWeekNumber = 7;
			columnsNumber = 6;
		}
		else
		{
			columnsNumber = dayOfWeekNumber - 1;
		}
		// Period 0 is morning and period 1 is afternoon. Each period starts with firstLocation set
		// again, so each row gets its own first-location layout.
		for (int period = 0; period <= 1; period++)
		{
			bool firstLocation = true;
			foreach (SyncRecord2 item in publicWitnessingCopy.PublicWitnessingLocations)
			{
				System.DateTime activeFromDateTime;
				System.DateTime.TryParseExact(item.Summary, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out activeFromDateTime);
				System.DateTime activeToDateTime;
				System.DateTime.TryParseExact(item.Description, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out activeToDateTime);
				if (activeFromDateTime.Date > date.Date || activeToDateTime.Date < date.Date)
				{
					continue;
				}
				bool inactive = false;
				foreach (string inactive2 in item.Items)
				{
					System.DateTime inactiveDateTime;
					System.DateTime.TryParseExact(inactive2, "yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out inactiveDateTime);
					if (inactiveDateTime.Date == date.Date)
					{
						inactive = true;
					}
				}
				if (inactive)
				{
					continue;
				}
				System.Collections.Generic.List<WitnessingSlot> _shiftsFiltered;
				if (period == 0)
				{
					_shiftsFiltered = publicWitnessingCopy.PublicWitnessingShifts.Where((WitnessingSlot _shift) => _shift.PublicWitnessingLocationID == item.ID && _shift.DayOfWeek == dayOfWeekNumber && _shift.StartTime.Value.Hour < 12 && _shift.EndTime.HasValue).OrderBy((WitnessingSlot _shift) => _shift.StartTime.Value.TimeOfDay).ToList();
				}
				else
				{
					_shiftsFiltered = publicWitnessingCopy.PublicWitnessingShifts.Where((WitnessingSlot _shift) => _shift.PublicWitnessingLocationID == item.ID && _shift.DayOfWeek == dayOfWeekNumber && _shift.StartTime.Value.Hour >= 12 && _shift.EndTime.HasValue).OrderBy((WitnessingSlot _shift) => _shift.StartTime.Value.TimeOfDay).ToList();
				}
				if (_shiftsFiltered == null || _shiftsFiltered.Count <= 0)
				{
					continue;
				}
				int rowNumber = period + 1;
				string _location = item.Name;
				string text = string.Empty;
				foreach (WitnessingSlot shift in _shiftsFiltered)
				{
					System.Collections.Generic.List<NWS_Desktop.Models.PublicWitnessingReservation> _reservationsFiltered = MainWindowHandle.PublicWitnessingReservationsList.Where((NWS_Desktop.Models.PublicWitnessingReservation _reservation) => _reservation.Date.Date == date.Date && _reservation.ShiftID == shift.ID && _reservation.PersonID != 0).ToList();
					if (_reservationsFiltered.Count <= 0 && notifyPublishers)
					{
						continue;
					}
					if (notifyPublishers)
					{
						text = text + shift.StartTimeStringLocalDisplay + " - " + shift.EndTimeStringLocalDisplay + System.Environment.NewLine;
					}
					else
					{
						text = text + shift.StartTimeStringLocalDisplay + " - " + shift.EndTimeStringLocalDisplay + " (" + shift.MaxPersons + "): " + System.Environment.NewLine;
					}
					foreach (NWS_Desktop.Models.PublicWitnessingReservation _reservation2 in _reservationsFiltered)
					{
						text = text + MainWindowHandle.GetPersonLabel(_reservation2.PersonID, nameFormat, false) + ", ";
					}
					text = text.TrimEnd(' ').TrimEnd(',') + System.Environment.NewLine;
				}
				// A location that produced no text is skipped without clearing firstLocation, so
				// the next location with text still counts as first.
				if (string.IsNullOrWhiteSpace(text))
				{
					continue;
				}
				Spire.Doc.Documents.Paragraph paragraph;
				if (firstLocation)
				{
					firstLocation = false;
					// The first location's name replaces the cell's existing first paragraph, and
					// its shifts follow left-aligned. Later locations each add a bold name
					// paragraph and a shift paragraph.
					table.Rows[rowNumber].Cells[columnsNumber].Paragraphs[0].Text = _location;
					paragraph = table.Rows[rowNumber].Cells[columnsNumber].AddParagraph();
					paragraph.Format.HorizontalAlignment = HorizontalAlignment.Left;
					paragraph.Text = text;
				}
				else
				{
					paragraph = table.Rows[rowNumber].Cells[columnsNumber].AddParagraph();
					TextRange locationRange = paragraph.AppendText(_location);
					locationRange.CharacterFormat.Bold = true;
					paragraph = table.Rows[rowNumber].Cells[columnsNumber].AddParagraph();
					paragraph.Text = text;
				}
			}
		}
	}
	/// <summary>
	/// Counts how often a weekday falls in the calendar month of publicWitnessing.Date. It steps
	/// from the 1st through DaysInMonth days. For example, a 31-day month starting on a Sunday has
	/// five Sundays (1, 8, 15, 22, 29).
	/// </summary>
	private static int CountDayOfWeekInMonth(SelectableItem2 publicWitnessing, DayOfWeek dayOfWeek)
	{
		int count = 0;
		System.DateTime firstDay = new System.DateTime(publicWitnessing.Date.Year, publicWitnessing.Date.Month, 1);
		for (int day = 0; day < System.DateTime.DaysInMonth(publicWitnessing.Date.Year, publicWitnessing.Date.Month); day++)
		{
			if (firstDay.AddDays(day).DayOfWeek == dayOfWeek)
			{
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// Shows a modal message telling the user the file already exists and should be closed. The
	/// dialog is owned by the application's main window and blocks until dismissed. Reading
	/// Application.Current.MainWindow requires the WPF UI thread.
	/// </summary>
	private void DocumentAccessCheck()
	{
		PublicSpeakerSharing.MessageDialog windowMessageBoxPopup2 = new PublicSpeakerSharing.MessageDialog(MainWindowHandle.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty)
		{
			Owner = System.Windows.Application.Current.MainWindow,
			DataContext = this
		};
		windowMessageBoxPopup2.ShowDialog();
	}
	/// <summary>
	/// Shows the same owned, modal file-in-use message as DocumentAccessCheck, and must also run on
	/// the UI thread.
	/// </summary>
	private void ShowFileInUseMessage()
	{
		PublicSpeakerSharing.MessageDialog windowMessageBoxPopup2 = new PublicSpeakerSharing.MessageDialog(MainWindowHandle.ProgramUI.FileAlreadyExistsPleaseClose, string.Empty)
		{
			Owner = System.Windows.Application.Current.MainWindow,
			DataContext = this
		};
		windowMessageBoxPopup2.ShowDialog();
	}
}
/// <summary>
/// Builds a table of territory campaigns from the view model's campaign, assignment and territory
/// lists.
/// </summary>
internal sealed class TerritoryCampaignReport
{
	private readonly CongregationDataViewModel MainWindowHandle;
	public TerritoryCampaignReport(CongregationDataViewModel mainWindowHandle)
	{
		MainWindowHandle = mainWindowHandle;
	}
	/// <summary>
	/// Returns true after saving, and false after reporting any exception. The document is closed
	/// only on the success path.
	/// </summary>
	public bool ExportCampaignReport(string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat fileType)
	{
		try
		{
			Spire.Doc.Document document = new Spire.Doc.Document();
			document.LoadFromFile(templatePath);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "CongregationName", MainWindowHandle.Congregation.Name);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "CampaignsUI", MainWindowHandle.CongregationLanguageUI.Campaigns);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "Name", MainWindowHandle.CongregationLanguageUI.Name);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "StartDate", MainWindowHandle.CongregationLanguageUI.StartDate);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "EndDate", MainWindowHandle.CongregationLanguageUI.EndDate);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "TerritoriesAssigned", MainWindowHandle.CongregationLanguageUI.TerritoriesAssigned);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "TerritoriesCompleted", MainWindowHandle.CongregationLanguageUI.TerritoriesCompleted);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "Printed", MainWindowHandle.CongregationLanguageUI.Printed + ": " + System.DateTime.Now.ToString(MainWindowHandle.Settings.DateFormat));
			// The second table of the first section holds the campaign rows. Row 1 is taken to be
			// the template's single data row, with the header above it.
			Spire.Doc.Table table = document.Sections[0].Tables[1] as Spire.Doc.Table;
			int i = 1;
			foreach (NWS_Desktop.Models.TerritoryCampaign _campaign in MainWindowHandle.TerritoryCampaignsList)
			{
				// num counts all assignments in the campaign, and num2 counts only those with a
				// completion date.
				int num = MainWindowHandle.TerritoryAssignmentsList.Count((NWS_Desktop.Models.TerritoryAssignment _assignment) => _assignment.CampaignID == _campaign.ID);
				int num2 = MainWindowHandle.TerritoryAssignmentsList.Count((NWS_Desktop.Models.TerritoryAssignment _assignment) => _assignment.CampaignID == _campaign.ID && _assignment.DateCompleted.HasValue);
				// Each percentage is taken over all territories and rounded to a whole number: 12
				// of 40 gives "12 (30%)". With no territories, the double division gives NaN or
				// infinity instead of throwing.
				string text = num + " (" + ((double)num / (double)MainWindowHandle.TerritoriesList.Count * 100.0).ToString("0") + "%)";
				string value = num2 + " (" + ((double)num2 / (double)MainWindowHandle.TerritoriesList.Count * 100.0).ToString("0") + "%)";
				// The first campaign fills the template row's existing paragraphs. Each later
				// campaign appends a row, with the formatting copied, and writes new paragraphs
				// into it. Index i matches that new row only while the template holds exactly one
				// data row.
				if (i == 1)
				{
					((Spire.Doc.Body)table.Rows[i].Cells[0]).Paragraphs[0].Text = _campaign.Name;
					((Spire.Doc.Body)table.Rows[i].Cells[1]).Paragraphs[0].Text = _campaign.StartDate.ToString(MainWindowHandle.Settings.ShortDateFormat);
					((Spire.Doc.Body)table.Rows[i].Cells[2]).Paragraphs[0].Text = _campaign.EndDate.ToString(MainWindowHandle.Settings.ShortDateFormat);
					((Spire.Doc.Body)table.Rows[i].Cells[3]).Paragraphs[0].Text = text;
					((Spire.Doc.Body)table.Rows[i].Cells[4]).Paragraphs[0].Text = value;
				}
				else
				{
					table.AddRow(true);
					((Spire.Doc.Body)table.Rows[i].Cells[0]).AddParagraph().Text = _campaign.Name;
					((Spire.Doc.Body)table.Rows[i].Cells[1]).AddParagraph().Text = _campaign.StartDate.ToString(MainWindowHandle.Settings.ShortDateFormat);
					((Spire.Doc.Body)table.Rows[i].Cells[2]).AddParagraph().Text = _campaign.EndDate.ToString(MainWindowHandle.Settings.ShortDateFormat);
					((Spire.Doc.Body)table.Rows[i].Cells[3]).AddParagraph().Text = text;
					((Spire.Doc.Body)table.Rows[i].Cells[4]).AddParagraph().Text = value;
				}
				i++;
			}
			switch (fileType)
			{
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.Word:
				document.SaveToFile(outputPath, Spire.Doc.FileFormat.Docx);
				break;
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.PDF:
				document.SaveToFile(outputPath, Spire.Doc.FileFormat.PDF);
				break;
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.ODT:
				document.SaveToFile(outputPath, (Spire.Doc.FileFormat)25);
				break;
			case NWS_Desktop.UI_Objects.Enums.ExportFormat.Image:
			{
				System.Drawing.Image image = document.SaveToImages(0, (Spire.Doc.Documents.ImageType)7);
				image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
				break;
			}
			}
			document.Close();
			return true;
		}
		catch (System.Exception ex)
		{
			// Any failure, including an unreadable template or a missing table, is reported to the
			// user and returns false.
			NWS_Desktop.Helpers.HelperMethods.ReportException(ex, MainWindowHandle.ProgramUI);
			return false;
		}
	}
}
