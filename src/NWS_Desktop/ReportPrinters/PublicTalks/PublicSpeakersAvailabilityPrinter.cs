/*
 * Fills a Word template with a 26-week grid of public speakers and their weekend availability,
 * then saves it as Word, PDF, XPS or a PNG image. The constructor keeps the shared data object,
 * and SaveSchedule does all the work in one pass: it replaces the heading placeholders, writes the
 * week dates into the header row, writes one name row per speaker, then colours each
 * speaker-by-week cell. The name pass and the colour pass enumerate the same ordered speaker
 * query, so row N in both passes is the same person as long as the data does not change between
 * them. Any exception is reported through HelperMethods and turned into a false result.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Drawing.Imaging;
using System.Linq;

namespace NWS_Desktop.ReportPrinters.PublicTalks
{
    class PublicSpeakersAvailabilityPrinter
    {
        private readonly NWSDataObject _nwsDataObject;

        public PublicSpeakersAvailabilityPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the file is written. It returns false after reporting an exception,
        /// for example when the template lacks a second table or enough header cells.
        /// </summary>
        public bool SaveSchedule(DateTime startDate, bool includeLocalSpeakers, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                // Prepare document
                Document publicSpeakersAvailabilityDocument = new Document();
                // The template must contain the placeholder tags and a second table (Tables[1])
                // whose first row has a name column plus 26 date columns.
                publicSpeakersAvailabilityDocument.LoadFromFile(templateFilePath);


                // Heading
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PublicSpeakersAvailability);
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<LOCAL_PUBLIC_TALK>", _nwsDataObject.CongregationLanguageUI.LocalPublicTalk);
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<AWAY_PUBLIC_TALK>", _nwsDataObject.CongregationLanguageUI.AwayPublicTalk);
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<AWAY>", _nwsDataObject.CongregationLanguageUI.Away);
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<EVENT>", _nwsDataObject.CongregationLanguageUI.CongregationEvent);
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<UNAVAILABLE>", _nwsDataObject.CongregationLanguageUI.Unavailable);
                // The footer text is the localised "printed by" label, a separator, the program
                // name and the current time in the user's date format.
                HelperMethods.ReplaceDocumentText(publicSpeakersAvailabilityDocument, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.PrintedBy + _nwsDataObject.CongregationLanguageUI.SPACECHAR + _nwsDataObject.CongregationLanguageUI.ProgramName + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                // Data table
                Table publicSpeakersAvailabilityTable = publicSpeakersAvailabilityDocument.Sections[0].Tables[1] as Table;

                // Dates

                // Get talk dates
                DateTime sundayDate = HelperMethods.GetNextWeekday(startDate.AddDays(-1), DayOfWeek.Saturday);

                // Column 0 holds names, so week i goes in cell i + 1. Each date is the first
                // weekend date plus i * 7 days; for example, i = 3 gives 21 days later.
                for (int i = 0; i < 26; i++)
                {
                    (publicSpeakersAvailabilityTable.Rows[0].Cells[i + 1].Paragraphs[0]).Text = sundayDate.AddDays(i * 7).ToString(_nwsDataObject.Settings.DayMonthFormat);
                }

                // Persons
                int talkPersonIndex = 1;
                // The query includes speakers who can give talks away, plus local-only speakers
                // when includeLocalSpeakers is set, sorted by reversed full name. It is deferred,
                // so it runs again in each foreach.
                IOrderedEnumerable<Person> publicSpeakers = _nwsDataObject.PersonsListHere.Where(x => x.UseForPublicTalksAway || (includeLocalSpeakers && x.UseForPublicTalksLocal)).OrderBy(x => x.FullNameReverse);

                foreach (Person person in publicSpeakers)
                {
                    string personName = _nwsDataObject.GetPersonName(person.ID, nameFormat);
                    // The template already holds one empty data row, so the first speaker fills
                    // it. Later speakers need a new row.
                    if (talkPersonIndex == 1)
                    {
                        (publicSpeakersAvailabilityTable.Rows[1].Cells[0].Paragraphs[0]).Text = personName;
                    }
                    else
                    {
                        // AddRow appends the row at index talkPersonIndex. The new cell gets its
                        // own right-aligned paragraph for the name.
                        publicSpeakersAvailabilityTable.AddRow();
                        Paragraph cell0 = (publicSpeakersAvailabilityTable.Rows[talkPersonIndex].Cells[0].AddParagraph());
                        cell0.Format.HorizontalAlignment = HorizontalAlignment.Right;
                        cell0.Text = personName;
                    }

                    talkPersonIndex++;
                }


                for (int i = 0; i < 26; i++)
                {
                    DateTime talkDate = sundayDate.AddDays(i * 7);
                    HelperMethods.GetCongregationEventThisWeekend(_nwsDataObject, talkDate, -2, null);

                    // Restart at row 1 for each week so the speakers line up with the rows written
                    // by the name pass.
                    talkPersonIndex = 1;
                    foreach (Person speaker in publicSpeakers)
                    {
                        (PublicTalkOutlineAvailabilityTypes availability, string note, Assignment assignment, PublicSpeakerRequestStatuses communicationStatus) = HelperMethods.GetPublicSpeakerAvailability(_nwsDataObject, talkDate, speaker, false);

                        // Transparent is left in place when no rule matches, so the cell keeps the
                        // template's background.
                        System.Drawing.Color publicSpeakerColor = System.Drawing.Color.Transparent;

                        // The order of these checks sets their priority: congregation event, away,
                        // replied approvals, confirmed, local talk, away talk, then recent talk or
                        // too many speakers away. For example, a confirmed speaker in an event
                        // week shows the event colour.
                        if (availability == PublicTalkOutlineAvailabilityTypes.CongregationEvent)
                        {
                            publicSpeakerColor = System.Drawing.ColorTranslator.FromHtml("#AF7AC5");
                        }
                        else if (availability == PublicTalkOutlineAvailabilityTypes.Away)
                        {
                            publicSpeakerColor = System.Drawing.Color.IndianRed;
                        }
                        else if (communicationStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                        {
                            publicSpeakerColor = System.Drawing.ColorTranslator.FromHtml("#FFE7BE");
                        }
                        else if (communicationStatus == PublicSpeakerRequestStatuses.Confirmed)
                        {
                            publicSpeakerColor = System.Drawing.ColorTranslator.FromHtml("#C0FFC0");
                        }
                        else if (availability == PublicTalkOutlineAvailabilityTypes.ExistingLocalTalkThisWeekend)
                        {
                            publicSpeakerColor = System.Drawing.Color.LightSkyBlue;
                        }
                        else if (availability == PublicTalkOutlineAvailabilityTypes.ExistingAwayTalkThisWeekend)
                        {
                            publicSpeakerColor = System.Drawing.Color.DodgerBlue;
                        }
                        else if (availability == PublicTalkOutlineAvailabilityTypes.RecentTalk)
                        {
                            publicSpeakerColor = System.Drawing.Color.LightGray;
                        }
                        else if (availability == PublicTalkOutlineAvailabilityTypes.TooManySpeakersAway)
                        {
                            publicSpeakerColor = System.Drawing.Color.LightGray;
                        }

                        // The row is the speaker's index and the column is the week index plus
                        // one, matching the name and date layout above.
                        publicSpeakersAvailabilityTable.Rows[talkPersonIndex].Cells[i + 1].CellFormat.BackColor = publicSpeakerColor;

                        talkPersonIndex++;
                    }
                }

                // A fileFormat outside these four writes no file but still returns true.
                if (fileFormat == ReportFileFormats.Word)
                {
                    publicSpeakersAvailabilityDocument.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    publicSpeakersAvailabilityDocument.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    publicSpeakersAvailabilityDocument.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Only the first page is rendered for the image output.
                    System.Drawing.Image image = publicSpeakersAvailabilityDocument.SaveToImages(0, Spire.Doc.Documents.ImageType.Bitmap);
                    image.Save(outputFile, ImageFormat.Png);
                }

                publicSpeakersAvailabilityDocument.Close();

                return true;
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }
    }
}
