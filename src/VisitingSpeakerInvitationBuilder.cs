/*
 * Builds visiting speaker invitations from a background Word template using Spire.Doc. Local
 * public talk assignments are grouped by the speaker's congregation within a month range. Each
 * assignment gets its own copy of a template table, filled with localized labels and values. In
 * ongoing mode every congregation gets a fresh document saved as its own attachment; otherwise
 * each congregation's template is appended to one document that is saved once at the end. The QR
 * text and coordinator contact strings are built once and reused for every table, and every return
 * carries an empty list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Spire.Doc;
using Spire.Doc.Documents;
using UI_Objects = NWS_Desktop.UI_Objects;

internal sealed class VisitingSpeakerInvitationBuilder {
	private readonly CongregationDataViewModel viewModel;

	public VisitingSpeakerInvitationBuilder(CongregationDataViewModel viewModel) {
		this.viewModel = viewModel;
	}

	public (bool, List<int>) CreateInvitations(SelectableItem2 startDate, SelectableItem2 endDate, bool includeCongregationQRCode, bool includeOtherCongregations, bool ongoing, UI_Objects.Enums.NameFormat nameFormat, string backgroundFilePath, string outputFilePath, UI_Objects.Enums.ExportFormat exportFormat) {
		string qrString = string.Empty;
		if (includeCongregationQRCode) {
			// The QR text has three lines: meeting software, meeting ID, then the localized
			// password label and the password.
			qrString = viewModel.Congregation.OnlineMeetingsSoftware + Environment.NewLine + viewModel.Congregation.OnlineMeetingID + Environment.NewLine + viewModel.CongregationLanguageUI.Password + " " + viewModel.Congregation.OnlineMeetingPassword;
		}

		string ptcContactInfo = string.Empty;
		// The contact line is the coordinator's label followed by each non-blank home phone,
		// mobile phone or email, each with a space and its localized abbreviation, so a person
		// with only a mobile gets "label abbrMobile". It stays empty when no person matches.
		var personPTC = viewModel.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(viewModel.Congregation.PublicTalkCoordinatorPersonID));
		if (personPTC != null) {
			ptcContactInfo = viewModel.GetPersonLabel(personPTC.ID, nameFormat, false);

			if (!string.IsNullOrWhiteSpace(personPTC.PhoneHome)) {
				ptcContactInfo += " " + viewModel.CongregationLanguageUI.HomePhoneAbbreviation + personPTC.PhoneHome;
			}
			if (!string.IsNullOrWhiteSpace(personPTC.PhoneMobile)) {
				ptcContactInfo += " " + viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + personPTC.PhoneMobile;
			}
			if (!string.IsNullOrWhiteSpace(personPTC.Email)) {
				ptcContactInfo += " " + viewModel.CongregationLanguageUI.EmailAbbreviation + personPTC.Email;
			}
		}

		string ptcAssistantContactInfo = string.Empty;
		var personPTCAssistant = viewModel.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(viewModel.Congregation.PublicTalkCoordinatorAssistant1PersonID));
		if (personPTCAssistant != null) {
			ptcAssistantContactInfo = viewModel.GetPersonLabel(personPTCAssistant.ID, nameFormat, false);

			if (!string.IsNullOrWhiteSpace(personPTCAssistant.PhoneHome)) {
				ptcAssistantContactInfo += " " + viewModel.CongregationLanguageUI.HomePhoneAbbreviation + personPTCAssistant.PhoneHome;
			}
			if (!string.IsNullOrWhiteSpace(personPTCAssistant.PhoneMobile)) {
				ptcAssistantContactInfo += " " + viewModel.CongregationLanguageUI.MobilePhoneAbbreviation + personPTCAssistant.PhoneMobile;
			}
			if (!string.IsNullOrWhiteSpace(personPTCAssistant.Email)) {
				ptcAssistantContactInfo += " " + viewModel.CongregationLanguageUI.EmailAbbreviation + personPTCAssistant.Email;
			}
		}

		try {
			var document = new Document();
			// style, Clone and section are set when a template is loaded and then reused by every
			// assignment of the later congregations.
			ParagraphStyle style = null;
			Table Clone = null;
			int section = 0;

			// Other congregations in the list are sorted by name, and the user's own congregation
			// is left out.
			var congregations = viewModel.PublicSpeakerCongregationsList.Where(x => x.ID != viewModel.Congregation.ID).OrderBy(x => x.Name).ToList();

			if (includeOtherCongregations) {
				// Assignments with no speaker congregation ID but a free-text congregation name
				// each add one entry with ID "0" per distinct name. These entries come after the
				// sorted list, in date order of first appearance. This search starts exactly at
				// startDate, but the per-congregation query below starts one day earlier.
				foreach (var assignment in viewModel.AssignmentsList.Where(x => x.Type == UI_Objects.Enums.AssignmentTypes.LocalPublicTalk && string.IsNullOrWhiteSpace(x.PublicSpeakerCongregationID) && !string.IsNullOrWhiteSpace(x.OtherCongregationName) && x.Date.Date >= startDate.Date.Date && x.Date.Date < endDate.Date.AddMonths(1).Date).OrderBy(x => x.Date)) {
					if (!congregations.Any(x => x.Name == assignment.OtherCongregationName)) {
						congregations.Add(new PublicSpeakerCongregation() {
							ID = "0",
							Name = assignment.OtherCongregationName
						});
					}
				}
			}

			viewModel.WaitingProgressPercent = 0;

			// Stays true until some congregation has assignments, so after the loop it also means
			// nothing was produced.
			bool documentNeedsSetup = true;

			// Each congregation adds an equal share toward 100, so four congregations add 25 each.
			// With no congregations the double division gives infinity, but the loop never runs to
			// use it.
			double toplineincrement = (100d / congregations.Count());

			foreach (var congregation in congregations) {
				viewModel.WaitingProgressPercent += toplineincrement;

				List<Assignment> assignments;
				// Entries with ID "0" are matched by the free-text name; real congregations are
				// matched by ID. Both queries include the whole month after endDate's date,
				// starting one day before startDate.
				if (congregation.ID == "0") {
					assignments = viewModel.AssignmentsList.Where(x => x.Type == UI_Objects.Enums.AssignmentTypes.LocalPublicTalk && x.OtherCongregationName == congregation.Name && x.Date.Date >= startDate.Date.Date.AddDays(-1) && x.Date.Date < endDate.Date.AddMonths(1).Date).OrderBy(x => x.Date).ToList();
				} else {
					assignments = viewModel.AssignmentsList.Where(x => x.Type == UI_Objects.Enums.AssignmentTypes.LocalPublicTalk && x.PublicSpeakerCongregationID == congregation.ID && x.Date.Date >= startDate.Date.Date.AddDays(-1) && x.Date.Date < endDate.Date.AddMonths(1).Date).OrderBy(x => x.Date).ToList();
				}

				if (assignments.Count() != 0) {
					// The first congregation with assignments loads the template, and ongoing mode
					// reloads it for every congregation, so section stays 0 there. Otherwise the
					// template is appended to the open document and section moves to the new
					// section, so later lookups use its copy of the tables.
					if (documentNeedsSetup || ongoing) {
						document = new Document();
						document.LoadFromFile(backgroundFilePath);
						// The table at index 1 of the section is the template copied once for each
						// assignment.
						Clone = document.Sections[section].Tables[1] as Table; //Clone first table instance
						style = new ParagraphStyle(document);
						style = new ParagraphStyle(document);
						style.Name = "Color";
						style.CharacterFormat.FontSize = 6;
						document.Styles.Add(style);
						documentNeedsSetup = false;
					} else {
						{ document.InsertTextFromFile(backgroundFilePath, FileFormat.Docx); section++; }
					}

					var monthsStr = NWS_Desktop.Helpers.HelperMethods.GetMonthRangeString(startDate, endDate, viewModel.CongregationLanguageCultureInfo);

					NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "Congregation", viewModel.Congregation.Name);
					NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "Visiting Speaker Invitation", viewModel.CongregationLanguageUI.VisitingSpeakerInvitations);

					NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "Speaker", congregation.Name);

					NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "Months", monthsStr);
					NWS_Desktop.Helpers.HelperMethods.ReplaceDocumentText(document, "Printed", viewModel.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(viewModel.Settings.DateFormat));

					foreach (var assign in assignments) {
						// A blank 6-point paragraph is added before each copied table to space the
						// tables apart.
						var paragraph = document.Sections[section].AddParagraph();
						paragraph.ApplyStyle(style.Name);
						var newTable = Clone.Clone();
						document.Sections[section].Tables.Add(newTable);

						// Spire's Replace here is case-sensitive and whole-word, and it rewrites
						// every match in the copied table.
						newTable.Replace("Outline", viewModel.CongregationLanguageUI.Outline, true, true);
						newTable.Replace("Weekend Meeting Time", viewModel.CongregationLanguageUI.WeekendMeetingTime, true, true);
						newTable.Replace("Public Talk Coordinator", viewModel.CongregationLanguageUI.PublicTalkCoordinator, true, true);

						// SPEAKER
						var speaker = string.Empty;
						// A non-zero UserID is looked up among public speakers of the assignment's
						// congregation. The user's own congregation uses the person label and any
						// other uses the speaker display name. If no speaker matches, the name
						// stays empty. A zero UserID falls back to the free-text visiting speaker
						// name.
						if (assign.UserID != 0) {
							var person = viewModel.PublicSpeakersList.FirstOrDefault(x => x.CongregationID == assign.PublicSpeakerCongregationID && x.MatchesPersonIDOrID(assign.UserID));
							if (person != null) {
								if (assign.PublicSpeakerCongregationID == viewModel.Congregation.ID) {
									speaker = viewModel.GetPersonLabel(assign.UserID, nameFormat, false);
								} else {
									speaker = viewModel.GetSpeakerDisplayName(assign.UserID, assign.PublicSpeakerCongregationID, nameFormat, assign);
								}
							}
						} else if (assign.VisitingSpeakerName != null) {
							speaker = assign.VisitingSpeakerName;
						}

						// OUTLINE
						var outline = string.Empty;
						// A non-zero outline number is resolved through the language's outline
						// list; a zero number uses the free-text outline name.
						if (assign.OutlineNumber != 0) {
							var dbOutline = viewModel.CongregationLanguageOutlines.FirstOrDefault(x => x.Number == assign.OutlineNumber);
							if (dbOutline != null) {
								outline = dbOutline.DisplayName;
							}
						} else if (assign.OutlineName != null) {
							outline = assign.OutlineName;
						}

						// HOSPITALITY
						var hospitality = string.Empty;
						// Hospitality comes from the first hospitality assignment on the same
						// calendar date, if any.
						var hospitalityAssign = viewModel.AssignmentsList.FirstOrDefault(x => x.Type == UI_Objects.Enums.AssignmentTypes.Hospitality && x.Date.Date == assign.Date.Date);
						if (hospitalityAssign != null) {
							hospitality = viewModel.GetAssignmentAssigneeName(hospitalityAssign);
						}

						// The stored assignment date is converted to the weekend meeting's date
						// and time, which gives both the date text and the day-and-time text.
						var date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assign.Date, viewModel);

						newTable.Replace("Date", date.ToString(viewModel.Settings.DateFormat), true, true);
						newTable.Replace("Speaker Name", speaker, true, true);
						newTable.Replace("Outline", outline, true, true);
						newTable.Replace("Day and Time", $"{viewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(date.DayOfWeek)} {date.ToString(viewModel.Settings.TimeFormat)}", true, true);
						newTable.Replace("Kingdom Hall Address Value", viewModel.Congregation.KingdomHallAddress, true, true);
						newTable.Replace("Online Meetings QR Code", qrString, true, true);
						newTable.Replace("PTC Phone", ptcContactInfo, true, true);
						newTable.Replace("PTC Assistant Phone", ptcAssistantContactInfo, true, true);
						newTable.Replace("Hospitality Name", hospitality, true, true);

						// These labels are translated after the values are filled in, as each one is
						// also part of a longer value placeholder that a translated label would break.
						newTable.Replace("Kingdom Hall Address", viewModel.CongregationLanguageUI.KingdomHallAddress, true, true);
						newTable.Replace("Online Meetings", viewModel.CongregationLanguageUI.OnlineMeetings, true, true);
						newTable.Replace("Assistant", viewModel.CongregationLanguageUI.Assistant, true, true);
						newTable.Replace("Hospitality", viewModel.CongregationLanguageUI.Hospitality, true, true);

						// Rows are removed from the highest index down, 7 then 6 then 4, so each
						// removal leaves the lower row indexes unchanged.
						if (string.IsNullOrWhiteSpace(hospitality)) {
							newTable.Rows.RemoveAt(7);
						}

						if (string.IsNullOrWhiteSpace(ptcAssistantContactInfo)) {
							newTable.Rows.RemoveAt(6);
						}

						if (!includeCongregationQRCode) {
							newTable.Rows.RemoveAt(4);
						}
					}

					// Once every copy has been added, the template table at index 1 is removed so
					// only the filled tables remain.
					document.Sections[section].Tables.RemoveAt(1);

					// ONGOING
					if (ongoing) {
						// A congregation's ID is queued in pendingNames only if it has both a
						// coordinator first name and an email.
						if (!string.IsNullOrWhiteSpace(congregation.PTCFirstName) && !string.IsNullOrWhiteSpace(congregation.PTCEmail)) {
							viewModel.pendingNames.Add(congregation.ID);
						}

						// In ongoing mode the caller's output path is replaced with an attachment
						// path built from the congregation ID, the month range, the user's
						// congregation name, the localized title and the format's extension.
						outputFilePath = $"{UI_Objects.ProgramConstants.ATTACHMENTS_FOLDER}{congregation.ID}_{monthsStr} {viewModel.Congregation.Name} {viewModel.CongregationLanguageUI.VisitingSpeakerInvitations}{NWS_Desktop.Helpers.HelperMethods.GetAttachmentExtension(exportFormat)}";

						if (exportFormat == UI_Objects.Enums.ExportFormat.Word) {
							document.SaveToFile(outputFilePath, FileFormat.Docx);
						} else if (exportFormat == UI_Objects.Enums.ExportFormat.PDF) {
							document.SaveToFile(outputFilePath, FileFormat.PDF);
						} else if (exportFormat == UI_Objects.Enums.ExportFormat.XPS) {
							document.SaveToFile(outputFilePath, FileFormat.XPS);
						} else if (exportFormat == UI_Objects.Enums.ExportFormat.Image) {
							// Image export renders only the first page, as a bitmap, and saves it
							// as PNG.
							System.Drawing.Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
							image.Save(outputFilePath, System.Drawing.Imaging.ImageFormat.Png);
						}

						document.Close();
					}
				}
			}

			// The combined document is saved only if at least one congregation filled it. A blank
			// output path closes it without saving.
			if (!ongoing && !documentNeedsSetup) {
				if (!string.IsNullOrWhiteSpace(outputFilePath)) {
					if (exportFormat == UI_Objects.Enums.ExportFormat.Word) {
						document.SaveToFile(outputFilePath, FileFormat.Docx);
					} else if (exportFormat == UI_Objects.Enums.ExportFormat.PDF) {
						document.SaveToFile(outputFilePath, FileFormat.PDF);
					} else if (exportFormat == UI_Objects.Enums.ExportFormat.XPS) {
						document.SaveToFile(outputFilePath, FileFormat.XPS);
					} else if (exportFormat == UI_Objects.Enums.ExportFormat.Image) {
						System.Drawing.Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
						image.Save(outputFilePath, System.Drawing.Imaging.ImageFormat.Png);
					}
				}

				document.Close();
			}

			// No congregation had assignments in the range, so a message dialog is shown on the UI
			// thread through the dispatcher and failure is returned.
			if (documentNeedsSetup) {
				Application.Current.Dispatcher.Invoke(delegate {
					new PublicSpeakerSharing.MessageDialog("No visiting speakers within this date range.", string.Empty) {
						Owner = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog();
				});

				return (false, new List<int>());
			}

			return (true, new List<int>());
		} catch (Exception ex) {
			// Any exception from loading, filling or saving is reported through the program UI,
			// and the method returns failure instead of throwing.
			HelperMethods.ReportException(ex, viewModel.ProgramUI);

			return (false, new List<int>());
		}
	}
}
