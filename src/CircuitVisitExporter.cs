/*
 * Builds a visit report for one event from a word-processing template and saves it in the
 * requested format. ExportVisitDocument loads the template and swaps underscore-delimited
 * placeholders for localized labels, the congregation name, a printed timestamp and, when set, the
 * host's details. It then fills two template tables with the event's activities, removes any
 * brace-enclosed text and saves. The nested classes carry the event or activity that LINQ
 * predicates and sort keys compare against. Any exception is reported and the method returns false
 * instead of throwing.
 */
using System;
using System.Linq;

internal sealed class CircuitVisitExporter
{
	private readonly CongregationDataViewModel viewModel;

	/// <summary>
	/// Created at the start of each export and shared by that call's steps; each call replaces
	/// whatever document an earlier call left here.
	/// </summary>
	private Spire.Doc.Document wordDocument;

	public CircuitVisitExporter(CongregationDataViewModel viewModel)
	{
		this.viewModel = viewModel;
	}

	/// <summary>
	/// Returns true once the output is written and false if any step throws. The template must have
	/// at least four tables in its first section, and each target table must have a header row and
	/// one sample row. The event must have StartDate and EndDate values, because the activity
	/// filters read them through Value.
	/// </summary>
	public bool ExportVisitDocument(NWS_Desktop.Models.CongregationEvent visitEvent, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat exportFormat)
	{
		EventVisitFilter eventFilter = new EventVisitFilter();
		eventFilter.Event = visitEvent;
		try
		{
			wordDocument = new Spire.Doc.Document();
			wordDocument.LoadFromFile(templatePath);
			// Each placeholder is replaced with the matching label from the congregation's
			// language set, so the template holds only tokens and no fixed wording.
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_COVisit_", viewModel.CongregationLanguageUI.CircuitOverseerVisit);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Con_", viewModel.Congregation.Name);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Visit_", viewModel.CongregationLanguageUI.DetailsHostShepherdingMeals);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Host_", viewModel.CongregationLanguageUI.HostInformation);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Host1_", viewModel.CongregationLanguageUI.Publisher);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Host3_", viewModel.CongregationLanguageUI.ContactInformation);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Host4_", viewModel.CongregationLanguageUI.Notes);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Shep_", viewModel.CongregationLanguageUI.ShepherdingVisits);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Time_", viewModel.CongregationLanguageUI.Time);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_AccBro_", viewModel.CongregationLanguageUI.AccompanyingBrother);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_NotesForCO_", viewModel.CongregationLanguageUI.NotesForCO);
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_MealArr_", viewModel.CongregationLanguageUI.MealArrangements);

			Spire.Doc.Document document = wordDocument;
			string placeholder = "_Printed_";
			string printedLabel = viewModel.CongregationLanguageUI.Printed;
			string separator = ": ";
			DateTime now;
			now = DateTime.Now;
			// The label, ": " and today's date are joined into one value. The date uses the
			// settings' DateFormat with the current culture, while the table dates below use the
			// congregation's culture.
			NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, placeholder, printedLabel + separator + now.ToString(viewModel.Settings.DateFormat));
			// The third and fourth tables of the first section are picked by position, so
			// reordering tables in the template changes where rows land. A non-table result is
			// null, and the first write to it throws into the catch block.
			Spire.Doc.Table shepherdingTable = wordDocument.Sections[0].Tables[2] as Spire.Doc.Table;
			Spire.Doc.Table mealTable = wordDocument.Sections[0].Tables[3] as Spire.Doc.Table;

			// A COHostID of 0 means no host, so _Host2_ and _Host5_ are not replaced.
			if (eventFilter.Event.COHostID != 0)
			{
				NWS_Desktop.Models.Person person = viewModel.PersonsListHere.FirstOrDefault(eventFilter.IsEventHost);
				if (person != null)
				{
					NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Host2_", person.DisplayName);
					// The contact text is the mobile number and the address, joined by a line
					// break so they appear on separate lines of one cell.
					string hostContact = person.PhoneMobile + Environment.NewLine + viewModel.GetPersonAddress(person);
					NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(wordDocument, "_Host5_", hostContact);
				}
			}
			// Row 1 is the template's sample row, and the first visit overwrites it. Later visits
			// append rows, and rowIndex starts at 2 on the assumption that the table has exactly
			// two rows. The third visit, for example, lands in row 3.
			bool isFirstRow = true;
			int rowIndex = 2;

			var shepherdingVisits = viewModel.COVisitActivitiesList
									 .Where(eventFilter.IsShepherdingVisit)
									 .OrderBy(DateAndTimeSelectors.Instance.GetDateAndTime);

			viewModel.WaitingProgressPercent = 0;
			// Each visit adds an equal share, so four visits add 25 each and end at 100. With no
			// visits the division gives positive infinity, but the loop never runs, so the percent
			// stays 0.
			double progressStep = 100d / shepherdingVisits.Count();
			foreach (var visit in shepherdingVisits)
			{
				viewModel.WaitingProgressPercent += progressStep;
				string dateText = string.Empty;
				dateText = visit.DateAndTime.ToString(viewModel.Settings.TimeFormat + " - " + viewModel.Settings.DateFormat, viewModel.CongregationLanguageCultureInfo);
				string publisherText = string.Empty;
				// The publisher label and the partner label are both filled only when the activity
				// lists at least one partner ID. Otherwise both cells are left empty.
				if (visit.COPartnersIDs.Count > 0)
				{
					publisherText = viewModel.GetPersonLabel(visit.PublisherID, nameFormat, false);
				}
				string partnerText = string.Empty;
				if (visit.COPartnersIDs.Count > 0)
				{
					// Only the first partner ID is shown.
					partnerText = viewModel.GetPersonLabel(visit.COPartnersIDs.FirstOrDefault(), nameFormat, false);
				}
				if (isFirstRow)
				{
					isFirstRow = false;
					
					// Setting Text on the existing first paragraph keeps the sample row's
					// formatting. This requires each cell to hold at least one paragraph.
					shepherdingTable.Rows[1].Cells[0].Paragraphs[0].Text = dateText;
					shepherdingTable.Rows[1].Cells[1].Paragraphs[0].Text = publisherText;
					shepherdingTable.Rows[1].Cells[2].Paragraphs[0].Text = partnerText;
					shepherdingTable.Rows[1].Cells[3].Paragraphs[0].Text = visit.Notes;
				}
				else
				{
					shepherdingTable.AddRow();
					Spire.Doc.Documents.Paragraph paragraph = ((Spire.Doc.Body)shepherdingTable.Rows[rowIndex].Cells[0]).AddParagraph();
					paragraph.AppendText(dateText);
					paragraph = ((Spire.Doc.Body)shepherdingTable.Rows[rowIndex].Cells[1]).AddParagraph();
					paragraph.AppendText(publisherText);
					// A blank partner gets no paragraph, so that cell of the new row stays as
					// AddRow created it.
					if (!string.IsNullOrWhiteSpace(partnerText))
					{
						paragraph = ((Spire.Doc.Body)shepherdingTable.Rows[rowIndex].Cells[2]).AddParagraph();
						paragraph.AppendText(partnerText);
					}
					paragraph = ((Spire.Doc.Body)shepherdingTable.Rows[rowIndex].Cells[3]).AddParagraph();
					paragraph.AppendText(visit.Notes);
					rowIndex++;
				}
			}

			bool isFirstMealRow = true;
			int mealRowIndex = 2;
			var mealVisits = viewModel.COVisitActivitiesList
									  .Where(eventFilter.IsMealVisit)
									  .OrderBy(tag => tag.DateAndTime);

			foreach (var mealVisit in mealVisits)
			{
				VisitActivityContext activityContext = new VisitActivityContext();
				activityContext.Activity = mealVisit;
				string mealDateText = string.Empty;
				mealDateText = mealVisit.DateAndTime.ToString(viewModel.Settings.TimeFormat + " - " + viewModel.Settings.DateFormat, viewModel.CongregationLanguageCultureInfo);
				// A meal whose publisher matches no listed person is skipped entirely and uses no
				// table row.
				NWS_Desktop.Models.Person mealHost = viewModel.PersonsListHere.FirstOrDefault(activityContext.MatchesActivityPublisher);
				if (mealHost != null)
				{
					string mealHostContact = mealHost.PhoneMobile + Environment.NewLine + viewModel.GetPersonAddress(mealHost);
					if (isFirstMealRow)
					{
						isFirstMealRow = false;
						
						mealTable.Rows[1].Cells[0].Paragraphs[0].Text = mealDateText;
						mealTable.Rows[1].Cells[1].Paragraphs[0].Text = mealHost.DisplayName;
						mealTable.Rows[1].Cells[2].Paragraphs[0].Text = mealHostContact;
						mealTable.Rows[1].Cells[3].Paragraphs[0].Text = mealVisit.Notes;
					}
					else
					{
						mealTable.AddRow();
						Spire.Doc.Documents.Paragraph paragraph2 = ((Spire.Doc.Body)mealTable.Rows[mealRowIndex].Cells[0]).AddParagraph();
						paragraph2.AppendText(mealDateText);
						paragraph2 = ((Spire.Doc.Body)mealTable.Rows[mealRowIndex].Cells[1]).AddParagraph();
						paragraph2.AppendText(mealHost.DisplayName);
						paragraph2 = ((Spire.Doc.Body)mealTable.Rows[mealRowIndex].Cells[2]).AddParagraph();
						paragraph2.AppendText(mealHostContact);
						paragraph2 = ((Spire.Doc.Body)mealTable.Rows[mealRowIndex].Cells[3]).AddParagraph();
						paragraph2.AppendText(mealVisit.Notes);
						mealRowIndex++;
					}
				}
			}

			// The lazy match removes each brace pair separately. "{a}x{b}" becomes "x", not an
			// empty string.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("{.*?}");
			wordDocument.Replace(regex, string.Empty);
			// A format matching none of these branches writes no file but still returns true.
			if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Word)
			{
				wordDocument.SaveToFile(outputPath, Spire.Doc.FileFormat.Docx);
			}
			else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.PDF)
			{
				wordDocument.SaveToFile(outputPath, Spire.Doc.FileFormat.PDF);
			}
			else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Html)
			{
				wordDocument.SaveToFile(outputPath, Spire.Doc.FileFormat.Html);
			}
			else if (exportFormat == NWS_Desktop.UI_Objects.Enums.ExportFormat.Image)
			{
				// Only the first page (index 0) is rendered, as a metafile, and then saved as PNG.
				System.Drawing.Image image = wordDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
				image.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
			}
			
			wordDocument.Close();
			return true;
		}
		catch (Exception ex)
		{
			NWS_Desktop.Helpers.HelperMethods.ReportException(ex, viewModel.ProgramUI);
			return false;
		}
	}

	/// <summary>
	/// Carries one activity so that MatchesActivityPublisher can be passed directly to
	/// FirstOrDefault as a person predicate.
	/// </summary>
	private sealed class VisitActivityContext
	{
		public NWS_Desktop.Models.COVisitActivity Activity;

		internal bool MatchesActivityPublisher(NWS_Desktop.Models.Person person)
		{
			return person.MatchesPersonIDOrID(new int?(Activity.PublisherID));
		}
	}

	/// <summary>
	/// Instance.GetDateAndTime is the sort key for shepherding visits.
	/// </summary>
	[Serializable]
	private sealed class DateAndTimeSelectors
	{
		public static Func<NWS_Desktop.Models.COVisitActivity, DateTime> CachedDateSelector;

		public static Func<NWS_Desktop.Models.COVisitActivity, DateTime> SecondDateSelector;

		public static readonly DateAndTimeSelectors Instance = new DateAndTimeSelectors();

		internal DateTime GetDateAndTime(NWS_Desktop.Models.COVisitActivity activity)
		{
			return activity.DateAndTime;
		}
	}

	/// <summary>
	/// Holds the event so its methods can act as predicates over people and activities.
	/// </summary>
	private sealed class EventVisitFilter
	{
		public NWS_Desktop.Models.CongregationEvent Event;

		internal bool IsEventHost(NWS_Desktop.Models.Person person)
		{
			return person.MatchesPersonIDOrID(new int?(Event.COHostID));
		}

		internal bool IsShepherdingVisit(NWS_Desktop.Models.COVisitActivity activity)
		{
			// The range is inclusive by calendar day, with the time ignored. For an event running
			// from day 3 to day 5, an activity at 20:00 on day 5 passes. A null StartDate or
			// EndDate makes Value throw.
			if (activity.EventID == Event.ID && activity.DateAndTime.Date >= Event.StartDate.Value.Date && activity.DateAndTime.Date <= Event.EndDate.Value.Date)
			{
				return activity.Type == NWS_Desktop.UI_Objects.Enums.COVisitActivityTypes.Shepherding;
			}
			return false;
		}

		internal bool IsMealVisit(NWS_Desktop.Models.COVisitActivity activity)
		{
			if (activity.EventID == Event.ID && activity.DateAndTime.Date >= Event.StartDate.Value.Date && activity.DateAndTime.Date <= Event.EndDate.Value.Date)
			{
				return activity.Type == NWS_Desktop.UI_Objects.Enums.COVisitActivityTypes.Meal;
			}
			return false;
		}
	}
}
