/*
 * Builds the email quick steps for maintenance duties and public talks on the main view model.
 * Every entry point first calls ResetEmailToFilters, and most then set QuickStepOption and open
 * QuickStepOptionsView modally, with this view model as its data context; work continues only when
 * the dialog returns true. Month-range steps fill a month list, copy the chosen range to
 * SaveAndPrintViewModel and run its EmailExecute on a background task. The per-item steps fill
 * EmailViewModel directly with To and CC recipients, show a warning listing coordinators that
 * could not be copied, and then navigate to the email view. All steps share the QuickStep*
 * properties and EmailViewModel, so the reset and clear calls must run before any recipients are
 * added.
 */
using GongSolutions.Wpf.DragDrop;
using LiveCharts;
using LiveCharts.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataServices;
using NWS_Desktop.Extensions;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.ProgramsViewModels;
using NWS_Desktop.Views.BookletProgramsViews;
using NWS_Desktop.Views.MainViews;
using NWS_Desktop.Views.MeViews;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.ProgramsViews;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.Views.SettingsViews;
using NWS_Desktop.Views.UserControls;
using NWS_Desktop.Views.UserControls.ChartsUserControls;
using NWS_Desktop.Views.UserControls.ScheduleUserControls;
using NWS_Desktop.Views.UserControls.SummaryUserControls;
using NWS_Desktop.Views.UserControls.TabsUserControls;
using NWS_Desktop.Views.UserControls.TabsUserControls.ProgramsUserControls;
using NWS_Desktop.Views.UserControls.ToggleButtonUserControls;
using NWS_Desktop.Views.UserControls.TranslationUserControls;
using NWS_Desktop.Views.UserControls.TransparentUserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WPF.EventCalendar.Controls;

namespace NWS_Desktop.ViewModels
{
    internal partial class MainViewModel : ObservableObject
    {
        #region Quick Steps

