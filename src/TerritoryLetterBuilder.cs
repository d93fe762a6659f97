/*
 * Fills a Word template with one territory's addresses per copy and exports the result as Word,
 * PDF, HTML or a PNG image. GenerateTerritoryLetters works in one of two modes. In combined mode
 * it appends a template copy per territory into one document; in separate mode it reloads the
 * template for each territory and saves one file per assigned person. For each copy it replaces
 * label text, writes address rows through WriteRow and drops unwanted table columns.
 * RemoveUnusedHeaderColumns then trims the first section's header, and SaveDocument writes the
 * output.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed class TerritoryLetterBuilder
{
    /// <summary>
    /// Sole source of addresses, apartments, assignments, persons, labels and date formats, read on
    /// every call.
    /// </summary>
    private readonly CongregationDataViewModel viewModel;

    public TerritoryLetterBuilder(CongregationDataViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    /// <summary>
    /// Returns whether the export finished and the IDs of persons for whom a separate file was
    /// saved; in combined mode the list stays empty. On any exception it reports through the view
    /// model's UI and returns false with the IDs gathered so far.
    /// </summary>
    public (bool, List<int>) GenerateTerritoryLetters(List<Territory> territories, bool includeCustomNotes1, bool includeCustomNotes2, bool includeStatusAndDate, bool includeNotes, bool addressOption1, bool addressOption2, bool addressOption3, bool includeName, bool includePhone, bool separatePerPublisher, string templatePath, string outputPath, ExportFormat format)
    {
        List<int> personIDs = new List<int>();
        try
        {
            viewModel.WaitingProgressPercent = 0d;
            Document document = new Document();
            document.LoadFromFile(templatePath);
            // Index of the section holding the current territory's copy. It advances only in
            // combined mode, so in separate mode it stays 0.
            int sectionIndex = 0;

            foreach (Territory territory in territories)
            {
                // In separate mode, each territory after the first reloads the template and
                // discards the previous, already saved content. In combined mode, from the second
                // territory on, the template is appended, and its table is then read from
                // Sections[sectionIndex].
                if (separatePerPublisher && !ReferenceEquals(territory, territories.First()))
                {
                    document.LoadFromFile(templatePath);
                }
                else if (sectionIndex > 0)
                {
                    document.InsertTextFromFile(templatePath, FileFormat.Docx);
                }

                string territoryName = viewModel.GetTerritoryName(territory.ID, null);
                // Replacements run over the whole document. In combined mode earlier copies
                // already had this text replaced, so in effect only the newly added copy changes.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280874467), viewModel.CongregationLanguageUI.LetterWriting);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280881854), viewModel.CongregationLanguageUI.Address);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280867664), viewModel.CongregationLanguageUI.Status);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280869338), viewModel.CongregationLanguageUI.Date);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280856456), viewModel.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280863781), viewModel.CongregationLanguageUI.Phone);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864535), viewModel.CongregationLanguageUI.Notes);
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280871301), viewModel.CongregationLanguageUI.Sent);
                // Printed label, the resolved separator, then the current time formatted with the
                // settings' DateFormat.
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280864661), viewModel.CongregationLanguageUI.Printed + StringResolver.GetString(-280913476) + DateTime.Now.ToString(viewModel.Settings.DateFormat));

                // When a custom-notes flag is off, its label and territory text are not replaced
                // here.
                if (includeCustomNotes1)
                {
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280874567), viewModel.CongregationTerritory.CustomTerritoryNotes1);
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280874607), territory.CustomNotes1);
                }
                if (includeCustomNotes2)
                {
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280874516), viewModel.CongregationTerritory.CustomTerritoryNotes2);
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280874556), territory.CustomNotes2);
                }
                HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280874541), territoryName);
                // Area placeholder is blanked right away when the territory has no area (ID 0),
                // so in combined mode a later territory's area never lands in this section.
                if (territory.AreaID != 0)
                {
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280873269), viewModel.GetTerritoryAreaName(territory.AreaID));
                }
                else
                {
                    HelperMethods.ReplaceDocumentText(document, StringResolver.GetString(-280873269), string.Empty);
                }

                // Rows go into the first table of the current section; row 0 of the template's
                // table is filled in place.
                Table table = document.Sections[sectionIndex].Tables[0] as Table;
                int rowIndex = 0;

                // Addresses with status 3 are left out; the rest are ordered by the congregation's
                // territory settings.
                IEnumerable<TerritoryAddress> activeAddresses = viewModel.TerritoryAddressesList.Where(address => address.TerritoryID == territory.ID && address.Status != 3);
                foreach (TerritoryAddress address in HelperMethods.OrderAddressesForTerritory(activeAddresses, viewModel.CongregationTerritory).ToList())
                {
                    // An address of type 1 gets no row of its own. Each of its apartments, in
                    // order, becomes a row, with the apartment number passed to FormatAddress and
                    // the apartment's own status, date, name, phone and notes.
                    if (address.AddressType == 1)
                    {
                        foreach (TerritoryAddressApartment apartment in HelperMethods.OrderApartments(viewModel.TerritoryAddressApartments.Where(item => item.TerritoryAddressID == address.ID)))
                        {
                            string apartmentAddress = HelperMethods.FormatAddress(viewModel, address, apartment.Number, addressOption1, addressOption2, addressOption3, false, false, string.Empty);
                            // ElementAtOrDefault yields null rather than throwing for a status
                            // with no entry in the list.
                            string apartmentStatus = viewModel.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(apartment.Status);
                            // A missing Date1 gives empty cell text; otherwise ShortDateFormat is
                            // used.
                            string apartmentDate = apartment.Date1.HasValue ? apartment.Date1.Value.ToString(viewModel.Settings.ShortDateFormat) : string.Empty;
                            WriteRow(table, rowIndex, apartmentAddress, apartmentStatus, apartmentDate, apartment.Name, apartment.Phone, apartment.Notes);
                            rowIndex++;
                        }
                        continue;
                    }

                    string formattedAddress = HelperMethods.FormatAddress(viewModel, address, string.Empty, addressOption1, addressOption2, addressOption3, false, false, string.Empty);
                    string status = viewModel.TerritoryAddressStatusTypesCongregationLanguage.ElementAtOrDefault(address.Status);
                    string date = address.Date1.HasValue ? address.Date1.Value.ToString(viewModel.Settings.ShortDateFormat) : string.Empty;
                    // Cell order is 0 address, 1 status, 2 date, 3 name, 4 phone, 5 notes, and the
                    // removal indexes below depend on it.
                    WriteRow(table, rowIndex, formattedAddress, status, date, address.Name, address.Phone, address.Notes);
                    rowIndex++;
                }

                // Columns are removed from the highest index down, so each lower index still
                // points at its original column. For example, with name and phone both off, phone
                // (4) goes first and name is still at 3; status and date go as 2 then 1 for the
                // same reason. Every row, including the filled template row, loses the same cells.
                if (!includeNotes)
                {
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        table.Rows[row].Cells.RemoveAt(5);
                    }
                }
                if (!includePhone)
                {
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        table.Rows[row].Cells.RemoveAt(4);
                    }
                }
                if (!includeName)
                {
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        table.Rows[row].Cells.RemoveAt(3);
                    }
                }
                if (!includeStatusAndDate)
                {
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        table.Rows[row].Cells.RemoveAt(2);
                        table.Rows[row].Cells.RemoveAt(1);
                    }
                }

                // Each appended copy needs the next section index.
                if (!separatePerPublisher)
                {
                    sectionIndex++;
                }

                if (separatePerPublisher)
                {
                    // In separate mode the header is trimmed for every reloaded document, since
                    // each reload restores the full header.
                    RemoveUnusedHeaderColumns(document, includeCustomNotes1, includeCustomNotes2, includeStatusAndDate, includeNotes, includeName, includePhone);
                    // Picks this territory's most recent assignment by DateAssigned.
                    TerritoryAssignment assignment = viewModel.TerritoryAssignmentsList
                        .OrderByDescending(item => item.DateAssigned)
                        .FirstOrDefault(item => item.TerritoryID == territory.ID);
                    if (assignment != null)
                    {
                        Person person = null;
                        // A publisher ID takes precedence over a group ID. For a group, the letter
                        // goes to the first person in that field service group with the overseer
                        // responsibility.
                        if (assignment.AssignedPublisherID > 0)
                        {
                            person = viewModel.PersonsListHere.FirstOrDefault(item => item.MatchesPersonIDOrID(assignment.AssignedPublisherID));
                        }
                        else if (assignment.AssignedFieldServiceGroupID > 0)
                        {
                            person = viewModel.PersonsListHere.FirstOrDefault(item => item.FieldServiceGroupID == assignment.AssignedFieldServiceGroupID && item.GroupResponsibility == GroupResponsibilities.Overseer);
                        }

                        // With no assignment or no matching person, nothing is saved for this
                        // territory and no ID is reported.
                        if (person != null)
                        {
                            personIDs.Add(person.ID);
                            // The name joins the person ID, display name, territory name and
                            // LetterWriting label with resolved separators. It is cleaned by
                            // CleanFileName and then given the extension for the format.
                            string fileName = HelperMethods.CleanFileName(person.ID.ToString() + StringResolver.GetString(-280919788) + person.DisplayName + StringResolver.GetString(-280913476) + territoryName + StringResolver.GetString(-280913476) + viewModel.CongregationLanguageUI.LetterWriting) + HelperMethods.GetAttachmentExtension(format);
                            // The outputPath parameter is overwritten here, so in separate mode
                            // the caller's path is not used and files go into the attachments
                            // folder.
                            outputPath = ProgramConstants.ATTACHMENTS_FOLDER + fileName;
                            SaveDocument(document, outputPath, format);
                        }
                    }
                    document.Close();
                }
            }

            // Combined mode trims the header and saves once, after all territories have been
            // added.
            if (!separatePerPublisher)
            {
                RemoveUnusedHeaderColumns(document, includeCustomNotes1, includeCustomNotes2, includeStatusAndDate, includeNotes, includeName, includePhone);
                SaveDocument(document, outputPath, format);
                document.Close();
            }
            return (true, personIDs);
        }
        catch (Exception ex)
        {
            HelperMethods.ReportException(ex, viewModel.ProgramUI);
            return (false, personIDs);
        }
    }

    /// <summary>
    /// Values fill cells 0 to n-1 in order, so each row needs at least as many cells as values (six
    /// here). Row 0 overwrites the first paragraph of each existing cell; later rows call AddRow
    /// and append a new paragraph with the text to each cell. rowIndex must equal the number of
    /// rows already written, because AddRow appends at the end while cells are addressed by
    /// rowIndex.
    /// </summary>
    private static void WriteRow(Table table, int rowIndex, params string[] values)
    {
        if (rowIndex == 0)
        {
            for (int cell = 0; cell < values.Length; cell++)
            {
                table.Rows[rowIndex].Cells[cell].Paragraphs[0].Text = values[cell];
            }
        }
        else
        {
            table.AddRow(true);
            for (int cell = 0; cell < values.Length; cell++)
            {
                Paragraph paragraph = table.Rows[rowIndex].Cells[cell].AddParagraph();
                paragraph.AppendText(values[cell]);
            }
        }
    }

    /// <summary>
    /// Formats other than these four write nothing and raise no error.
    /// </summary>
    private static void SaveDocument(Document document, string path, ExportFormat format)
    {
        if (format == ExportFormat.Word)
        {
            document.SaveToFile(path, FileFormat.Docx);
        }
        else if (format == ExportFormat.PDF)
        {
            document.SaveToFile(path, FileFormat.PDF);
        }
        else if (format == ExportFormat.Html)
        {
            document.SaveToFile(path, FileFormat.Html);
        }
        else if (format == ExportFormat.Image)
        {
            // Image export renders only page 0 to a bitmap and stores it as PNG at the given path.
            System.Drawing.Image image = document.SaveToImages(0, ImageType.Bitmap);
            image.Save(path, ImageFormat.Png);
        }
    }

    /// <summary>
    /// Works only on the first section's header, whose fifth child object is cast to the column
    /// heading table. Its single heading row loses cells at the same descending indexes as the body
    /// rows, so each heading stays above its column.
    /// </summary>
    private void RemoveUnusedHeaderColumns(Document document, bool includeCustomNotes1, bool includeCustomNotes2, bool includeStatusAndDate, bool includeNotes, bool includeName, bool includePhone)
    {
        Table headerTable = document.Sections[0].HeadersFooters.Header.ChildObjects[4] as Table;
        if (!includeNotes)
        {
            headerTable.Rows[0].Cells.RemoveAt(5);
        }
        if (!includePhone)
        {
            headerTable.Rows[0].Cells.RemoveAt(4);
        }
        if (!includeName)
        {
            headerTable.Rows[0].Cells.RemoveAt(3);
        }
        if (!includeStatusAndDate)
        {
            headerTable.Rows[0].Cells.RemoveAt(2);
            headerTable.Rows[0].Cells.RemoveAt(1);
        }
        // The header's third child object is removed only when both custom-notes flags are off.
        if (!includeCustomNotes1 && !includeCustomNotes2)
        {
            document.Sections[0].HeadersFooters.Header.ChildObjects.RemoveAt(2);
        }
        // Afterwards every text match of the resolved pattern anywhere in the document is replaced
        // with empty text.
        Regex placeholderPattern = new Regex(StringResolver.GetString(-280989252));
        document.Replace(placeholderPattern, string.Empty);
    }
}
