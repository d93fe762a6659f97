/*
 * Reads a JSON file describing one congregation and merges it into the view model's public speaker
 * data, returning a text log of what happened. The congregation is found by trimmed,
 * case-insensitive name, or else created and saved. Its hall address, weekend day and time, and
 * coordinator contacts are then overwritten from the file. Its speakers are added or updated by
 * name, and stored speakers of that congregation missing from the file are deleted. Three private
 * helpers each delete schedule entries on a given date and report the removal as a log line.
 */
using Newtonsoft.Json;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

#pragma warning disable 1591

public static class CongregationImporter
{
    /// <summary>
    /// Any exception is caught and appended to the log rather than thrown, so changes saved before
    /// the failure remain in place.
    /// </summary>
    public static string ImportCongregationJson(CongregationDataViewModel viewModel, string filePath)
    {
        // The invariant culture keeps the timestamp's form the same on every machine.
        string importLog = DateTime.Now.ToString("M/d/yyyy hh:mm:ss", CultureInfo.InvariantCulture) + " - Importing JSON Program Version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

        importLog += Environment.NewLine + Environment.NewLine;

        try
        {
            string json = File.ReadAllText(filePath);
            var jsonreceive = JsonConvert.DeserializeObject<CongregationInfo2>(json);

            importLog += Environment.NewLine + "Importing: " + jsonreceive.name + Environment.NewLine + Environment.NewLine;

            // Matching trims and lowercases both sides, so " Northside " in the file matches a
            // stored "northside".
            var pscong = viewModel.PublicSpeakerCongregationsList.FirstOrDefault(x => x.Name.Trim().ToLower() == jsonreceive.name.Trim().ToLower());

            if (pscong != null)
            {
                importLog += Environment.NewLine + "Updating PS Congregation" + Environment.NewLine + Environment.NewLine;
            }
            else
            {
                importLog += Environment.NewLine + "Adding New PS Congregation" + Environment.NewLine + Environment.NewLine;

                // A new congregation is saved right away so that it has an ID before the speakers
                // that refer to it are created.
                pscong = new PublicSpeakerCongregation() { ID = viewModel.CreateUniqueCongregationId(), Name = jsonreceive.name.Trim() };
                viewModel.SaveCongregation(pscong, false);
            }

            // The address is copied unconditionally, so an empty or missing value in the file
            // replaces the stored one.
            pscong.KingdomHallAddress = jsonreceive.kh_address;

            DateTime meetingTime = DateTime.MinValue;
            // The time must look like "7:30 PM"; if parsing fails, meetingTime is left at
            // DateTime.MinValue.
            DateTime.TryParseExact(jsonreceive.weekend_time, "h:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out meetingTime);

            // A time that failed to parse keeps the congregation's existing meeting time.
            if (meetingTime != DateTime.MinValue)
            {
                pscong.WeekendMeetingTime = meetingTime;
            }

            // The comparison is exact and case-sensitive: "Sunday" sets the day, while "sunday" or
            // "Sun" leaves it unchanged.
            foreach (var day in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (day.ToString() == jsonreceive.weekend_day)
                {
                    pscong.WeekendMeetingDay = (DayOfWeek)day;
                }
            }

            importLog += Environment.NewLine + "KH Address: " + pscong.KingdomHallAddress + Environment.NewLine;
            importLog += Environment.NewLine + "Meeting Day: " + pscong.WeekendMeetingDay.ToString() + Environment.NewLine;
            importLog += Environment.NewLine + "Meeting Time: " + pscong.WeekendMeetingTime.ToString(viewModel.Settings.ShortDateFormat) + Environment.NewLine;


            importLog += Environment.NewLine + "Updating Public Talk Coordinator" + Environment.NewLine + Environment.NewLine;

            // Each neighbouring entry overwrites a coordinator field only when its value is not
            // blank, so across several entries the last non-blank value wins.
            foreach (var ng in jsonreceive.neigboring_congregations)
            {
                if (!string.IsNullOrWhiteSpace(ng.ptc_name))
                {
                    pscong.PTCFirstName = ng.ptc_name;
                }

                if (!string.IsNullOrWhiteSpace(ng.ptc_mobile))
                {
                    pscong.PTCPhone = ng.ptc_mobile;
                }

                if (!string.IsNullOrWhiteSpace(ng.ptc_email))
                {
                    pscong.PTCEmail = ng.ptc_email;
                }

                if (!string.IsNullOrWhiteSpace(ng.CoordinatorOfBodyOfElders))
                {
                    pscong.COBEFirstName = ng.CoordinatorOfBodyOfElders;
                }

                foreach (var s in ng.speakers)
                {
                    Person speaker;

                    if (pscong != null)
                    {
                        // An existing speaker is matched within this congregation by trimmed,
                        // uppercased first and last names, so "ann lee" updates "Ann Lee".
                        var updateSpeaker = viewModel.PublicSpeakersList.FirstOrDefault(x => x.CongregationID == pscong.ID
                                                                                              && (x.FirstName.Trim().ToUpper() == s.firstname.Trim().ToUpper() && x.LastName.Trim().ToUpper() == s.lastname.Trim().ToUpper()));

                        if (updateSpeaker != null)
                        {
                            importLog += "Updating Speaker: " + updateSpeaker.FirstName + " " + updateSpeaker.LastName + Environment.NewLine;
                            speaker = updateSpeaker;
                        }
                        else
                        {
                            importLog += "Adding Speaker: " + s.firstname + " " + s.lastname + Environment.NewLine;
                            // A speaker missing from the list gets a new ID and this
                            // congregation's ID; the remaining fields are filled in below.
                            speaker = new Person()
                            {
                                CongregationID = pscong.ID,
                                ID = viewModel.GenerateSpeakerId(),
                                FirstName = s.firstname.Trim(),
                                LastName = s.lastname.Trim(),
                            };
                        }
                    }
                    else
                    {
                        importLog += "Adding Speaker: " + s.firstname + " " + s.lastname + Environment.NewLine;
                        speaker = new Person()
                        {
                            CongregationID = pscong.ID,
                            ID = viewModel.GenerateSpeakerId(),
                            FirstName = s.firstname.Trim(),
                            LastName = s.lastname.Trim(),
                        };
                    }

                    // Contact details, notes and talk list are replaced on both new and existing
                    // speakers, even when the file leaves them empty.
                    speaker.PhoneHome = s.phone;
                    speaker.PhoneMobile = s.mobile;
                    speaker.Email = s.email;
                    // Anyone not marked as an elder is stored with privilege No.
                    speaker.Privilege = s.is_elder ? Privilege.E : Privilege.No;
                    speaker.UseForPublicTalksAway = s.is_approved_out;
                    speaker.Notes = s.notes;
                    // The outlines are stored as one comma-separated string, e.g. outlines 12 and
                    // 45 become "12, 45".
                    speaker.PublicTalksCanGive = string.Join(", ", s.outlines);

                    viewModel.SavePublicSpeaker(speaker, false);
                }

                if (pscong != null)
                {
                    importLog += Environment.NewLine + "Removing Speaker(s) not in JWPUB" + Environment.NewLine + Environment.NewLine;
                    // The speaker removal runs inside the loop over each neighbouring
                    // congregation, and a speaker is kept if listed in any entry's speakers.
                    foreach (var speaker in viewModel.PublicSpeakersList.Where(x => x.CongregationID == pscong.ID))
                    {
                        // A speaker is deleted only when no speaker entry in the whole file has
                        // the same trimmed, case-insensitive first and last name.
                        if (!jsonreceive.neigboring_congregations.SelectMany(n => n.speakers).Any(x => x.firstname.Trim().ToUpper() == speaker.FirstName.Trim().ToUpper() && x.lastname.Trim().ToUpper() == speaker.LastName.Trim().ToUpper()))
                        {
                            importLog += "Removing Speaker: " + speaker.FirstName + " " + speaker.LastName + Environment.NewLine;
                            viewModel.DeleteSpeaker(speaker.ID);
                        }
                    }
                }
            }

            importLog += Environment.NewLine + "Finished Importing JSON" + Environment.NewLine + Environment.NewLine;
        }
        catch (IOException exc)
        {
            // An IOException is logged with the program's file-already-open message, followed by
            // the exception details.
            importLog += Environment.NewLine + viewModel.ProgramUI.CSVFileAlreadyOpen + Environment.NewLine + Environment.NewLine + exc.ToString();
        }
        catch (Exception exc)
        {
            // Any other failure, for example a required field missing from the JSON, is logged
            // with its full exception text.
            importLog += Environment.NewLine + exc.ToString();
        }

        // The log is returned whether the import finished or stopped at an exception.
        return importLog;
    }

    /// <summary>
    /// Deletes the first CLM assignment matching the calendar date, part type, school and a
    /// LanguageGroupID of -2, ignoring the time of day. It returns a log line if one was removed,
    /// otherwise an empty string.
    /// </summary>
    private static string SetImportMeetingCLM(CongregationDataViewModel vm, DateTime date, PartTypes partType, int school)
    {
        var clmItem = vm.CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.PartType == partType && x.School == school && x.LanguageGroupID == -2);

        if (clmItem != null)
        {
            vm.DeleteCLMAssignment(clmItem.ID);
            return "Removed from Meeting Schedule" + Environment.NewLine;
        }
        else
        {
            return string.Empty;
        }
    }

