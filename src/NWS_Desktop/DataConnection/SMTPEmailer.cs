/*
 * Sends HTML email over SMTP with SSL and a user name and password, through three independent
 * static methods: a general message with To, CC and BCC lists and file attachments, a
 * password-reset notice to one address, and a report with attachments to a fixed support address.
 * Each method builds a MailMessage, attaches only files that exist on disk, sends it through an
 * SmtpClient disposed after use, and reports the outcome as an SMTPEmailResult of Sent or Error.
 * No state is shared between calls.
 */
namespace NWS_Desktop.DataConnection
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Net;
    using System.Net.Mail;
    using NWS_Desktop.Models;
    using NWS_Desktop.UI_Objects.Enums;
    using System;
    using NWS_Desktop.UI_Objects;
    using System.IO;
    using System.Net.Mime;
    #endregion Using Directives
    public static class SMTPEmailer
    {
        #region Methods

        /// <summary>
        /// Catches every exception, so callers only ever see a result. A null recipient list or a
        /// null fromEmail throws NullReferenceException inside the outer try and comes back as
        /// Error with the exception text.
        /// </summary>
        public static SMTPEmailResult SendEmail(string fromName, string fromEmail, string SMTPServer, int SMTPPort, string SMTPUsername, string SMTPPassword, List<string> toEmails, List<string> ccEmails, List<string> bccEmails, string subjectText, string messageText, List<ExportItem> attachments)
        {
            // The outer try covers building the message as well as sending it, unlike the other
            // two methods, where address errors reach the caller.
            try
            {
                MailMessage mail = new MailMessage
                {
                    IsBodyHtml = true,
                    From = new MailAddress(fromEmail.Trim(), fromName)
                };
                // Replies go to the same trimmed address and display name as From.
                mail.ReplyToList.Add(new MailAddress(fromEmail.Trim(), fromName));

                // Each entry is trimmed so stray spaces around an address don't make MailAddress
                // reject it. An empty list adds nothing, and Send fails if all three lists are
                // empty.
                foreach (string toEmail in toEmails)
                {
                    mail.To.Add(new MailAddress(toEmail.Trim()));
                }

                foreach (string ccEmail in ccEmails)
                {
                    mail.CC.Add(new MailAddress(ccEmail.Trim()));
                }

                foreach (string bccEmail in bccEmails)
                {
                    mail.Bcc.Add(new MailAddress(bccEmail.Trim()));
                }

                mail.Subject = subjectText;
                // messageText goes into one paragraph as-is, so any markup it holds is rendered.
                string body = "<p>" + messageText + "</p>";
                mail.Body = body;

                foreach (ExportItem attachment in attachments)
                {
                    // Missing files are skipped without notice. Content is read from FilePath,
                    // while the shown name comes from Name with any directory stripped, e.g.
                    // "C:\out\report.pdf" becomes "report.pdf".
                    if (File.Exists(attachment.FilePath))
                    {
                        // Every attachment is sent as generic binary, whatever its file type.
                        ContentType contentType = new ContentType
                        {
                            MediaType = "application/octet-stream",
                            Name = Path.GetFileName(attachment.Name)
                        };
                        mail.Attachments.Add(new Attachment(attachment.FilePath, contentType));
                    }
                }

                using (SmtpClient client = new SmtpClient(SMTPServer, SMTPPort))
                {
                    client.Credentials = new NetworkCredential(SMTPUsername, SMTPPassword);
                    // The connection always uses SSL, whatever port is given.
                    client.EnableSsl = true;
                    // The timeout is in milliseconds: 200000 is 200 seconds, ten times the 20000
                    // used by the other two methods.
                    client.Timeout = 200000;

                    // Send-time failures such as connection, authentication or timeout are
                    // returned with the exception's full ToString text, including the stack trace.
                    try
                    {
                        client.Send(mail);
                        return new SMTPEmailResult { ResultType = EmailResultTypes.Sent };
                    }
                    catch (Exception ex)
                    {
                        return new SMTPEmailResult { ResultType = EmailResultTypes.Error, ErrorMessage = ex.ToString() };
                    }
                }
            }
            catch (FormatException)
            {
                // A malformed address in From or any list, such as "bob" with no @, ends here with
                // a fixed message.
                return new SMTPEmailResult { ResultType = EmailResultTypes.Error, ErrorMessage = "Email Address Not Valid." };
            }
            catch (Exception ex)
            {
                return new SMTPEmailResult { ResultType = EmailResultTypes.Error, ErrorMessage = ex.ToString() };
            }
        }

        /// <summary>
        /// SMTPUsername doubles as the From address, so it must be in email form. MailAddress is
        /// built outside the try, so a malformed toAddress or SMTPUsername throws FormatException
        /// to the caller. Only send errors come back as Error, prefixed with "Error: ".
        /// </summary>
        public static SMTPEmailResult SendResetPasswordEmail(string SMTPServer, string SMTPUsername, string SMTPPassword, int SMTPPort, string toAddress, string newPassword)
        {
            string senderName = "New World Scheduler Support";
            string subject = "New World Scheduler Password Recovery";
            // The password is HTML-encoded so characters like < and & show literally; "a<b"
            // becomes "a&lt;b" in the markup.
            string body = "<p>Your New World Scheduler password has been reset.<p>Your new password is: " + WebUtility.HtmlEncode(newPassword) + "</p><p>Please use this new password to open NWS Desktop, and then change your password.</p><p>To change your password: <br>1) Open NWS Desktop<br>2) Click <b>Settings</b><br>3) Un-tick and then re-tick <b>Password Protect NWS Desktop</b></p><p><u>Please do not reply to this email.</u></p><p><i>Kind Regards,</i><BR>New World Scheduler Support</p>";

            MailMessage mail = new MailMessage
            {
                IsBodyHtml = true,
                Subject = subject,
                Body = body,
                From = new MailAddress(SMTPUsername, senderName)
            };
            mail.To.Add(new MailAddress(toAddress));

            using (SmtpClient client = new SmtpClient(SMTPServer, SMTPPort))
            {
                client.Credentials = new NetworkCredential(SMTPUsername, SMTPPassword);
                client.EnableSsl = true;
                client.Timeout = 20000;

                try
                {
                    client.Send(mail);
                    return new SMTPEmailResult { ResultType = EmailResultTypes.Sent };
                }
                catch (Exception ex)
                {
                    return new SMTPEmailResult { ResultType = EmailResultTypes.Error, ErrorMessage = "Error: " + ex.ToString() };
                }
            }
        }

        /// <summary>
        /// From is the SMTP account under the reporter's name, and Reply-To is the reporter's own
        /// address, so replies reach them. As in the reset method, a failure while building the
        /// message propagates.
        /// </summary>
        public static SMTPEmailResult SendBetaReportEmail(string SMTPServer, string SMTPUsername, string SMTPPassword, int SMTPPort, string fromName, string fromEmail, string betaProblemsFoundText, string betaCommentsText, List<ExportItem> attachments)
        {
            string supportAddress = "support@helpdesk.example";
            // The subject takes the major and minor version constants separated by a space.
            string subject = "Beta Testing Report - " + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION.ToString();
            // Every user-entered value is HTML-encoded. Line breaks are not turned into <br>, so
            // they collapse when the HTML is shown.
            string body = "<p><b>From:</b> " + WebUtility.HtmlEncode(fromName) + " " + WebUtility.HtmlEncode(fromEmail) + "</p><p><b>Problems or Bugs</b></p><p>" + WebUtility.HtmlEncode(betaProblemsFoundText) + "</p><p><b>Other Comments</b></p><p>" + WebUtility.HtmlEncode(betaCommentsText) + "</p>";

            MailMessage mail = new MailMessage
            {
                IsBodyHtml = true,
                From = new MailAddress(SMTPUsername, fromName),
                Subject = subject,
                Body = body
            };
            // The string overload parses the address, so a malformed fromEmail throws
            // FormatException here, outside the try.
            mail.ReplyToList.Add(fromEmail);
            mail.To.Add(supportAddress);

            // Attachments follow the same rule as in SendEmail: missing files are skipped and each
            // is sent as octet-stream under its bare file name.
            foreach (ExportItem attachment in attachments)
            {
                if (File.Exists(attachment.FilePath))
                {
                    ContentType contentType = new ContentType
                    {
                        MediaType = "application/octet-stream",
                        Name = Path.GetFileName(attachment.Name)
                    };
                    mail.Attachments.Add(new Attachment(attachment.FilePath, contentType));
                }
            }

            using (SmtpClient client = new SmtpClient(SMTPServer, SMTPPort))
            {
                client.Credentials = new NetworkCredential(SMTPUsername, SMTPPassword);
                client.EnableSsl = true;
                client.Timeout = 20000;

                try
                {
                    client.Send(mail);
                    return new SMTPEmailResult { ResultType = EmailResultTypes.Sent };
                }
                catch (Exception ex)
                {
                    return new SMTPEmailResult { ResultType = EmailResultTypes.Error, ErrorMessage = "Error: " + ex.ToString() };
                }
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Carries the outcome back from every send method. The methods above leave ErrorMessage null
    /// on Sent.
    /// </summary>
    public class SMTPEmailResult
    {
        #region Properties

        /// <summary>
        /// The methods above only ever set Sent or Error.
        /// </summary>
        public EmailResultTypes ResultType { get; set; }

        /// <summary>
        /// Holds either the fixed invalid-address text or exception text, with an "Error: " prefix
        /// from the reset and report methods.
        /// </summary>
        public string ErrorMessage { get; set; }

        #endregion Properties

        public SMTPEmailResult()
        { }
    }
}
