/*
 * Handles the public speaker exchange between congregations. It picks the requested speaker and
 * outline, sends replies to incoming requests, builds a weekly schedule of incoming public talks,
 * and opens new or existing outgoing requests in modal dialogs. It also lists the outlines a
 * chosen speaker can give, with when each was last given. Several members share state:
 * SelectedPublicSpeakerRequest, the editable copy in PublicSpeakerRequestApprovals, and the
 * _requestChangedNotSent and _requestOutlineChanged flags. The open methods clear both flags and
 * reload the editable approvals, ChangeApprovedSpeakerOutlineNumber sets the flags, and the reply
 * sender clears them only after a successful send. PublicTalkIncomingSchedule is rebuilt before
 * the schedule index for the requested date is looked up.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using LanbeRex.Helpers;
using LanbeRex.Models;
using LanbeRex.UI_Objects;
using LanbeRex.UI_Objects.Enums;
using LanbeRex.Views.OtherViews;
using LanbeRex.Views.PublicSpeakerSharingViews;

namespace LanbeRex.ViewModels.PublicSpeakerSharingViewModels
{
    public partial class PublicSpeakerSharingViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Turns the selected speaker and outline pair into a person and a default outline, and
        /// keeps SelectedPublicSpeaker in step with the pair's speaker ID.
        /// </summary>
        public void SetSelectedRequestedPublicSpeakerData()
        {
            // Without a selected pair only the requested speaker is cleared; SelectedOutlineNumber
            // and SelectedPublicSpeaker keep their previous values.
            if (SelectedRequestedSpeakerAndOutlinePair != null)
            {
                // This can be null when no person has the pair's speaker ID, and then no outline
                // is chosen.
                SelectedRequestedPublicSpeaker =
                    _brilevioDataObject.PersonsListHere.FirstOrDefault(x => x.ID == SelectedRequestedSpeakerAndOutlinePair.SpeakerID);
                if (SelectedRequestedPublicSpeaker != null)
                {
                    // An outline that was requested in the pair wins. The first one is used, so a
                    // pair with outlines 12 and 45 selects 12.
                    if (SelectedRequestedSpeakerAndOutlinePair.Outlines.Count > 0)
                    {
                        SelectedOutlineNumber = SelectedRequestedSpeakerAndOutlinePair.Outlines.FirstOrDefault();
                    }
                    else
                    {
                        // With no requested outline, the fallback is the first talk number the
                        // speaker can give, taken from the person record.
                        SelectedOutlineNumber = SelectedRequestedPublicSpeaker.PublicTalkNumbersCanGive.FirstOrDefault();
                    }
                }

                // The speaker is only re-synced when one is already selected and differs from the
                // pair's speaker. The result is null if that speaker is not in
                // PublicSpeakersCanRequest.
                if (SelectedPublicSpeaker != null && SelectedPublicSpeaker.ID != SelectedRequestedSpeakerAndOutlinePair.SpeakerID)
                {
                    SelectedPublicSpeaker = PublicSpeakersCanRequest.FirstOrDefault(x =>
                        x.ID == SelectedRequestedSpeakerAndOutlinePair.SpeakerID);
                }
            }
            else
            {
                SelectedRequestedPublicSpeaker = null;
            }
        }

        /// <summary>
        /// Copies the edited approvals onto the selected request, derives its status, expiry,
        /// timestamp and log, and sends it. On success it syncs away-talk assignments; on failure
        /// it restores the status, approvals and log saved first.
        /// </summary>
        private async Task ProcessSendIncomingRequestReplyAsync()
        {
            //make back up of things
            var originalStatus = SelectedPublicSpeakerRequest.RequestStatus;
            // Saved as new approval objects built from the current ones, so the rollback below has
            // its own set to restore from.
            var originalApprovals =
                SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.ToList()
                                            .ConvertAll(x => new PublicSpeakerRequestApproval(x))
                                            .ToObservableCollection();
            // Kept because the log is appended to before sending, and a failed send must not keep
            // that entry.
            var originalLog = SelectedPublicSpeakerRequest.RequestLog;
            //set request status
            if (PublicSpeakerRequestApprovals.All(x => x.Status == PublicSpeakerRequestApprovalStatuses.Cancelled))
            {
                // All returns true for an empty list, so a reply with no approvals also counts as
                // a reply with no approvals. Otherwise a confirmed outline change takes precedence
                // over a plain approval reply.
                SelectedPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.RepliedNoApprovals;
            }
            else if (_requestOutlineChanged)
            {
                SelectedPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.ConfirmedUpdated;
            }
            else
            {
                SelectedPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.RepliedApprovals;
            }

            //set line as not needing replying to
            SelectedPublicSpeakerRequest.ActionRequired = false;

            //set approvals
            SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals =
                PublicSpeakerRequestApprovals.ToList()
                                             .ConvertAll(x => new PublicSpeakerRequestApproval(x))
                                             .ToObservableCollection();

            //set expiry date
            if (SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.Count == 0)
            {
                // With no approvals there is no talk date to count from, so expiry runs from now.
                SelectedPublicSpeakerRequest.ExpiryDate =
                    DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
            }
            else
            {
                // Expiry counts from the earliest approval date. Approvals on 5 and 19 of a month
                // give the 5th plus the expiry day constant. Count is above zero here, so
                // FirstOrDefault cannot be null.
                SelectedPublicSpeakerRequest.ExpiryDate = SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals
                                                                                      .OrderBy(x => x.Date)
                                                                                      .FirstOrDefault()
                                                                                      .Date
                                                                                      .AddDays(
                                                                                          ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
            }

            //set timestamp
            SelectedPublicSpeakerRequest.Timestamp = HelperMethods.GetTimestampUtcNow;

            // The log entry is built after status, approvals and timestamp are set, so it records
            // the reply as sent.
            SelectedPublicSpeakerRequest.RequestLog += HelperMethods.CreatePublicSpeakerRequestLog(_brilevioDataObject, SelectedPublicSpeakerRequest);

            //send reply to requester
            SharingStatus = PublicSpeakerSharingStatus.Connecting;
            // The send returns a tuple of the resulting sharing status and an error message, and
            // both are copied to the bound properties.
            var reply =
                await _brilevioDataObject.PublicSpeakerSharingConnector.SendPublicSpeakerRequest(SelectedPublicSpeakerRequest);
            SharingStatus = reply.Item1;
            ErrorMessage = reply.Item2;
            // Only the Connected status counts as success; every other status takes the rollback
            // branch.
            if (SharingStatus == PublicSpeakerSharingStatus.Connected)
            {
                SendSuccess = true;
                // Clearing both flags stops the open dialogs from warning about unsent changes
                // once they close.
                _requestChangedNotSent = false;
                _requestOutlineChanged = false;

                //add assignments to my schedule
                foreach (var publicSpeakerRequestApproval in SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals)
                {
                    // NotConfirmed and Confirmed approvals keep one away public talk on that date
                    // for this request. Any other status removes the assignments matched by date
                    // and request ID.
                    if (publicSpeakerRequestApproval.Status == PublicSpeakerRequestApprovalStatuses.NotConfirmed || publicSpeakerRequestApproval.Status == PublicSpeakerRequestApprovalStatuses.Confirmed)
                    {
                        // The match is on calendar day and request ID, so a second send for the
                        // same approval finds the assignment made by the first one.
                        var assignment =
                            _brilevioDataObject.AssignmentsList.FirstOrDefault(x =>
                                x.Date.Date == publicSpeakerRequestApproval.Date.Date && x.RequestID == SelectedPublicSpeakerRequest.ID);
                        // The new assignment records the speaker's congregation as this
                        // congregation and the talk's host as the requester.
                        if (assignment == null)
                        {
                            //create a new assignment
                            var newAssignment = new Assignment()
                            {
                                ID = _brilevioDataObject.AssignmentNextID(),
                                RequestID = SelectedPublicSpeakerRequest.ID,
                                Date = publicSpeakerRequestApproval.Date,
                                Type = AssignmentTypes.AwayPublicTalk,
                                PublicSpeakerCongregationID = _brilevioDataObject.Congregation.ID,
                                OutgoingTalkCongregationID = SelectedPublicSpeakerRequest.RequesterCongregationID,
                                UserID = HelperMethods.SpeakerIDToPersonID(publicSpeakerRequestApproval.SpeakerID),
                                OutlineNumber = publicSpeakerRequestApproval.Outline
                            };
                            _brilevioDataObject.AddUpdateAssignment(newAssignment, false);
                        }
                        else
                        {
                            // An existing assignment only has its outline brought in line with the
                            // approval; its date, speaker and congregations stay unchanged.
                            if (assignment.OutlineNumber != publicSpeakerRequestApproval.Outline)
                            {
                                assignment.OutlineNumber = publicSpeakerRequestApproval.Outline;
                            }
                        }
                    }
                    else
                    {
                        // The matches are snapshotted with ToList before any deletion, so the loop
                        // does not keep walking a query over the list it deletes from.
                        foreach (var myAssignmentToRemove in _brilevioDataObject.AssignmentsList.Where(x => x.Date.Date == publicSpeakerRequestApproval.Date.Date && x.RequestID == SelectedPublicSpeakerRequest.ID).ToList())
                        {
                            _brilevioDataObject.DeleteAssignment(myAssignmentToRemove.ID);

                        }
                    }
                }
            }
            else
            {
                // Rollback restores the saved status, approvals and log, and marks the request as
                // still needing action.
                SendSuccess = false;
                SelectedPublicSpeakerRequest.RequestStatus = originalStatus;
                SelectedPublicSpeakerRequest.ActionRequired = true;
                // The saved approvals are copied again into new objects, so the backup list itself
                // never becomes the request's collection.
                SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals = originalApprovals.ToList().ConvertAll(x => new PublicSpeakerRequestApproval(x)).ToObservableCollection();
                SelectedPublicSpeakerRequest.RequestLog = originalLog;
            }
            // This notification is raised after both success and failure, so the requests list
            // refreshes either way.
            RaisePropertyChanged("RequestsList");
        }

        /// <summary>
        /// Builds one row per week. It starts from the Saturday that GetNextWeekday returns for six
        /// months ago and runs until 18 months from now. A week only gets a row when a weekend
        /// meeting schedule exists with that date.
        /// </summary>
        private void ProcessSetLimitedPublicTalkIncomingSchedule()
        {
            // The collection is cleared in place rather than replaced, so anything bound to it
            // sees the rebuild.
            PublicTalkIncomingSchedule.Clear();
            // This query is deferred, so it is run again for each week inside the loop.
            var assignments =
                _brilevioDataObject.AssignmentsList.Where(x => x.Type == AssignmentTypes.Public);
            //start 6 months back
            var date = HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(-6), DayOfWeek.Saturday);
            // The bound uses the current time as well as the date, so the last Saturday is
            // included when it falls on or before now plus 18 months.
            while (date <= DateTime.Now.AddMonths(18))
            {
                // Only public talk assignments are considered, matched on calendar day.
                var assignment = assignments.FirstOrDefault(x => x.Date.Date == date.Date);
                var congregation = "";
                // Weeks without a request keep the NotRequested status and a blank congregation
                // unless an assignment supplies a name.
                var status = PublicSpeakerRequestStatuses.NotRequested;
                //check if I have an outgoing request
                var myRequest = _brilevioDataObject.PublicSpeakerRequestsList.FirstOrDefault(x => x.Date.Date == date.Date);
                if (myRequest != null)
                {
                    // A confirmed request only shows its status when at least one approval is
                    // Confirmed. It sets no congregation name itself; the name comes from the
                    // week's assignment, if any.
                    if (myRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || myRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                    {
                        if (myRequest.PublicSpeakerRequestApprovals.Any(x => x.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                        {
                            status = myRequest.RequestStatus;
                        }
                    }
                    // Pending or approved-but-unconfirmed requests show the requested
                    // congregation. For example, a NewRequest with no assignment gives that
                    // congregation's name and the NewRequest status.
                    if (myRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || myRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited || myRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                    {
                        congregation = _brilevioDataObject.GetPublicSpeakerCongregationName(myRequest.RequestedCongregationID, null);
                        status = myRequest.RequestStatus;
                    }
                }
                //check if there is assignment
                if (assignment != null)
                {
                    // An assignment overrides the request's congregation name. A typed name wins
                    // over the looked-up name.
                    if (!string.IsNullOrWhiteSpace(assignment.OtherCongregationName))
                    {
                        //use name set
                        congregation = assignment.OtherCongregationName;
                    }
                    else
                    {
                        congregation =
                            _brilevioDataObject.GetPublicSpeakerCongregationName(assignment.PublicSpeakerCongregationID, assignment);
                    }
                }

                // This match uses full DateTime equality, unlike the calendar-day matches above.
                var mtg = _brilevioDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date == date);
                if (mtg != null)
                {
                    var displayWeekendSchedule = new DisplayWeekendSchedule()
                    {
                        Date = date,
                        Congregation = congregation,
                        HasEvent = (HelperMethods.GetCongregationEventThisWeekend(_brilevioDataObject, date) != null),
                        NoMeeting = mtg.NoMeeting,
                        PublicSpeakerSharingRequestStatus = status
                    };
                    PublicTalkIncomingSchedule.Add(displayWeekendSchedule);
                }
                // Each loop moves forward exactly one week, so every row stays on the same
                // weekday.
                date = date.AddDays(7);
            }
        }

        /// <summary>
        /// Asks for confirmation before changing the outline of an approval that is already
        /// approved. A yes marks the request as changed, with an outline change, but not yet sent.
        /// </summary>
        public void ChangeApprovedSpeakerOutlineNumber()
        {
            if (SelectedPublicSpeakerRequestApproval != null)
            {
                // Choosing the same outline again does nothing, so no dialog appears.
                if (SelectedPublicSpeakerRequestApproval.Outline != SelectedApprovedOutlineNumber)
                {
                    var dialog = new CustomQuestionMediumView(_brilevioDataObject.ProgramUI.PublicSpeakerSharingOutlineAlreadyApproved, _brilevioDataObject.ProgramUI.AreYouSure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    var result = dialog.ShowDialog();
                    // ShowDialog returns a nullable bool, so a closed window (null) is handled the
                    // same as a No.
                    if (result == true )
                    {
                        _requestChangedNotSent = true;
                        _requestOutlineChanged = true;
                        SelectedPublicSpeakerRequestApproval.Outline = SelectedApprovedOutlineNumber;
                        // The item's Outline is changed in place, so the collection property is
                        // raised to refresh its bindings.
                        RaisePropertyChanged(nameof(PublicSpeakerRequestApprovals));
                    }
                }
            }
        }


        /// <summary>
        /// Starts a new outgoing request for a single date, with at most one requested speaker, and
        /// shows the editor modally. The dialog result is not used here.
        /// </summary>
        public void ProcessOutgoingNewRequest(string selectedPublicSpeakerRequestedCongregationID, DateTime selectedPublicSpeakerRequestDate, string selectedRequestedSpeakerID, int selectedOutline)
        {
            // Resetting these first means a previous request's unsent flags never carry over into
            // the new one.
            SendSuccess = false;
            _requestChangedNotSent = false;
            _requestOutlineChanged = false;
            // The congregation ID must match a listed congregation, because its ID and CircuitID
            // are read further down.
            SelectedPublicSpeakerRequestedCongregation =
                _brilevioDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x =>
                    x.ID == selectedPublicSpeakerRequestedCongregationID);
            SelectedRequestedDate = selectedPublicSpeakerRequestDate;
            // The schedule has to be rebuilt before the lookup. FindIndex gives -1 when the date
            // has no row, for example when it is outside the six-months-back to 18-months-ahead
            // window.
            ProcessSetLimitedPublicTalkIncomingSchedule();
            SelectedPublicTalkIncomingScheduleIndex = PublicTalkIncomingSchedule.ToList().FindIndex(x => x.Date.Date == selectedPublicSpeakerRequestDate.Date);
            // Only speakers from the requested congregation can be picked, sorted by last name.
            PublicSpeakersCanRequest =
                _brilevioDataObject.PublicSpeakersList.Where(x =>
                                                            x.CongregationID == SelectedPublicSpeakerRequestedCongregation.ID)
                              .OrderBy(x => x.LastName).ToList().ToObservableCollection();
            PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequestApproval>();
            // Date holds when the request was created, and the requested talk date goes into
            // RequestedDates.
            NewEditOutgoingPublicSpeakerRequest = new PublicSpeakerRequest()
            {
                ID = _brilevioDataObject.PublicSpeakerRequestsNextID(),
                CircuitID = SelectedPublicSpeakerRequestedCongregation.CircuitID,
                Date = DateTime.Now,
                RequesterCongregationID = _brilevioDataObject.Congregation.ID,
                RequestedCongregationID = SelectedPublicSpeakerRequestedCongregation.ID,
                RequestStatus = PublicSpeakerRequestStatuses.NewRequest,
                RequestedDates = new ObservableCollection<DateTime>() { selectedPublicSpeakerRequestDate }//will only ever have 1 date
            };

            //add speaker to request
            if (!string.IsNullOrWhiteSpace(selectedRequestedSpeakerID))
            {
                var requestedOutlines = new ObservableCollection<int> {};
                // An outline of 0 or less means none was chosen. The pair then has no outlines,
                // and SetSelectedRequestedPublicSpeakerData falls back to the speaker's first
                // talk.
                if (selectedOutline > 0)
                {
                    //load selected outline
                    requestedOutlines.Add(selectedOutline);
                }

                NewEditOutgoingPublicSpeakerRequest.RequestedSpeakersAndOutlines.Add(
                    new PublicSpeakerRequestSpeakerAndOutlinePair()
                    {
                        SpeakerID = selectedRequestedSpeakerID,
                        Outlines = requestedOutlines
                    });
            }


            // Both properties now refer to the same object, so edits made in the dialog show
            // through either one.
            SelectedPublicSpeakerRequest = NewEditOutgoingPublicSpeakerRequest;
            var newRequest = new PublicSpeakerSharingNewEditRequestView() { Owner = Application.Current.MainWindow, DataContext = this };
            var result = newRequest.ShowDialog();
        }

        /// <summary>
        /// Opens an outgoing request by ID. With the default 0 it reuses the request that is
        /// already selected. Unreplied requests go to the editor and all others to the reply view.
        /// </summary>
        public void ProcessOutgoingOpenRequest(int publicSpeakerRequestID = 0)
        {
            SendSuccess = false;
            _requestChangedNotSent = false;
            _requestOutlineChanged = false;
            PublicSpeakerRequestApprovals = new ObservableCollection<PublicSpeakerRequestApproval>();
            // If no request has the given ID, SelectedPublicSpeakerRequest becomes null and no
            // view opens.
            if (publicSpeakerRequestID > 0)
            {
                OutgoingRequestsSelected = true;
                SelectedPublicSpeakerRequest =
                    _brilevioDataObject.PublicSpeakerRequestsList.FirstOrDefault(x => x.ID == publicSpeakerRequestID);
            }

            if (SelectedPublicSpeakerRequest != null)
            {
                PublicSpeakersCanRequest =
                    _brilevioDataObject.PublicSpeakersList.Where(x =>
                                                                x.CongregationID == SelectedPublicSpeakerRequest.RequestedCongregationID)
                                  .OrderBy(x => x.LastName).ToList().ToObservableCollection();
                // The dialog edits these copies, so the stored request's approvals only change
                // when a reply is sent.
                PublicSpeakerRequestApprovals =
                    SelectedPublicSpeakerRequest.PublicSpeakerRequestApprovals.ToList()
                                                .ConvertAll(x => new PublicSpeakerRequestApproval(x))
                                                .ToObservableCollection();
                //load PublicSpeakerRequestsRequestedSpeakersAndOutlines
                SelectedPublicSpeakerRequestRequestedSpeakersAndOutlines = SelectedPublicSpeakerRequest.RequestedSpeakersAndOutlines.ToList();
                SelectedPublicSpeakerRequestRequestedDates = SelectedPublicSpeakerRequest.RequestedDates.ToList();
                // The editable request is built from the selected one. A NewRequest reopened for
                // editing is marked Edited on that copy only, and the next check still reads the
                // original status.
                NewEditOutgoingPublicSpeakerRequest = new PublicSpeakerRequest(SelectedPublicSpeakerRequest);
                if (NewEditOutgoingPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest)
                {
                    NewEditOutgoingPublicSpeakerRequest.RequestStatus = PublicSpeakerRequestStatuses.Edited;
                }

                // NewRequest and Edited have had no reply yet, so they reopen in the editor; any
                // other status opens the reply view.
                if (SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || SelectedPublicSpeakerRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited)
                {
                    ProcessSetLimitedPublicTalkIncomingSchedule();
                    // A request with no dates gives DateTime's default value, which matches no
                    // schedule row, so the index becomes -1.
                    var requestedDate = SelectedPublicSpeakerRequest.RequestedDates.FirstOrDefault();
                    SelectedPublicTalkIncomingScheduleIndex = PublicTalkIncomingSchedule.ToList().FindIndex(x => x.Date.Date == requestedDate.Date);
                    var newRequest = new PublicSpeakerSharingNewEditRequestView() { Owner = Application.Current.MainWindow, DataContext = this };
                    var result = newRequest.ShowDialog();
                    // A non-true result only warns when a change was made and not sent; the
                    // warning's own result is ignored.
                    if (result != true)
                    {
                        if (_requestChangedNotSent)
                        {
                            var warningDialog = new CustomWarningInformationView(_brilevioDataObject.ProgramUI.PublicSpeakerSharingChangesMadeNotSent)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            var warningResult = warningDialog.ShowDialog();
                        }
                    }
                }
                else
                {
                    // The heading is set before the shared reply view opens, so that view shows
                    // the outgoing-reply title.
                    PublicSpeakerSharingIncomingRequestAndOutgoingReplyHeading =
                        _brilevioDataObject.ProgramUI.OutgoingRequestReply;
                    var requestView = new PublicSpeakerSharingIncomingRequestAndOutgoingReplyView() { Owner = Application.Current.MainWindow, DataContext = this };
                    var result = requestView.ShowDialog();
                    if (result != true)
                    {
                        if (_requestChangedNotSent)
                        {
                            var warningDialog = new CustomWarningInformationView(_brilevioDataObject.ProgramUI.PublicSpeakerSharingChangesMadeNotSent)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            var warningResult = warningDialog.ShowDialog();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Lists the outlines the selected speaker can give. For each one it finds the latest
        /// public talk assignment with that outline number, by any speaker, and records its date
        /// and speaker's last name.
        /// </summary>
        public void SetOutlinesSpeakerCanGive()
        {
            if (SelectedPublicSpeaker != null)
            {
                // Outlines come from the program-language list, filtered to the talk numbers on
                // the speaker's record.
                OutlinesSpeakerCanGive =
                    _brilevioDataObject.ProgramLanguageOutlines.Where(x =>
                                   SelectedPublicSpeaker.PublicTalkNumbersCanGive.Any(y => y == x.Number))
                                  .ToObservableCollection();//only look at ones they can give

                foreach (var outline in OutlinesSpeakerCanGive)
                {
                    // OrderByDescending on Date makes FirstOrDefault the most recent assignment,
                    // whether past or future.
                    var assignment = _brilevioDataObject.AssignmentsList.Where(x =>
                                                       x.Type == AssignmentTypes.Public &&
                                                       x.OutlineNumber == outline.Number)
                                                   .OrderByDescending(x => x.Date)
                                                   .FirstOrDefault();
                    if (assignment != null)
                    {
                        outline.LastGiven = assignment.Date;
                        // A talk given by this congregation's own speaker is named from the
                        // persons list. A blank or other congregation ID uses the public speaker
                        // lookup instead.
                        if (!string.IsNullOrWhiteSpace(assignment.PublicSpeakerCongregationID) && assignment.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                        {
                            outline.LastGivenName = _brilevioDataObject.GetPersonLastName(assignment.SpeakerID);
                        }
                        else
                        {
                            outline.LastGivenName = _brilevioDataObject.GetPublicSpeakerLastName(assignment.SpeakerID, assignment);
                        }
                    }
                    else
                    {
                        // An outline with no matching public talk gets no date and a blank name.
                        outline.LastGiven = null;
                        outline.LastGivenName = "";
                    }
                }
            }
            else
            {
                // With no speaker selected the list is replaced with an empty one instead of
                // keeping the previous speaker's outlines.
                OutlinesSpeakerCanGive = new ObservableCollection<Outline>();
            }
        }
    }
}