        /// <summary>
        /// Offers the months from the first of the current month through six months ahead, with the
        /// start and end pre-selected. When the user confirms, it sends the
        /// maintenance-duties-by-person report for that range through SaveAndPrintViewModel. Run on
        /// any day of March, the list covers March through September: seven entries, because the
        /// loop bound is inclusive.
        /// </summary>
        private async void QuickStepSendUpcomingMaintenanceTasksExecute()
        {
            ResetEmailToFilters();

            // Set before the dialog opens, because the dialog reads this view model through its
            // data context; Months is the option that goes with the month list filled below.
            QuickStepOption = QuickStepOptions.Months;

            QuickStepMonthsList.Clear();

            // Both the cursor and the bound are pinned to day 1, so each AddMonths step lands on a
            // month start and the final comparison with the bound can be equal. The bound is
            // recomputed from DateTime.Now on every pass of the loop.
            DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            while (dateTime <= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(6))
            {
                // Number and Date come from the same cursor. Name is the full month name and
                // four-digit year, formatted in the congregation's language culture and not in the
                // machine's.
                QuickStepMonthsList.Add(new Month { Date = dateTime, Number = dateTime.Month, Name = dateTime.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                dateTime = dateTime.AddMonths(1);
            }

            // The loop always runs at least once because the cursor starts equal to the
            // first-month value, so the list is never empty here and neither selection is null.
            QuickStepSelectedStartMonth = QuickStepMonthsList.FirstOrDefault();
            QuickStepSelectedEndMonth = QuickStepMonthsList.LastOrDefault();

            var dlg = new QuickStepOptionsView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // ShowDialog returns a nullable bool; only an explicit true continues, and a cancel or
            // close leaves everything as set above, with nothing sent.
            var dialogResult = dlg.ShowDialog();

            if (dialogResult == true)
            {
                IsProcessingQuickStep = true;

                // All four report settings are assigned before the template load and the
                // EmailExecute call that follows, so those calls run with the range the user
                // picked.
                SaveAndPrintViewModel.SelectedReportType = ReportTypes.MaintenanceDutiesByPerson;
                SaveAndPrintViewModel.SelectedStartMonth = QuickStepSelectedStartMonth;
                SaveAndPrintViewModel.SelectedEndMonth = QuickStepSelectedEndMonth;
                SaveAndPrintViewModel.SendIndividually = true;

                // The number pair selects the email template. In this file the first number is 1
                // for both maintenance steps and 3 for every public talk step.
                QuickStepLoadEmailTemplate(1, 8);

                // EmailExecute runs on a thread-pool thread, so the window stays responsive while
                // the report emails are produced. Because this method is async void, an exception
                // from that work surfaces on the UI context instead of returning to the caller.
                await Task.Run(() =>
                {
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }

        /// <summary>
        /// Each read returns a new RelayCommand. The parameter is a tuple of the maintenance task
        /// ID and the duty date.
        /// </summary>
        public ICommand QuickStepSendMaintenanceTaskDetails
        {
            get
            {
                return new RelayCommand<(int, DateTime)>(QuickStepSendMaintenanceTaskDetailsExecute);
            }
        }

        /// <summary>
        /// Prepares one email about one maintenance task on one date, without any options dialog.
        /// It loads template (1, 9), gathers everyone assigned to that task's duties on that date
        /// as To recipients, replaces the task placeholders in the message, and then opens the
        /// email view. If no task has the given ID, the filters are reset, the recipients cleared
        /// and the template loaded, but there is no navigation.
        /// </summary>
        private void QuickStepSendMaintenanceTaskDetailsExecute((int, DateTime) tuple)
        {
            ResetEmailToFilters();

            // Removes recipients left over from an earlier email, so that only the people gathered
            // below end up in To.
            EmailViewModel.ClearExistingEmails();

            QuickStepLoadEmailTemplate(1, 9);

            // Item1 is matched against the task ID; a miss gives null and skips all of the
            // recipient work.
            var maintenanceTask = NWSDataObject.MaintenanceTasksList.FirstOrDefault(x => x.ID == tuple.Item1);

            if (maintenanceTask != null)
            {
                // persons collects recipients, and the Contains checks keep someone from being
                // added twice. This happens when a person is assigned directly and also through a
                // group, or is assigned to several duties on that date.
                List<Person> persons = new List<Person>();

                string usersNames = "";

                // Dates are compared with ==, so a duty matches only when its Date equals Item2
                // exactly, including the time of day.
                var dutiesForSelectedMonth = NWSDataObject.DutiesList.Where(x => x.Date == tuple.Item2 && x.MaintenanceTaskID == maintenanceTask.ID);
                foreach (var duty in dutiesForSelectedMonth)
                {
                    // Only three assignment kinds add recipients. A duty of any other kind still
                    // contributes its name to usersNames below.
                    if (duty.AssignTo == AssignToTypes.Person)
                    {
                        var person = NWSDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == duty.UserID);
                        if (person != null && !persons.Contains(person))
                        {
                            persons.Add(person);
                        }
                    }
                    else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
                    {
                        // Every person whose FieldServiceGroupID equals the duty's UserID is
                        // added as a recipient, so each member of the group gets the email.
                        foreach (var fieldServiceGroup in NWSDataObject.PersonsListHere.Where(x => x.FieldServiceGroupID == duty.UserID))
                        {
                            if (fieldServiceGroup != null && !persons.Contains(fieldServiceGroup))
                            {
                                persons.Add(fieldServiceGroup);
                            }
                        }
                    }
                    else if (duty.AssignTo == AssignToTypes.OtherGroup)
                    {
                        // An other group holds person IDs. Each one is resolved against
                        // PersonsListHere, and IDs with no matching person are skipped without
                        // error.
                        var otherGroup = NWSDataObject.OtherGroupsList.FirstOrDefault(x => x.OtherGroupID == duty.UserID);
                        if (otherGroup != null)
                        {
                            foreach (var personID in otherGroup.PersonsInGroup)
                            {
                                var person = NWSDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == personID);
                                if (person != null)
                                {
                                    if (!persons.Contains(person))
                                    {
                                        persons.Add(person);
                                    }
                                }
                            }                              
                        }
                    }
                  
                    // A name is appended for every matching duty, whatever its kind and whether or
                    // not a recipient was found, and the names are not deduplicated. Two duties
                    // give "A, B, ".
                    usersNames += NWSDataObject.GetDutyUserName(duty) + ", ";
                }

                EmailViewModel.AddEmails(persons, EmailSendTypes.To);

                // Strips the trailing separator: "A, B, " becomes "A, B". With no matching duties
                // the string stays empty, and the placeholder is replaced by nothing.
                usersNames = usersNames.TrimEnd(' ').TrimEnd(',');

                // These replacements must follow QuickStepLoadEmailTemplate, because they edit the
                // message text that it loaded. Each placeholder is replaced wherever it occurs,
                // and the date uses the format from the user's settings.
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[MAINTENANCE_TASK_DATE]", tuple.Item2.ToString(NWSDataObject.Settings.DateFormat));
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[MAINTENANCE_TASK_ASSIGNED_PERSONS]", usersNames);
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[MAINTENANCE_TASK_NAME]", maintenanceTask.Name);
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[MAINTENANCE_TASK_DESCRIPTION]", maintenanceTask.Description);
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[MAINTENANCE_TASK_LINK]", maintenanceTask.Link);

                // Navigates only after the recipients and the message text are complete, so the
                // email view opens ready to send.
                NavigateEmailExecute();
            }
        }

        /// <summary>
        /// Each read returns a new RelayCommand that takes an optional date used to pre-select the
        /// week.
        /// </summary>
        public ICommand QuickStepSendPublicTalkReminder
        {
            get
            {
                return new RelayCommand<DateTime?>(QuickStepSendPublicTalkReminderExecute);
            }
        }

        /// <summary>
        /// Prepares a reminder to the visiting public speaker of one week. A given date switches
        /// the dialog to its specific-date option and pre-selects the matching week. After
        /// confirmation, AddQuickStepEmails fills PersonsToEmail, and its first entry is treated as
        /// the speaker. Depending on the two copy options, the speaker's congregation coordinator
        /// and this congregation's coordinator are then added as CC. Each coordinator that cannot
        /// be copied adds a paragraph to communicationErrors, which is shown in a warning before
        /// the email view opens.
        /// </summary>
        private void QuickStepSendPublicTalkReminderExecute(DateTime? date)
        {
            ResetEmailToFilters();

            QuickStepOption = QuickStepOptions.PublicSpeakerReminder;

            EmailViewModel.ClearExistingEmails();

            if (date != null)
            {
                // Replaces the option set just above, so the dialog shows the specific-date
                // variant whenever a date was passed.
                QuickStepOption = QuickStepOptions.PublicSpeakerReminderSpecificDate;

                // FindIndex returns -1 when no period matches. A period matches when it starts
                // on or before the date and the date falls no later than six days after the
                // start. So a period starting on day 1 matches dates on days 1 through 7.
                EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex(x => x.Date.Date <= date && x.Date.AddDays(6).Date >= date);
            }

            var dlg = new QuickStepOptionsView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            var dialogResult = dlg.ShowDialog();

            if (dialogResult == true)
            {
                IsProcessingQuickStep = true;

                // Loads the same template that the confirmation-or-invitation step uses for email
                // type 0.
                QuickStepLoadEmailTemplate(3, 1);

                // The special filter is set before AddQuickStepEmails so that the call runs with
                // it.
                EmailViewModel.SelectedSpecialEmailFilter = 10;
                EmailViewModel.AddQuickStepEmails();

                List<Person> persons = new List<Person>();
                string communicationErrors = "";

                // Only the first person added is treated as the speaker. When there is none, no CC
                // is added and no warning is built, and the step goes straight to the email view.
                var speaker = EmailViewModel.PersonsToEmail.FirstOrDefault();
                if (speaker != null)
                {
                    if (QuickStepCopyTheirPublicTalkCoordinator)
                    {
                        // The speaker's congregation is found through speaker.CongregationID; if
                        // no congregation has that ID, the last else below records a missing
                        // coordinator.
                        var publicSpeakerCongregation = NWSDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == speaker.CongregationID);
                        if (publicSpeakerCongregation != null)
                        {
                            // The coordinator is copied only when the congregation name, the
                            // coordinator email and the speaker email are all non-blank and the
                            // two emails differ. ToUpper makes the comparison case-insensitive:
                            // "a@x" and "A@X" count as the same and fall to the next branch.
                            if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.Name) &&
                                !string.IsNullOrWhiteSpace(publicSpeakerCongregation.PTCEmail) &&
                                !string.IsNullOrWhiteSpace(speaker.Email) &&
                                speaker.Email.ToUpper() != publicSpeakerCongregation.PTCEmail.ToUpper())
                            {
                                // A throwaway Person is built only to carry the CC address. It
                                // takes a fresh ID from PersonsNextID, the congregation's
                                // coordinator names and a fixed male gender, and it is not added
                                // to any list here.
                                var person = new Person
                                {
                                    CongregationID = publicSpeakerCongregation.ID,
                                    PersonID = NWSDataObject.PersonsNextID(),
                                    FirstName = publicSpeakerCongregation.PTCFirstName,
                                    LastName = publicSpeakerCongregation.PTCLastName,
                                    Gender = Gender.Male,
                                    Email = publicSpeakerCongregation.PTCEmail,
                                };

                                if (person != null && !persons.Contains(person))
                                {
                                    persons.Add(person);
                                }                               
                            }
                            else if (
                                !string.IsNullOrWhiteSpace(speaker.Email) &&
                                !string.IsNullOrWhiteSpace(publicSpeakerCongregation.PTCEmail) && 
                                speaker.Email.ToUpper() == publicSpeakerCongregation.PTCEmail.ToUpper())
                            {
                                // Reached when both emails are present and equal ignoring case, so
                                // the speaker would otherwise receive the email twice.
                                communicationErrors += Environment.NewLine + Environment.NewLine + "Public Talk Coordinator Email is the same as the Public Speaker Email" + $" ({NWSDataObject.ProgramUI.NeighborCongregation})" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                            }
                            else
                            {
                                // Reached in every remaining case: a blank congregation name, a
                                // blank coordinator email, or a speaker with no email.
                                communicationErrors += Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + $" ({NWSDataObject.ProgramUI.NeighborCongregation})" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                            }
                        }
                        else
                        {
                            // Also reports a missing coordinator when the speaker's CongregationID
                            // matches no congregation.
                            communicationErrors += Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + $" ({NWSDataObject.ProgramUI.NeighborCongregation})" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                        }
                    }

                    // This congregation's coordinator is looked up by
                    // Congregation.PublicTalkCoordinatorPersonID. If no person has that ID,
                    // nothing is copied and no warning is added.
                    if (QuickStepCopyYourPublicTalkCoordinator)
                    {
                        var person = NWSDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == NWSDataObject.Congregation.PublicTalkCoordinatorPersonID);
                        if (person != null)
                        {
                            var firstName = person.FirstName;
                            var lastName = person.LastName;
                            var email = person.Email;

                            // When the congregation-wide talks address is turned on and not blank,
                            // it replaces the coordinator's personal email as the CC address.
                            if (NWSDataObject.CongregationSchedule.UseCongregationPublicTalksEmail &&
                                !string.IsNullOrWhiteSpace(NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail))
                            {
                                email = NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail;
                            }

                            // speaker.Email?.ToUpper() gives null when the speaker has no email.
                            // null never equals a non-null address, so in that case the
                            // coordinator is still copied.
                            if (!string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(email) && speaker.Email?.ToUpper() != email.ToUpper())
                            {
                                var publicSpeaker = new Person
                                {
                                    CongregationID = NWSDataObject.Congregation.ID,
                                    PersonID = NWSDataObject.PersonsNextID(),
                                    FirstName = firstName,
                                    LastName = lastName,
                                    Gender = Gender.Male,
                                    Email = email,
                                };

                                if (publicSpeaker != null && !persons.Contains(publicSpeaker))
                                {
                                    persons.Add(publicSpeaker);
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(speaker.Email) && speaker.Email.ToUpper() == email?.ToUpper())
                            {
                                // The speaker's address equals the chosen coordinator address,
                                // ignoring case.
                                communicationErrors += Environment.NewLine + Environment.NewLine + "Your Public Talk Coordinator Email is the same as the Public Speaker Email" + $" ({NWSDataObject.ProgramUI.NeighborCongregation})" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                            }
                            else
                            {
                                // Reached when the coordinator's first name or the chosen email is
                                // blank. This message names this congregation and, unlike the
                                // others, has no follow-up line.
                                communicationErrors += Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + $" ({NWSDataObject.Congregation.Name})";
                            }
                        }
                    }
                }

                // Both coordinators, when found, go into CC together, so the speaker stays the
                // only To recipient.
                if (persons.Count > 0)
                {
                    EmailViewModel.AddEmails(persons, EmailSendTypes.CC);
                }

                // The warning is modal and its result is ignored: the email view opens afterwards
                // whether or not any coordinator was missing.
                if (!string.IsNullOrEmpty(communicationErrors))
                {
                    var dlg1 = new CustomWarningInformationMediumView(communicationErrors, "", "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };

                    var dialogResult1 = dlg1.ShowDialog();
                }

                // Cleared before navigating, so processing ends once the recipients and warnings
                // are done.
                IsProcessingQuickStep = false;

                NavigateEmailExecute();
            }
        }

        public ICommand QuickStepSendPublicTalkReminderConfirmationOrInvitation
        {
            get
            {
                return new RelayCommand<DateTime?>(QuickStepSendPublicTalkReminderConfirmationOrInvitationExecute);
            }
        }

        /// <summary>
        /// Works like the reminder step, with three differences. The template follows
        /// QuickStepSelectedPublicTalkEmailType: 0 gives (3, 1), 1 gives (3, 2) and 2 gives (3, 3),
        /// and any other value loads no template. A missing speaker, or one without an email, is
        /// itself reported. Neither coordinator's email is compared with the speaker's before it is
        /// copied.
        /// </summary>
        private void QuickStepSendPublicTalkReminderConfirmationOrInvitationExecute(DateTime? date)
        {
            ResetEmailToFilters();

            QuickStepOption = QuickStepOptions.PublicTalkReminderConfirmationOrInvitation;

            EmailViewModel.ClearExistingEmails();

            // When no date is passed, the period stays as ResetEmailToFilters left it, and no
            // specific-date option is set.
            if (date != null)
            {
                EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex(x => x.Date.Date <= date && x.Date.AddDays(6).Date >= date);
            }

            var dlg = new QuickStepOptionsView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            var dialogResult = dlg.ShowDialog();

            if (dialogResult == true)
            {
                IsProcessingQuickStep = true;

                if (QuickStepSelectedPublicTalkEmailType == 0)
                {
                    QuickStepLoadEmailTemplate(3, 1);
                }
                else if (QuickStepSelectedPublicTalkEmailType == 1)
                {

                    QuickStepLoadEmailTemplate(3, 2);
                }
                else if (QuickStepSelectedPublicTalkEmailType == 2)
                {
                    QuickStepLoadEmailTemplate(3, 3);
                }

                EmailViewModel.SelectedSpecialEmailFilter = 10;
                EmailViewModel.AddQuickStepEmails();

                List<Person> persons = new List<Person>();
                string communicationErrors = "";

                var speaker = EmailViewModel.PersonsToEmail.FirstOrDefault();
                // Reports both a missing speaker and a speaker whose email is blank or whitespace.
                if (speaker == null || (speaker != null && string.IsNullOrWhiteSpace(speaker.Email)))
                {
                    communicationErrors += Environment.NewLine + Environment.NewLine + $"Public Speaker not found in Congregation > Public Speakers, or does not have a valid Email Address";
                }

                // Requires a speaker, because the congregation lookup uses speaker.CongregationID.
                // The own-coordinator block below runs even without one.
                if (QuickStepCopyTheirPublicTalkCoordinator && speaker != null)
                {
                    var publicSpeakerCongregation = NWSDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == speaker.CongregationID);
                    // A missing congregation, a blank name or a blank coordinator email all
                    // produce the same warning.
                    if (publicSpeakerCongregation != null &&
                        !string.IsNullOrWhiteSpace(publicSpeakerCongregation.Name) &&
                        !string.IsNullOrWhiteSpace(publicSpeakerCongregation.PTCEmail))
                    {
                        var person = new Person
                        {
                            CongregationID = publicSpeakerCongregation.ID,
                            PersonID = NWSDataObject.PersonsNextID(),
                            FirstName = publicSpeakerCongregation.PTCFirstName,
                            LastName = publicSpeakerCongregation.PTCLastName,
                            Gender = Gender.Male,
                            Email = publicSpeakerCongregation.PTCEmail,
                        };

                        if (person != null && !persons.Contains(person))
                        {
                            persons.Add(person);
                        }
                    }
                    else
                    {
                        communicationErrors += Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + $" ({NWSDataObject.ProgramUI.NeighborCongregation})" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                    }
                }

                if (QuickStepCopyYourPublicTalkCoordinator)
                {
                    var person = NWSDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == NWSDataObject.Congregation.PublicTalkCoordinatorPersonID);
                    if (person != null)
                    {
                        var firstName = person.FirstName;
                        var lastName = person.LastName;
                        var email = person.Email;

                        if (NWSDataObject.CongregationSchedule.UseCongregationPublicTalksEmail &&
                            !string.IsNullOrWhiteSpace(NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail))
                        {
                            email = NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail;
                        }

                        // Needs only a first name and an email; a coordinator email equal to the
                        // speaker's is still copied.
                        if (!string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(email))
                        {
                            var publicSpeaker = new Person
                            {
                                CongregationID = NWSDataObject.Congregation.ID,
                                PersonID = NWSDataObject.PersonsNextID(),
                                FirstName = firstName,
                                LastName = lastName,
                                Gender = Gender.Male,
                                Email = email,
                            };

                            if (publicSpeaker != null && !persons.Contains(publicSpeaker))
                            {
                                persons.Add(publicSpeaker);
                            }
                        }
                        else
                        {
                            communicationErrors += Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + $" ({NWSDataObject.Congregation.Name})";
                        }
                    }
                }

                if (persons.Count > 0)
                {
                    EmailViewModel.AddEmails(persons, EmailSendTypes.CC);
                }

                if (!string.IsNullOrEmpty(communicationErrors))
                {
                    var dlg1 = new CustomWarningInformationMediumView(communicationErrors, "", "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };

                    var dialogResult1 = dlg1.ShowDialog();
                }

                IsProcessingQuickStep = false;

                NavigateEmailExecute();
            }
        }

