/*
 * Sends one HTML email through the Gmail API on behalf of the authorised account and reports the
 * outcome as an EmailResult instead of throwing. SendEmailAsync builds a System.Net.Mail message
 * with the sender, recipients, wrapped body and any attachment files found on disk. It converts
 * that message to a MimeKit message and passes it to Base64UrlEncode, which produces the raw
 * string the Gmail send call takes. The sender address also serves as the Gmail user id for that
 * call.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Services;
using MimeKit;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

// Email sending helpers
// Encapsulates Gmail send logic using UserCredential, with recipient parsing and attachment handling.
internal sealed class GmailSender
{
    // sends email with OAuth credential
    public static async Task<EmailResult> SendEmailAsync(UserCredential credential,
        string email,
        string name,
        List<string> emails_to,
        List<string> emails_cc,
        List<string> emails_bcc,
        string email_subject,
        string email_body_html,
        List<ExportItem> email_attachments,
        CancellationToken cancel_token)
    {
        // Cancellation is rethrown so callers can tell it apart from failure. Any other exception,
        // including a malformed address or a failed API call, becomes an Error result carrying the
        // exception text.
        try
        {
            // gmail client
            using (GmailService gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "BRILEVIO Desktop",
            }))
            // mail message
            using (MailMessage message = new MailMessage
            {
                From = new MailAddress(email, name)
            })
            {
                // Each address string is trimmed and parsed by MailAddressCollection.Add, so an
                // empty or invalid entry throws and ends the send with an Error result.
                message.ReplyToList.Add(new MailAddress(email, name));

                // add recipients
                foreach (string email_to in emails_to)
                    message.To.Add(email_to.Trim());

                // add cc
                foreach (string email_cc in emails_cc)
                    message.CC.Add(email_cc.Trim());

                // add bcc
                foreach (string email_bcc in emails_bcc)
                    message.Bcc.Add(email_bcc.Trim());

                // set subject
                message.Subject = email_subject;

                // wrap the body in html
                message.Body =
                    $"<html><head></head><body>{email_body_html}</body></html>";

                // support html body
                message.IsBodyHtml = true;

                // add attachments
                foreach (ExportItem email_attachment_item in email_attachments)
                {
                    // check if exist
                    if (File.Exists(email_attachment_item.FilePath))
                    {
                        // Attachments whose FilePath does not exist are skipped without notice.
                        // The attached name comes from Name with any folder stripped, so
                        // "exports/report.pdf" is attached as "report.pdf".
                        System.Net.Mime.ContentType contentType = new System.Net.Mime.ContentType
                        {
                            MediaType = System.Net.Mime.MediaTypeNames.Application.Octet,
                            Name = Path.GetFileName(email_attachment_item.Name)
                        };
                        // The Attachment reads from FilePath, and disposing the message at the end
                        // of the using block releases it.
                        message.Attachments.Add(new Attachment(email_attachment_item.FilePath, contentType));
                    }
                }

                // mime message from standard MailMessage
                using (MimeMessage mimeMessage = MimeMessage.CreateFromMailMessage(message))
                {
                    // convert to gmail message
                    Message gmailMessage = new Message
                    {
                        Raw = GmailSender.Base64UrlEncode(mimeMessage)
                    };

                    // send via API
                    await gmailService.Users.Messages.Send(gmailMessage, email).ExecuteAsync(cancel_token).ConfigureAwait(false);

                    // return
                    return new EmailResult { ResultType = EmailResultTypes.Sent };
                }
            }
        }
        catch (OperationCanceledException)
        {
            // propagate
            throw;
        }
        catch (Exception ex)
        {
            // return
            return new EmailResult { ResultType = EmailResultTypes.Error, ErrorMessage = ex.ToString() };
        }
    }

    // base64url encode mime message
    private static string Base64UrlEncode(MimeMessage message)
    {
        // The whole serialized message is held in memory before encoding, so large attachments
        // raise memory use.
        using (MemoryStream stream = new MemoryStream())
        {
            // Writes the full MIME message, headers and body, as the bytes the Gmail Raw field
            // expects.
            message.WriteTo(stream);
            // convert to base64 and url-safe
            string base64 = Convert.ToBase64String(stream.ToArray());
            // Converts standard base64 to the URL-safe form by dropping padding and swapping two
            // characters, so "ab+/cd==" becomes "ab-_cd".
            return base64.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
