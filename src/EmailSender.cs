/*
 * Sends email by posting a JSON message with a bearer token, and also holds two plain data classes
 * for talk entries and calendar dates. SendEmail wraps SendEmailAsync, passing the one recipient
 * as the only To address, with empty cc, bcc and attachment lists and a fixed subject and body
 * from StringResolver. SendEmailAsync first checks the token and the To list. It then builds the
 * payload through BuildRecipients and BuildAttachments, serializes it and posts it. It turns the
 * reply or any failure into an EmailResult, except cancellation, which propagates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using NWS_Desktop.UI_Objects.Enums;

/// <summary>
/// Mutable record of a public talk assignment; each property reads and writes its backing field
/// with no checks, so null strings and any int values pass through unchanged.
/// </summary>
public sealed class PublicTalkEntry
{
    private string _date;
    private int _speakerId;
    private int _congregationId;
    private int _outline;
    private bool _isConfirmed;
    private string _notes;

    public PublicTalkEntry()
    {
    }

    public string Date
    {
        get => this._date;
        set => this._date = value;
    }

    public int speaker_id
    {
        get => this._speakerId;
        set => this._speakerId = value;
    }

    public int congregation_id
    {
        get => this._congregationId;
        set => this._congregationId = value;
    }

    public int outline
    {
        get => this._outline;
        set => this._outline = value;
    }

    public bool is_confirmed
    {
        get => this._isConfirmed;
        set => this._isConfirmed = value;
    }

    public string notes
    {
        get => this._notes;
        set => this._notes = value;
    }
}

internal static class EmailSender
{
    /// <summary>
    /// Convenience overload: the recipient becomes a one-item To list, and StringResolver supplies
    /// the message subject and body.
    /// </summary>
    public static Task<EmailResult> SendEmail(
      AuthenticationResult authResult,
      string recipientEmail,
      string subject,
      CancellationToken cancellationToken)
    {
        return SendEmailAsync(authResult, recipientEmail, subject, new List<string>() { recipientEmail }, new List<string>(), new List<string>(), StringResolver.GetString(-281010619), StringResolver.GetString(-281011807), new List<ExportItem>(), cancellationToken);
    }

    public static async Task<EmailResult> SendEmailAsync(
      AuthenticationResult authResult,
      string recipientEmail,
      string subject,
      List<string> toRecipients,
      List<string> cc,
      List<string> bcc,
      string messageSubject,
      string messageBody,
      List<ExportItem> attachments,
      CancellationToken cancellationToken)
    {
        // These checks run before any network work, and each returns an Error result instead of
        // throwing. Null cc or bcc lists are accepted because BuildRecipients maps null to an
        // empty list.
        if (authResult == null || string.IsNullOrWhiteSpace(authResult.AccessToken))
            return new EmailResult()
            {
                ResultType = EmailResultTypes.Error,
                ErrorMessage = "You must be signed in with a Google account before sending email."
            };
        if (toRecipients == null || toRecipients.Count == 0)
            return new EmailResult()
            {
                ResultType = EmailResultTypes.Error,
                ErrorMessage = "Please enter a recipient email address."
            };
        // Anonymous object whose property names become the JSON field names. A null subject is
        // sent as an empty string, and the body text is wrapped between two resolved strings.
        var mail = new
        {
            message = new
            {
                subject = messageSubject ?? string.Empty,
                body = new
                {
                    contentType = StringResolver.GetString(-281010642),
                    content = StringResolver.GetString(-281014133) + messageBody + StringResolver.GetString(-281014115)
                },
                toRecipients = BuildRecipients(toRecipients),
                ccRecipients = BuildRecipients(cc),
                bccRecipients = BuildRecipients(bcc),
                attachments = BuildAttachments(attachments)
            },
            saveToSentItems = false
        };
        try
        {
            // A new HttpClient is made per call; the Authorization header carries the access token
            // from the authentication result.
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authResult.AccessToken);
                // Null options means default serializer settings, so names are emitted exactly as
                // declared, such as toRecipients and saveToSentItems.
                StringContent stringContent = new StringContent(JsonSerializer.Serialize(mail, (JsonSerializerOptions)null), Encoding.UTF8, "application/json");
                try
                {
                    HttpResponseMessage response = await client.PostAsync(StringResolver.GetString(-281010680), (HttpContent)stringContent, cancellationToken).ConfigureAwait(false);
                    // Any 2xx status counts as sent. For other statuses, the raw response body
                    // text becomes ErrorMessage, so a 400 reply with a JSON error payload is
                    // returned as that JSON.
                    if (response.IsSuccessStatusCode)
                        return new EmailResult()
                        {
                            ResultType = EmailResultTypes.Sent
                        };
                    EmailResult emailSendResult = new EmailResult();
                    emailSendResult.ResultType = EmailResultTypes.Error;
                    EmailResult result = emailSendResult;
                    result.ErrorMessage = await response.Content.ReadAsStringAsync();
                    return result;
                }
                finally
                {
                    // Runs whether the post succeeds, fails or throws, so the request content is
                    // always released.
                    if (stringContent != null)
                        stringContent.Dispose();
                }
            }
        }
        catch (OperationCanceledException)
        {
            // TaskCanceledException derives from OperationCanceledException, so both token
            // cancellation and HttpClient timeouts are rethrown. Every other exception becomes an
            // Error result holding the full exception text.
            throw;
        }
        catch (Exception ex)
        {
            return new EmailResult()
            {
                ResultType = EmailResultTypes.Error,
                ErrorMessage = ex.ToString()
            };
        }
    }

    /// <summary>
    /// Null input gives an empty list, blank entries are dropped and the rest are trimmed, and
    /// duplicates are kept. For example, [" x ", " ", null] yields one recipient whose address is
    /// "x".
    /// </summary>
    private static List<object> BuildRecipients(List<string> addresses)
    {
        List<object> source = new List<object>();
        if (addresses == null)
            return source;
        foreach (string recipientEmail in addresses)
        {
            if (!string.IsNullOrWhiteSpace(recipientEmail))
                source.Add(new
                {
                    emailAddress = new
                    {
                        address = recipientEmail.Trim()
                    }
                });
        }
        return source;
    }

    private static List<Dictionary<string, object>> BuildAttachments(List<ExportItem> items)
    {
        List<Dictionary<string, object>> source = new List<Dictionary<string, object>>();
        if (items == null)
            return source;
        foreach (ExportItem email in items)
        {
            if (email != null && !string.IsNullOrWhiteSpace(email.FilePath) && File.Exists(email.FilePath))
            {
                // Name is preferred over the path when set, but only its last segment is kept, so
                // a Name of "out/report.pdf" gives "report.pdf". Every attachment is labelled
                // application/octet-stream.
                string filename = string.IsNullOrWhiteSpace(email.Name) ? Path.GetFileName(email.FilePath) : Path.GetFileName(email.Name);
                source.Add(new Dictionary<string, object>()
                {
                    {
                        "@odata.type",
                        "#microsoft.graph.fileAttachment"
                    },
                    {
                        "name",
                        filename
                    },
                    {
                        "contentType",
                        "application/octet-stream"
                    },
                    {
                        "contentBytes",
                        Convert.ToBase64String(File.ReadAllBytes(email.FilePath))
                    }
                });
            }
        }
        return source;
    }
}

/// <summary>
/// Pairs a date with its display text and a selection flag; the setters do not keep DisplayDate in
/// step with Date.
/// </summary>
internal sealed class CalendarDateItem
{
    private DateTime _date;
    private string _displayDate;
    private bool _isSelected;

    public CalendarDateItem()
    {
    }

    public DateTime Date
    {
        get => this._date;
        set => this._date = value;
    }

    public string DisplayDate
    {
        get => this._displayDate;
        set => this._displayDate = value;
    }

    public bool IsSelected
    {
        get => this._isSelected;
        set => this._isSelected = value;
    }
}
