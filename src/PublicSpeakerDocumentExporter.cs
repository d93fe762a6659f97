/*
 * Fills a Word template with one page per congregation and saves it as a speaker schedule in the
 * chosen file format. Each congregation in the list gets its own copy of the template, appended to
 * one document. Its placeholders are replaced with localized labels, congregation contact details
 * and meeting times. Its third table is filled with one row per speaker. The shared view model
 * supplies the lookups, the language texts, the settings and the progress value updated during the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal sealed class PublicSpeakerDocumentExporter
{
	/// <summary>
	/// Source of congregation data, person lookups, localized labels, settings and the progress
	/// value shown while exporting.
	/// </summary>
	private readonly CongregationDataViewModel viewModel;

	public PublicSpeakerDocumentExporter(CongregationDataViewModel viewModel)
	{
		this.viewModel = viewModel;
	}

	/// <summary>
	/// Returns true once the document is built and the save step has run, and false for an empty
	/// list or when any step throws. A format outside the four handled below saves nothing but
	/// still returns true.
	/// </summary>
	public bool ExportSpeakerSchedule(List<PublicSpeakerCongregation> list, bool isLocalAndCircuit, NameFormat fw, string fromDestination, string toDestination, ExportFormat fileFormat)
	{
		// A null list does not match here, because a null count compared with zero is false. It
		// fails at the count below instead and ends in the catch, which returns false.
		if (list?.Count <= 0)
		{
			return false;
		}
		try
		{
			Spire.Doc.Document document = new Spire.Doc.Document();
			document.LoadFromFile(fromDestination);
			viewModel.WaitingProgressPercent = 0.0;
			// Progress step per congregation. For example, 4 congregations give 25 each, so the
			// value reaches 100 after the last one.
			double num = 100.0 / System.Linq.Enumerable.Count(list);
			int num2 = 0;
			foreach (PublicSpeakerCongregation publicSpeakerCongregation in list)
			{
				viewModel.WaitingProgressPercent += num;
				string text = string.Empty;
				string text2 = string.Empty;
				string text3 = string.Empty;
				string text4 = string.Empty;
				// The home congregation takes its address, circuit and coordinators from the view
				// model's own records. Others use the details stored on the list entry.
				if (publicSpeakerCongregation.ID == viewModel.Congregation.ID)
				{
					text = viewModel.Congregation.KingdomHallAddress + Environment.NewLine + viewModel.CongregationLanguageUI.Circuit + StringResolver.GetString(-280913476) + viewModel.GetCircuitName(viewModel.CongregationSchedule.CircuitID);
					// Two lines of meeting text: the current year with the false variant, then the
					// next year with the true variant.
					text2 = DateTime.Now.Year + StringResolver.GetString(-280916254) + viewModel.GetWeekendMeetingText(viewModel.Congregation.ID, false) + Environment.NewLine + (DateTime.Now.Year + 1) + StringResolver.GetString(-280916254) + viewModel.GetWeekendMeetingText(viewModel.Congregation.ID, true);
					text3 = viewModel.GetPersonLabel(viewModel.Congregation.PublicTalkCoordinatorPersonID, NameFormat.Mobile, true) + Environment.NewLine;
					text4 = viewModel.GetPersonLabel(viewModel.Congregation.COBEPersonID, NameFormat.Mobile, true) + Environment.NewLine;
				}
				else
				{
					text = publicSpeakerCongregation.KingdomHallAddress + Environment.NewLine + viewModel.CongregationLanguageUI.Circuit + StringResolver.GetString(-280913476) + viewModel.GetCircuitName(publicSpeakerCongregation.CircuitID);
					text2 = DateTime.Now.Year + StringResolver.GetString(-280916254) + viewModel.GetWeekendMeetingText(publicSpeakerCongregation.ID, false) + Environment.NewLine + (DateTime.Now.Year + 1) + StringResolver.GetString(-280916254) + viewModel.GetWeekendMeetingText(publicSpeakerCongregation.ID, true);
					// Contact block for the public talk coordinator. The name comes first, then
					// the phone line and email only when they are not blank.
					text3 = publicSpeakerCongregation.PTCFirstName + StringResolver.GetString(-280913476) + publicSpeakerCongregation.PTCLastName + Environment.NewLine;
					if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.PTCPhone))
					{
						text3 = text3 + viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + publicSpeakerCongregation.PTCPhone + Environment.NewLine;
					}
					if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.PTCEmail))
					{
						text3 += publicSpeakerCongregation.PTCEmail;
					}
					text4 = publicSpeakerCongregation.COBEFirstName + StringResolver.GetString(-280913476) + publicSpeakerCongregation.COBELastName + Environment.NewLine;
					if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.COBEPhone))
					{
						text4 = text4 + viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + publicSpeakerCongregation.COBEPhone + Environment.NewLine;
					}
					if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.COBEEmail))
					{
						text4 += publicSpeakerCongregation.COBEEmail;
					}
				}
				// The first entry uses the template already loaded. Every later entry appends
				// another copy of the template, and num2 rises so that it indexes the section
				// holding that copy's table. The test compares references, so a later repeat of
				// the first object appends nothing.
				if (publicSpeakerCongregation != System.Linq.Enumerable.First(list))
				{
					document.InsertTextFromFile(fromDestination, Spire.Doc.FileFormat.Docx);
					num2++;
				}
				// These replacements run after the append, so the new copy's placeholders get
				// filled. Earlier copies were filled on earlier passes.
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864461), viewModel.CongregationLanguageUI.PublicSpeakersList);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864497), publicSpeakerCongregation.Name);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280867066), viewModel.CongregationLanguageUI.WeekendMeeting);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280856976), viewModel.CongregationLanguageUI.PublicSpeaker);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280882662), viewModel.CongregationLanguageUI.ContactDetails);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880091), viewModel.CongregationLanguageUI.Outlines);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864535), viewModel.CongregationLanguageUI.Notes);
				string oldValue = StringResolver.GetString(-280864661);
				string[] obj2 = new string[5]
				{
					viewModel.CongregationLanguageUI.PrintedBy,
					viewModel.CongregationLanguageUI.SPACECHAR,
					viewModel.CongregationLanguageUI.ProgramName,
					StringResolver.GetString(-280913476),
					null
				};
				// Footer text: the printed-by label, the program name and today's date in the
				// user's date format.
				obj2[4] = DateTime.Now.ToString(viewModel.Settings.DateFormat);
				HelperMethods.ReplaceDocumentText(document, oldValue, string.Concat(obj2));
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280870397), publicSpeakerCongregation.Name);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880076), text);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880117), text2);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880021), viewModel.CongregationLanguageUI.PublicTalkCoordinator);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280880001), text3);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869356), viewModel.CongregationLanguageUI.CoordinatorOfTheBodyOfElders);
				HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280881886), text4);
				// flag marks that the template's existing row 1 is still unused. num3 is the index
				// of the next added row.
				bool flag = true;
				int num3 = 2;
				// The speaker grid is the third table of this congregation's section.
				Spire.Doc.Table table = document.Sections[num2].Tables[2] as Spire.Doc.Table;
				bool flag2 = false;
				List<Person> speakers;
				if (publicSpeakerCongregation.ID == viewModel.Congregation.ID)
				{
					flag2 = true;
					// Home speakers are those available for talks away, plus those marked
					// local-only when isLocalAndCircuit is set. Both lists sort by privilege
					// descending, then by last name.
					speakers = viewModel.PersonsListHere
						.Where(p => p.UseForPublicTalksAway || (isLocalAndCircuit && p.UseForPublicTalksLocal))
						.OrderByDescending(p => p.Privilege)
						.ThenBy(p => p.LastName)
						.ToList();
				}
				else
				{
					speakers = viewModel.PublicSpeakersList
						.Where(p => p.CongregationID == publicSpeakerCongregation.ID)
						.OrderByDescending(p => p.Privilege)
						.ThenBy(p => p.LastName)
						.ToList();
				}
				foreach (Person item5 in speakers)
				{
					// Contact cell: the home phone and the mobile phone on one line, then the
					// email on a new line. Each part is added only when it is not blank.
					string text5 = string.Empty;
					if (!string.IsNullOrWhiteSpace(item5.PhoneHome))
					{
						text5 = text5 + viewModel.CongregationLanguageUI.HomePhoneAbbreviation + item5.PhoneHome + StringResolver.GetString(-280913476);
					}
					if (!string.IsNullOrWhiteSpace(item5.PhoneMobile))
					{
						text5 = text5 + viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + item5.PhoneMobile;
					}
					if (!string.IsNullOrWhiteSpace(item5.Email))
					{
						text5 = text5 + Environment.NewLine + item5.Email;
					}
					string text6 = string.Empty;
					// Home speakers are named through the person label. Visiting speakers are
					// named through the speaker display name for their congregation.
					text6 = (flag2 ? viewModel.GetPersonLabel(item5.ID, fw, false) : viewModel.GetSpeakerDisplayName(item5.ID, item5.CongregationID, fw, null));
					// Privilege E shows the elder label, and any other privilege shows the
					// ministerial servant abbreviation.
					text6 = text6 + Environment.NewLine + StringResolver.GetString(-280914441) + ((item5.Privilege == Privilege.E) ? viewModel.CongregationLanguageUI.Elder : viewModel.CongregationLanguageUI.MinisterialServantAbbreviation) + StringResolver.GetString(-280914433);
					// The local-only note appears only for people included because
					// isLocalAndCircuit is set.
					if (isLocalAndCircuit && !item5.UseForPublicTalksAway && item5.UseForPublicTalksLocal)
					{
						text6 = text6 + StringResolver.GetString(-280916585) + viewModel.CongregationLanguageUI.LocalOnly + StringResolver.GetString(-280914433);
					}
					// The first speaker overwrites the paragraphs already in row 1. Every later
					// speaker adds a row and fills new paragraphs. With three speakers, rows 1, 2
					// and 3 are used.
					if (flag)
					{
						((Spire.Doc.Body)table.Rows[1].Cells[0]).Paragraphs[0].Text = text6;
						((Spire.Doc.Body)table.Rows[1].Cells[1]).Paragraphs[0].Text = text5;
						((Spire.Doc.Body)table.Rows[1].Cells[2]).Paragraphs[0].Text = item5.PublicTalksCanGive.Replace(StringResolver.GetString(-280918485), StringResolver.GetString(-280914452));
						((Spire.Doc.Body)table.Rows[1].Cells[3]).Paragraphs[0].Text = item5.PublicNotes;
						flag = false;
						continue;
					}
					table.AddRow(true);
					((Spire.Doc.Body)table.Rows[num3].Cells[0]).AddParagraph().Text = text6;
					((Spire.Doc.Body)table.Rows[num3].Cells[1]).AddParagraph().Text = text5;
					((Spire.Doc.Body)table.Rows[num3].Cells[2]).AddParagraph().Text = item5.PublicTalksCanGive.Replace(StringResolver.GetString(-280918485), StringResolver.GetString(-280914452));
					((Spire.Doc.Body)table.Rows[num3].Cells[3]).AddParagraph().Text = item5.PublicNotes;
					num3++;
				}
			}
			// The whole document is saved for Word, PDF and ODT.
			if (fileFormat == ExportFormat.Word)
			{
				document.SaveToFile(toDestination, Spire.Doc.FileFormat.Docx);
			}
			else if (fileFormat == ExportFormat.PDF)
			{
				document.SaveToFile(toDestination, Spire.Doc.FileFormat.PDF);
			}
			else if (fileFormat == ExportFormat.ODT)
			{
				document.SaveToFile(toDestination, (Spire.Doc.FileFormat)25);
			}
			else if (fileFormat == ExportFormat.Image)
			{
				// Only the first page is rendered, and it is written as PNG.
				System.Drawing.Image image = document.SaveToImages(0, (Spire.Doc.Documents.ImageType)7);
				image.Save(toDestination, System.Drawing.Imaging.ImageFormat.Png);
			}
			document.Close();
			return true;
		}
		catch (Exception ex)
		{
			// Any failure during loading, filling or saving is reported to the program UI and
			// turned into a false result.
			HelperMethods.ReportException(ex, viewModel.ProgramUI);
			return false;
		}
	}
}