        public ICommand QuickStepSendAwayPublicTalkReminderConfirmation
        {
            get
            {
                return new RelayCommand<Assignment>(QuickStepSendAwayPublicTalkReminderConfirmationExecute);
            }
        }

        /// <summary>
        /// Prepares a reminder or confirmation email for an away talk assignment. A null assignment
        /// ends the step after the recipients are cleared, without showing the dialog. Email type 0
        /// loads template (3, 9) and type 1 loads (3, 10). The single To recipient is the filtered
        /// person whose PersonID equals assignment.UserID.
        /// </summary>
        private void QuickStepSendAwayPublicTalkReminderConfirmationExecute(Assignment assignment)
        {
            ResetEmailToFilters();

            QuickStepOption = QuickStepOptions.PublicTalkReminderOrConfirmation;

            EmailViewModel.ClearExistingEmails();

            if (assignment != null)
            {
                // Selects the seven-day period that contains the assignment date. FindIndex gives
                // -1 when no period contains it.
                EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex(x => x.Date.Date <= assignment.Date && x.Date.AddDays(6).Date >= assignment.Date);

                var dlg = new QuickStepOptionsView
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };

                var dialogResult = dlg.ShowDialog();

                if (dialogResult == true)
                {
                    IsProcessingQuickStep = true;

                    if (QuickStepSelectedPublicTalkEmailType == 0)
                    {
                        QuickStepLoadEmailTemplate(3, 9);
                    }
                    else if (QuickStepSelectedPublicTalkEmailType == 1)
                    {
                        QuickStepLoadEmailTemplate(3, 10);
                    }

                    // The search uses EmailToPersonsFilteredList, so the person must pass the
                    // current filters. If nobody matches, no recipient is added, but the email
                    // view still opens.
                    var person = EmailViewModel.EmailToPersonsFilteredList.FirstOrDefault(x => x.PersonID == assignment.UserID);
                    if (person != null)
                    {
                        EmailViewModel.AddEmails(new List<Person>() { person }, EmailSendTypes.To);
                    }

                    IsProcessingQuickStep = false;

                    NavigateEmailExecute();
                }
            }
        }

