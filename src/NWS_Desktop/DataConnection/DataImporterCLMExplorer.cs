/*
 * Imports people and midweek meeting assignments from files exported by CLM Explorer into the
 * in-memory congregation data. The public entry point chooses the steps from the import mode and
 * returns a text log. Persons are read from persons.csv into new Person objects, then merged into
 * the existing list or added. Schedule rows are matched to people already in that list.
 * EnsureCongregationSchedule then creates or fills the week's schedule from bundled midweek
 * meeting data, and each row's assignment text is turned into a part type before the assignment is
 * stored.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public static class DataImporterCLMExplorer
    {
        /// <summary>
        /// Returns the whole log as one string, starting with the current time in the general "G"
        /// format. In All mode persons are imported first, so the schedule step runs after the
        /// persons step has finished. Problems while reading a file are reported in the log text
        /// instead of being thrown from the readers.
        /// </summary>
        public static string ImportFromCLMExplorer(CongregationDataViewModel _brilevioDataObject, string folderName, Enums.DataImportMode importType, string selectedDateFormat)
        {
            string output = DateTime.Now.ToString("G");
            if (importType == Enums.DataImportMode.All)
                output += "Trying to import from CLM Explorer a fresh installation from another device.";
            else if (importType == Enums.DataImportMode.Persons)
                output += "Trying to import persons from CLM Explorer...";
            else if (importType == Enums.DataImportMode.Schedule)
                output += "Trying to import meeting schedule from CLM Explorer...";

            output += ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION + Environment.NewLine;

            // Both Persons and All run this block. Schedule-only imports leave people untouched.
            if (importType == Enums.DataImportMode.Persons || importType == Enums.DataImportMode.All)
            {
                if (File.Exists(folderName + @"\persons.csv"))
                {
                    output += "CLM Explorer export data detected." + Environment.NewLine;
                    (string verboseOutputPersons, List<Person> personsToImport) = ReadCLMExplorerPersonsFile(_brilevioDataObject, folderName + @"\persons.csv");
                    output += verboseOutputPersons;
                    output += "Persons amount to import: " + personsToImport.Count + Environment.NewLine;
                    foreach (Person person in personsToImport)
                    {
                        // The limit checks run before the lookup below, so once the count is
                        // reached, updates to people who already exist are skipped as well as new
                        // additions. The first check applies only to the Individual and
                        // CongregationSilver statuses. The second applies to every status.
                        if (_brilevioDataObject.RegistrationProcessor.ProgramStatus == Enums.ProgramStatusTypes.Individual || _brilevioDataObject.RegistrationProcessor.ProgramStatus == Enums.ProgramStatusTypes.CongregationSilver)
                            if (_brilevioDataObject.PersonsCount >= ProgramConstants.MAX_PERSONS_INDIVIDUAL_CONGREGATION_SILVER)
                            {
                                output += "Skipping person " + person.DisplayName + " - " + _brilevioDataObject.ProgramUI.FeatureExceeded250Persons + Environment.NewLine;
                                continue;
                            }

                        if (_brilevioDataObject.PersonsCount >= ProgramConstants.MAX_PERSONS_CONGREGATION_GOLD)
                        {
                            output += "Skipping person " + person.DisplayName + " - " + _brilevioDataObject.ProgramUI.FeatureExceeded350Persons + Environment.NewLine;
                            continue;
                        }

                        output += "Person " + person.DisplayName + Environment.NewLine;
                        // FirstOrDefault takes the first person in list order who matches either
                        // way. The import number counts only when it is non-zero. Otherwise names
                        // are compared trimmed and upper-cased, so " anna " and "BERG" match
                        // "Anna" and "Berg".
                        Person personFoundInDB = _brilevioDataObject.PersonsList.FirstOrDefault(x => (person.ImportID != 0 && x.ImportID == person.ImportID) || (x.FirstName.Trim().ToUpper() == person.FirstName.Trim().ToUpper() && x.LastName.Trim().ToUpper() == person.LastName.Trim().ToUpper()));
                        if (personFoundInDB != null)
                        {
                            output += " -> Person already exists and will be updated - ID " + personFoundInDB.ID + Environment.NewLine;
                            personFoundInDB.Gender = person.Gender;
                            personFoundInDB.Active = person.Active;
                            personFoundInDB.Privilege = person.Privilege;
                            personFoundInDB.Email = person.Email;
                            personFoundInDB.PhoneMobile = person.PhoneMobile;
                            // Existing people are marked as CLM students whatever the file says.
                            // The flags below overwrite the stored values, including false for
                            // assignments absent from the file.
                            personFoundInDB.CLMStudent = true;
                            personFoundInDB.UseForChairman = person.UseForChairman;
                            personFoundInDB.UseForTreasuresTalk = person.UseForTreasuresTalk;
                            personFoundInDB.UseForTreasuresGems = person.UseForTreasuresGems;
                            personFoundInDB.UseForTreasuresBR = person.UseForTreasuresBR;
                            // The three apply flags all take the value of UseForApplyBS, which the
                            // reader always sets together with the other two.
                            personFoundInDB.UseForApplyBS = personFoundInDB.UseForApplyRV = personFoundInDB.UseForApplyIC = person.UseForApplyBS;
                            personFoundInDB.UseForApplyStudentTalk = person.UseForApplyStudentTalk;
                            personFoundInDB.UseForLivingParts = person.UseForLivingParts;
                            personFoundInDB.UseForCBS = person.UseForCBS;
                            personFoundInDB.UseForCBSReader = person.UseForCBSReader;
                            personFoundInDB.UseForApplyAssistant = person.UseForApplyAssistant;
                            personFoundInDB.UseForPrayers = person.UseForPrayers;
                        }
                        else
                        {
                            output += " -> Person is missing in BRILEVIO Desktop and will be added - Import ID " + person.ID + Environment.NewLine;
                            // A new person takes the current congregation's ID and a random app
                            // PIN before saving. Its ID was already generated by the reader, not
                            // taken from the file.
                            person.CongregationID = _brilevioDataObject.Congregation.ID;
                            person.AppPIN = HelperMethods.GenerateRandomNumber();
                            _brilevioDataObject.SavePerson(person, false, false);
                        }
                    }
                }
                else
                {
                    output += "No persons.csv file found. Skipping import of persons..." + Environment.NewLine + Environment.NewLine;
                }
            }

            if (importType == Enums.DataImportMode.Schedule || importType == Enums.DataImportMode.All)
            {
                // The xlsx export wins when both files exist, so the csv is then ignored. Both
                // paths go to the same reader with the user's selected date format.
                if (File.Exists(folderName + @"\CLMAssignmentsDataSheet.xlsx"))
                {
                    output += Environment.NewLine + Environment.NewLine + "CLMAssignmentsDataSheet.xlsx entries found:" + Environment.NewLine;
                    string verboseOutputSchedule = StoreScheduleInLanbeRex(_brilevioDataObject, folderName + @"\CLMAssignmentsDataSheet.xlsx", selectedDateFormat);
                    output += verboseOutputSchedule;
                }
                else if (File.Exists(folderName + @"\CLMScheduleDataSheet.csv"))
                {
                    output += Environment.NewLine + Environment.NewLine + "CLMScheduleDataSheet.csv entries found:" + Environment.NewLine;
                    string verboseOutputSchedule = StoreScheduleInLanbeRex(_brilevioDataObject, folderName + @"\CLMScheduleDataSheet.csv", selectedDateFormat);
                    output += verboseOutputSchedule;
                }
                else
                {
                    output += Environment.NewLine + Environment.NewLine + "CLMScheduleDataSheet.csv and CLMAssignmentsDataSheet cannot be found. Import meting schedule skipped." + Environment.NewLine + Environment.NewLine;
                }
            }

            return output;
        }

        /// <summary>
        /// Builds one Person for each CSV row that has a first or last name. Each gets a freshly
        /// generated ID and keeps the file's ID column as ImportID. Returns the log text with the
        /// list. If reading fails partway, the list still holds the people built before the error,
        /// and the log explains the failure.
        /// </summary>
        private static (string, List<Person>) ReadCLMExplorerPersonsFile(CongregationDataViewModel a, string d)
        {
            Person person;
            string output = string.Empty;
            List<Person> result = new List<Person>();

            try
            {
                List<dynamic> recordList = HelperMethods.GetCSVRecords(d, false, false);

                string firstName;
                string lastName;
                int importID;

                foreach (dynamic captRow in recordList)
                {
                    firstName = string.Empty;
                    lastName = string.Empty;
                    importID = 0;

                    // int.TryParse leaves importID at 0 when the text is not a number, and a
                    // missing ID column also leaves 0. Either way the merge falls back to matching
                    // by name.
                    if (HelperMethods.HasProperty(captRow, "ID"))
                        int.TryParse(captRow.ID, out importID);

                    if (HelperMethods.HasProperty(captRow, "FirstName"))
                        firstName = captRow.FirstName;

                    if (HelperMethods.HasProperty(captRow, "LastName"))
                        lastName = captRow.LastName;

                    // Rows where both names are blank or whitespace are dropped without a log
                    // entry.
                    if (!string.IsNullOrWhiteSpace(firstName) || !string.IsNullOrWhiteSpace(lastName))
                    {
                        person = new Person()
                        {
                            ID = a.GenerateUniquePersonId(),
                            FirstName = firstName,
                            LastName = lastName,
                            CLMStudent = true,
                            ImportID = importID
                        };

                        // All text tests in this method are case-sensitive substring checks. Any
                        // M_F value containing "M" gives Male, and anything else, including a
                        // missing column, gives Female.
                        if (HelperMethods.HasProperty(captRow, "M_F") && captRow.M_F.Contains("M"))
                            person.Gender = Enums.Gender.Male;
                        else
                            person.Gender = Enums.Gender.Female;

                        // A person counts as active only when the Student column contains an "X".
                        // A missing column makes them inactive.
                        if (HelperMethods.HasProperty(captRow, "Student") && captRow.Student.Contains("X"))
                            person.Active = true;
                        else
                            person.Active = false;

                        // "Elder" is tested before "Ministerial Servant". Anything else, or no
                        // Privilege column, gives PUB.
                        if (HelperMethods.HasProperty(captRow, "Privilege") && captRow.Privilege.Contains("Elder"))
                            person.Privilege = Enums.Privilege.E;
                        else
                        if (HelperMethods.HasProperty(captRow, "Privilege") && captRow.Privilege.Contains("Ministerial Servant"))
                            person.Privilege = Enums.Privilege.MS;
                        else
                            person.Privilege = Enums.Privilege.PUB;

                        // Flags are only ever set to true here, so a missing Assignments column
                        // leaves all of them at their defaults. Because matching is by substring,
                        // a value containing "CBS Reader" also sets UseForCBS, and "App Apply 1"
                        // also sets the three apply flags through "Apply".
                        if (HelperMethods.HasProperty(captRow, "Assignments"))
                        {
                            if (captRow.Assignments.Contains("AsChairman"))
                                person.UseForChairman = true;

                            if (captRow.Assignments.Contains("TreasuresTalk"))
                                person.UseForTreasuresTalk = true;

                            if (captRow.Assignments.Contains("Spiritual Gems"))
                                person.UseForTreasuresGems = true;

                            if (captRow.Assignments.Contains("BibleReading"))
                                person.UseForTreasuresBR = true;

                            if (captRow.Assignments.Contains("Apply"))
                                person.UseForApplyBS = person.UseForApplyRV = person.UseForApplyIC = true;

                            if (captRow.Assignments.Contains("App Apply 1"))
                                person.UseForApplyStudentTalk = true;

                            if (captRow.Assignments.Contains("LivingParts"))
                                person.UseForLivingParts = true;

                            if (captRow.Assignments.Contains("CBS"))
                                person.UseForCBS = true;

                            if (captRow.Assignments.Contains("CBS Reader"))
                                person.UseForCBSReader = true;

                            if (captRow.Assignments.Contains("AC"))
                                person.UseForApplyAssistant = true;

                            if (captRow.Assignments.Contains("InitCong"))
                                person.UseForPrayers = true;
                        }

                        // Email and mobile phone are copied only when their columns exist;
                        // otherwise the new Person keeps its defaults.
                        if (HelperMethods.HasProperty(captRow, "Email"))
                            person.Email = captRow.Email;

                        if (HelperMethods.HasProperty(captRow, "PhoneMobile"))
                            person.PhoneMobile = captRow.PhoneMobile;

                        result.Add(person);
                    }
                }
            }
            catch (IOException)
            {
                // I/O errors get a hint to close the file, while any other exception adds its full
                // text to the log.
                output += Environment.NewLine + "An I/O error occured with the persons file." + Environment.NewLine + "Please check whether it is open and close it if yes.";
            }
            catch (Exception ex)
            {
                output += Environment.NewLine + "An error occured trying to read the persons file." + Environment.NewLine + ex.ToString();
            }

            return (output, result);
        }

        /// <summary>
        /// Reads each schedule row, finds the person by import number or name, and parses the date
        /// with the format in e. It makes sure a schedule exists for that week, then stores one
        /// assignment for the row. Rows that cannot be used are logged and skipped, and the loop
        /// moves on to the next row.
        /// </summary>
        private static string StoreScheduleInLanbeRex(CongregationDataViewModel a, string d, string e)
        {
            string output = string.Empty;
            // The midweek meeting data for the congregation's language is loaded once, before the
            // loop, and shared by every row's schedule check.
            List<MidweekMeetingData> midweekMeetingData = DataFileLoader.LoadMidweekMeetingData(a.Congregation.LanguageCode);

            try
            {
                List<dynamic> recordList = HelperMethods.GetCSVRecords(d, false, false);
                int rowcounter = 1;

                foreach (dynamic captRow in recordList)
                {
                    // rowcounter only labels rows in the log and goes up at the end of a fully
                    // processed row.
                    output += "*********** Row SheetV1 " + rowcounter + Environment.NewLine;

                    int importID = 0;
                    string fullName = string.Empty;
                    DateTime meetingDate = default(DateTime);

                    if (HelperMethods.HasProperty(captRow, "ID"))
                        int.TryParse(captRow.ID, out importID);

                    if (HelperMethods.HasProperty(captRow, "recipient"))
                        fullName = captRow.recipient;

                    // A row matches a person whose import number equals the row's ID, or whose
                    // first and last name, trimmed, upper-cased and joined by a dot, equal the
                    // recipient text, also trimmed and upper-cased. For example, first name "Anna"
                    // and last name "Berg" match a recipient of "anna.berg". A row with no ID
                    // column keeps the number 0 and is matched by name only.
                    Person person = a.PersonsList.FirstOrDefault(x => (importID != 0 && x.ImportID == importID) || x.FirstName.Trim().ToUpper() + "." + x.LastName.Trim().ToUpper() == fullName.Trim().ToUpper());

                    if (person == null)
                    {
                        output += "Skipping this row as person could not be found in the database. Import ID: " + importID + ", Name: " + fullName + Environment.NewLine;
                        continue;
                    }

                    // GetDateFromString returns a tuple, and a default date in Item1 means the
                    // text could not be parsed. A row with no date column keeps default(DateTime),
                    // and that year-1 date then falls outside the range check in
                    // EnsureCongregationSchedule and is skipped there.
                    if (HelperMethods.HasProperty(captRow, "date"))
                    {
                        string dateString = captRow.date;
                        meetingDate = HelperMethods.GetDateFromString(dateString, e).Item1;
                        if (meetingDate == default(DateTime))
                        {
                            output += "Skipping this row... Date cannot be converted to a date: " + dateString + Environment.NewLine;
                            continue;
                        }
                    }

                    // The log text from the check is added either way. The row is skipped only
                    // when no schedule could be ensured for the date.
                    if (EnsureCongregationSchedule(a, meetingDate, -2, a.Congregation.LanguageCode, midweekMeetingData, e, out CLMSchedule schedule, out string baseOutput))
                    {
                        output += baseOutput;
                    }
                    else
                    {
                        output += baseOutput;
                        continue;
                    }

                    if (HelperMethods.HasProperty(captRow, "assignment"))
                    {
                        dynamic assignment = captRow.assignment;
                        // The part type depends on the schedule's apply slots, so the schedule
                        // must be filled from meeting data before this call.
                        Enums.PartTypes assignmentPart = AssignmentToPartType(assignment, schedule);
                        if (assignmentPart != Enums.PartTypes.Unknown)
                        {
                            // Each stored assignment gets a new unique ID. It is linked to the
                            // matched person and the parsed date, not to the schedule object.
                            CLMAssignment clmAssignment = new CLMAssignment()
                            {
                                ID = a.GenerateUniqueId(),
                                Date = meetingDate,
                                PersonID = person.ID,
                                PartType = assignmentPart
                            };
                            a.UpsertAssignment(clmAssignment, false);
                            output += " --> Storing new entry for " + meetingDate.ToString(e) + ": " + assignment + " / " + person.DisplayName + Environment.NewLine;
                        }
                        else
                        {
                            output += "Skipping assignment " + assignment + " as its part is unknown." + Environment.NewLine;
                        }
                    }

                    rowcounter++;
                }
            }
            catch (IOException)
            {
                output += Environment.NewLine + "An I/O error occured with the schedule file." + Environment.NewLine + "Please check whether it is open and close it if yes.";
            }
            catch (Exception ex)
            {
                output += Environment.NewLine + "An error occured trying to read the schedule file." + Environment.NewLine + ex.ToString();
            }

            return output;
        }

        /// <summary>
        /// Returns true with the week's schedule when the date is in range and a schedule with
        /// meeting data exists or can be built. On false the log says why. schedule may still hold
        /// an existing schedule that has no meeting data.
        /// </summary>
        internal static bool EnsureCongregationSchedule(CongregationDataViewModel brilevioDataObject, DateTime meetingDate, int langGroupID, string langCode, List<MidweekMeetingData> midweekMeetingData, string dateFormat, out CLMSchedule schedule, out string output)
        {
            schedule = null;
            output = string.Empty;

            // The window starts on the 1st of the month eight months before the current month and
            // ends before the 1st of the month six months ahead. Today's day within the month does
            // not matter.
            var min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-8);
            var max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(6);

            // For example, in any day of month M, dates from day 1 of M−8 through the last day of
            // M+5 pass, and day 1 of M+6 is rejected.
            if (meetingDate.Date < min.Date || meetingDate.Date >= max.Date)
            {
                output += "Skipping import for CLM schedule of " + meetingDate.ToString(dateFormat) + " as it is out of range." + Environment.NewLine;
                return false;
            }

            // A schedule matches on the calendar date and the language group together. If it
            // already has meeting data it is returned unchanged, with no log text and no deletion
            // of assignments.
            schedule = brilevioDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == meetingDate.Date && x.LanguageGroupID == langGroupID);
            if (schedule != null && schedule.HasMeetingData)
                return true;

            // Meeting data must exist for exactly this date. A schedule that exists without
            // meeting data is left as it was when none is found.
            MidweekMeetingData d = midweekMeetingData.FirstOrDefault(x => x.Date.Date == meetingDate.Date);

            if (d == null)
            {
                output += "Skipping CLM schedule for " + meetingDate.ToString(dateFormat) + " as no midweek meeting data found." + Environment.NewLine;
                return false;
            }

            // A new schedule stores the date without its time and takes its schools count from the
            // congregation's usual schools. It is filled from the meeting data and then upserted.
            // An existing one is filled in place without an upsert call here.
            if (schedule == null)
            {
                schedule = new CLMSchedule()
                {
                    Date = meetingDate.Date,
                    LanguageGroupID = langGroupID,
                    LanguageCode = langCode,
                    SchoolsThisWeek = brilevioDataObject.CongregationSchedule.UsualSchools,
                    Timestamp = HelperMethods.GetTimestampUtcNow
                };
                MapMidweekMeetingsDataToSchedule(schedule, d);
                brilevioDataObject.UpsertSchedule(schedule, false);
                output += "New CLM schedule for " + meetingDate.ToString(dateFormat) + " will be created from midweek meeting data." + Environment.NewLine;
            }
            else
            {
                // Mapping sets HasMeetingData on this listed schedule, so later rows for the same
                // date return early above. The assignments those earlier rows stored are then not
                // deleted by the loop below.
                MapMidweekMeetingsDataToSchedule(schedule, d);
                output += "CLM schedule for " + meetingDate.ToString(dateFormat) + " will be updated from midweek meeting data." + Environment.NewLine;
            }

            // Deleting CLM assignments linked to schedule
            foreach (var ca in MidweekScheduleViewModel.GetUnassignedAssignments(brilevioDataObject, schedule, Enums.PartTypes.Unknown))
            {
                brilevioDataObject.DeleteAssignment(ca.ID);
            }

            return true;
        }

        /// <summary>
        /// Copies one week's meeting data onto the schedule and marks it as having meeting data.
        /// Songs, titles, descriptions and apply lengths come from the data. Some lengths and the
        /// third living part are fixed values set here.
        /// </summary>
        private static void MapMidweekMeetingsDataToSchedule(CLMSchedule schedule, MidweekMeetingData data)
        {
            schedule.HasMeetingData = true;
            schedule.Song1 = data.Song1;
            schedule.Song2 = data.Song2;
            schedule.Song3 = data.Song3;
            schedule.TreasuresTalkTheme = data.TreasuresTalkTheme;
            // The Treasures talk and Spiritual Gems lengths are fixed at 10 and the CBS length at
            // 30, whatever the data holds.
            schedule.TreasuresTalkLength = 10;
            schedule.SpiritualGemsDescription = data.SpiritualGemsDescription;
            schedule.SpiritualGemsLength = 10;
            schedule.BibleReadingDescription = data.BibleReadingDescription;
            schedule.Apply1Type = (int)data.Apply1Type;
            schedule.Apply1Title = data.Apply1Title;
            schedule.Apply1Description = data.Apply1Description;
            schedule.Apply1Length = data.Apply1Length;
            schedule.Apply2Type = (int)data.Apply2Type;
            schedule.Apply2Title = data.Apply2Title;
            schedule.Apply2Description = data.Apply2Description;
            schedule.Apply2Length = data.Apply2Length;
            schedule.Apply3Type = (int)data.Apply3Type;
            schedule.Apply3Title = data.Apply3Title;
            schedule.Apply3Description = data.Apply3Description;
            schedule.Apply3Length = data.Apply3Length;
            schedule.Apply4Type = (int)data.Apply4Type;
            schedule.Apply4Title = data.Apply4Title;
            schedule.Apply4Description = data.Apply4Description;
            schedule.Apply4Length = data.Apply4Length;
            schedule.Living1Theme = data.Living1Theme;
            schedule.Living1Description = data.Living1Description;
            schedule.Living1Length = data.Living1Length;
            // A living part counts as present if it has a non-blank theme or description or a
            // length above zero. A present part becomes LocalNeeds or Demonstration according to
            // the flag, and an empty one becomes Remove.
            bool living1Valid = !string.IsNullOrWhiteSpace(data.Living1Theme) || !string.IsNullOrWhiteSpace(data.Living1Description) || data.Living1Length > 0;
            schedule.Living1Type = living1Valid ? (data.Living1LocalNeeds ? (int)Enums.CLMLivingType.LocalNeeds : (int)Enums.CLMLivingType.Demonstration) : (int)Enums.CLMLivingType.Remove;
            schedule.Living2Theme = data.Living2Theme;
            schedule.Living2Description = data.Living2Description;
            schedule.Living2Length = data.Living2Length;
            bool living2Valid = !string.IsNullOrWhiteSpace(data.Living2Theme) || !string.IsNullOrWhiteSpace(data.Living2Description) || data.Living2Length > 0;
            schedule.Living2Type = living2Valid ? (data.Living2LocalNeeds ? (int)Enums.CLMLivingType.LocalNeeds : (int)Enums.CLMLivingType.Demonstration) : (int)Enums.CLMLivingType.Remove;
            // The third living part is always set to Remove because the data has no third part.
            schedule.Living3Type = (int)Enums.CLMLivingType.Remove;
            schedule.CBSPartNumber = data.CBSPartNumber;
            schedule.CBSDescription = data.CBSDescription;
            schedule.CBSLength = 30;
        }

        /// <summary>
        /// Maps an assignment label to a part type. The first check that matches wins. A label
        /// containing both "Opening Prayer" and "Chairman" gives OpeningPrayer. A null label makes
        /// Contains throw, and the caller's catch then ends the import of the remaining rows.
        /// </summary>
        private static Enums.PartTypes AssignmentToPartType(string importedAssignment, CLMSchedule schedule)
        {
            if (importedAssignment.Contains("Opening Prayer")) return Enums.PartTypes.OpeningPrayer;
            if (importedAssignment.Contains("Chairman")) return Enums.PartTypes.Chairman;
            if (importedAssignment.Contains("Treasures Talk")) return Enums.PartTypes.TreasuresTalk;
            if (importedAssignment.Contains("Spiritual Gems")) return Enums.PartTypes.SpiritualGems;
            if (importedAssignment.Contains("Living Part 1")) return Enums.PartTypes.Living1;
            if (importedAssignment.Contains("Auxiliary Classroom Counselor")) return Enums.PartTypes.AuxiliaryClassroomCounselor;
            if (importedAssignment.Contains("CBS Conductor")) return Enums.PartTypes.CBS;
            if (importedAssignment.Contains("CBS Reader")) return Enums.PartTypes.CBSReader;
            if (importedAssignment.Contains("Bible Reading")) return Enums.PartTypes.BibleReading;
            // The "App Apply N" labels must match exactly. Each one picks the first of the four
            // apply slots whose type fits. For example, "App Apply 2" with slot 1 InitialCall and
            // slot 3 ReturnVisit gives Apply3. If no slot has that type, the checks continue and
            // end in Unknown.
            if (importedAssignment == "App Apply 1")
            {
                if (schedule.Apply1Type == (int)Enums.CLMApplyType.InitialCall) return Enums.PartTypes.Apply1;
                if (schedule.Apply2Type == (int)Enums.CLMApplyType.InitialCall) return Enums.PartTypes.Apply2;
                if (schedule.Apply3Type == (int)Enums.CLMApplyType.InitialCall) return Enums.PartTypes.Apply3;
                if (schedule.Apply4Type == (int)Enums.CLMApplyType.InitialCall) return Enums.PartTypes.Apply4;
            }
            if (importedAssignment == "App Apply 2")
            {
                if (schedule.Apply1Type == (int)Enums.CLMApplyType.ReturnVisit) return Enums.PartTypes.Apply1;
                if (schedule.Apply2Type == (int)Enums.CLMApplyType.ReturnVisit) return Enums.PartTypes.Apply2;
                if (schedule.Apply3Type == (int)Enums.CLMApplyType.ReturnVisit) return Enums.PartTypes.Apply3;
                if (schedule.Apply4Type == (int)Enums.CLMApplyType.ReturnVisit) return Enums.PartTypes.Apply4;
            }
            if (importedAssignment == "App Apply 3")
            {
                if (schedule.Apply1Type == (int)Enums.CLMApplyType.BibleStudy) return Enums.PartTypes.Apply1;
                if (schedule.Apply2Type == (int)Enums.CLMApplyType.BibleStudy) return Enums.PartTypes.Apply2;
                if (schedule.Apply3Type == (int)Enums.CLMApplyType.BibleStudy) return Enums.PartTypes.Apply3;
                if (schedule.Apply4Type == (int)Enums.CLMApplyType.BibleStudy) return Enums.PartTypes.Apply4;
            }
            if (importedAssignment == "App Apply 4")
            {
                if (schedule.Apply1Type == (int)Enums.CLMApplyType.StudentTalk) return Enums.PartTypes.Apply1;
                if (schedule.Apply2Type == (int)Enums.CLMApplyType.StudentTalk) return Enums.PartTypes.Apply2;
                if (schedule.Apply3Type == (int)Enums.CLMApplyType.StudentTalk) return Enums.PartTypes.Apply3;
                if (schedule.Apply4Type == (int)Enums.CLMApplyType.StudentTalk) return Enums.PartTypes.Apply4;
            }
            if (importedAssignment == "App Apply 5")
            {
                if (schedule.Apply1Type == (int)Enums.CLMApplyType.BibleTalk) return Enums.PartTypes.Apply1;
                if (schedule.Apply2Type == (int)Enums.CLMApplyType.BibleTalk) return Enums.PartTypes.Apply2;
                if (schedule.Apply3Type == (int)Enums.CLMApplyType.BibleTalk) return Enums.PartTypes.Apply3;
                if (schedule.Apply4Type == (int)Enums.CLMApplyType.BibleTalk) return Enums.PartTypes.Apply4;
            }
            if (importedAssignment == "App Apply 6")
            {
                if (schedule.Apply1Type == (int)Enums.CLMApplyType.SchoolTalk) return Enums.PartTypes.Apply1;
                if (schedule.Apply2Type == (int)Enums.CLMApplyType.SchoolTalk) return Enums.PartTypes.Apply2;
                if (schedule.Apply3Type == (int)Enums.CLMApplyType.SchoolTalk) return Enums.PartTypes.Apply3;
                if (schedule.Apply4Type == (int)Enums.CLMApplyType.SchoolTalk) return Enums.PartTypes.Apply4;
            }
            // This label is not caught by the earlier substring checks or the exact "App Apply 2"
            // test, so it maps to the assistant part whatever the slot types are.
            if (importedAssignment == "App Apply 2 Assistant") return Enums.PartTypes.Apply2Assistant;
            return Enums.PartTypes.Unknown;
        }
    }
}
