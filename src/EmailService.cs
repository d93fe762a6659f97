/*
 * Sends HTML email over SMTP with SSL and username/password credentials, and reports send failures
 * as an EmailResult of Error. The async method builds a message with To, CC and BCC lists plus
 * file attachments and honours a cancellation token. The two synchronous methods send either a
 * short notification to one address or a message with attachments to a fixed support recipient.
 * Each call creates and disposes its own SmtpClient, so nothing is shared between sends.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Objects;
using System.Security.Cryptography;
using System.IO;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;

public static class EmailService
{
    /// <summary>
    /// Address and send failures come back as an Error result, and only cancellation escapes as an
    /// exception; a null list such as arrEmailCC throws inside its loop and also becomes an Error
    /// result.
    /// </summary>
    public static async Task<EmailResult> SendEmailAsync(
        string strFromName,
        string strFromEmail,
        string strSMTPServer,
        int intPort,
        string strCredEmail,
        string strPassword,
        List<string> arrEmailTo,
        List<string> arrEmailCC,
        List<string> arrEmailBCC,
        string strSubject,
        string strEmailBody,
        List<ExportItem> lstAttachments,
        CancellationToken cancellationToken)
    {
        try
        {
            // Disposing the message when this block ends also releases the attachment files opened
            // below.
            using (var mailMessage = new MailMessage
            {
                IsBodyHtml = true,
                From = new MailAddress(strFromEmail.Trim(), strFromName)
            })
            {
                // Replies go to the sender. Each address has surrounding spaces trimmed, but
                // display names are used as given.
                mailMessage.ReplyToList.Add(new MailAddress(strFromEmail.Trim(), strFromName));

                foreach (var strEmail in arrEmailTo)
                    mailMessage.To.Add(new MailAddress(strEmail.Trim()));

                foreach (var strEmail in arrEmailCC)
                    mailMessage.CC.Add(new MailAddress(strEmail.Trim()));

                foreach (var strEmail in arrEmailBCC)
                    mailMessage.Bcc.Add(new MailAddress(strEmail.Trim()));

                mailMessage.Subject = strSubject;
                // With IsBodyHtml set, a body of <p>Hi</p> is sent as <div
                // id="divEMailBody"><p>Hi</p></div>.
                string strEmailBody1 = $"<div id=\"divEMailBody\">" +
                    $"{strEmailBody}" +
                    $"</div>";
                mailMessage.Body = strEmailBody1;

                foreach (var item in lstAttachments)
                {
                    // A missing file is skipped without any error, so the mail can go out with
                    // fewer attachments than listed.
                    if (File.Exists(item.FilePath))
                    {
                        var contentType = new System.Net.Mime.ContentType
                        {
                            MediaType = MediaTypeNames.Text.Html, // or "text/plain", "application/pdf", etc.
                            Name = Path.GetFileName(item.Name)
                        };
                        mailMessage.Attachments.Add(new System.Net.Mail.Attachment(item.FilePath, contentType));
                    }
                }

                using (var smtpClient = new SmtpClient(strSMTPServer, intPort))
                {
                    smtpClient.Credentials = new NetworkCredential(strCredEmail, strPassword);
                    smtpClient.EnableSsl = true;
                    smtpClient.Timeout = 20000; // 20 seconds

                    try
                    {
                        // Cancelling the token during the send asks the client to abort it; the
                        // registration is removed once the send returns.
                        using (cancellationToken.Register(() => smtpClient.SendAsyncCancel()))
                        {
                            await smtpClient.SendMailAsync(mailMessage).ConfigureAwait(false);
                        }

                        // A cancel that arrives as the send completes still surfaces as
                        // OperationCanceledException rather than as a Sent result.
                        cancellationToken.ThrowIfCancellationRequested();
                        return new EmailResult() { ResultType = EmailResultTypes.Sent };
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // A failure that comes with a cancel request is reported as cancellation,
                        // not as an Error result.
                        cancellationToken.ThrowIfCancellationRequested();
                        return new EmailResult() { ResultType = EmailResultTypes.Error, ErrorMessage = ex.ToString() };
                    }
                }
            }
        }
        catch (FormatException)
        {
            // Any FormatException raised while building the message, such as one from a malformed
            // address, is reported with this fixed text.
            return new EmailResult() { ResultType = EmailResultTypes.Error, ErrorMessage = "The FROM email address is incorrect. Please open the settings screen and fix it." };
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            return new EmailResult() { ResultType = EmailResultTypes.Error, ErrorMessage = ex.ToString() };
        }
    }

    /// <summary>
    /// Sends one notification from the credential address under the display name Scheduler, with
    /// the text wrapped in a paragraph. The addresses are built outside the try, so a malformed
    /// address throws to the caller; only send failures become an Error result.
    /// </summary>
    public static EmailResult SendEmail(
       string strSMTPServer,
       string strCredEmail,
       string strPassword,
       int intPort,
       string strToEmail,
       string strMessage)
    {
        var mailMessage = new MailMessage
        {
            IsBodyHtml = true,
            Subject = "Scheduler Notification",
            Body = $"<p>{strMessage}</p>",
            From = new MailAddress(strCredEmail, "Scheduler")
        };
        mailMessage.To.Add(new MailAddress(strToEmail));

        using (var smtpClient = new SmtpClient(strSMTPServer, intPort))
        {
            smtpClient.Credentials = new NetworkCredential(strCredEmail, strPassword);
            smtpClient.EnableSsl = true;
            smtpClient.Timeout = 20000; // 20 seconds

            try
            {
                smtpClient.Send(mailMessage);
                return new EmailResult() { ResultType = EmailResultTypes.Sent };
            }
            catch (Exception ex)
            {
                return new EmailResult() { ResultType = EmailResultTypes.Error, ErrorMessage = "Error sending email:" + ex.ToString() };
            }
        }
    }

    public static EmailResult SendEmailWithAttachments(
       string strSMTPServer,
       string strCredEmail,
       string strPassword,
       int intPort,
       string strFromName,
       string strReplyToEmail,
       string strClassification,
       string strProductName,
       List<ExportItem> lstAttachments)
    {
        // The subject carries the major and minor version. The body joins the sender name and
        // reply address with a period, then lists the classification and the product name.
        var mailMessage = new MailMessage
        {
            IsBodyHtml = true,
            From = new MailAddress(strCredEmail, strFromName),
            Subject = $"NWScheduler {ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}",
            Body = $"<div id=\"divEMailBody\">From: {strFromName}.{strReplyToEmail}<br />" +
            $"Classification: {strClassification}<br />" +
            $"Product Name: {strProductName}" +
            $"</div>"
        };
        // Replies go to the user's address, while the message itself goes to a fixed support
        // recipient.
        mailMessage.ReplyToList.Add(strReplyToEmail);
        mailMessage.To.Add("support@company.example");

        foreach (var item in lstAttachments)
        {
            if (File.Exists(item.FilePath))
            {
                var contentType = new System.Net.Mime.ContentType
                {
                    MediaType = MediaTypeNames.Text.Html, // or "text/plain", "application/pdf", etc.
                    Name = Path.GetFileName(item.Name)
                };
                mailMessage.Attachments.Add(new System.Net.Mail.Attachment(item.FilePath, contentType));
            }
        }

        // Disposing the message here also closes the attachment files once the send ends, whether
        // or not it succeeded.
        using (mailMessage)
        using (var smtpClient = new SmtpClient(strSMTPServer, intPort))
        {
            smtpClient.Credentials = new NetworkCredential(strCredEmail, strPassword);
            smtpClient.EnableSsl = true;
            smtpClient.Timeout = 20000; // 20 seconds

            try
            {
                smtpClient.Send(mailMessage);
                return new EmailResult() { ResultType = EmailResultTypes.Sent };
            }
            catch (Exception ex)
            {
                return new EmailResult() { ResultType = EmailResultTypes.Error, ErrorMessage = "Error sending email:" + ex.ToString() };
            }
        }
    }
}