        public ICommand QuickStepSendUpcomingPublicTalkAssignmentsToAppointedBrothers
        {
            get
            {
                return new RelayCommand(QuickStepSendUpcomingPublicTalkAssignmentsToAppointedBrothersExecute);
            }
        }

        /// <summary>
        /// Same flow as the maintenance month step, but the range covers twelve months ahead:
        /// thirteen entries, from the current month to the same month a year on. It sends the
        /// public talk assignments report with template (3, 4).
        /// </summary>
        private async void QuickStepSendUpcomingPublicTalkAssignmentsToAppointedBrothersExecute()
        {
            ResetEmailToFilters();

            QuickStepOption = QuickStepOptions.Months;

            QuickStepMonthsList.Clear();

            DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // The bound is inclusive; started in January, the list runs from that January to the
            // next January.
            while (dateTime <= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(12))
            {
                QuickStepMonthsList.Add(new Month { Date = dateTime, Number = dateTime.Month, Name = dateTime.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                dateTime = dateTime.AddMonths(1);
            }

            QuickStepSelectedStartMonth = QuickStepMonthsList.FirstOrDefault();
            QuickStepSelectedEndMonth = QuickStepMonthsList.LastOrDefault();

            var dlg = new QuickStepOptionsView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            var dialogResult = dlg.ShowDialog();

            if (dialogResult == true)
            {
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublicTalkAssignments;
                SaveAndPrintViewModel.SelectedStartMonth = QuickStepSelectedStartMonth;
                SaveAndPrintViewModel.SelectedEndMonth = QuickStepSelectedEndMonth;
                SaveAndPrintViewModel.SendIndividually = true;

                QuickStepLoadEmailTemplate(3, 4);

                await Task.Run(() =>
                {
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }

        public ICommand QuickStepSendVisitingSpeakerInvitationsToPublicTalkCoordinators
        {
            get
            {
                return new RelayCommand(QuickStepSendVisitingSpeakerInvitationsToPublicTalkCoordinatorsExecute);
            }
        }

        /// <summary>
        /// Same thirteen-month flow, but it sends the visiting speaker invitations report with
        /// template (3, 7).
        /// </summary>
        private async void QuickStepSendVisitingSpeakerInvitationsToPublicTalkCoordinatorsExecute()
        {
            ResetEmailToFilters();

            QuickStepOption = QuickStepOptions.Months;

            QuickStepMonthsList.Clear();

            DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            while (dateTime <= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(12))
            {
                QuickStepMonthsList.Add(new Month { Date = dateTime, Number = dateTime.Month, Name = dateTime.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                dateTime = dateTime.AddMonths(1);
            }

            QuickStepSelectedStartMonth = QuickStepMonthsList.FirstOrDefault();
            QuickStepSelectedEndMonth = QuickStepMonthsList.LastOrDefault();

            var dlg = new QuickStepOptionsView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            var dialogResult = dlg.ShowDialog();

            if (dialogResult == true)
            {
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.VisitingSpeakerInvitations;
                SaveAndPrintViewModel.SelectedStartMonth = QuickStepSelectedStartMonth;
                SaveAndPrintViewModel.SelectedEndMonth = QuickStepSelectedEndMonth;
                SaveAndPrintViewModel.SendIndividually = true;

                QuickStepLoadEmailTemplate(3, 7);

                await Task.Run(() =>
                {
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }

        /// <summary>
        /// A parameterless command; like the other commands, each read builds a new RelayCommand.
        /// </summary>
        public ICommand QuickStepSendConfirmationRequestsToPublicTalkCoordinators
        {
            get
            {
                return new RelayCommand(QuickStepSendConfirmationRequestsToPublicTalkCoordinatorsExecute);
            }
        }

        #endregion
    }
}
