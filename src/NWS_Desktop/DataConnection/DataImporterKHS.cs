/*
 * Reads a JSON export describing another congregation and finds a stored public-speaker
 * congregation whose trimmed, lower-cased name matches, creating one if none does. It copies the
 * hall address, meeting day, meeting time and contact names onto that congregation, then adds or
 * updates each listed speaker. For a congregation that already existed, it also deletes stored
 * speakers whose names are not in the file. Each step appends a line to a log string, which is
 * returned whether the import finishes or an exception is caught. Three private helpers each
 * delete one matching CLM assignment, assignment or duty for a date and return a log line, or an
 * empty string when nothing matched.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Privilege = NWS_Desktop.UI_Objects.Enums.Privilege;
using PartTypes = NWS_Desktop.UI_Objects.Enums.PartTypes;
using AssignmentTypes = NWS_Desktop.UI_Objects.Enums.AssignmentTypes;
using DutyTypes = NWS_Desktop.UI_Objects.Enums.DutyTypes;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace NWS_Desktop.DataConnection 
{
    public static partial class DataImporterKHS
    {
        /// <summary>
        /// Returns the accumulated log instead of throwing, because every exception is caught
        /// below. Store changes go through the AddUpdate and Delete methods on the data object
        /// passed in.
        /// </summary>
        public static string ImportKHSDataFromAnotherCongregation(NWSDataObject _nwsDataObject, string dataFile)
        {                    
            // The date uses the invariant culture, so the header format does not depend on the
            // user's regional settings.
            string message = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " Import Data from Another Congregation Majestic KHS - " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION + Environment.NewLine;
            message += Environment.NewLine + Environment.NewLine;

            try
            {                
                // A missing or locked file raises an IOException here, which is handled by the
                // first catch block.
                string json = System.IO.File.ReadAllText(dataFile);

                var root = JsonConvert.DeserializeObject<CongregationInfo2>(json);

                message += Environment.NewLine + "=== Importing from Congregation: " + root.name + " ===" + Environment.NewLine + Environment.NewLine;

                // Names are compared after trimming and lower-casing, so " Northside " matches
                // "northside". The result is kept separately because later steps check it to
                // decide whether to look up existing speakers and whether to remove speakers.
                PublicSpeakerCongregation? existingPublicSpeakerCongregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.Name.Trim().ToLower() == root.name.Trim().ToLower());
                PublicSpeakerCongregation publicSpeakerCongegation;

                if(existingPublicSpeakerCongregation != null)
                {
                    message += Environment.NewLine + "Existing Congregation found! Updating..." + Environment.NewLine + Environment.NewLine;

                    publicSpeakerCongegation = existingPublicSpeakerCongregation;
                }
                else
                {
                    message += Environment.NewLine + "Congregation not found! Creating new Congregation..." + Environment.NewLine + Environment.NewLine;

                    // A new congregation takes the next free ID and is registered before its
                    // address, meeting details and contacts are assigned below.
                    publicSpeakerCongegation = new PublicSpeakerCongregation
                    {
                        ID = _nwsDataObject.PublicSpeakerCongregationNextID(),
                        Name = root.name.Trim()
                    };

                    _nwsDataObject.AddUpdatePublicSpeakerCongregation(publicSpeakerCongegation, false);
                }

                // update congregation
                publicSpeakerCongegation.KingdomHallAddress = root.kh_address;

                DateTime timeParsed = DateTime.MinValue;
                // Only a 24-hour "HH:mm" value such as "19:30" parses. On failure the out value is
                // DateTime.MinValue, so the stored time is left unchanged. With no date in the
                // pattern, a successful parse carries the current date, so "00:00" still differs
                // from MinValue and is applied.
                DateTime.TryParseExact(root.weekend_time, "HH':'mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeParsed);
                if (timeParsed != DateTime.MinValue)
                {
                    publicSpeakerCongegation.WeekendMeetingTime = timeParsed;
                }

                // The text must match an enum name exactly and with the same case, for example
                // "Sunday". Any other value leaves the stored day unchanged.
                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                {
                    if (day.ToString() == root.weekend_day)
                    {
                        publicSpeakerCongegation.WeekendMeetingDay = day;
                    }
                }

                message += Environment.NewLine + "  Kingdom Hall Address: " + publicSpeakerCongegation.KingdomHallAddress + Environment.NewLine;
                message += Environment.NewLine + "  WeekendMeetingDay: " + publicSpeakerCongegation.WeekendMeetingDay.ToString() + Environment.NewLine;
                message += Environment.NewLine + "  WeekendMeetingTime: " + publicSpeakerCongegation.WeekendMeetingTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;


                // import speakers
                message += Environment.NewLine + "=== Importing Public Speakers ===" + Environment.NewLine + Environment.NewLine;
                // Every entry writes its non-blank contact fields onto the same congregation, so
                // when there are several entries the last non-blank value wins. Speakers from all
                // entries are attached to that one congregation.
                foreach (var speaker_congregation in root.neigboring_congregations)
                {
                    if(!string.IsNullOrWhiteSpace(speaker_congregation.ptc_name))
                    {
                        publicSpeakerCongegation.PTCFirstName = speaker_congregation.ptc_name;
                    }

                    if (!string.IsNullOrWhiteSpace(speaker_congregation.ptc_mobile))
                    {
                        publicSpeakerCongegation.PTCPhone = speaker_congregation.ptc_mobile;
                    }

                    if (!string.IsNullOrWhiteSpace(speaker_congregation.ptc_email))
                    {
                        publicSpeakerCongegation.PTCEmail = speaker_congregation.ptc_email;
                    }

                    if (!string.IsNullOrWhiteSpace(speaker_congregation.CoordinatorOfBodyOfElders))
                    {
                        publicSpeakerCongegation.COBEFirstName = speaker_congregation.CoordinatorOfBodyOfElders;
                    }

                    foreach (SpeakerRecord speaker in speaker_congregation.speakers)
                    {
                        Person? publicSpeaker;

                        // check if exists in congregation
                        if (existingPublicSpeakerCongregation != null)
                        {
                            // A speaker is matched by congregation ID plus trimmed, upper-cased
                            // first and last names. For a newly created congregation this lookup
                            // is skipped and every speaker is created as new.
                            Person? preForPublicSpeaker = _nwsDataObject.PublicSpeakersList.FirstOrDefault(x => x.CongregationID == existingPublicSpeakerCongregation.ID && x.FirstName.Trim().ToUpper() == speaker.firstname.Trim().ToUpper() && x.LastName.Trim().ToUpper() == speaker.lastname.Trim().ToUpper());
                            if(preForPublicSpeaker != null)
                            {
                                message += " - Found existing Public Speaker. Updating. Name: " + preForPublicSpeaker.FirstName + " " + preForPublicSpeaker.LastName + Environment.NewLine;

                                publicSpeaker = preForPublicSpeaker;
                            }
                            else
                            {
                                message += " - Importing new Public Speaker. Name: " + speaker.firstname + " " + speaker.lastname + Environment.NewLine;

                                publicSpeaker = new Person
                                {
                                    CongregationID = publicSpeakerCongegation.ID,
                                    PersonID = _nwsDataObject.PublicSpeakersNextID(),
                                    FirstName = speaker.firstname.Trim(),
                                    LastName = speaker.lastname.Trim(),
                                };
                            }
                        }
                        else
                        {
                            message += " - Importing new Public Speaker. Name: " + speaker.firstname + " " + speaker.lastname + Environment.NewLine;
                           
                            publicSpeaker = new Person
                            {
                                CongregationID = publicSpeakerCongegation.ID,
                                PersonID = _nwsDataObject.PublicSpeakersNextID(),
                                FirstName = speaker.firstname.Trim(),
                                LastName = speaker.lastname.Trim(),
                            };
                        }

                        publicSpeaker.PhoneHome = speaker.phone;
                        publicSpeaker.PhoneMobile = speaker.mobile;
                        publicSpeaker.Email = speaker.email;
                        // Any speaker not flagged as an elder is stored as a ministerial servant.
                        publicSpeaker.Privilege = speaker.is_elder ? Privilege.E : Privilege.MS;
                        publicSpeaker.UseForPublicTalksAway = speaker.is_approved_out;
                        publicSpeaker.Notes = speaker.notes;
                        // The outline entries are stored as one comma-separated string; for
                        // example, outlines 12 and 45 become "12,45".
                        publicSpeaker.PublicTalksCanGive = string.Join(",", speaker.outlines);

                        // Runs for both matched and new speakers, so an existing record is
                        // overwritten with the file's contact details, notes and talks.
                        _nwsDataObject.AddUpdatePublicSpeaker(publicSpeaker, false);
                    }

                    // check for any speakers not in the import file and delete them
                    if (existingPublicSpeakerCongregation != null)
                    {
                        // This runs inside the entry loop, once per neighboring entry. It checks
                        // against the speakers of all entries, so the outcome does not depend on
                        // which entry is being processed.
                        message += Environment.NewLine + "=== Removing any Public Speakers who have moved ===" + Environment.NewLine + Environment.NewLine;

                        foreach (Person publicSpeaker in _nwsDataObject.PublicSpeakersList.Where(x => x.CongregationID == existingPublicSpeakerCongregation.ID))
                        {
                            // A stored speaker is kept only if some speaker in the file has the
                            // same first and last name, ignoring case and surrounding spaces.
                            // Speakers added or updated earlier in this run therefore survive.
                            if (!root.neigboring_congregations.SelectMany(c => c.speakers).Any(x => x.firstname.Trim().ToUpper() == publicSpeaker.FirstName.Trim().ToUpper() && x.lastname.Trim().ToUpper() == publicSpeaker.LastName.Trim().ToUpper()))
                            {
                                message += " - Deleting Public Speaker. Not found in Import file. Name: " + publicSpeaker.FirstName + " " + publicSpeaker.LastName + Environment.NewLine;
                                _nwsDataObject.DeletePublicSpeaker(publicSpeaker.ID);
                            }
                        } 
                    }
                }

                message += Environment.NewLine + "Importing Data from Another Congregation Completed." + Environment.NewLine + Environment.NewLine;


                return message;
            }
            catch (IOException e)
            {
                // I/O failures add the program's "file already open" text and the full exception.
                // All other failures are handled in the next block.
                message += "ImportDataFromKHS() Error: " + _nwsDataObject.ProgramUI.CSVFileAlreadyOpen + Environment.NewLine + Environment.NewLine + e.ToString();

                return message;
            }
            catch (Exception ex)
            {
                message += "ImportDataFromKHS() Error: " + ex.ToString();

                return message;
            }
        }

        /// <summary>
        /// This will check if there is already a CLM assignment in the system and remove it.
        /// </summary>
        private static string RemoveExistingCLMAssignment(NWSDataObject _nwsDataObject, DateTime date, PartTypes partType, int school = 1)
        {
            // The match ignores the time of day and requires the given part type, school (1 by
            // default) and a LanguageGroupID of -2. Only the first match is deleted. Returning an
            // empty string when nothing matches lets callers append the result without checking
            // it.
            CLMAssignment? clmAssignment = _nwsDataObject.CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.PartType == partType && x.School == school && x.LanguageGroupID == -2);
            if(clmAssignment != null)
            {
                _nwsDataObject.DeleteCLMAssignment(clmAssignment.ID);

                return "   - Found an existing CLM Assignment. Removing existing CLM Assignment and adding new CLM Assignment" + Environment.NewLine;
            }

            return "";
        }

        /// <summary>
        /// This will check if there is already an Assignment in the system and remove it.
        /// </summary>
        private static string RemoveExistingAssignment(NWSDataObject _nwsDataObject, DateTime date, AssignmentTypes assignmentType, int personID)
        {
            // Away public talks are also matched on the person, so talks by different speakers on
            // the same date are kept apart. For every other type, personID is ignored and the
            // first assignment of that type on that day is removed.
            if (assignmentType == AssignmentTypes.AwayPublicTalk)
            {
                Assignment? assignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == assignmentType && x.UserID == personID && x.LanguageGroupID == -2);

                if (assignment != null)
                {
                    _nwsDataObject.DeleteAssignment(assignment.ID);

                    return "   - Found an existing Assignment. Removing existing Assignment and adding new Assignment" + Environment.NewLine;
                }
            }
            else
            {
                Assignment? assignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == assignmentType && x.LanguageGroupID == -2);
                if (assignment != null)
                {
                    _nwsDataObject.DeleteAssignment(assignment.ID);

                    return "   - Found an existing Assignment. Removing existing Assignment and adding new Assignment" + Environment.NewLine;
                }
            }

            return "";
        }

        /// <summary>
        /// Matches on calendar day and duty type only, with no language-group filter, and deletes
        /// only the first duty found.
        /// </summary>
        private static string RemoveExistingDuty(NWSDataObject _nwsDataObject, DateTime date, DutyTypes dutyType)
        {
            Duty? duty = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == dutyType);
            if(duty != null)
            {
                _nwsDataObject.DeleteDuty(duty.ID);

                return "   - Found an existing Duty. Removing existing Duty and adding new Duty" + Environment.NewLine;
            }

            return "";
        }

    }
}
