using MailKit.Net.Smtp;
using MimeKit;
using System;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Builds and sends the program's own e-mails through the SMTP account named in the config.
    /// </summary>
    public class EmailHelper
    {
        private readonly CongregationDataViewModel appContext;

        public EmailHelper(CongregationDataViewModel appContext)
        {
            this.appContext = appContext;
        }

        /// <summary>The config's SMTP account as sender, named after the user when one is given.</summary>
        public static MailboxAddress GetFromNameAndAddress(CongregationDataViewModel appContext, string user = null)
        {
            return new MailboxAddress(user ?? string.Empty, appContext.Config.SMTP_USERNAME);
        }

        public MimeMessage GenerateMimeMessage(string replyTo, MailboxAddress from, string[] to, string[] cc, string subject, string htmlBody, string[] attachments, MessagePriority priority)
        {
            MimeMessage message = new MimeMessage { Subject = subject, Priority = priority };
            message.From.Add(from);
            if (!string.IsNullOrWhiteSpace(replyTo))
                message.ReplyTo.Add(MailboxAddress.Parse(replyTo));
            message.To.AddRange(to.Where(a => !string.IsNullOrWhiteSpace(a)).Select(MailboxAddress.Parse));
            message.Cc.AddRange(cc.Where(a => !string.IsNullOrWhiteSpace(a)).Select(MailboxAddress.Parse));
            BodyBuilder body = new BodyBuilder { HtmlBody = htmlBody };
            foreach (string attachment in attachments)
                body.Attachments.Add(attachment);
            message.Body = body.ToMessageBody();
            return message;
        }

        /// <summary>Sends the message; false when it could not be sent.</summary>
        public bool SendMessage(MailboxAddress from, MimeMessage message)
        {
            try
            {
                using SmtpClient client = new SmtpClient();
                client.Connect(appContext.Config.SMTP_HOST, appContext.Config.SMTP_PORT);
                client.Authenticate(appContext.Config.SMTP_USERNAME, appContext.Config.SMTP_PASSWORD);
                client.Send(message, from, message.To.Mailboxes.Concat(message.Cc.Mailboxes));
                client.Disconnect(true);
                return true;
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("EmailHelper SendMessage Error: " + ex.ToString());
                return false;
            }
        }
    }
}
