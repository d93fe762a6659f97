/*
 * Builds a single-table report listing each person who has gaps in their personal or
 * emergency-contact information, then saves it as Word, PDF, XPS or a PNG of the first page.
 * Persons are read in FullNameReverse order. For each person, two helper checks produce text,
 * which is merged into one cell, and persons with nothing missing get no row. Progress is reported
 * through WaitingProgressPercent as the loop runs.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Linq;
using Spire.Doc.Documents;
using Spire.Doc;
using System;
using System.Drawing.Imaging;
using System.Collections.Generic;

namespace NWS_Desktop.ReportPrinters.Persons
{
    class PersonsMissingInformationPrinter
    {
        private readonly NWSDataObject _nwsDataObject;
        List<string> personsWithPart;
        public PersonsMissingInformationPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true after saving, or false after reporting any exception raised while loading,
        /// filling or saving.
        /// </summary>
        public bool SaveSchedule(NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                personsWithPart = new List<string>();

                _nwsDataObject.WaitingProgressPercent = 0;
                var unitsPerIterator = 100.0 / _nwsDataObject.PersonsListHere.Count(x => x.KingdomHallKey);

                Document templateDocument = new Document();
                templateDocument.LoadFromFile(templateFilePath);

                HelperMethods.ReplaceDocumentText(templateDocument, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                HelperMethods.ReplaceDocumentText(templateDocument, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.PersonsMissingInformation);
                HelperMethods.ReplaceDocumentText(templateDocument, "<NAME>", _nwsDataObject.CongregationLanguageUI.Name);
                HelperMethods.ReplaceDocumentText(templateDocument, "<MISSING_PERSON_INFORMATION>", _nwsDataObject.CongregationLanguageUI.MissingPersonInformation); //Missing Person Information:
                HelperMethods.ReplaceDocumentText(templateDocument, "<PRINTED_DATE>", (_nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat)));

                // The second table of the first section receives the rows; row 1 is the template's
                // empty data row.
                var table = templateDocument.Sections[0].Tables[1] as Table;

                var currentTableRow = 1;

                foreach (var person in _nwsDataObject.PersonsListHere.OrderBy(x => x.FullNameReverse))
                {
                    _nwsDataObject.WaitingProgressPercent += unitsPerIterator;

                    var name = _nwsDataObject.GetPersonName(person.ID, nameFormat);

                    var missingInformation = "";

                    var missingPerson = HelperMethods.GetMissingPersonInformation(_nwsDataObject, person);

                    // Only this person's emergency contacts are checked, selected by PersonID.
                    var missingEmergencyContacts = HelperMethods.GetEmergencyContactsMissing(_nwsDataObject, _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == person.ID).ToList());

                    // When both texts are non-blank, they are joined by a line break with the
                    // person details first, so the cell shows two lines. When only one is
                    // non-blank, it is used alone. Whitespace-only text counts as nothing missing.
                    if (!string.IsNullOrWhiteSpace(missingPerson) && !string.IsNullOrWhiteSpace(missingEmergencyContacts))
                    {
                        missingInformation = missingPerson + Environment.NewLine + missingEmergencyContacts;
                    }
                    else if (!string.IsNullOrWhiteSpace(missingPerson))
                    {
                        missingInformation = missingPerson;
                    }
                    else if (!string.IsNullOrWhiteSpace(missingEmergencyContacts))
                    {
                        missingInformation = missingEmergencyContacts;
                    }

                    // A person whose combined text is blank is left out of the table, and
                    // currentTableRow does not advance.
                    if (!string.IsNullOrWhiteSpace(missingInformation))
                    {
                        personsWithPart.Add(person.ID.ToString());

                        // The first qualifying person fills the existing row 1. Each later person
                        // adds a row, and its new paragraphs are set to left alignment explicitly.
                        if (currentTableRow == 1)
                        {
                            table.Rows[currentTableRow].Cells[0].Paragraphs[0].Text = name;
                            table.Rows[currentTableRow].Cells[1].Paragraphs[0].Text = missingInformation;
                        }
                        else
                        {
                            table.AddRow();

                            var specialCasePara = table.Rows[currentTableRow].Cells[0].AddParagraph();
                            specialCasePara.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            specialCasePara.Text = name;

                            var specialCasePara2 = table.Rows[currentTableRow].Cells[1].AddParagraph();
                            specialCasePara2.Format.HorizontalAlignment = HorizontalAlignment.Left;
                            specialCasePara2.Text = missingInformation;

                        }
                        currentTableRow++;
                    }
                }

                if (fileFormat == ReportFileFormats.Word)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.Docx); //Word2013|2010|2007 format
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    templateDocument.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Only page 0 is rendered for the image format.
                    var docImage = templateDocument.SaveToImages(0, ImageType.Metafile);
                    docImage.Save(outputFile, ImageFormat.Png);
                }

                templateDocument.Close();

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
