/*
 * Holds an email outcome type and an error text as public fields.
 */
using NWS_Desktop.UI_Objects.Enums;

public sealed class EmailResult
{
    public EmailResultTypes ResultType;

    public string ErrorMessage;
}
