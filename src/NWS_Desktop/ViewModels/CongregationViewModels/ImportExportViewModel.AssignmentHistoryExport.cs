/*
 * Builds a weekend meeting history export and writes it to a CSV file. For each week from about
 * three years back to one year ahead, and for each weekend meeting language group, one row is
 * built as an ExpandoObject. Each row combines three sources: the week's schedule record, the
 * assignments whose calculated Saturday matches the week, and, for the group with ID -2, any
 * pending public speaker request. Later steps overwrite earlier ones, so an assigned speaker
 * replaces request data and a stream broadcast replaces both. Failures come back as a returned
 * message instead of an exception.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using CsvHelper;
using MicroMvvm;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;


namespace NWS_Desktop.ViewModels.CongregationViewModels
{
  public partial class ImportExportViewModel : ObservableObject
  {
    #region Methods

    /// <summary>
    /// Returns an empty string on success and a message text otherwise. The file is opened only
    /// after every row is built, so an exception while building rows leaves any existing file at
    /// path untouched.
    /// </summary>
    private string ExportSchedulingAndAssignmentHistory(string path)
    {
      string error = string.Empty;
      
      try
      {
        var congregation = CongregationsWrapper;
        // ID -2 is treated throughout as the congregation's own group. The OtherGroup column is
        // written only when some other group exists, and since this flag is fixed for the run,
        // every row has the same members.
        bool thereAreLanguageGroups = congregation.OtherGroupsList.Any(x => x.ID != -2);
        string filePath = path;
        List<dynamic> dynamicList = new List<dynamic>();
        DateTime currentDate = DateTime.Now;
        // Starts from the Saturday that GetNextWeekday gives for the date three years before now,
        // then steps seven days until one year past now.
        DateTime saturdayFourYearsAgo = HelperMethods.GetNextWeekday(currentDate.AddYears(-3), DayOfWeek.Saturday);
        for (DateTime saturdayDate = saturdayFourYearsAgo; saturdayDate <= DateTime.Now.AddYears(1); saturdayDate = saturdayDate.AddDays(7))
        {
          foreach (OtherGroup languageGroup in congregation.LanguageGroupsWeekendMeeting)
          {
            // ExpandoObject keeps members in the order they are first set. The placeholder
            // assignments below therefore fix the column order and give every row these columns
            // even when nothing fills them.
            dynamic dynamicObject = new ExpandoObject();
            dynamicObject.Date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(saturdayDate, congregation, languageGroup, null, 0, true).ToString(congregation.Settings.ShortDateFormat);
            // The two comparisons together require the week to equal the Saturday that
            // SaturdayDateToIncludeCalculation derives from the assignment date. When several
            // assignments match, the first in AssignmentsList wins, and the part lookups below
            // follow the same pattern.
            Assignment publicSpeakerAssignment = congregation.AssignmentsList.FirstOrDefault(x => x.LanguageGroupID == languageGroup.ID && x.AssignmentType == AssignmentType.PublicSpeaker && saturdayDate <= SaturdayDateToIncludeCalculation(x.Date) && saturdayDate >= SaturdayDateToIncludeCalculation(x.Date));
            // Schedules are matched by calendar day only, so a time part on either date does not
            // block a match.
            WeekendMeetingSchedule weekendMeetingSchedule = congregation.WeekendMeetingSchedules.FirstOrDefault(x => x.LanguageGroupID == languageGroup.ID && x.Date.Date == saturdayDate.Date);
            
            // Language Group
            if (thereAreLanguageGroups) dynamicObject.OtherGroup = languageGroup.ID == -2 ? congregation.CongregationLanguageUI.Congregation : congregation.GetOtherGroupName(languageGroup.ID);

            // Speaker Congregation
            dynamicObject.SpeakerCongregation = string.Empty;

            // Public Speaker
            dynamicObject.Speaker = string.Empty;

            // Theme Number
            dynamicObject.OutlineNumber = string.Empty;

            // Theme Name
            dynamicObject.OutlineName = string.Empty;

            // Has Request?
            string defaultRequestStatus = string.Empty;
            // Stays NotRequested for groups other than -2.
            PublicSpeakerRequestStatuses requestStatus = PublicSpeakerRequestStatuses.NotRequested;
            if (languageGroup.ID == -2)
            {
              // Only the first request listing this exact Saturday is used.
              PublicSpeakerRequest publicSpeakerRequest = congregation.PublicSpeakerRequestsList.FirstOrDefault(x => x.RequestedDates.Contains(saturdayDate));
              if (publicSpeakerRequest is not null)
              {
                // The status is recorded for any matching request, including statuses that the
                // check below skips.
                requestStatus = publicSpeakerRequest.RequestStatus;
                // Only new, edited or approval-answered requests fill in the speaker columns;
                // other statuses leave them blank.
                if (requestStatus == PublicSpeakerRequestStatuses.NewRequest || requestStatus == PublicSpeakerRequestStatuses.Edited || requestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                {
                  dynamicObject.SpeakerCongregation = congregation.GetCongregationNameForAssignment(publicSpeakerRequest.RequestedCongregationID, null);
                  dynamicObject.OutlineName = HelperMethods.GetPublicSpeakerRequestStatusText(congregation, publicSpeakerRequest, false);
                  // With exactly one approval, the approved speaker and outline are shown, and the
                  // status text gets the outline number as a prefix: outline 12 with status text S
                  // gives "12 S".
                  if (publicSpeakerRequest.PublicSpeakerRequestApprovals.Count() == 1)
                  {
                    PublicSpeakerRequestApproval publicSpeakerRequestApproval = publicSpeakerRequest.PublicSpeakerRequestApprovals.First();
                    dynamicObject.Speaker = congregation.GetSpeakerDisplayName(publicSpeakerRequestApproval.SpeakerID, publicSpeakerRequest.RequestedCongregationID, NameFormat.FullName, null);
                    dynamicObject.OutlineNumber = publicSpeakerRequestApproval.Outline;
                    dynamicObject.OutlineName = publicSpeakerRequestApproval.Outline.ToString() + " " + dynamicObject.OutlineName;
                  }
                  else if (publicSpeakerRequest.RequestedSpeakersAndOutlines.Count() == 1)
                  {
                    // Otherwise, with exactly one requested speaker, that speaker's first listed
                    // outline is used the same way.
                    SpeakerOutlines requestedSpeaker = publicSpeakerRequest.RequestedSpeakersAndOutlines.First();
                    dynamicObject.Speaker = congregation.GetSpeakerDisplayName(requestedSpeaker.SpeakerID, publicSpeakerRequest.RequestedCongregationID, NameFormat.FullName, null);
                    dynamicObject.OutlineNumber = requestedSpeaker.Outlines.FirstOrDefault();
                    dynamicObject.OutlineName = dynamicObject.OutlineNumber + " " + dynamicObject.OutlineName;
                  }
                  else 
                  {
                    // Any other count of approvals and requested speakers, including zero, puts
                    // the multiple-persons label in the speaker column. The outline number stays
                    // blank while the status text remains.
                    dynamicObject.Speaker = congregation.ProgramUI.MultiplePersons;
                  }
                }
              }
            }

            // OutlineNumber and OutlineName
            if (publicSpeakerAssignment is not null)
            {
              // Runs after the request block, so an actual assignment replaces request values. A
              // free-text congregation name takes precedence over the looked-up one.
              dynamicObject.SpeakerCongregation = !string.IsNullOrWhiteSpace(publicSpeakerAssignment.OtherCongregationName) ? publicSpeakerAssignment.OtherCongregationName : congregation.GetCongregationNameForAssignment(publicSpeakerAssignment.PublicSpeakerCongregationID, publicSpeakerAssignment);
              // Speakers from this congregation are named through GetPersonLabel, and visiting
              // ones through GetSpeakerDisplayName.
              dynamicObject.Speaker =
                publicSpeakerAssignment.PublicSpeakerCongregationID == congregation.Congregation.ID
                ? congregation.GetPersonLabel(publicSpeakerAssignment.UserID, NameFormat.FullName, false)
                : congregation.GetSpeakerDisplayName(publicSpeakerAssignment.UserID, publicSpeakerAssignment.PublicSpeakerCongregationID, NameFormat.FullName, publicSpeakerAssignment);
              dynamicObject.OutlineNumber = publicSpeakerAssignment.OutlineNumber;
              dynamicObject.OutlineName = !string.IsNullOrWhiteSpace(publicSpeakerAssignment.OutlineName) ? publicSpeakerAssignment.OutlineName :
                congregation.GetOutlineDisplayText(DateTime.MinValue, publicSpeakerAssignment, true, false);
              // Uses the talk status for a local speaker and the hospitality status for a visitor.
              defaultRequestStatus = publicSpeakerAssignment.PublicSpeakerCongregationID == congregation.Congregation.ID 
                ? congregation.GetSpeakerTalkStatus(publicSpeakerAssignment) 
                : congregation.SpeakerGetHospitalityStatus(publicSpeakerAssignment);
            }

            // Without a schedule record, these columns fall back to null, false or empty text.
            dynamicObject.OpeningSong = weekendMeetingSchedule?.OpeningSong;
            dynamicObject.SpeakerConfirmed = weekendMeetingSchedule?.SpeakerConfirmed ?? false;
            dynamicObject.LocalNotes = weekendMeetingSchedule?.LocalNotes ?? string.Empty;
            // Group -2 is exported with OtherGroupID 0; other groups keep their own ID.
            dynamicObject.OtherGroupID = languageGroup.ID != -2 ? languageGroup.ID : 0;
            
            // Chairman
            Assignment assignment1 = congregation.AssignmentsList.FirstOrDefault(x => x.LanguageGroupID == languageGroup.ID && 
            x.AssignmentType == AssignmentType.Chairman && 
            saturdayDate <= SaturdayDateToIncludeCalculation(x.Date) && 
            saturdayDate >= SaturdayDateToIncludeCalculation(x.Date));
            // assignment1 is null when no matching assignment exists, and it is passed to the name
            // lookup as is.
            dynamicObject.Chairman = congregation.GetAssignmentAssigneeName(assignment1);

            // Opening Prayer
            Assignment assignment2 = congregation.AssignmentsList.FirstOrDefault(x => x.LanguageGroupID == languageGroup.ID && 
            x.AssignmentType == AssignmentType.OpeningPrayer && 
            saturdayDate <= SaturdayDateToIncludeCalculation(x.Date) && 
            saturdayDate >= SaturdayDateToIncludeCalculation(x.Date));
            dynamicObject.OpeningPrayer = congregation.GetAssignmentAssigneeName(assignment2);

            // Concluding Prayer
            Assignment assignment3 = congregation.AssignmentsList.FirstOrDefault(x => x.LanguageGroupID == languageGroup.ID && 
            x.AssignmentType == AssignmentType.ConcludingPrayer && 
            saturdayDate <= SaturdayDateToIncludeCalculation(x.Date) && 
            saturdayDate >= SaturdayDateToIncludeCalculation(x.Date));
            dynamicObject.ConcludingPrayer = congregation.GetAssignmentAssigneeName(assignment3);

            // WE Bible Reader
            Assignment assignment4 = congregation.AssignmentsList.FirstOrDefault(x => x.LanguageGroupID == languageGroup.ID && 
            x.AssignmentType == AssignmentType.WEBibleReader && 
            saturdayDate <= SaturdayDateToIncludeCalculation(x.Date) && 
            saturdayDate >= SaturdayDateToIncludeCalculation(x.Date));
            dynamicObject.WEBibleReader = congregation.GetAssignmentAssigneeName(assignment4);

            // Hospitality
            Assignment assignment5 = congregation.AssignmentsList.FirstOrDefault(x => x.LanguageGroupID == languageGroup.ID && 
            x.AssignmentType == AssignmentType.Hospitality && 
            saturdayDate <= SaturdayDateToIncludeCalculation(x.Date) && 
            saturdayDate >= SaturdayDateToIncludeCalculation(x.Date));
            dynamicObject.Hospitality = congregation.GetAssignmentAssigneeName(assignment5);
            dynamicObject.PublicNotes = weekendMeetingSchedule?.PublicNotes ?? string.Empty;
            // A missing schedule yields status 0, and the value is written by its enum name.
            dynamicObject.HospitalityStatus = ((ConfirmationStatuses)(weekendMeetingSchedule?.HospitalityStatus ?? 0)).ToString();
            // Online is reported only when the talk is not streamed: online true and stream true
            // gives false, so at most one of the two flags is true per row.
            dynamicObject.PublicTalkOnline = weekendMeetingSchedule?.PublicTalkOnline == true && !(weekendMeetingSchedule?.PublicTalkJWStream ?? false);
            dynamicObject.PublicTalkJWStream = weekendMeetingSchedule?.PublicTalkJWStream ?? false;
            dynamicObject.NoMeeting = weekendMeetingSchedule?.NoMeeting ?? false;
            dynamicObject.RequestStatus = requestStatus.ToString();
            // Each of three specific symbol characters that the status text may carry is replaced
            // by a space.
            dynamicObject.DefaultRequestStatus = defaultRequestStatus.Replace("\uD83D\uDC4D", " ").Replace("\uD83D\uDC4E", " ").Replace("\u2753", " ");

            // Checked last, so a streamed talk overrides speaker values set by a request or an
            // assignment. The outline columns are kept.
            if (weekendMeetingSchedule?.PublicTalkJWStream == true)
            {
              dynamicObject.SpeakerCongregation = string.Empty;
              dynamicObject.Speaker = congregation.ProgramUI.JWStream;
              dynamicObject.DefaultRequestStatus = string.Empty;
            }

            dynamicList.Add(dynamicObject);
          }
        }

        // FileMode.Create replaces any existing file, and Encoding.UTF8 writes a byte order mark
        // first.
        using var writer = new StreamWriter(new FileStream(filePath, System.IO.FileMode.Create), Encoding.UTF8);
        // Invariant culture keeps the delimiter and number formatting independent of the user's
        // locale.
        using var csv = new CsvWriter(writer, CultureInfo.InvariantCulture);
        // These options live in this writer's context and change which texts its bool converter
        // treats as true and false.
        csv.Context.TypeConverterOptionsCache.GetOptions<bool>().BooleanTrueValues.Add("y");
        csv.Context.TypeConverterOptionsCache.GetOptions<bool>().BooleanFalseValues.Add(null);
        csv.WriteRecords(dynamicList);
      }
      catch (IOException)
      {
        // IOException is caught before the general handler, so only I/O failures get this
        // localized message.
        error = CongregationsWrapper.ProgramUI.FileCurrentlyOpenPleaseClose;
      }
      catch (Exception ex)
      {
        // Any other failure returns the full exception text, stack trace included.
        error = ex.ToString();
      }

      return error;
    }
    #endregion

  }
}
