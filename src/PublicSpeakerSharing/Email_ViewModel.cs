using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing
{
    internal sealed partial class EmailViewModel : MicroMvvm.ObservableObject
    {
        #region Methods

        private async void SendEmails()
        {
            // The same command both starts and cancels a send; while a send is running, invoking
            // it again requests cancellation and returns without starting another.
            if (SendingStatus == EmailResultTypes.Sending)
            {
                // Cancellation is cooperative: the running send sees it through its token, and the
                // finally block of that send disposes the source and resets the status.
                sendCancellation?.Cancel();

                // The cancel request is logged at once as unsent, before the running send has
                // actually stopped.
                appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280916254) + SubjectText + ResourceStrings.GetString(-280916328) + appContext.ProgramUI.Cancelled, EmailResultTypes.Unsent, null, null, true, false);
                return;
            }

            // Checks run in a fixed order and only the first failing one is shown, so a sharing
            // warning takes precedence over incomplete settings, missing recipients, already-sent
            // mail and empty text.
            string validationMessage = GetSharingWarningMessage(null);
            if (validationMessage != null)
            {
                new Email_Message_Window(validationMessage) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else if (IsEmailSettingsIncomplete())
            {
                new Email_Message_Window(appContext.ProgramUI.WarningEmailNotSetupMessage) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else if (Emails.Count(a => !a.SendCc && !a.SendBcc) == 0)
            {
                new Email_Message_Window(appContext.ProgramUI.WarningEmailNoEmailsToSend) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else if (Emails.Where(CachedFilters.Instance.IsPlainEmail8).All(a => a.Result == EmailResultTypes.Sent))
            {
                new Email_Message_Window(appContext.ProgramUI.WarningEmailsAlreadySent) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else if (string.IsNullOrWhiteSpace(SubjectText) || string.IsNullOrWhiteSpace(MessageText))
            {
                new Email_Message_Window(appContext.ProgramUI.WarningEmailPleaseAddSubjectAndMessage) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else
            {
                // A fresh source per send, so a cancel from an earlier run cannot affect this one.
                sendCancellation = new CancellationTokenSource();
                SendingStatus = EmailResultTypes.Sending;

                try
                {
                    try
                    {
                        await SendEmailsAsync(sendCancellation.Token);
                    }
                    catch (Exception exception)
                    {
                        // Any failure marks every recipient still in the sending state as an error
                        // and logs one line per recipient with the exception attached.
                        List<Email> emailsSending = Emails.Where(CachedFilters.Instance.IsPlainSendingEmail).ToList();
                        foreach (Email email in emailsSending)
                        {
                            email.Result = EmailResultTypes.Error;
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280916254) + email.DisplayName + ResourceStrings.GetString(-280913476) + email.EmailAddress + ResourceStrings.GetString(-280913476) + SubjectText + ResourceStrings.GetString(-280916328) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + exception?.ToString(), EmailResultTypes.Error, email.PersonID, exception, false, false);
                        }

                        // If no recipient was mid-send, one general error line is written so the
                        // exception is still recorded.
                        if (emailsSending.Count == 0)
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280916254) + SubjectText + ResourceStrings.GetString(-280916328) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + exception?.ToString(), EmailResultTypes.Error, null, exception, false, false);

                        SendingStatus = EmailResultTypes.Error;
                    }
                }
                finally
                {
                    // The source is cleared as well as disposed so that a later cancel request
                    // finds null and does nothing.
                    sendCancellation.Dispose();
                    sendCancellation = null;
                    // A send that ends without setting a final status is reported as an error
                    // instead of being left in the sending state.
                    if (SendingStatus == EmailResultTypes.Sending)
                        SendingStatus = EmailResultTypes.Error;
                }
            }
        }

        /// <summary>
        /// async void, so every exception must be caught here; an uncaught one would not reach any
        /// caller.
        /// </summary>
        public async void AuthenticateGoogleAsync()
        {
            ErrorReporter errorReporter = new ErrorReporter { ViewModel = this };
            try
            {
                UserCredential credential = await GoogleAuthorizer.AuthorizeGoogleUserAsync(appContext, appContext.Settings.SenderEmail, default(CancellationToken));
                await SignInWithGoogleAsync(credential);
            }
            catch (TokenResponseException tokenResponseException)
            {
                appContext.Settings.SendFromGmailSignedIn = false;
                RaisePropertyChanged(ResourceStrings.GetString(-280700869));
                appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + tokenResponseException?.ToString(), EmailResultTypes.Error, null, tokenResponseException, false, false);
                new Email_Message_Window(appContext.ProgramUI.NotSignedIn) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            catch (Exception exception)
            {
                // Any other failure is kept on the reporter so the retry dialog can show it.
                errorReporter.SignInException = exception;
                appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + errorReporter.SignInException?.ToString(), EmailResultTypes.Error, null, errorReporter.SignInException, false, false);
                // Dispatcher.Invoke runs the dialog on the UI thread whichever thread this
                // continuation resumes on.
                Application.Current.Dispatcher.Invoke(new Action(errorReporter.ShowRetryError));
            }
        }

        /// <summary>
        /// Tests the sender settings by sending one message to the sender's own address, through
        /// Gmail when Gmail is selected and a credential exists, otherwise through the configured
        /// mail server.
        /// </summary>
        private async Task SignInWithGoogleAsync(UserCredential gmailCredential)
        {
            ErrorDialogClosure errorDialog = new ErrorDialogClosure { ViewModel = this };
            // The source cancels itself after shortDelay, so a server that does not answer ends
            // the test as a timeout instead of leaving it waiting.
            using (CancellationTokenSource cancellationSource = new CancellationTokenSource(shortDelay))
            {
                try
                {
                    // With Gmail selected but no credential, the test falls through to the mail
                    // server path.
                    if (appContext.Settings.SendFromGmail && gmailCredential != null)
                    {
                        errorDialog.SendResult = await GmailSender.SendEmailAsync(gmailCredential, appContext.Settings.SenderEmail, appContext.Settings.SenderName, new List<string> { appContext.Settings.SenderEmail }, new List<string>(), new List<string>(), ResourceStrings.GetString(-281010619), ResourceStrings.GetString(-281011807), new List<ExportItem>(), cancellationSource.Token);
                        // The Gmail path records its outcome as a signed-in flag; the mail server
                        // path records a status value instead.
                        if (errorDialog.SendResult.ResultType == EmailResultTypes.Sent)
                        {
                            appContext.Settings.SendFromGmailSignedIn = true;
                            RaisePropertyChanged(ResourceStrings.GetString(-280700869));
                        }
                        else
                        {
                            appContext.Settings.SendFromGmailSignedIn = false;
                            RaisePropertyChanged(ResourceStrings.GetString(-280700869));
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + errorDialog.SendResult.ResultText, EmailResultTypes.Error, null, null, false, false);
                            Application.Current.Dispatcher.Invoke(new Action(errorDialog.ShowErrorDialog));
                        }
                    }
                    else
                    {
                        errorDialog.SendResult = await EmailService.SendEmailAsync(appContext.Settings.SenderName, appContext.Settings.SenderEmail, appContext.Settings.SMTPServer, appContext.Settings.SMTPPort, appContext.Settings.SMTPUsername, appContext.Settings.SMTPPassword, new List<string> { appContext.Settings.SenderEmail }, new List<string>(), new List<string>(), ResourceStrings.GetString(-281010619), ResourceStrings.GetString(-281011807), new List<ExportItem>(), cancellationSource.Token);
                        if (errorDialog.SendResult.ResultType == EmailResultTypes.Sent)
                        {
                            appContext.Settings.SendFromOtherTestingStatusText = EmailResultTypes.Sent;
                            RaisePropertyChanged(ResourceStrings.GetString(-280839500));
                        }
                        else
                        {
                            appContext.Settings.SendFromOtherTestingStatusText = EmailResultTypes.Error;
                            RaisePropertyChanged(ResourceStrings.GetString(-280839500));
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + errorDialog.SendResult.ResultText, EmailResultTypes.Error, null, null, false, false);
                            Application.Current.Dispatcher.Invoke(new Action(errorDialog.ShowErrorDetailsDialog));
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + appContext.ProgramUI.EmailTimedOut, EmailResultTypes.Error, null, null, false, true);
                }

                // Runs after success, failure or timeout; exceptions other than cancellation skip
                // it and propagate to the caller.
                SendingStatus = EmailResultTypes.Unsent;
            }
        }

        #endregion

        #region Nested types

        private sealed partial class AssignmentFilter2
        {
            internal bool MatchesOutgoingTalkCongregation(PublicSpeakerCongregation congregation)
            {
                return congregation.ID == Assignment.OutgoingTalkCongregationID;
            }

            internal bool MatchesLanguageGroup(OtherGroup group)
            {
                return group.ID == Assignment.LanguageGroupID;
            }

            internal bool MatchesWeekendSchedule(WeekendMeetingSchedule schedule)
            {
                // Dates are compared without the time of day, and the language group must also
                // match, so schedules from other groups on the same day are excluded.
                return schedule.Date.Date == Assignment.Date.Date && schedule.LanguageGroupID == Assignment.LanguageGroupID;
            }
        }

        private sealed class PublicSpeakerScope2
        {
            public DateTime StartDate;

            public DateTime EndDate;

            public EmailViewModel ViewModel;

            public Assignment PublicTalkAssignment;

            internal bool IsLocalPublicTalkInRange(Assignment assignment)
            {
                // Both ends of the range are inclusive and compared by date only.
                return assignment.Date.Date >= StartDate.Date && assignment.Date.Date <= EndDate.Date && assignment.Type == AssignmentTypes.LocalPublicTalk;
            }

            internal bool MatchesCongregationPerson(Person person)
            {
                return person.MatchesPersonIDOrID(ViewModel.appContext.Congregation.COBEPersonID);
            }

            internal bool MatchesPublicSpeaker(PublicSpeakerCongregation congregation)
            {
                return congregation.ID == PublicTalkAssignment.PublicSpeakerCongregationID;
            }
        }

        private sealed class PersonSearchContext
        {
            public Person Person;

            public EmailViewModel ViewModel;
        }

        private sealed class PersonCapture
        {
            public Person Person;
        }

        private sealed class TerritoryAssignmentCapture
        {
            public TerritoryAssignment TerritoryAssignment;
        }

        private sealed class EmailCapture
        {
            public Email Email;
        }

        private sealed class CounterCapture
        {
            public int Counter;
        }

        private sealed class EmergencyContactCapture
        {
            public EmergencyContact EmergencyContact;
        }

        private sealed class PersonTargetCapture
        {
            public Person Person;
        }

        private sealed class AssignmentCapture
        {
            public Assignment Assignment;
        }

        #endregion
    }
}
