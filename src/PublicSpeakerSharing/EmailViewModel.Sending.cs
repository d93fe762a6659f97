/*
 * Sends the composed subject and message to the entries in Emails through Gmail, a Microsoft
 * account or SMTP, chosen by the sender settings, and tests the sender account with a message to
 * itself. SendEmails is the UI entry point: it checks preconditions in a fixed order, then sets
 * SendingStatus to Sending and awaits SendEmailsAsync under a CancellationTokenSource stored in
 * sendCancellation. SendEmailsAsync gathers the address lists and credentials once, then starts
 * one SendToRecipientsAsync task per recipient or one for the whole group and awaits them
 * together; each task writes the result and a log line for its recipients. AuthenticateGoogleAsync
 * authorizes the Google account, then SignInWithGoogleAsync sends a time-limited test message and
 * stores the outcome in the settings. The nested classes hold the state used by predicates and by
 * dialog callbacks run through the dispatcher.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Microsoft.Identity.Client;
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

        /// <summary>
        /// Works as a toggle: while SendingStatus is Sending, calling it again cancels the running
        /// send instead of starting a second one.
        /// </summary>
        private async void SendEmails()
        {
            if (SendingStatus == EmailResultTypes.Sending)
            {
                // Cancel only signals the token given to SendEmailsAsync; the running call still
                // disposes the source and settles SendingStatus in its own finally block, so this
                // branch just logs and returns.
                sendCancellation?.Cancel();

                // One log line for the whole batch, marked Unsent with no person or exception; the
                // timestamp pattern is built from the short date and time format settings.
                appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280916254) + SubjectText + ResourceStrings.GetString(-280916328) + appContext.ProgramUI.Cancelled, EmailResultTypes.Unsent, null, null, true, false);
                return;
            }

            // Only the first failing check is shown; a null message means GetSharingWarningMessage
            // found nothing to report.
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
                // Reached when every entry is marked Cc or Bcc, or when Emails is empty, so there
                // is no direct recipient to send to.
                new Email_Message_Window(appContext.ProgramUI.WarningEmailNoEmailsToSend) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else if (Emails.Where(CachedFilters.Instance.IsPlainEmail8).All(a => a.Result == EmailResultTypes.Sent))
            {
                // All returns true when IsPlainEmail8 selects no email at all, so an empty
                // selection also shows this warning.
                new Email_Message_Window(appContext.ProgramUI.WarningEmailsAlreadySent) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else if (string.IsNullOrWhiteSpace(SubjectText) || string.IsNullOrWhiteSpace(MessageText))
            {
                // A subject or message made only of whitespace counts as missing.
                new Email_Message_Window(appContext.ProgramUI.WarningEmailPleaseAddSubjectAndMessage) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else
            {
                // A new source for every send; the finally block below disposes it and sets the
                // field back to null.
                sendCancellation = new CancellationTokenSource();
                // Set before the await, so a call to SendEmails during the send takes the cancel
                // branch above.
                SendingStatus = EmailResultTypes.Sending;

                try
                {
                    try
                    {
                        await SendEmailsAsync(sendCancellation.Token);
                    }
                    catch (Exception exception)
                    {
                        // The emails selected by IsPlainSendingEmail are marked Error, each with
                        // its own log line carrying the exception; when none are selected, a
                        // single batch-level line is written instead.
                        List<Email> emailsSending = Emails.Where(CachedFilters.Instance.IsPlainSendingEmail).ToList();
                        foreach (Email email in emailsSending)
                        {
                            email.Result = EmailResultTypes.Error;
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280916254) + email.DisplayName + ResourceStrings.GetString(-280913476) + email.EmailAddress + ResourceStrings.GetString(-280913476) + SubjectText + ResourceStrings.GetString(-280916328) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + exception?.ToString(), EmailResultTypes.Error, email.PersonID, exception, false, false);
                        }

                        if (emailsSending.Count == 0)
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280916254) + SubjectText + ResourceStrings.GetString(-280916328) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + exception?.ToString(), EmailResultTypes.Error, null, exception, false, false);

                        // Marks the whole send as failed after the per-email results are recorded.
                        SendingStatus = EmailResultTypes.Error;
                    }
                }
                finally
                {
                    // Runs on success and on failure; any path that leaves SendingStatus at
                    // Sending ends as Error, so the toggle at the top never stays in its cancel
                    // branch.
                    sendCancellation.Dispose();
                    sendCancellation = null;
                    if (SendingStatus == EmailResultTypes.Sending)
                        SendingStatus = EmailResultTypes.Error;
                }
            }
        }

        /// <summary>
        /// Sends the direct recipients still unsent through the chosen account: one message per
        /// recipient when sending individually, otherwise one message to them all (as Bcc when
        /// SendToAsBCC). Each recipient's result is set and logged; the status ends as Sent only
        /// when every direct recipient was sent.
        /// </summary>
        private async Task SendEmailsAsync(CancellationToken cancellationToken)
        {
            // The three lists are taken once before any send starts, so every send task receives
            // the same Cc and Bcc lists.
            List<Email> emails = Emails.Where(CachedFilters.Instance.IsPlainUnsentEmail).ToList();
            List<string> ccAddresses = Emails.Where(CachedFilters.Instance.IsCcEmail5).Select(CachedFilters.Instance.GetEmailAddress1).ToList();
            List<string> bccAddresses = Emails.Where(CachedFilters.Instance.IsBccEmail3).Select(CachedFilters.Instance.GetEmailAddress2).ToList();
            // Credentials are obtained once and shared by all tasks; the provider not selected
            // gets null. For Microsoft, the silent token is tried first and the interactive prompt
            // only when it returns null.
            UserCredential credential = appContext.Settings.SendFromGmail ? await GoogleAuthorizer.AuthorizeGoogleUserAsync(appContext, appContext.Settings.SenderEmail, cancellationToken) : null;
            AuthenticationResult authentication = appContext.Settings.SendFromMicrosoft ? await AuthService.AcquireTokenSilentAsync(appContext.Settings.SenderEmail, cancellationToken) ?? await AuthService.AcquireTokenInteractiveAsync(appContext.Settings.SenderEmail, cancellationToken) : null;

            List<Task> sendTasks = new List<Task>();
            // With three emails, sending individually starts three tasks, each with one To
            // address; otherwise one task sends a single message, and with SendToAsBCC its To list
            // is empty and its Bcc list holds the existing Bcc addresses followed by the three.
            if (SendIndividually)
            {
                foreach (Email email in emails)
                {
                    // Each task is started here and runs while the loop goes on; none is awaited
                    // until WhenAll.
                    sendTasks.Add(SendToRecipientsAsync(new List<Email> { email }, new List<string> { email.EmailAddress }, ccAddresses, bccAddresses, credential, authentication, cancellationToken));
                }
            }
            else if (emails.Count > 0)
            {
                // Guarded by the count check above, so the group task never receives an empty
                // list.
                List<string> toAddresses = emails.Select(CachedFilters.Instance.GetEmailAddress3).ToList();
                sendTasks.Add(SendToAsBCC
                    ? SendToRecipientsAsync(emails, new List<string>(), ccAddresses, bccAddresses.Concat(toAddresses).ToList(), credential, authentication, cancellationToken)
                    : SendToRecipientsAsync(emails, toAddresses, ccAddresses, bccAddresses, credential, authentication, cancellationToken));
            }
            // If any task throws, the exception leaves this method here and the final status line
            // is not reached; SendEmails then handles it.
            await Task.WhenAll(sendTasks);

            // All over an empty selection yields true, so the status becomes Sent when
            // IsPlainEmail1 selects nothing.
            SendingStatus = Emails.Where(CachedFilters.Instance.IsPlainEmail1).All(CachedFilters.Instance.IsSentEmail1) ? EmailResultTypes.Sent : EmailResultTypes.Error;
        }

        /// <summary>
        /// Sends one message, its placeholders filled for the first of the given recipients, and
        /// records the result on each of them.
        /// </summary>
        private async Task SendToRecipientsAsync(List<Email> recipients, List<string> toAddresses, List<string> ccAddresses, List<string> bccAddresses, UserCredential credential, AuthenticationResult authentication, CancellationToken cancellationToken)
        {
            // First throws on an empty list; the callers above pass either one email or a
            // non-empty group. In a group message every recipient gets text filled from this first
            // email.
            Email email = recipients.First();
            // Set before the send is awaited, so if the send throws, these recipients still read
            // Sending when SendEmails handles the exception.
            recipients.ForEach(a => a.Result = EmailResultTypes.Sending);
            List<ExportItem> attachments = GetAttachmentsForEmail(email);
            string subject = ReplaceEmailPlaceholders(true, SubjectText, email, attachments, false);
            // The message is filled with flag values (false, true) that differ from the subject's,
            // and from the preview, which uses (true, false) for both texts.
            string message = ReplaceEmailPlaceholders(false, MessageText, email, attachments, true);
            EmailResult result;
            // Gmail wins when both provider flags are set; SMTP is used when neither is, with the
            // server, port and login from the settings.
            if (appContext.Settings.SendFromGmail)
                result = await GmailSender.SendEmailAsync(credential, appContext.Settings.SenderEmail, appContext.Settings.SenderName, toAddresses, ccAddresses, bccAddresses, subject, message, attachments, cancellationToken);
            else if (appContext.Settings.SendFromMicrosoft)
                result = await EmailSender.SendEmailAsync(authentication, appContext.Settings.SenderEmail, appContext.Settings.SenderName, toAddresses, ccAddresses, bccAddresses, subject, message, attachments, cancellationToken);
            else
                result = await EmailService.SendEmailAsync(appContext.Settings.SenderName, appContext.Settings.SenderEmail, appContext.Settings.SMTPServer, appContext.Settings.SMTPPort, appContext.Settings.SMTPUsername, appContext.Settings.SMTPPassword, toAddresses, ccAddresses, bccAddresses, subject, message, attachments, cancellationToken);

            // The one result is copied to every recipient of this message; the log line uses the
            // unfilled SubjectText and adds the provider's error message only on failure.
            foreach (Email recipient in recipients)
            {
                recipient.Result = result.ResultType;
                appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280916254) + recipient.DisplayName + ResourceStrings.GetString(-280913476) + recipient.EmailAddress + ResourceStrings.GetString(-280913476) + SubjectText + ResourceStrings.GetString(-280916328) + (result.ResultType == EmailResultTypes.Sent ? appContext.ProgramUI.Sent : appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + result.ErrorMessage), result.ResultType, recipient.PersonID, null, false, false);
            }
        }

        /// <summary>
        /// Fills EmailPreviews with each direct recipient's subject and message as they will be
        /// sent. A text that cannot be sent (see ReplaceEmailPlaceholders) shows its reason instead.
        /// </summary>
        private void PreviewEmailMethod()
        {
            // Only InvalidOperationException is caught; because EmailPreviews is assigned after
            // ToList finishes, a failure leaves the earlier previews in place.
            try
            {
                EmailPreviews = Emails.Where(CachedFilters.Instance.IsPlainEmail9).Select(email =>
                {
                    List<ExportItem> attachments = GetAttachmentsForEmail(email);
                    return new EmailPreview { DisplayName = email.DisplayName, Subject = ReplaceEmailPlaceholders(true, SubjectText, email, attachments, false), Message = ReplaceEmailPlaceholders(true, MessageText, email, attachments, false) };
                }).ToList();
                // Null when no email was selected.
                SelectedEmailPreview = EmailPreviews.FirstOrDefault();
            }
            catch (InvalidOperationException exception)
            {
                new Email_Message_Window(exception.Message) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
        }

        /// <summary>
        /// A TokenResponseException from Google clears the signed-in setting and shows a
        /// not-signed-in message; any other exception is logged and a retry window is shown on the
        /// UI thread.
        /// </summary>
        public async void AuthenticateGoogleAsync()
        {
            // Carries the view model and the caught exception into ShowRetryError, which runs
            // through Dispatcher.Invoke and takes no arguments.
            ErrorReporter errorReporter = new ErrorReporter { ViewModel = this };
            try
            {
                // The default token never cancels, so nothing here can cancel the authorization.
                UserCredential credential = await GoogleAuthorizer.AuthorizeGoogleUserAsync(appContext, appContext.Settings.SenderEmail, default(CancellationToken));
                await SignInWithGoogleAsync(credential);
            }
            catch (TokenResponseException tokenResponseException)
            {
                appContext.Settings.SendFromGmailSignedIn = false;
                // The same property name is raised after each change to SendFromGmailSignedIn in
                // this file.
                RaisePropertyChanged(ResourceStrings.GetString(-280700869));
                appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + tokenResponseException?.ToString(), EmailResultTypes.Error, null, tokenResponseException, false, false);
                new Email_Message_Window(appContext.ProgramUI.NotSignedIn) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            catch (Exception exception)
            {
                errorReporter.SignInException = exception;
                appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + errorReporter.SignInException?.ToString(), EmailResultTypes.Error, null, errorReporter.SignInException, false, false);
                Application.Current.Dispatcher.Invoke(new Action(errorReporter.ShowRetryError));
            }
        }

        /// <summary>
        /// Tests the account by sending a message from the sender address to itself; Gmail is used
        /// only when SendFromGmail is set and a credential was given, every other case goes through
        /// the SMTP settings.
        /// </summary>
        private async Task SignInWithGoogleAsync(UserCredential gmailCredential)
        {
            ErrorDialogClosure errorDialog = new ErrorDialogClosure { ViewModel = this };
            // The source cancels itself after shortDelay, which bounds the test send; the using
            // block disposes it when the method ends.
            using (CancellationTokenSource cancellationSource = new CancellationTokenSource(shortDelay))
            {
                try
                {
                    if (appContext.Settings.SendFromGmail && gmailCredential != null)
                    {
                        // Subject and body come from resource strings; there is no Cc, Bcc or
                        // attachment.
                        errorDialog.SendResult = await GmailSender.SendEmailAsync(gmailCredential, appContext.Settings.SenderEmail, appContext.Settings.SenderName, new List<string> { appContext.Settings.SenderEmail }, new List<string>(), new List<string>(), ResourceStrings.GetString(-281010619), ResourceStrings.GetString(-281011807), new List<ExportItem>(), cancellationSource.Token);
                        if (errorDialog.SendResult.ResultType == EmailResultTypes.Sent)
                        {
                            appContext.Settings.SendFromGmailSignedIn = true;
                            RaisePropertyChanged(ResourceStrings.GetString(-280700869));
                        }
                        else
                        {
                            appContext.Settings.SendFromGmailSignedIn = false;
                            RaisePropertyChanged(ResourceStrings.GetString(-280700869));
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + errorDialog.SendResult.ErrorMessage, EmailResultTypes.Error, null, null, false, false);
                            // Invoke runs the dialog on the UI thread and waits for it;
                            // ErrorDialogClosure supplies the result the dialog shows.
                            Application.Current.Dispatcher.Invoke(new Action(errorDialog.ShowErrorDialog));
                        }
                    }
                    else
                    {
                        errorDialog.SendResult = await EmailService.SendEmailAsync(appContext.Settings.SenderName, appContext.Settings.SenderEmail, appContext.Settings.SMTPServer, appContext.Settings.SMTPPort, appContext.Settings.SMTPUsername, appContext.Settings.SMTPPassword, new List<string> { appContext.Settings.SenderEmail }, new List<string>(), new List<string>(), ResourceStrings.GetString(-281010619), ResourceStrings.GetString(-281011807), new List<ExportItem>(), cancellationSource.Token);
                        if (errorDialog.SendResult.ResultType == EmailResultTypes.Sent)
                        {
                            // The SMTP test outcome is stored as an EmailResultTypes value rather
                            // than as the signed-in flag.
                            appContext.Settings.SendFromOtherTestingStatusText = EmailResultTypes.Sent;
                            RaisePropertyChanged(ResourceStrings.GetString(-280839500));
                        }
                        else
                        {
                            appContext.Settings.SendFromOtherTestingStatusText = EmailResultTypes.Error;
                            RaisePropertyChanged(ResourceStrings.GetString(-280839500));
                            appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + errorDialog.SendResult.ErrorMessage, EmailResultTypes.Error, null, null, false, false);
                            Application.Current.Dispatcher.Invoke(new Action(errorDialog.ShowErrorDetailsDialog));
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // A timeout is only logged: no dialog is shown and neither sign-in setting
                    // changes.
                    appContext.AppendEmailLog(DateTime.Now.ToString(appContext.Settings.ShortDateFormat + ResourceStrings.GetString(-280913476) + appContext.Settings.TimeFormat) + ResourceStrings.GetString(-280700817) + appContext.ProgramUI.Error + ResourceStrings.GetString(-280916254) + appContext.ProgramUI.EmailTimedOut, EmailResultTypes.Error, null, null, false, true);
                }

                // Reached after a finished test or a timeout; other exceptions skip it and
                // propagate to AuthenticateGoogleAsync.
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
                // Compares calendar dates only, ignoring time of day, and also requires the same
                // language group.
                return schedule.Date.Date == Assignment.Date.Date && schedule.LanguageGroupID == Assignment.LanguageGroupID;
            }
        }

        /// <summary>
        /// Fields must be set before ShowRetryError is passed to the dispatcher, which calls it
        /// with no arguments.
        /// </summary>
        private sealed class ErrorReporter
        {
            public EmailViewModel ViewModel;

            public Exception SignInException;

            internal void ShowRetryError()
            {
                // The text is PleaseTryAgain, a blank line, then the full exception text; a null
                // exception leaves only the prompt.
                new RetryMessageWindow(ViewModel.appContext.ProgramUI.PleaseTryAgain + Environment.NewLine + Environment.NewLine + SignInException?.ToString())
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = ViewModel
                }.ShowDialog();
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
                // Both ends are inclusive and times are dropped: with StartDate 3 March 18:00, an
                // assignment on 3 March at 09:00 is still in range, provided its type is
                // LocalPublicTalk.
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

        /// <summary>
        /// This and the following holder classes only carry fields and define no behaviour.
        /// </summary>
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
