/*
 * Works out one public speaker status for a calendar date by checking four sources in a fixed
 * priority order: a speaker assignment, then an open request this congregation sent, then a
 * confirmed approval, then a locally hosted weekend meeting. It returns a list holding at most one
 * description, plus a code from "1" to "4", or "0" with an empty list when nothing matches.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ThinkGeo.UI.Wpf;

namespace NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels
{
    public partial class PublicSpeakerSharingViewModel : ObservableObject
    {
        #region GetPublicSpeakerActivityStatusForDate
        public (List<string> statusDescriptions, string status) GetPublicSpeakerActivityStatusForDate(DateTime date)
        {
            var assignmentsForDate = _nwsDataObject.Assignments.Where(x => x.Date.Date == date.Date);
            // Keeps only requests this congregation sent that are neither cancelled nor replied
            // with no approvals and that list the date.
            var requestsForDate = _nwsDataObject.PublicSpeakerRequests.Where(x => x.RequesterCongregationID == _nwsDataObject.Congregation.ID && x.RequestStatus != Enums.PublicSpeakerRequestStatuses.RepliedNoApprovals && x.RequestStatus != Enums.PublicSpeakerRequestStatuses.Cancelled && x.RequestedDates.Contains(date.Date));
            var approvalsForDate = _nwsDataObject.PublicSpeakerRequests.Where(x => x.PublicSpeakerRequestApprovals.Any(a => a.Date.Date == date.Date && a.Status == Enums.PublicSpeakerRequestApprovalStatuses.Confirmed));
            // Only weekend schedules whose LanguageGroupID is -2 count as a local meeting being
            // hosted.
            var meetingScheduleForDate = _nwsDataObject.WeekendMeetingSchedules.Where(x => x.Date.Date == date.Date && x.LanguageGroupID == -2);

            List<string> statusDescriptions = new List<string>();
            var status = "0";
            // The first matching branch wins, so a date with both an assignment and an open
            // request yields "1" and only the assignment text.
            if (assignmentsForDate.Any())
            {
                statusDescriptions.Add($"Assigned to {assignmentsForDate.FirstOrDefault().UserName}");
                status = "1";
            }
            else if (requestsForDate.Any())
            {
                statusDescriptions.Add("Awaiting response");
                status = "2";
            }
            else if (approvalsForDate.Any())
            {
                // If no congregation matches the requester ID, the name renders as empty text.
                statusDescriptions.Add($"Hosted by {_nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == approvalsForDate.FirstOrDefault().RequesterCongregationID)?.Name}");
                status = "3";
            }
            else if (meetingScheduleForDate.Any())
            {
                // Shows the congregation's configured meeting time, not a time taken from the
                // matched schedule.
                statusDescriptions.Add($"Hosting {_nwsDataObject.Congregation.WeekendMeetingTime.ToShortTimeString()} Meeting");
                status = "4";
            }


            return (statusDescriptions, status);
        }
        #endregion
    }

}
