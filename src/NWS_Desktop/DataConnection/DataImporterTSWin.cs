/*
 * Imports congregation members and their monthly service reports from a folder of exported XML
 * files, and separately reads weekend talk records from a CSV file. ImportFromTSWin drives the XML
 * import: it looks for Publishers.xml, Pioneers.xml and UncertainChildren.xml in that order and
 * hands each file it finds to a parser. The parsers only build Person and PublisherReport objects;
 * saving happens afterwards through the CongregationDataViewModel. Publishers are matched by name
 * against stored persons of the current congregation and updated, while pioneer and uncertain
 * entries are saved as new persons. Every step appends to a text log that is returned to the
 * caller, and field errors caught by the parsers come back as text rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Holds no fields, so each method works only on its arguments and the view model passed in,
    /// and the CSV importer can be called independently of the XML import.
    /// </summary>
    public static class DataImporterTSWin
    {
        /// <summary>
        /// Returns a plain-text log of what was read, created, updated and saved. Exceptions thrown
        /// inside the import are appended to that log instead of being rethrown, so a caller learns
        /// of a failure only by reading the text. Persons and reports saved before such a failure
        /// are not undone by this method.
        /// </summary>
        public static string ImportFromTSWin(CongregationDataViewModel _nwsDataObject, string dataFolder)
        {
            // Builds the log header from six parts. For example, with MAJOR_VERSION "2" and
            // MINOR_VERSION 5 the header is the current date in yyyy-MM-dd form, a tab, "Import
            // Version: 2.5" and a line break.
            string[] strArray = new string[6];
            int index1 = 0;
            string now = DateTime.Now.ToString("yyyy-MM-dd");
            strArray[index1] = now;
            int index2 = 1;
            string str1 = "\tImport Version: ";
            strArray[index2] = str1;
            int index3 = 2;
            string majorVersion = UI_Objects.ProgramConstants.MAJOR_VERSION;
            strArray[index3] = majorVersion;
            int index4 = 3;
            string str2 = ".";
            strArray[index4] = str2;
            int index5 = 4;
            int num1 = UI_Objects.ProgramConstants.MINOR_VERSION;
            string str3 = num1.ToString();
            strArray[index5] = str3;
            int index6 = 5;
            string newLine = Environment.NewLine;
            strArray[index6] = newLine;
            string strHeader = string.Concat(strArray);
            // str4 is the running log from here on; every later step appends to it, and it is the
            // value the method returns in both the success and the failure path.
            string str4 = strHeader;
            List<Person> publishersList = new List<Person>();
            List<PublisherReport> list = new List<PublisherReport>();
            try
            {
                // Progress starts at zero on each run and rises only as publisher reports are
                // saved further down.
                _nwsDataObject.WaitingProgressPercent = 0.0;
                // Paths are joined with a forward slash, which the .NET file APIs on Windows also
                // accept as a directory separator.
                if (System.IO.File.Exists(dataFolder + "/Publishers.xml"))
                {
                    str4 = str4 + dataFolder + "/Publishers.xml" + Environment.NewLine;
                    // The parser only builds objects and saves nothing. Item1 is its collected
                    // error text, Item2 the persons and Item3 the reports, which refer to their
                    // persons through the IDs the parser generated.
                    var t = ImportPublishersFromTSWinXML(_nwsDataObject, dataFolder + "/Publishers.xml");
                    string strPublisherReports = t.Item1;
                    // import persons
                    publishersList = t.Item2;
                    // import reports
                    list = t.Item3;
                    // Adds two count lines to the log, each indented by three tabs: first the
                    // number of persons read, then the number of reports read.
                    string[] strArray1 = new string[6];
                    int index7 = 0;
                    string str6 = str4;
                    strArray1[index7] = str6;
                    int index8 = 1;
                    string str7 = "\t\t\t";
                    strArray1[index8] = str7;
                    int index9 = 2;
                    string str8 = publishersList.Count().ToString();
                    strArray1[index9] = str8;
                    int index10 = 3;
                    string str9 = " items imported." + Environment.NewLine + "\t\t\t";
                    strArray1[index10] = str9;
                    int index11 = 4;
                    string str10 = list.Count().ToString();
                    strArray1[index11] = str10;
                    int index12 = 5;
                    string newLine1 = Environment.NewLine;
                    strArray1[index12] = newLine1;
                    str4 = string.Concat(strArray1);
                    // This is the share of 100 percent for one publisher; for example, 4
                    // publishers give 25.0. It is added once for each report saved below. With no
                    // publishers the division yields infinity, but in that case the loop never
                    // runs, so the value is never used.
                    double progressStep = 100.0 / publishersList.Count();

                    foreach (var item in publishersList)
                    {
                        // temp keeps the ID the parser generated for this person, which is the
                        // value its reports carry in PersonID. It is captured here, before
                        // matching can change which ID the person ends up with.
                        int temp = item.ID;
                        // Logs one line per publisher, made up of the parser's ID and the display
                        // name.
                        string[] strArray2 = new string[6];

                        int index14 = 0;
                        string str12 = str4;
                        strArray2[index14] = str12;
                        int index15 = 1;
                        string str13 = "\t\t\t";
                        strArray2[index15] = str13;
                        int index16 = 2;
                        string str14 = item.ID.ToString();
                        strArray2[index16] = str14;
                        int index17 = 3;
                        string str15 = " ";
                        strArray2[index17] = str15;
                        int index18 = 4;
                        string displayName = item.DisplayName;
                        strArray2[index18] = displayName;
                        int index19 = 5;
                        string str16 = System.Environment.NewLine;
                        strArray2[index19] = str16;
                        str4 = string.Concat(strArray2);

                        // Finds a stored person only within the current congregation, and only
                        // when both the first and the last name agree after trimming and
                        // upper-casing, so " anna " matches "ANNA". Persons with the same names in
                        // other congregations are not considered, and when several stored persons
                        // share the names, the first one found is used.
                        Person existingPerson = _nwsDataObject.PersonsList.FirstOrDefault(a => a.CongregationID == _nwsDataObject.Congregation.ID && a.FirstName.ToUpper().Trim() == item.FirstName.ToUpper().Trim() && a.LastName.ToUpper().Trim() == item.LastName.ToUpper().Trim());
                        // For a new person this stays the parser's ID. The update branch replaces
                        // it with the stored person's ID so that the reports attach to the record
                        // that already exists.
                        int personID = temp;

                        // Person already exist
                        if (existingPerson != null)
                        {
                            str4 = str4 + "\t\t\tupdate existing person: " + item.DisplayName + System.Environment.NewLine;
                            // Every listed field is copied, so a value the file left unset
                            // replaces the stored one with the parser's default; the middle name,
                            // phones and email, which are not read from the file, keep the stored ones.
                            existingPerson.MiddleName = string.IsNullOrEmpty(item.MiddleName) ? existingPerson.MiddleName : item.MiddleName;
                            existingPerson.Address = item.Address;
                            existingPerson.PhoneMobile = string.IsNullOrEmpty(item.PhoneMobile) ? existingPerson.PhoneMobile : item.PhoneMobile;
                            existingPerson.PhoneHome = string.IsNullOrEmpty(item.PhoneHome) ? existingPerson.PhoneHome : item.PhoneHome;
                            existingPerson.PhoneWork = string.IsNullOrEmpty(item.PhoneWork) ? existingPerson.PhoneWork : item.PhoneWork;
                            existingPerson.Email = string.IsNullOrEmpty(item.Email) ? existingPerson.Email : item.Email;
                            existingPerson.DOB = item.DOB;
                            existingPerson.DateOfBaptism = item.DateOfBaptism;
                            existingPerson.Gender = item.Gender;
                            existingPerson.Privilege = item.Privilege;
                            // In this branch the parsed object itself is not saved; only its
                            // values reach the stored person, and the reports are re-pointed to
                            // the stored person's ID.
                            personID = existingPerson.ID;
                        }
                        else
                        {
                            // person does not exist
                            str4 = str4 + "\t\t\tcreate new person: " + item.DisplayName + System.Environment.NewLine;

                            // The new person keeps the ID the parser gave it, which is also the ID
                            // its reports already carry, so they need no re-pointing.
                            item.CongregationID = _nwsDataObject.Congregation.ID;
                            // A fresh PIN replaces the one the parser assigned when it built this
                            // object.
                            item.AppPIN = Helpers.HelperMethods.GenerateRandomNumber();
                            _nwsDataObject.SavePerson(item, false, false);
                        }

                        // import report
                        foreach (var report in list.Where(a => a.PersonID == temp).ToList())
                        {
                            // For an updated person this moves the report to the stored person's
                            // ID; for a new person it writes back the same value it already had.
                            report.PersonID = personID;
                            // A report that the access rule rejects is not saved, is not logged
                            // and does not advance the progress value.
                            if (AccessRules.CanAccessPublisherReport(_nwsDataObject, report))
                            {
                                str4 = str4 + "\t\t\tadd report for: " + personID.ToString() + " date: " + report.Date.ToString("MM/yyyy") + System.Environment.NewLine;
                                _nwsDataObject.SavePublisherReport(report, false);
                                _nwsDataObject.WaitingProgressPercent += progressStep;
                            }
                        }
                    }
                    // The parser's error text is appended after all the per-person lines, so field
                    // problems show up at the end of this file's section of the log.
                    str4 += strPublisherReports;
                }
                else
                {
                    // A missing Publishers.xml is only logged; the pioneer and uncertain files are
                    // still tried afterwards.
                    str4 = str4 + dataFolder + "/Publishers.xml doesn't exists." + System.Environment.NewLine;
                }

                // Pioneer entries carry no reports and skip the name matching used for publishers;
                // each parsed entry goes straight to SavePerson.
                if (System.IO.File.Exists(dataFolder + "/Pioneers.xml"))
                {
                    str4 = str4 + System.Environment.NewLine + dataFolder + "/Pioneers.xml" + System.Environment.NewLine;
                    string strPublicTalks = string.Empty;
                    // publishersList is reused here, because the publisher list is no longer
                    // needed once its loop has finished.
                    var t = ImportPersonsOnlyFromTSWinXML(_nwsDataObject, dataFolder + "/Pioneers.xml");
                    strPublicTalks = t.Item1;
                    publishersList = t.Item2;
                    // Logs only the number of persons parsed from this file.
                    str4 = str4 + "\t\t\t" + publishersList.Count() + System.Environment.NewLine;
                    foreach (Person item in publishersList)
                    {
                        str4 = str4 + "\t\t\tcreate new person: " + item.DisplayName + System.Environment.NewLine;

                        item.CongregationID = _nwsDataObject.Congregation.ID;
                        _nwsDataObject.SavePerson(item, false, false);

                    }
                    str4 += strPublicTalks;
                }
                else
                {
                    str4 = str4 + System.Environment.NewLine + "/Pioneers.xml doesn't exists." + System.Environment.NewLine;
                }

                // Handled like the pioneers: each parsed entry is saved as a new person under the
                // current congregation ID, without name matching.
                if (System.IO.File.Exists(dataFolder + "/UncertainChildren.xml"))
                {
                    str4 = str4 + System.Environment.NewLine + dataFolder + "/UncertainChildren.xml" + System.Environment.NewLine;
                    string strPublicTalks = string.Empty;
                    var t = ImportPersonsOnlyFromTSWinXML2(_nwsDataObject, dataFolder + "/UncertainChildren.xml");
                    strPublicTalks = t.Item1;
                    publishersList = t.Item2;
                    str4 = str4 + "\t\t\t" + publishersList.Count() + System.Environment.NewLine;
                    foreach (Person item in publishersList)
                    {
                        str4 = str4 + "\t\t\tcreate new person: " + item.DisplayName + System.Environment.NewLine;
                        item.CongregationID = _nwsDataObject.Congregation.ID;
                        _nwsDataObject.SavePerson(item, false, false);
                    }
                    str4 += strPublicTalks;
                }
                else
                {
                    str4 = str4 + System.Environment.NewLine + "UncertainChildren.xml doesn't exists." + System.Environment.NewLine;
                }

                // Reached only when all three sections ran without an exception escaping a parser
                // or a save call.
                return str4;
            }
            catch (Exception ex)
            {
                // Any escaping exception, including a malformed file that XElement.Parse rejects,
                // ends the import at that point. The caller then gets the log so far followed by
                // the full exception text, and no exception is thrown to it.
                return str4 + System.Environment.NewLine + ex.ToString();
            }
        }

        /// <summary>
        /// Import Publishers with Reports including Names, Addresses, Phone Information and the reports during the last few months
        /// </summary>
        static (string, List<Person>, List<PublisherReport>) ImportPublishersFromTSWinXML(CongregationDataViewModel a, string d)
        {
            // Collects the text of every caught exception, each preceded by a label naming the
            // field that failed; the caller appends this text to its own log.
            string strPublisherReports = string.Empty;
            Person person;
            PublisherReport report;
            int num;
            var personsList = new List<Person>();
            var reports = new List<PublisherReport>();
            int currentYear = DateTime.Now.Year;
            // Reads the whole file and drops every character that XmlConvert.IsXmlChar rejects,
            // such as most control characters, so that XElement.Parse does not fail on them.
            // Because each UTF-16 unit is tested on its own, surrogate halves are dropped as well,
            // which removes any character outside the Basic Multilingual Plane.
            string xmlData = System.IO.File.ReadAllText(d);
            char[] filtered = xmlData.Where(tip => XmlConvert.IsXmlChar(tip)).ToArray();
            string validXMLString = new string(filtered);
            XElement xmlDoc = XElement.Parse(validXMLString, LoadOptions.None);

            // PUBLISHERLIST elements are found at any depth, but only their direct PUBLISHER
            // children are read as publishers.
            IEnumerable<XElement> items = (from c
            in xmlDoc.Descendants("PUBLISHERLIST").Elements("PUBLISHER") select c);
            foreach (var item in items)
            {
                // Each publisher gets a newly generated ID straight away. The reports built below
                // refer to it, and ImportFromTSWin later uses it to pair those reports with their
                // person.
                person = new Person()
                {
                    CongregationID = a.Congregation.ID,
                    ID = a.GenerateUniquePersonId(),
                    AppPIN = Helpers.HelperMethods.GenerateRandomNumber()
                };
                // Each field is read in its own try block, so a bad value in one field is logged
                // while the other fields of the same person are still filled in.
                try
                {
                    // Casting a missing element to string yields null, which passes this test, so
                    // null is assigned. Only an element that is present but empty is skipped.
                    if ((string)item.Element("FIRSTNAME") != string.Empty)
                    {
                        person.FirstName = (string)item.Element("FIRSTNAME");
                    }
                    if ((string)item.Element("LASTNAME") != string.Empty)
                    {
                        person.LastName = (string)item.Element("LASTNAME");
                    }
                } //end try
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Publishers first/last names" + System.Environment.NewLine + e.ToString();
                }
                try
                {
                    if ((string)item.Element("ADDRESS") != string.Empty)
                    {
                        person.Address = (string)item.Element("ADDRESS");
                    }
                    // Non-empty city, zip and address info values are each appended after ", ".
                    // For example, ADDRESS "Main St 1", CITY "Springfield" and ZIP "12345" give
                    // "Main St 1, Springfield, 12345".
                    if (!string.IsNullOrEmpty((string)item.Element("CITY")))
                    {
                        person.Address += ", " + (string)item.Element("CITY");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("ZIP")))
                    {
                        person.Address += ", " + (string)item.Element("ZIP");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("ADDRESSINFO")))
                    {
                        person.Address += ", " + (string)item.Element("ADDRESSINFO");
                    }
                } //end try
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Publishers Address" + System.Environment.NewLine + e.ToString();
                }
                try
                {
                    if ((string)item.Element("NICKNAME") != string.Empty)
                    {
                        person.DisplayName = (string)item.Element("NICKNAME");
                    }
                } //end try
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Publishers Nickname" + System.Environment.NewLine + e.ToString();
                }
                try
                {
                    if ((string)item.Element("BIRTHDATE") != string.Empty)
                    {
                        // Only the yyyy-MM-dd format is accepted. Any other text, or a missing
                        // element, makes ParseExact throw; that is logged, and DOB keeps the value
                        // it already had.
                        person.DOB = DateTime.ParseExact((string)item.Element("BIRTHDATE"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                } //end try
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Publishers Birthdate" + System.Environment.NewLine + e.ToString();
                }
                try
                {
                    if ((string)item.Element("BAPTIZEDDATE") != string.Empty)
                    {
                        // Follows the same format rule and the same failure handling as the birth
                        // date.
                        person.DateOfBaptism = DateTime.ParseExact((string)item.Element("BAPTIZEDDATE"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                } //end try
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Publishers Baptiseddate" + System.Environment.NewLine + e.ToString();
                }
                try
                {
                    // Only the exact text "true" gives Male. "True", any other value or a missing
                    // element gives Female.
                    if ((string)item.Element("MALE") == "true")
                    {
                        person.Gender = Gender.Male;
                    }
                    else
                    {
                        person.Gender = Gender.Female;
                    }
                } //end try
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Publishers Male" + System.Environment.NewLine + e.ToString();
                }
                // Set before FUNCTION is read, so any value other than ELDER or MINISTRY SERVANT,
                // including a missing element, leaves the person as PUB.
                person.Privilege = Privilege.PUB;
                try
                {
                    if ((string)item.Element("FUNCTION") == "ELDER")
                    {
                        person.Privilege = Privilege.E;
                    }
                    else if ((string)item.Element("FUNCTION") == "MINISTRY SERVANT")
                    {
                        person.Privilege = Privilege.MS;
                    }
                }
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Publishers Function" + System.Environment.NewLine + e.ToString();
                }
                // The person is added before the reports are read, so a publisher with no month
                // elements is still imported.
                personsList.Add(person);

                //Publisher Report
                for (int i = 1; i <= 12; i++)
                {
                    // Report element names are the English month abbreviations Jan through Dec for
                    // i = 1 to 12. They are fixed to en-US so the lookup does not depend on the
                    // culture of the machine.
                    String shortMonthName = CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat.GetAbbreviatedMonthName(i);
                    // A publisher may have several elements with the same month name; each one
                    // with a usable year becomes its own report.
                    IEnumerable<XElement> reportElements = item.Elements(shortMonthName);

                    foreach (var reportElement in reportElements)
                    {
                        // Zero means no usable year. A missing YEAR1 attribute or a non-numeric
                        // value makes the int cast throw; that is logged, and the element is then
                        // skipped.
                        int year = 0;
                        try
                        {
                            year = (int)reportElement.Attribute("YEAR1");
                        }
                        catch (Exception e)
                        {
                            strPublisherReports = strPublisherReports + shortMonthName + System.Environment.NewLine + e.ToString();
                        }
                        if (year > 0)
                        {
                            report = new PublisherReport()
                            {
                                PersonID = person.ID,
                                Date = new DateTime(year, i, 1)
                            };

                            try
                            {
                                // Any positive TIME marks the month as shared in ministry, but
                                // Hours is set only above 1. For example, TIME 1 sets only
                                // SharedInMinistry, while TIME 5 also sets Hours to 5. Text that
                                // does not parse leaves both unset.
                                if (Int32.TryParse((string)reportElement.Element("TIME"), out num))
                                {
                                    if (num > 0)
                                    {
                                        report.SharedInMinistry = true;
                                    }
                                    if (num > 1)
                                    {
                                        report.Hours = num;
                                    }
                                }
                            } //end try
                            catch (Exception e)
                            {
                                strPublisherReports = strPublisherReports + "Publishers Report Time" + System.Environment.NewLine + e.ToString();
                            }
                            try
                            {
                                // The count is copied only when the text parses as an integer;
                                // otherwise BibleStudies keeps its default.
                                if (Int32.TryParse((string)reportElement.Element("BIBLESTUDIES"), out num))
                                {
                                    report.BibleStudies = num;
                                }
                            } //end try
                            catch (Exception e)
                            {
                                strPublisherReports = strPublisherReports + "Publishers Report BibleStudies" + System.Environment.NewLine + e.ToString();
                            }
                            try
                            {
                                // A missing NOTE element gives null remarks rather than an empty
                                // string.
                                report.Remarks = (string)reportElement.Element("NOTE");
                            } //end try
                            catch (Exception e)
                            {
                                strPublisherReports = strPublisherReports + "Publishers Report Remarks" + System.Environment.NewLine + e.ToString();
                            }
                            try
                            {
                                // Only the exact value PACE sets AP; any other pioneer value, or
                                // none, leaves AP unset.
                                if ((string)reportElement.Element("PIONEER") == "PACE")
                                {
                                    report.AP = true;
                                }
                            } //end try
                            catch (Exception e)
                            {
                                strPublisherReports = strPublisherReports + "Publishers Report PIONEERstatus" + System.Environment.NewLine + e.ToString();
                            }
                            reports.Add(report);
                        }
                    }
                }
            }
            // Returns the error text, the persons and the reports, with the reports linked to the
            // persons by the generated IDs.
            return (strPublisherReports, personsList, reports);
        }

        /// <summary>
        /// Import Pioneers with Names, Addresses, and Phone Information
        /// </summary>
        static (string, List<Person>) ImportPersonsOnlyFromTSWinXML(CongregationDataViewModel a, string d)
        {
            Person person;
            // Reads the same name, address, nickname, date and gender fields as the publisher
            // parser, but takes the PUBLISHER children of RECORD elements and builds no reports.
            string strPublisherReports = string.Empty;
            var personsList = new List<Person>();
            int currentYear = DateTime.Now.Year;
            string xmlData = System.IO.File.ReadAllText(d);
            char[] filtered = xmlData.Where(tip => XmlConvert.IsXmlChar(tip)).ToArray();
            string validXMLString = new string(filtered);
            XElement xmlDoc = XElement.Parse(validXMLString, LoadOptions.None);

            IEnumerable<XElement> items = (from c
            in xmlDoc.Descendants("RECORD").Elements("PUBLISHER") select c);
            foreach (var item in items)
            {
                // Here a single try covers the whole entry. Any failure, such as a birth date not
                // in yyyy-MM-dd form or a missing BIRTHDATE element reaching ParseExact, drops
                // that person completely; only the log records it.
                try
                {
                    // Imported pioneers start as inactive PUB persons who are not CLM students,
                    // each with a new ID and PIN.
                    person = new Person()
                    {
                        CongregationID = a.Congregation.ID,
                        ID = a.GenerateUniquePersonId(),
                        Privilege = Privilege.PUB,
                        Active = false,
                        CLMStudent = false,
                        AppPIN = Helpers.HelperMethods.GenerateRandomNumber()
                    };
                    if ((string)item.Element("FIRSTNAME") != string.Empty)
                    {
                        person.FirstName = (string)item.Element("FIRSTNAME");
                    }
                    if ((string)item.Element("LASTNAME") != string.Empty)
                    {
                        person.LastName = (string)item.Element("LASTNAME");
                    }
                    if ((string)item.Element("ADDRESS") != string.Empty)
                    {
                        person.Address = (string)item.Element("ADDRESS");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("CITY")))
                    {
                        person.Address += ", " + (string)item.Element("CITY");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("ZIP")))
                    {
                        person.Address += ", " + (string)item.Element("ZIP");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("ADDRESSINFO")))
                    {
                        person.Address += ", " + (string)item.Element("ADDRESSINFO");
                    }
                    if ((string)item.Element("NICKNAME") != string.Empty)
                    {
                        person.DisplayName = (string)item.Element("NICKNAME");
                    }
                    if ((string)item.Element("BIRTHDATE") != string.Empty)
                    {
                        person.DOB = DateTime.ParseExact((string)item.Element("BIRTHDATE"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                    if ((string)item.Element("BAPTIZEDDATE") != string.Empty)
                    {
                        person.DateOfBaptism = DateTime.ParseExact((string)item.Element("BAPTIZEDDATE"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                    if ((string)item.Element("MALE") == "true")
                    {
                        person.Gender = Gender.Male;
                    }
                    else
                    {
                        person.Gender = Gender.Female;
                    }
                    personsList.Add(person);
                }
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Pioneers" + System.Environment.NewLine + e.ToString();
                }
            }
            return (strPublisherReports, personsList);
        }

        /// <summary>
        /// Import Uncertain along with Names, Addresses, and Phone Information
        /// </summary>
        static (string, List<Person>) ImportPersonsOnlyFromTSWinXML2(CongregationDataViewModel a, string d)
        {
            Person person;
            // Works like the pioneer parser, but reads the PUBLISHER children of UNCERTAIN
            // elements and does not read nickname or dates. Persons get Privilege.No, and Active
            // is left at whatever Person defaults to.
            string strPublisherReports = string.Empty;
            var personsList = new List<Person>();
            string xmlData = System.IO.File.ReadAllText(d);
            char[] filtered = xmlData.Where(tip => XmlConvert.IsXmlChar(tip)).ToArray();
            string validXMLString = new string(filtered);
            XElement xmlDoc = XElement.Parse(validXMLString, LoadOptions.None);

            IEnumerable<XElement> items = (from c
            in xmlDoc.Descendants("UNCERTAIN").Elements("PUBLISHER") select c);
            foreach (var item in items)
            {
                // A single try per entry means any failure drops the whole entry and only adds its
                // exception text to the log.
                try
                {
                    person = new Person()
                    {
                        CongregationID = a.Congregation.ID,
                        ID = a.GenerateUniquePersonId(),
                        Privilege = Privilege.No,
                        CLMStudent = false,
                        AppPIN = Helpers.HelperMethods.GenerateRandomNumber()
                    };
                    if ((string)item.Element("FIRSTNAME") != string.Empty)
                    {
                        person.FirstName = (string)item.Element("FIRSTNAME");
                    }
                    if ((string)item.Element("LASTNAME") != string.Empty)
                    {
                        person.LastName = (string)item.Element("LASTNAME");
                    }
                    if ((string)item.Element("ADDRESS") != string.Empty)
                    {
                        person.Address = (string)item.Element("ADDRESS");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("CITY")))
                    {
                        person.Address += ", " + (string)item.Element("CITY");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("ZIP")))
                    {
                        person.Address += ", " + (string)item.Element("ZIP");
                    }
                    if (!string.IsNullOrEmpty((string)item.Element("ADDRESSINFO")))
                    {
                        person.Address += ", " + (string)item.Element("ADDRESSINFO");
                    }
                    // Uses the same gender rule as the other parsers: only the exact text "true"
                    // gives Male.
                    if ((string)item.Element("MALE") == "true")
                    {
                        person.Gender = Gender.Male;
                    }
                    else
                    {
                        person.Gender = Gender.Female;
                    }
                    personsList.Add(person);
                }
                catch (Exception e)
                {
                    strPublisherReports = strPublisherReports + "Pioneers" + System.Environment.NewLine + e.ToString();
                }
            }
            return (strPublisherReports, personsList);
        }

        /// <summary>
        /// Import Public Talks and their dates from TA1KS.csv.
        /// </summary>
        /// <param name="_nwsDataObject"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static (string, List<WeekendMeetingRecord>) ImportPublicTalksFromTa1ks(CongregationDataViewModel _nwsDataObject, string fileName)
        {
            // str is the log. It collects the raw text of dates that could not be parsed and, at
            // the end, any exception message.
            string str = string.Empty;
            string str1;
            DateTime dateTime;

            List<WeekendMeetingRecord> pts = new List<WeekendMeetingRecord>();
            try
            {
                // Each record is dynamic. Every column is read only after HasProperty confirms it
                // exists, so a file without a column yields an empty string or zero for that value
                // instead of failing.
                List<dynamic> records = Helpers.HelperMethods.GetCSVRecords(fileName, false, true);
                foreach (dynamic record in records)
                {
                    // Reset for each row so that a date from the previous row cannot carry over
                    // into a row whose date column is missing or unreadable.
                    dateTime = new DateTime();
                    str1 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "date"))
                    {
                        str1 = record.date;
                        // First tries a date with a 12-hour time and an AM/PM marker, then a bare
                        // month/day/year, both in the congregation's culture. A failed
                        // TryParseExact leaves the default DateTime, which is the value the
                        // following checks test for.
                        DateTime.TryParseExact(str1, "M/d/yyyy, hh:mm:ss tt", _nwsDataObject.CongregationLanguageCultureInfo, System.Globalization.DateTimeStyles.None, out dateTime);
                        if (dateTime == default(DateTime))
                        {
                            DateTime.TryParseExact(str1, "M/d/yyyy", _nwsDataObject.CongregationLanguageCultureInfo, System.Globalization.DateTimeStyles.None, out dateTime);
                        }
                    }
                    if (dateTime != default(DateTime))
                    {
                        // A parsed date is moved back five days and passed to GetNextWeekday with
                        // Saturday, and the result becomes the record's date.
                        dateTime = Helpers.HelperMethods.GetNextWeekday(dateTime.AddDays(-5), DayOfWeek.Saturday);
                    }
                    else
                    {
                        // An unparsed date is logged by its raw text, but the row is still
                        // imported, with a default date.
                        str = str + str1 + Environment.NewLine;
                    }

                    string str2 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "congregation"))
                    {
                        str2 = record.congregation;
                    }

                    string str3 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "first_name"))
                    {
                        str3 = record.first_name;
                    }

                    string str5 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "last_name"))
                    {
                        str5 = record.last_name;
                    }

                    int num1 = 0;
                    if (Helpers.HelperMethods.HasProperty(record, "topic_number"))
                    {
                        // A topic number that does not parse leaves zero.
                        int.TryParse(record.topic_number, out num1);
                    }

                    string str7 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "topic_title"))
                    {
                        str7 = record.topic_title;
                    }

                    string str9 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "theme"))
                    {
                        str9 = record.theme;
                    }

                    string str11 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "theme_date"))
                    {
                        str11 = record.theme_date;
                    }

                    int num4 = 0;
                    if (Helpers.HelperMethods.HasProperty(record, "song"))
                    {
                        // A song value that does not parse leaves zero.
                        int.TryParse(record.song, out num4);
                    }

                    string str12 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "reader"))
                    {
                        str12 = record.reader;
                    }

                    string str16 = string.Empty;
                    if (Helpers.HelperMethods.HasProperty(record, "language"))
                    {
                        str16 = record.language;
                    }

                    // Every row yields a record, whatever its columns held. The values read above
                    // are passed to the setters in this order, and the page count is always set to
                    // zero.
                    WeekendMeetingRecord pt = new WeekendMeetingRecord();
                    pt.Date = dateTime;
                    pt.Congregation = str2;
                    pt.SetSpeakerName(str3);
                    pt.SetLocation(str5);
                    pt.SetReaderName(string.Empty);
                    pt.SetSequenceNumber(num1);
                    pt.SetHostName(str7);
                    pt.SetAttendantName(str9);
                    pt.SetSongLeader(str11);
                    pt.SetDurationMinutes(num4);
                    pt.SetContactPhone(str12);
                    pt.SetContactEmail(str16);
                    pt.SetPageCount(0);
                    pts.Add(pt);
                }
            }
            catch (IOException)
            {
                // An IOException ends the import, and a message asks the user to close the file
                // and try again. Records built before the exception are still returned together
                // with the message.
                str = str + Environment.NewLine + "IO exception. Make sure the TA1ks.csv or Substitutes.csv file is not open currently." + Environment.NewLine + "Try hitting the replace with data from TA1ks.csv again.";
            }
            catch (Exception e)
            {
                // Any other exception also ends the loop; the full exception text is appended to
                // the log after a short failure line.
                str = str + "Failed during speaker data import." + Environment.NewLine + e.ToString();
            }
            // Nothing is saved here; the caller receives both the log and the records and decides
            // what to store.
            return (str, pts);
        }

    }
}
