/*
 * Builds MainViewModel's quick-step commands, which fill the email view with a template and
 * recipients for public talk reminders, invitations, confirmation requests, hospitality reminders,
 * app invitations and group mailings; it also holds the app data sync and program password reset
 * commands. Many commands run in the same order: ResetEmailState, raise IsProcessingQuickStep,
 * choose a template with PrepareEmailTemplate, gather recipients, lower the flag and call
 * ShowEmailView. Recipients come either from an EmailViewModel special filter plus RefreshEmails,
 * or from an explicit AddRecipientEmails call. The two invitation batches scan inside Task.Run and
 * send each match back to the UI thread with Dispatcher.Invoke. Each ICommand getter builds a new
 * RelayCommand every time it is read.
 */
#pragma warning disable CS0105
using ImageResizer;
using MicroMvvm;
using Microsoft.CSharp;
using Microsoft.Win32;
using MimeKit;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using QRCoder;
using Spire.Doc;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Linq;
using System.Management;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using thinkgeo = ThinkGeo.Core;
using thinkwpf = ThinkGeo.UI.Wpf;
// ReSharper disable once TooWideLocalVariableScope
// ReSharper disable once StringLiteralTypo
namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Takes an optional date and opens PublicTalkQuickStepDialog to pick a reminder,
        /// confirmation or invitation. Recipients come from the current filter period, and the
        /// coordinators the user chose in the dialog are added as CC.
        /// </summary>
        public ICommand QuickStepSendPublicTalkReminderConfirmationOrInvitation
        {
            get
            {
                return new RelayCommand<DateTime?>(a =>
                {
                    // When the date is null, SelectedEmailFilterPeriod keeps whatever value it had
                    // after ClearEmailLists.
                    var enteredDate = a;
                    // State is reset before QuickStepOption is set, so the dialog sees this quick
                    // step and not a leftover one.
                    ResetEmailState();
                    QuickStepOption = NWS_Desktop.UI_Objects.Enums.PrintoutTypes.PublicTalkReminderConfirmationOrInvitation;

                    EmailViewModel.ClearEmailLists();
                    if (enteredDate != null)
                    {
                        // Picks the filter period whose week contains the entered date: the period
                        // start must be on or before the date and start + 6 days on or after
                        // it. Example: a period starting Saturday 1st covers dates from the 1st
                        // through the 7th. FindIndex returns -1 when no period matches.
                        EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex(date => date.Date.Date <= enteredDate.Value && date.Date.AddDays(6) >= enteredDate.Value);
                    }

                    // The dialog binds to this view model, so QuickStepSelectedPublicTalkEmailType
                    // and the two copy-coordinator flags read below are set there.
                    var messageBoxWindow = new PublicTalkQuickStepDialog { Owner = Application.Current.MainWindow, DataContext = this };
                    // ShowDialog returns false or null on cancel, and then nothing beyond the
                    // reset and the filter-period choice happens.
                    if (messageBoxWindow.ShowDialog() == true)
                    {
                        IsProcessingQuickStep = true;

                        // Email type 0 maps to the reminder template, 1 to the outgoing
                        // confirmation and 2 to the invitation. Any other value prepares no
                        // template but still collects recipients.
                        if (QuickStepSelectedPublicTalkEmailType == 0)
                        {
                            PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.ReminderConfirmationOrInvitation, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.PublicTalkReminder);
                        }
                        else if (QuickStepSelectedPublicTalkEmailType == 1)
                        {
                            PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.ReminderConfirmationOrInvitation, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.PublicTalkConfirmationOutgoing);
                        }
                        else if (QuickStepSelectedPublicTalkEmailType == 2)
                        {
                            PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.ReminderConfirmationOrInvitation, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.PublicTalkInvitation);
                        }

                        // The filter is set and RefreshEmails is called before PersonsToEmail is
                        // read below, so the first-person check sees the list for this period.
                        EmailViewModel.SelectedSpecialEmailFilter = (int)NWS_Desktop.UI_Objects.Enums.EmailFilterOptions.PublicTalkCurrentFilterPeriod;
                        EmailViewModel.RefreshEmails();

                        List<Person> selectedPersonList = new List<Person>();
                        #region data checking
                        var emailInfo = string.Empty;

                        // see if the first item in the list has an email address, which is required for BCC
                        var checkPerson = EmailViewModel.PersonsToEmail.FirstOrDefault();
                        // Adds a warning when the filtered list is empty or its first person has a
                        // blank email. The warning is shown but does not stop the quick step.
                        if (checkPerson == null || (checkPerson != null && string.IsNullOrWhiteSpace(checkPerson.Email)))
                        {
                            emailInfo += Environment.NewLine + Environment.NewLine + "* Reserving cong email from Public Talk Email Setings means the filtered Public Speakers can not have an email address assigned to them. Are you sure you want to continue?";
                        }

                        // Only the first filtered person's congregation is checked. If several
                        // speakers come from different congregations, only that one coordinator is
                        // copied.
                        if (QuickStepCopyTheirPublicTalkCoordinator && checkPerson != null)
                        {
                            // The speaker's CongregationID is matched against
                            // PublicSpeakerCongregationsList IDs. No match falls through to the
                            // "no coordinator found" text.
                            var myPublicSpeakerCongregation = NWSDataObject.PublicSpeakerCongregationsList.FirstOrDefault(item => item.ID == checkPerson.CongregationID);

                            if (myPublicSpeakerCongregation != null && !string.IsNullOrWhiteSpace(myPublicSpeakerCongregation.Name)
                                && !string.IsNullOrWhiteSpace(myPublicSpeakerCongregation.PTCEmail))
                            {
                                // A temporary Person is built from the congregation's PTC name and
                                // email. It gets a fresh ID from GenerateUniquePersonId so it is
                                // not confused with stored persons.
                                Person ptcPerson = new Person()
                                {
                                    CongregationID = myPublicSpeakerCongregation.ID,
                                    ID = NWSDataObject.GenerateUniquePersonId(),
                                    FirstName = myPublicSpeakerCongregation.PTCFirstName,
                                    LastName = myPublicSpeakerCongregation.PTCLastName,
                                    Gender = Gender.Male,
                                    Email = myPublicSpeakerCongregation.PTCEmail
                                };
                                if (ptcPerson != null && !selectedPersonList.Contains(ptcPerson))
                                {
                                    selectedPersonList.Add(ptcPerson);
                                }
                            }
                            else
                            {
                                // Used when the congregation is missing or lacks a name or PTC
                                // email. The message names the neighbor congregation only
                                // generically.
                                emailInfo += Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + " " + NWSDataObject.ProgramUI.NeighborCongregation + ":" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                            }
                        }

                        if (QuickStepCopyYourPublicTalkCoordinator)
                        {
                            // The local coordinator is looked up through
                            // Congregation.PublicTalkCoordinatorPersonID with MatchesPersonIDOrID.
                            // If no person matches, nothing is added and no warning is given.
                            var ptcPerson = NWSDataObject.PersonsListHere.FirstOrDefault(item => item.MatchesPersonIDOrID(NWSDataObject.Congregation.PublicTalkCoordinatorPersonID));
                            if (ptcPerson != null)
                            {
                                var ptcFirstName = ptcPerson.FirstName;
                                var ptcLastName = ptcPerson.LastName;
                                var ptcEmail = ptcPerson.Email;

                                // Replaces the coordinator's own address with the congregation's
                                // public talks address, but only when that option is on and the
                                // address is not blank.
                                if (NWSDataObject.CongregationSchedule.UseCongregationPublicTalksEmail && !string.IsNullOrWhiteSpace(NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail))
                                {
                                    ptcEmail = NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail;
                                }

                                // Both a first name and an email are required. Otherwise the local
                                // congregation's name is appended to the warning text instead.
                                if (!string.IsNullOrWhiteSpace(ptcFirstName) && !string.IsNullOrWhiteSpace(ptcEmail))
                                {
                                    Person thisCongregationPtcPerson = new Person()
                                    {
                                        CongregationID = NWSDataObject.Congregation.ID,
                                        ID = NWSDataObject.GenerateUniquePersonId(),
                                        FirstName = ptcFirstName,
                                        LastName = ptcLastName,
                                        Gender = Gender.Male,
                                        Email = ptcEmail
                                    };
                                    if (thisCongregationPtcPerson != null && !selectedPersonList.Contains(thisCongregationPtcPerson))
                                    {
                                        selectedPersonList.Add(thisCongregationPtcPerson);
                                    }
                                }
                                else
                                {
                                    emailInfo += Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + " " + NWSDataObject.Congregation.Name + ":";
                                }
                            }
                        }
                        // Coordinators go in as CC, unlike the BCC used by the other quick steps,
                        // so the list is only passed when non-empty.
                        if (selectedPersonList.Count > 0)
                        {
                            EmailViewModel.AddRecipientEmails(selectedPersonList, EmailSendMode.CcAll);
                        }

                        if (!string.IsNullOrEmpty(emailInfo))
                        {
                            // The dialog's result is not read, so processing carries on to the
                            // email view whatever the user clicks.
                            new InfoDialog(emailInfo, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        }
                        #endregion

                        // The flag is lowered just before the view switch, after all lookups and
                        // the info dialog.
                        IsProcessingQuickStep = false;
                        ShowEmailView();
                    }
                });
            }
        }
        /// <summary>
        /// Takes an Assignment and opens the same dialog, offering a reminder or a confirmation
        /// request to the one speaker of that assignment. A null assignment only resets and clears
        /// state.
        /// </summary>
        public ICommand QuickStepSendAwayPublicTalkReminderConfirmation
        {
            get
            {
                return new RelayCommand<NWS_Desktop.Models.Assignment>(a =>
                {
                    NWS_Desktop.Models.Assignment selectedAssignment = a;
                    ResetEmailState();
                    QuickStepOption = NWS_Desktop.UI_Objects.Enums.PrintoutTypes.PublicTalkReminderOrConfirmation;

                    EmailViewModel.ClearEmailLists();
                    if (selectedAssignment != null)
                    {
                        // Unlike the date-based command, this needs a filter period whose start
                        // date equals the assignment date exactly. Otherwise FindIndex gives -1.
                        EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex(date => date.Date.Date == selectedAssignment.Date.Date);

                        var messageBoxWindow = new PublicTalkQuickStepDialog { Owner = Application.Current.MainWindow, DataContext = this };
                        if (messageBoxWindow.ShowDialog() == true)
                        {
                            IsProcessingQuickStep = true;

                            // Only types 0 and 1 prepare a template here. Type 2, which is an
                            // invitation elsewhere, leaves the template unset.
                            if (QuickStepSelectedPublicTalkEmailType == 0)
                            {
                                PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.ReminderConfirmationOrInvitation, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.AssignmentReminder);
                            }
                            else if (QuickStepSelectedPublicTalkEmailType == 1)
                            {
                                PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.ReminderConfirmationOrInvitation, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.AssignmentConfirmationRequestOutgoing);
                            }
                            // The recipient is found among the filtered persons by user ID, public
                            // speaker ID or global ID, in that call's matching rules. If none
                            // matches, no recipient is added.
                            var person = EmailViewModel.EmailToPersonsFilteredList.FirstOrDefault(item => item.MatchesPersonIDPublicSpeakerIDorGlobalID(selectedAssignment.UserID, selectedAssignment.PublicSpeakerID, selectedAssignment.PublicSpeakerGlobalID));
                            if (person != null)
                            {
                                EmailViewModel.AddRecipientEmails(new List<NWS_Desktop.Models.Person>() { person }, EmailSendMode.BccAll);
                            }

                            IsProcessingQuickStep = false;
                            ShowEmailView();
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Scans past and near-future talks for public speakers and queues a talk invitation for
        /// each one's next open date, then shows the invitation template if any recipients
        /// resulted.
        /// </summary>
        public ICommand QuickStepSendUpcomingPublicTalkAssignmentsToAppointedBrothers
        {
            get
            {
                // The async lambda returns at the first await, so the UI stays responsive while
                // the two Task.Run scans work.
                return new RelayCommand(async () =>
                {
                    ResetEmailState();
                    IsProcessingQuickStep = true;


                    // Collects speaker IDs of weekend meetings from 56 days before the week start
                    // returned by GetStartOfWeekSaturday up to that day. For a week start of the
                    // 10th, the window runs from 56 days earlier through the 10th. IDs may repeat.
                    var speakersInPastXWeeks = NWSDataObject.WeekendMeetingSchedules.Where(item => item.Date.Date <= DateTime.Now.GetStartOfWeekSaturday().Date &&
                                                                                     item.Date.Date >= DateTime.Now.GetStartOfWeekSaturday().AddDays(-8 * 7).Date &&
                                                                                     item.PublicSpeakerID > 0).Select(x => x.PublicSpeakerID).ToList();

                    // include assigned speakers to talks in close future            
                    var assignedPublicTalkSpeakersInFuture = NWSDataObject.AssignmentsList.Where(item => item.Date.Date <= DateTime.Now.GetStartOfWeekSaturday().AddDays(7 * 5).Date && item.Date.Date >= DateTime.Now.GetStartOfWeekSaturday().Date
                                                                                            && item.PublicSpeakerID > 0 && item.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.TalkSchedule).Select(x => x.PublicSpeakerID).ToList();

                    // process list of speakers in past X weeks
                    await Task.Run(() =>
                    {
                        // Each pass rereads IsProcessingQuickStep, so clearing the flag while the
                        // loop runs breaks out at the next speaker.
                        foreach (var speakerID in speakersInPastXWeeks)
                        {
                            if (IsProcessingQuickStep == true)
                            {
                                // The speaker ID is resolved among local persons. Persons not
                                // flagged IsPublicSpeaker are skipped.
                                var speaker = NWSDataObject.PersonsListHere.FirstOrDefault(item => item.ID == speakerID);
                                if (speaker != null && speaker.IsPublicSpeaker)
                                {
                                    // The matching public speaker entry is found by GlobalID. It
                                    // carries the weekend dates that speaker can be offered.
                                    var ps = NWSDataObject.PublicSpeakersList.FirstOrDefault(item => item.GlobalID == speaker.GlobalID);
                                    if (ps != null && ps.WeekendMeetingScheduleList.Count > 0)
                                    {
                                        // Dates this speaker refused are collected so they are
                                        // never offered.
                                        var refusedDates = NWSDataObject.RefusedDatesList.Where(item => item.GlobalID == ps.GlobalID).ToList();

                                        // Picks the earliest unassigned date strictly after the
                                        // week start that is not a refused date. If none is left,
                                        // the speaker gets no invitation.
                                        var nextWeekendMeetingDate = ps.WeekendMeetingScheduleList.Where(item => item.Date.Date > DateTime.Now.GetStartOfWeekSaturday().Date && !item.IsAssigned).OrderBy(item => item.Date).Where(item => !refusedDates.Select(x => x.Date.Date).Contains(item.Date.Date)).FirstOrDefault();
                                        if (nextWeekendMeetingDate != null)
                                        {
                                            // AddSpeakerTalkInvitation runs on the UI thread, and
                                            // Invoke blocks this worker until it finishes, so
                                            // additions arrive one at a time in loop order.
                                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                EmailViewModel.AddSpeakerTalkInvitation(NWSDataObject, this, nextWeekendMeetingDate, speaker.GlobalID);
                                            });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    });

                    // process list of future assigned talk dates
                    await Task.Run(() =>
                    {
                        // Same scan as above, for speakers already booked in the coming weeks.
                        // Clearing IsProcessingQuickStep also stops this loop.
                        foreach (var speakerID in assignedPublicTalkSpeakersInFuture)
                        {
                            if (IsProcessingQuickStep == true)
                            {
                                var speaker = NWSDataObject.PersonsListHere.FirstOrDefault(item => item.ID == speakerID);
                                if (speaker != null && speaker.IsPublicSpeaker)
                                {
                                    var ps = NWSDataObject.PublicSpeakersList.FirstOrDefault(item => item.GlobalID == speaker.GlobalID);
                                    if (ps != null && ps.WeekendMeetingScheduleList.Count > 0)
                                    {
                                        var refusedDates = NWSDataObject.RefusedDatesList.Where(item => item.GlobalID == ps.GlobalID).ToList();

                                        // close future speeches, only if next week is not assigned. 
                                        var isNextDateAssigned = ps.WeekendMeetingScheduleList.Where(item => item.Date.Date > DateTime.Now.GetStartOfWeekSaturday().Date &&
                                                                                                item.Date.Date == DateTime.Now.GetStartOfWeekSaturday().AddDays(7).Date).OrderBy(item => item.Date).Where(item => item.IsAssigned).Any();
                                        if (!isNextDateAssigned)
                                        {
                                            // Candidates are unassigned dates later than one week
                                            // after the week start, excluding refused dates, so
                                            // the next week itself is never offered here.
                                            var personsWeekendMeetingSchedules = ps.WeekendMeetingScheduleList.Where(item => item.Date.Date > DateTime.Now.GetStartOfWeekSaturday().AddDays(7).Date && !item.IsAssigned).OrderBy(item => item.Date).Where(item => !refusedDates.Select(x => x.Date.Date).Contains(item.Date.Date));

                                            if (personsWeekendMeetingSchedules.Any())
                                            {
                                                // The earliest remaining candidate date is what the
                                                // invitation is built around.
                                                var nextWeekendMeetingDate = personsWeekendMeetingSchedules.OrderBy(item => item.Date).Select(item => item.Date).FirstOrDefault();
                                                if (nextWeekendMeetingDate != null)
                                                {
                                                    // The call is marshalled to the UI thread just as in
                                                    // the first loop.
                                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        EmailViewModel.AddSpeakerTalkInvitation(NWSDataObject, this, nextWeekendMeetingDate, speaker.GlobalID);
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    });

                    // The flag is lowered after both scans complete, before the template and view
                    // are chosen.
                    IsProcessingQuickStep = false;

                    // The template is prepared only when the scans produced filtered recipients.
                    // Otherwise the email view opens without it.
                    if (EmailViewModel.EmailToPersonsFilteredList.Count > 0)
                    {
                        PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.RequestsToPublicTalkSpeakers, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.PublicTalkInvitation);
                    }


                    ShowEmailView();

                });
            }
        }
        /// <summary>
        /// Starts SendVisitingSpeakerInvitations, which queues invitations to coordinators or
        /// visiting speakers for upcoming talks.
        /// </summary>
        public ICommand QuickStepSendVisitingSpeakerInvitationsToPublicTalkCoordinators
        {
            get
            {
                return new RelayCommand(SendVisitingSpeakerInvitations);
            }
        }

        /// <summary>
        /// async void: the command returns at the await, and the rest runs back on the calling
        /// context after the scan.
        /// </summary>
        private async void SendVisitingSpeakerInvitations()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;


            // Builds distinct date and congregation pairs from today onward for TalkSchedule
            // assignments that have a speaker ID or a Part. Anonymous types compare by value, so
            // two talks from one congregation on one date give a single pair.
            var publicTalkCoordinatorConDates = (from assignment in NWSDataObject.AssignmentsList
                                             where assignment.Date.Date >= DateTime.Now.Date &&
                                                   (assignment.PublicSpeakerID > 0 || !string.IsNullOrWhiteSpace(assignment.Part)) &&
                                                   assignment.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.TalkSchedule
                                             select new
                                             {
                                                 assignment.Date,
                                                 CongregationID = assignment.PublicSpeakerCongregationID
                                             }).Distinct().ToList();

            // process weekend meeting Schedules     
            await Task.Run(() =>
            {
                // The list holds only TalkSchedule, so the type test inside the loop keeps just
                // talk assignments, compared by their names.
                var assignmentTypes = new List<NWS_Desktop.UI_Objects.Enums.AssignmentTypes>();
                assignmentTypes.Add(NWS_Desktop.UI_Objects.Enums.AssignmentTypes.TalkSchedule);
                foreach (var publicTalkCoordinatorConDate in publicTalkCoordinatorConDates)
                {
                    // The pair loop stops as soon as IsProcessingQuickStep reads false.
                    if (IsProcessingQuickStep == true)
                    {
                        // Gathers every talk assignment for this date and congregation, then
                        // handles each one.
                        var tempPublicSpeakersList = NWSDataObject.AssignmentsList.Where(item => item.Date.Date == publicTalkCoordinatorConDate.Date.Date &&
                                                                                                        (item.PublicSpeakerID > 0 || !string.IsNullOrWhiteSpace(item.Part)) &&
                                                                                                         item.PublicSpeakerCongregationID == publicTalkCoordinatorConDate.CongregationID &&
                                                                                                         assignmentTypes.Any(x => x.ToString() == item.Type.ToString())).ToList();
                        foreach (var assignment in tempPublicSpeakersList)
                        {
                            // Skips assignments with neither a user nor a visiting speaker name.
                            // It also skips already confirmed talks when visiting speakers are
                            // handled through public talk email.
                            if ((assignment.UserID == 0 && string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName)) ||
                                (NWSDataObject.CongregationSchedule.VisitingSpeakerViaPublicTalkEmail && assignment.PublicTalkEmailStatus == NWS_Desktop.UI_Objects.Enums.PublicTalkEmailStatuses.TalkConfirmed))
                            {
                                continue;
                            }

                            // Needs an unconfirmed weekend meeting on the same date and language
                            // group. A confirmed or missing meeting means no invitation.
                            var weekendMeetingSchedule = NWSDataObject.WeekendMeetingSchedules.Where(item => item.Date.Date == assignment.Date.Date &&
                                                                                                             item.LanguageGroupID == assignment.LanguageGroupID &&
                                                                                                             !item.SpeakerConfirmed).FirstOrDefault();
                            if (weekendMeetingSchedule != null)
                            {
                                // A per-assignment flag can block the coordinator invitation even
                                // when all other checks pass.
                                if (assignment.BlockSendingPublicTalkCoordinatorVisitingSpeakerInvitation)
                                {
                                    continue;
                                }

                                // A known user leads to a coordinator invitation for the speaker's
                                // congregation. Otherwise a named visiting speaker gets an
                                // invitation with the chairman, study time and location.
                                if (assignment.UserID > 0)
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        EmailViewModel.AddCoordinatorSpeakerInvitation(NWSDataObject, this, weekendMeetingSchedule.Date, assignment.LanguageGroupID, assignment.PublicSpeakerCongregationID, assignment.Part);
                                    });
                                }
                                else if (!string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName))
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        EmailViewModel.AddVisitingSpeakerInvitation(NWSDataObject, this, weekendMeetingSchedule.Date, assignment.LanguageGroupID, assignment.Congregation, assignment.Part, assignment.Chairman, assignment.CongregationBibleStudyTime, assignment.MeetingLocation);
                                    });
                                }
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            });

            // The flag is lowered after the worker finishes, so the template choice below sees
            // every invitation added.
            IsProcessingQuickStep = false;

            // The visiting speaker template is prepared only when at least one recipient was
            // added.
            if (EmailViewModel.EmailToPersonsFilteredList.Count > 0)
            {
                PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.RequestsToPublicTalkCoordinators, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.VisitingSpeakerInvitation);
            }

            ShowEmailView();
        }

        public ICommand QuickStepSendConfirmationRequestsToPublicTalkCoordinators
        {
            get
            {
                return new RelayCommand(SendConfirmationRequests);
            }
        }

        /// <summary>
        /// Selects coordinators whose congregations still have unconfirmed upcoming talks and
        /// addresses a confirmation or cancellation request to them by BCC.
        /// </summary>
        private void SendConfirmationRequests()
        {
            ResetEmailState();

            // The special filter is set before reading EmailToPersonsFilteredList. Unlike other
            // quick steps, RefreshEmails is not called here.
            EmailViewModel.SelectedSpecialEmailFilter = (int)NWS_Desktop.UI_Objects.Enums.EmailFilterOptions.PublicTalkCoordinatorsSpeakersToConfirm;

            List<Person> selectedPersonList = new List<Person>();

            foreach (var personInFilteredList in EmailViewModel.EmailToPersonsFilteredList)
            {
                // True when the person's congregation has a future TalkSchedule assignment with a
                // user or visiting name whose weekend meeting on that date and language group is
                // unconfirmed. A null entry yields false.
                var person = personInFilteredList != null && NWSDataObject.AssignmentsList.Where(a => a.Date.Date >= DateTime.Now.Date &&
                                                    a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.TalkSchedule &&
                                                    a.PublicSpeakerCongregationID == personInFilteredList.CongregationID).Any(assignment => NWSDataObject.WeekendMeetingSchedules.Any(item => item.Date.Date == assignment.Date.Date &&
                                                    item.LanguageGroupID == assignment.LanguageGroupID &&
                                                    !item.SpeakerConfirmed && (assignment.UserID > 0 ||
                                                    !string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName))));
                if (person)
                {
                    // Contains keeps the same person from being added twice.
                    if (!selectedPersonList.Contains(personInFilteredList))
                    {
                        selectedPersonList.Add(personInFilteredList);
                    }
                }
            }

            if (selectedPersonList.Count > 0)
            {
                EmailViewModel.AddRecipientEmails(selectedPersonList, EmailSendMode.BccAll);
            }
            // The template is prepared even when no coordinator qualified, so the view opens with
            // an empty recipient list.
            PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailCategories.RequestsToPublicTalkCoordinators, (int)NWS_Desktop.UI_Objects.Enums.QuickStepEmailTemplates.VisitingSpeakerConfirmationOrCancellation);

            ShowEmailView();
        }

        public ICommand QuickStepSendPublicTalkCoordinatorEmail
        {
            get
            {
                return new RelayCommand<string>(SendPublicTalkCoordinatorEmail);
            }
        }

        /// <summary>
        /// Finds the speaker congregation whose PTC email equals the given string exactly. If none
        /// matches, the method does nothing and no view opens.
        /// </summary>
        private void SendPublicTalkCoordinatorEmail(string email)
        {
            ResetEmailState();

            var ptc = NWSDataObject.PublicSpeakerCongregationsList.FirstOrDefault(item => item.PTCEmail == email);
            if (ptc != null)
            {
                // The coordinator filter is set so the coordinator can be found among its filtered
                // persons.
                EmailViewModel.SelectedSpecialEmailFilter = (int)NWS_Desktop.UI_Objects.Enums.EmailFilterOptions.PublicTalkCoordinatorsSpeakersToConfirm;

                // CompareEmailAddress decides the match against the congregation. If no filtered
                // person matches, the view opens without recipients or a template.
                var coordinator = EmailViewModel.EmailToPersonsFilteredList.FirstOrDefault(item => item.CompareEmailAddress(ptc));
                if (coordinator != null)
                {
                    EmailViewModel.AddRecipientEmails(new List<Person>() { coordinator }, EmailSendMode.BccAll);
                }

                ShowEmailView();
            }
        }

        /// <summary>
        /// Addresses a hospitality reminder for next Saturday to the talk's speaker and to whoever
        /// handles hospitality that day. It stops with a message when either is missing.
        /// </summary>
        public ICommand QuickStepSendPublicSpeakerHospitalityReminder
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    EmailViewModel.ClearEmailLists();
                    var nextSaturday = HelperMethods.GetNextWeekday(DateTime.Now, DayOfWeek.Saturday);
                    // Selects the first filter period dated on or after five days before the
                    // current moment, time of day included.
                    EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex(date => date.Date.Date >= DateTime.Now.AddDays(-5));

                    List<Person> selectedPersonList = new List<Person>();

                    // Takes the first TalkSchedule assignment on next Saturday. A local speaker is
                    // looked up in PersonsList by ID, a visiting one in PublicSpeakersList by
                    // GlobalID.
                    var assignment = NWSDataObject.AssignmentsList.Where(a => a.Date.Date == nextSaturday.Date).Where(a => a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.TalkSchedule).FirstOrDefault();
                    Person person = null;
                    if (assignment != null)
                    {
                        if (assignment.PublicSpeakerCongregationID == NWSDataObject.Congregation.ID)
                        {
                            person = NWSDataObject.PersonsList.FirstOrDefault(item => item.ID == assignment.PublicSpeakerID);
                            if (person != null && !selectedPersonList.Contains(person))
                            {
                                selectedPersonList.Add(person);
                            }
                        }
                        else
                        {
                            person = NWSDataObject.PublicSpeakersList.FirstOrDefault(item => item.GlobalID == assignment.PublicSpeakerGlobalID);
                            if (person != null && !selectedPersonList.Contains(person))
                            {
                                selectedPersonList.Add(person);
                            }
                        }
                    }

                    // The Hospitality assignment for the same Saturday decides the second
                    // recipient.
                    var speakerConfirmation = NWSDataObject.AssignmentsList.Where(a => a.Date.Date == nextSaturday.Date).Where(a => a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.Hospitality).FirstOrDefault();
                    if (speakerConfirmation != null)
                    {
                        // A Publisher assignment adds that person. A FieldServiceGroup assignment
                        // adds the group's overseer. Any other AssignTo value adds nobody.
                        if (speakerConfirmation.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.Publisher)
                        {
                            var publisher = NWSDataObject.PersonsListHere.FirstOrDefault(item => item.ID == speakerConfirmation.UserID);
                            if (publisher != null && !selectedPersonList.Contains(publisher))
                            {
                                selectedPersonList.Add(publisher);
                            }
                        }
                        else
                        {
                            if (speakerConfirmation.AssignTo == NWS_Desktop.UI_Objects.Enums.AssignToTypes.FieldServiceGroup)
                            {
                                var fsg = NWSDataObject.FieldServiceGroupsList.Where(i => i.ID == speakerConfirmation.FieldServiceGroupID).FirstOrDefault();
                                if (fsg != null)
                                {
                                    // Only the first overseer found for the group is added.
                                    var pers = NWSDataObject.PersonsListHere.Where(i => i.FieldServiceGroupID == fsg.ID && i.GroupResponsibility == NWS_Desktop.UI_Objects.Enums.GroupResponsibilities.Overseer).FirstOrDefault();
                                    if (pers != null && !selectedPersonList.Contains(pers))
                                    {
                                        selectedPersonList.Add(pers);
                                    }
                                }
                            }
                        }
                    }

                    // Recipients are added before the checks below, so they stay in EmailViewModel
                    // even when the method then returns early.
                    if (selectedPersonList.Count > 0)
                    {
                        EmailViewModel.AddRecipientEmails(selectedPersonList, EmailSendMode.BccAll);
                    }

                    // Both a hospitality assignment and a resolved speaker are required. Otherwise
                    // the same message is shown and the method returns without a template or email
                    // view.
                    if (speakerConfirmation == null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(NWSDataObject.ProgramUI.PublicSpeakerHospitalityReminderNotSentMessage, NWSDataObject.ProgramUI.PublicSpeakerHospitalityReminderNotSentTitle, MessageBoxButton.OK, MessageBoxImage.Question);
                        });

                        return;
                    }
                    else
                    {
                        if (person == null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(NWSDataObject.ProgramUI.PublicSpeakerHospitalityReminderNotSentMessage, NWSDataObject.ProgramUI.PublicSpeakerHospitalityReminderNotSentTitle, MessageBoxButton.OK, MessageBoxImage.Question);
                            });

                            return;
                        }
                    }
                    // This template comes from EmailTemplateCategories, unlike the
                    // QuickStepEmailCategories used by the public talk steps above.
                    PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.EmailTemplateCategories.PublicTalks, (int)NWS_Desktop.UI_Objects.Enums.EmailTemplateID.PublicSpeakerHospitalityReminder);
                    ShowEmailView();
                });
            }
        }

        public ICommand QuickStepSendInvitationEmailToSelectedSharedPerson
        {
            get
            {
                // CanExecute allows the command only when the user has Edit access to congregation
                // administration.
                return new RelayCommand<int?>(SendSharedPersonInvitation, id => NWSDataObject.UserAccess.CongregationAdministration == ViewAccessTypes.Edit);
            }
        }

        private void SendSharedPersonInvitation(int? id)
        {
            // A null or non-positive ID, or one with no matching local person, does nothing and
            // leaves email state untouched.
            if (id != null && id > 0)
            {
                var personToSend = NWSDataObject.PersonsListHere.FirstOrDefault(item => item.MatchesPersonID(id));
                if (personToSend != null)
                {
                    ResetEmailState();

                    IsProcessingQuickStep = true;

                    // Template 1 of the AppPersons category is also used by the all-not-connected
                    // command.
                    PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.EmailTemplateCategories.AppPersons, 1);

                    // Lists are cleared after the template is chosen, so only this one person is
                    // the recipient.
                    EmailViewModel.ClearEmailLists();
                    EmailViewModel.AddRecipientEmails(new List<Person>() { personToSend }, EmailSendMode.BccAll);

                    IsProcessingQuickStep = false;
                    ShowEmailView();
                }
            }
        }

        /// <summary>
        /// Addresses every app person who is not connected and has no alternate ID set, through a
        /// special filter, under the same edit-access rule.
        /// </summary>
        public ICommand QuickStepSendInvitationEmailToAllNotConnectedSharedPersons
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    IsProcessingQuickStep = true;
                    // The template is prepared before the filter is set and refreshed, which is
                    // the order each filter-based app command here uses.
                    PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.EmailTemplateCategories.AppPersons, 1);

                    EmailViewModel.SelectedSpecialEmailFilter = (int)NWS_Desktop.UI_Objects.Enums.EmailFilterOptions.AppPersonsNotConnectedNoAlternateIdSet;
                    EmailViewModel.RefreshEmails();

                    IsProcessingQuickStep = false;
                    ShowEmailView();

                }, () => NWSDataObject.UserAccess.CongregationAdministration == ViewAccessTypes.Edit);
            }
        }

        /// <summary>
        /// Uses template 2 for persons and COs with no app data whose first email was already sent.
        /// No CanExecute is given, so it is always enabled.
        /// </summary>
        public ICommand QuickStepSendAppInvitationEmailToNotConnectedAppPersons
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    IsProcessingQuickStep = true;
                    PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.EmailTemplateCategories.AppPersons, 2);

                    EmailViewModel.SelectedSpecialEmailFilter = (int)NWS_Desktop.UI_Objects.Enums.EmailFilterOptions.PersonsAndCOsWithNoAppDataFirstEmailSent;
                    EmailViewModel.RefreshEmails();

                    IsProcessingQuickStep = false;
                    ShowEmailView();

                });
            }
        }
        public ICommand QuickStepSendAppInvitationEmailToPerson
        {
            get
            {
                return new RelayCommand<NWS_Desktop.Models.Person>(
                    a =>
                    {
                        var personToSend = a;
                        // Execute rechecks the CanExecute condition, so a direct call with a null
                        // or non-app person does nothing.
                        if (personToSend != null && personToSend.IsAppPerson)
                        {
                            ResetEmailState();

                            IsProcessingQuickStep = true;

                            PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.EmailTemplateCategories.AppPersons, 2);
                            EmailViewModel.AddRecipientEmails(new List<Person>() { personToSend }, EmailSendMode.BccAll);

                            IsProcessingQuickStep = false;
                            ShowEmailView();

                        }
                    },
                    a =>
                    {
                        // Enables the command only for a non-null person flagged IsAppPerson.
                        return a != null && a.IsAppPerson;
                    }
                    );
            }
        }

        /// <summary>
        /// Same template 2, with the committee filter for not-connected app persons without an
        /// alternate ID.
        /// </summary>
        public ICommand QuickStepSendAppInvitationEmailToCO
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    IsProcessingQuickStep = true;
                    PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.EmailTemplateCategories.AppPersons, 2);

                    EmailViewModel.SelectedSpecialEmailFilter = (int)NWS_Desktop.UI_Objects.Enums.EmailFilterOptions.CommitteeAppPersonsNotConnectedNoAlternateIdSet;
                    EmailViewModel.RefreshEmails();

                    IsProcessingQuickStep = false;
                    ShowEmailView();

                });
            }
        }


        public ICommand QuickStepSendEmailToAppPersonsWithOldVersion
        {
            get
            {
                return new RelayCommand(SendOldVersionEmailToAppPersons);
            }
        }

        /// <summary>
        /// Selects app persons with a connection ID and an old version through the filter, using
        /// the multi-day app update template.
        /// </summary>
        private void SendOldVersionEmailToAppPersons()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;

            PrepareEmailTemplate((int)NWS_Desktop.UI_Objects.Enums.EmailTemplateCategories.AppPersons, (int)NWS_Desktop.UI_Objects.Enums.EmailTemplateID.AppUpdateMultipleNumberOfDays);
            EmailViewModel.SelectedSpecialEmailFilter = (int)NWS_Desktop.UI_Objects.Enums.EmailFilterOptions.AppPersonsWithConnectionIDAndFreqOldVersion;
            EmailViewModel.RefreshEmails();

            IsProcessingQuickStep = false;
            ShowEmailView();
        }

        public ICommand QuickStepSendEmailToFieldServiceGroup
        {
            get
            {
                return new RelayCommand(SendEmailToFieldServiceGroup, CanSendToFieldServiceGroup);
            }
        }

        /// <summary>
        /// Precondition of SendEmailToFieldServiceGroup, which reads SelectedFieldServiceGroup.ID.
        /// Only the command's CanExecute applies this check.
        /// </summary>
        private bool CanSendToFieldServiceGroup()
        {
            return GroupsAndFamiliesFieldServiceGroupsViewModel.SelectedFieldServiceGroup != null;
        }

        /// <summary>
        /// Every local person in the selected group is addressed by BCC, and no template is
        /// prepared.
        /// </summary>
        private void SendEmailToFieldServiceGroup()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;

            // Group membership is decided by FieldServiceGroupID alone, so persons without an
            // email are passed along as well.
            EmailViewModel.AddRecipientEmails(NWSDataObject.PersonsListHere.Where(a => a.FieldServiceGroupID == GroupsAndFamiliesFieldServiceGroupsViewModel.SelectedFieldServiceGroup.ID).ToList(), EmailSendMode.BccAll);

            IsProcessingQuickStep = false;
            ShowEmailView();
        }

        public ICommand QuickStepSendEmailToOtherGroup
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    IsProcessingQuickStep = true;

                    List<Person> selectedPersonList = new List<Person>();

                    // PersonsInGroup holds person IDs. IDs with no local person are skipped, and
                    // duplicates are added once.
                    foreach (var personID in GroupsAndFamiliesOtherGroupsViewModel.SelectedOtherGroup.PersonsInGroup)
                    {
                        var person = NWSDataObject.PersonsListHere.FirstOrDefault(item => item.ID == personID);
                        if (person != null && !selectedPersonList.Contains(person))
                        {
                            selectedPersonList.Add(person);
                        }
                    }

                    // No template is prepared, so the view opens with recipients only.
                    EmailViewModel.AddRecipientEmails(selectedPersonList, EmailSendMode.BccAll);

                    IsProcessingQuickStep = false;
                    ShowEmailView();
                }, CanSendToOtherGroup);
            }
        }

        /// <summary>
        /// Enables the command only when a group is selected and it lists at least one person ID.
        /// </summary>
        private bool CanSendToOtherGroup()
        {
            return GroupsAndFamiliesOtherGroupsViewModel.SelectedOtherGroup != null && GroupsAndFamiliesOtherGroupsViewModel.SelectedOtherGroup.PersonsInGroup.Count > 0;
        }

        public ICommand SendDataToApp
        {
            get
            {
                return new RelayCommand(SyncDataToApp);
            }
        }

        /// <summary>
        /// When the app connector reports Connected, the send-data selection runs. Otherwise the
        /// app selection opens with the version-check flag false.
        /// </summary>
        private void SyncDataToApp()
        {
            if (NWSDataObject.AppConnector.AppStatus == NWS_Desktop.UI_Objects.Enums.AppStatus.Connected)
            {
                ExecuteSendAppDataSelection();
            }
            else
            {
                bool isAppVersionChecked = false;
                ExecuteAppSelection(isAppVersionChecked);
            }
        }

        public ICommand ClearAppDataToSend
        {
            get
            {
                return new RelayCommand(ClearAppData);
            }
        }

        /// <summary>
        /// Asks for confirmation with NoticeDialog. Only a true result resets the send-to-app flags
        /// for congregation data.
        /// </summary>
        private void ClearAppData()
        {
            var messageBoxWindow = new NoticeDialog { Owner = Application.Current.MainWindow, DataContext = this };
            if (messageBoxWindow.ShowDialog() == true)
            {
                NWSDataObject.ResetSendToAppFlags(DataTypes.Congregation, true, true);
            }
        }

        public ICommand EnterPassword
        {
            get
            {
                // SubmitPasswordAsync runs only when Password is not blank.
                return new RelayCommand(SubmitPasswordAsync, () => !string.IsNullOrWhiteSpace(Password));
            }
        }

        public ICommand ResetPassword
        {
            get
            {
                return new RelayCommand(ResetPasswordRequest);
            }
        }

        /// <summary>
        /// After the user confirms in NoticeDialog, generates a new program password and emails it
        /// to the settings address. The stored password changes only after a successful send.
        /// </summary>
        private void ResetPasswordRequest()
        {
            var messageBoxWindow = new NoticeDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };


            if (messageBoxWindow.ShowDialog() == true)
            {
                // An invalid or missing settings email shows the not-linked message and changes
                // nothing.
                if (HelperMethods.IsValidEmailAddress(NWSDataObject.Settings.Email))
                {
                    // Builds 8 characters, each picked from the ten-digit string at an index from
                    // HelperMethods.GetRandomIndex, so the result is always 8 digits.
                    string Pass = new string(Enumerable.Repeat("1234567890", 8).Select(s => s[HelperMethods.GetRandomIndex(s.Length)]).ToArray());

                    // The mail server settings come from Config, and the new password is passed to
                    // SendEmail as its last argument.
                    var resultX = EmailService.SendEmail(NWSDataObject.Config.MailServer, NWSDataObject.Config.MailUserName, NWSDataObject.Config.MailPassword, NWSDataObject.Config.MailPort, NWSDataObject.Settings.Email, Pass);

                    // Only a Sent status replaces ProgramPassword. Any other status keeps the old
                    // password and shows the error message.
                    if (resultX.Status == EmailResultTypes.Sent)
                    {
                        // Stores the value Sha256Hex returns for the new password, not the
                        // password text itself.
                        NWSDataObject.Settings.ProgramPassword = NWS_Desktop.Helpers.EncryptionHelper.Sha256Hex(Pass);
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            MessageBox.Show($"An E-mail has been sent to the address on file. Please check this E-mail account for the new password.", $"Email Address", MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            MessageBox.Show($"There was an error with sending the E-mail to the address on file. Please check that the E-mail address is correct and try again.", $"Email Address", MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        });
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        MessageBox.Show(NWS_Desktop.Properties.Resources.EmailAddressNotLinked, NWS_Desktop.Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Warning);
                    });
                }
            }
        }
    }
#pragma warning restore CS0105
}
