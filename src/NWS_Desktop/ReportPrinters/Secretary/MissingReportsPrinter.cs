/*
 * Lists, per named field service group, the publishers whose reports over the last twelve months
 * say they did not share in ministry and carry no remarks. The results are written into a Word
 * template. Groups can share one document through numbered placeholders, or each get an appended
 * copy of the template. They can also each be saved as a separate attachment named after the
 * group's overseer. WaitingProgressPercent on the shared data object advances as groups are
 * processed. The method returns a success flag with the IDs of overseers whose groups had entries.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

namespace NWS_Desktop.ReportPrinters.Secretary
{
    /// <summary>
    /// Prints list of unreported field service months by publisher & group
    /// </summary>
    internal class MissingReportsPrinter(NWSDataObject nwsDataObject)
    {
        private readonly NWSDataObject _nwsDataObject = nwsDataObject;

        /// <summary>
        /// The lazy match removes each leftover placeholder on its own, such as "&lt;GROUP2&gt;"
        /// and "&lt;PUBLISHERS2&gt;", instead of one span from the first "&lt;" to the last "&gt;".
        /// </summary>
        private readonly Regex regex = new("<.*?>");

        public (bool success, List<string> personIDs) SaveSchedule(bool onePagePerGroup, bool includeInactive, bool sendIndividually, NameFormats nameFormat, string templateFilePath, string outputFile, ReportFileFormats fileFormat = ReportFileFormats.Word)
        {
            // Overseer IDs are added as groups are processed, so a failed run still returns the
            // ones gathered before the exception.
            List<string> personIDs = [];

            try
            {
                Document? document = new();
                document.LoadFromFile(templateFilePath);

                // index counts processed groups and decides when a fresh document is loaded.
                // groupIndex selects which numbered placeholder pair receives the current group.
                int index = 0;
                int groupOrSection = 0;
                int groupIndex = 1;

                _nwsDataObject.WaitingProgressPercent = (double)0;
                // The step is 100 divided by the number of all groups, so 4 groups add 25 percent
                // each. Unnamed groups count in the divisor but are skipped by the loop.
                double progressOneGroup = ((double)100) / ((double)_nwsDataObject.FieldServiceGroupsList.Count());

                foreach (FieldServiceGroup group in _nwsDataObject.FieldServiceGroupsList.Where(x => !string.IsNullOrWhiteSpace(x.Name)).OrderBy(x => x.Name))
                {
                    _nwsDataObject.WaitingProgressPercent = _nwsDataObject.WaitingProgressPercent + progressOneGroup;

                    List<Person> congregationPublishers = _nwsDataObject.PersonsListReportHere.Where(x => x.FieldServiceGroupID == group.ID && x.Active).ToList();


                    if (includeInactive)
                    {
                        congregationPublishers = _nwsDataObject.PersonsListReportHere.Where(x => x.FieldServiceGroupID == group.ID).ToList();
                    }

                    // This is the first day of the previous month, so the current month is never
                    // checked.
                    DateTime lastMonth = new(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);


                    string names = "";

                    foreach (Person person in congregationPublishers)
                    {
                        string months = "";
                        DateTime month = lastMonth;

                        // Checks 12 months, from lastMonth back through the 11 before it; at
                        // lastMonth minus 12 the > test fails. A report matches only when its date
                        // falls on that first day.
                        while (month > lastMonth.AddMonths(-12))
                        {
                            // A month is also skipped when it lies before the person's first month
                            // or reinstatement date, whenever those dates are set.
                            PublisherReport? report = _nwsDataObject.PublisherReportsList.FirstOrDefault(x =>
                            x.PersonID == person.ID &&
                            x.Date.Date == month.Date.Date &&
                            !x.SharedInMinistry &&
                            String.IsNullOrWhiteSpace(x.Remarks) &&
                            (person.DateOfFirstMonth == null || (person.DateOfFirstMonth != null && person.DateOfFirstMonth.Value.Date <= month.Date.Date)) &&
                            (person.DateReinstated == null || (person.DateReinstated != null && person.DateReinstated.Value.Date <= month.Date.Date)));

                            if (report != null)
                            {
                                months += report.Date.ToString("MMM yy") + ", ";
                            }

                            month = month.AddMonths(-1);
                        }

                        if (!String.IsNullOrWhiteSpace(months))
                        {
                            // Each entry becomes a line such as "Name (month, month)", newest
                            // month first. A group with no such months leaves names empty.
                            names += _nwsDataObject.GetPersonName(person.ID, nameFormat) + " (" + months.TrimEnd(new char[] { ',', ' ' }) + ")" + Environment.NewLine;
                        }
                    }


                    Person? overseer = null;

                    if (!String.IsNullOrWhiteSpace(names))
                    {
                        // The overseer is looked up in PersonsListHere, not in the report list,
                        // and only for groups that have entries.
                        overseer = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);

                        if (overseer != null)
                        {
                            personIDs.Add(overseer.ID.ToString());
                        }
                    }

                    // The first group, and every group when sending individually, starts from a
                    // fresh copy of the template. Otherwise onePagePerGroup appends another
                    // template copy and fills its slot 1 each time. Without onePagePerGroup,
                    // groupIndex moves to the next numbered slot, so the template needs as many
                    // GROUPn and PUBLISHERSn pairs as there are named groups.
                    if (index == 0 || sendIndividually)
                    {
                        document = new Document();
                        document.LoadFromFile(templateFilePath);
                    }
                    else
                    {
                        if (onePagePerGroup)
                        {
                            document.InsertTextFromFile(templateFilePath, FileFormat.Docx);

                            groupOrSection += 1;
                        }
                        else
                        {
                            groupIndex += 1;
                        }
                    }

                    if (document != null)
                    {
                        HelperMethods.ReplaceDocumentText(document, "<CONGREGATION_NAME>", _nwsDataObject.Congregation.Name);

                        HelperMethods.ReplaceDocumentText(document, "<REPORT_NAME>", _nwsDataObject.CongregationLanguageUI.MissingReports);

                        HelperMethods.ReplaceDocumentText(document, "<PRINTED_DATE>", _nwsDataObject.CongregationLanguageUI.Printed + " " + DateTime.Now.ToString(_nwsDataObject.Settings.DateFormat));

                        HelperMethods.ReplaceDocumentText(document, "<GROUP" + groupIndex.ToString() + ">", group.Name);

                        HelperMethods.ReplaceDocumentText(document, "<PUBLISHERS" + groupIndex.ToString() + ">", names);

                        // Clearing the leftovers now removes this copy's unused numbered slots
                        // before the next copy is appended, so the next pass finds only that
                        // copy's placeholders.
                        if (onePagePerGroup && document != null)
                        {
                            document.Replace(regex, "");
                        }

                        // A file is written only when an overseer was found, which also requires
                        // entries. The document is closed either way, and the next group loads a
                        // new one.
                        if (sendIndividually)
                        {
                            if (overseer != null && document != null)
                            {
                                document.Replace(regex, "");

                                // The file name joins the overseer ID, group name, report name and
                                // group index, is cleaned, and gets the format's extension.
                                // outputFile is overwritten with this attachment path.
                                string filename = HelperMethods.CleanFileName(overseer.ID + "_" + group.Name + " " + _nwsDataObject.CongregationLanguageUI.MissingReports + " " + index.ToString()) + HelperMethods.GetAttachmentExtension(fileFormat);

                                outputFile = ProgramConstants.ATTACHMENTS_FOLDER + filename;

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
                                    Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                                    image.Save(outputFile, ImageFormat.Png);
                                }
                            }

                            document.Close();
                        }
                    }

                    index += 1;
                }

                // In combined mode the single document is saved once, after all groups, with any
                // slots beyond the number of groups wiped.
                if (!sendIndividually && document != null)
                {
                    document.Replace(regex, "");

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
                        Image image = document.SaveToImages(0, Spire.Doc.Documents.ImageType.Metafile);
                        image.Save(outputFile, ImageFormat.Png);
                    }

                    document.Close();
                }

                return (true, personIDs);
            }
            catch (Exception ex)
            {
                // The error is reported, and false is returned together with the overseer IDs
                // collected so far.
                HelperMethods.ReportException(ex, _nwsDataObject.ProgramUI);
                return (false, personIDs);
            }
        }
    }
}
