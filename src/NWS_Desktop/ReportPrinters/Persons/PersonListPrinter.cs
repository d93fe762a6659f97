/*
 * Produces a list of persons from a Word template. Header tags are filled from the selected person
 * filter and the congregation. The sorted names, optionally followed by privilege and pioneer
 * tags, are joined into one text block that replaces <MEMBERS_LIST>, and the document is then
 * saved in the requested format.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.Persons
{
    class PersonListPrinter
    {
        private NWSDataObject _nwsDataObject;

        public PersonListPrinter(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Returns true once the file is saved. On any exception it reports the error and returns
        /// false.
        /// </summary>
        public bool SaveSchedule(List<Person> persons, string filterText, bool includePrivilegeTags, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat)
        {
            try
            {
                _nwsDataObject.WaitingProgressPercent = 0;
                // Each listed person advances progress by this share; with no persons the double
                // division gives infinity and the loop does nothing.
                double weight = 100.0 / persons.Count();

                var document = new Spire.Doc.Document();
                document.LoadFromFile(templateFilePath);

                // The report title is the localized name of the selected person filter, indexed by
                // SelectedPersonFilter.
                HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.PersonsViewFiltersCongregationUI[_nwsDataObject.SelectedPersonFilter]);
                HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);
                HelperMethods.ReplaceDocumentText(document, "<FILTER>", filterText);
                HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                var memberList = "";
                // Filter 1 sorts by family ID, with heads first in each family and then by name.
                // Below, members other than heads are indented by three spaces so they appear
                // under their head.
                if (_nwsDataObject.SelectedPersonFilter == 1)
                {
                    persons = persons.OrderBy(x => x.FamilyID).ThenByDescending(x => x.FamilyHead).ThenBy(x => x.FullNameReverse).ToList();
                }
                else
                {
                    persons = persons.OrderBy(x => x.FullNameReverse).ToList();
                }

                foreach (var person in persons)
                {
                    _nwsDataObject.WaitingProgressPercent += weight;
                    if (_nwsDataObject.SelectedPersonFilter == 1 && !person.FamilyHead)
                    {
                        memberList += "   " + _nwsDataObject.GetPersonName(person.ID, nameFormat);
                    }
                    else
                    {
                        memberList += _nwsDataObject.GetPersonName(person.ID, nameFormat);
                    }

                    if (includePrivilegeTags)
                    {
                        // Each entry ends with \v, a vertical tab that Word treats as a manual
                        // line break, so every name takes its own line within the replaced text.
                        // Without tags no space is added before the break.
                        memberList += " " + GetPersonTags(person) + "\v";
                    }
                    else
                    {
                        memberList += "\v";
                    }
                }


                // The whole list replaces the tag in a single call after the loop.
                HelperMethods.ReplaceDocumentText(document, "<MEMBERS_LIST>", memberList);


                if (fileFormat == ReportFileFormats.Word)
                {
                    document.SaveToFile(outputFile, FileFormat.Docx);
                }
                else if (fileFormat == ReportFileFormats.PDF)
                {
                    document.SaveToFile(outputFile, FileFormat.PDF);
                }
                else if (fileFormat == ReportFileFormats.XPS)
                {
                    document.SaveToFile(outputFile, FileFormat.XPS);
                }
                else if (fileFormat == ReportFileFormats.Image)
                {
                    // Image export renders only the first page, saved as PNG.
                    document.SaveToImages(0, ImageType.Bitmap).Save(outputFile, ImageFormat.Png);
                }
                document.Close();

                return true;
            }
            catch (Exception ex)
            {
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return false;
            }
        }

        /// <summary>
        /// Builds at most one privilege tag followed by at most one pioneer tag, each in
        /// parentheses. For example, an elder who is a regular pioneer gets the elder abbreviation
        /// in parentheses, a space, then the regular pioneer one. A pioneer with none of the four
        /// privileges gets a string starting with a space, and a person matching neither gets an
        /// empty string.
        /// </summary>
        private string GetPersonTags(Person person)
        {
            var tags = "";
            if (person.Privilege == Privilege.E)
            {
                tags += "(" + _nwsDataObject.CongregationLanguageUI.ElderAbbreviation + ")";
            }
            else if (person.Privilege == Privilege.MS)
            {
                tags += "(" + _nwsDataObject.CongregationLanguageUI.MinisterialServantAbbreviation + ")";
            }
            else if (person.Privilege == Privilege.PUB)
            {
                tags += "(" + _nwsDataObject.CongregationLanguageUI.PublisherAbbreviation + ")";
            }
            else if (person.Privilege == Privilege.UBP)
            {
                tags += "(" + _nwsDataObject.CongregationLanguageUI.UnbaptizedPublisherAbbreviation + ")";
            }

            if (person.PioneerStatus == PioneerStatusTypes.SpecialPioneer)
            {
                tags += " (" + _nwsDataObject.CongregationLanguageUI.SpecialPioneerAbbreviation + ")";
            }
            else if (person.PioneerStatus == PioneerStatusTypes.RegularPioneer)
            {
                tags += " (" + _nwsDataObject.CongregationLanguageUI.RegularPioneerAbbreviation + ")";
            }
            else if (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
            {
                tags += " (" + _nwsDataObject.CongregationLanguageUI.AuxiliaryPioneerAbbreviation + ")";
            }
            
            return tags;
        }

    }
}