    private static string SetImportMeetingAssignment(CongregationDataViewModel vm, DateTime date, AssignmentTypes assType, int userid)
    {
        // Only away public talks also filter on the user, so removing one speaker's away talk
        // leaves other speakers' talks on that date.
        if (assType == AssignmentTypes.AwayPublicTalk)
        {
            var assItem = vm.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == assType && x.UserID == userid && x.LanguageGroupID == -2);

            if (assItem != null)
            {
                vm.DeleteAssignmentById(assItem.ID);
                return "Removed from Public Meeting Schedule" + Environment.NewLine;
            }
            else
            {
                return string.Empty;
            }
        }

        // For every other assignment type, the first entry on that date with that type is removed,
        // whoever it is assigned to.
        var item = vm.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == assType && x.LanguageGroupID == -2);

        if (item != null)
        {
            vm.DeleteAssignmentById(item.ID);
            return "Removed from Public Meeting Schedule" + Environment.NewLine;
        }
        else
        {
            return string.Empty;
        }
    }

    private static string SetImportMeetingDuty(CongregationDataViewModel vm, DateTime date, DutyTypes type)
    {
        // ToList takes a snapshot before deleting, so the loop does not enumerate DutiesList while
        // entries are removed from it.
        var list = vm.DutiesList.Where(x => x.Date.Date == date.Date && x.Type == type).ToList();

        // All duties of that type on the date are deleted, and one log line is returned however
        // many there were.
        if (CollectionHelpers.HasElements(list))
        {
            foreach (var duty in list)
            {
                vm.DeleteDutyById(duty.ID);
            }

            return "Removed from Weekend Meeting Schedule" + Environment.NewLine;
        }
        else
        {
            return string.Empty;
        }
    }
}
#pragma warning restore 1591
