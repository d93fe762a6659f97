/// <summary>
/// Placeholder tags of the literature requests template (the same tags the template holds for
/// every version of that report) and the message shown when there is nothing to print.
/// </summary>
internal static class DocumentCreationMethodsRepetitive
{
    public const string NoLitRequests = "No Literature Requests";
    public const string WTxCongregationName = "<CONGREGATION_NAME>";
    public const string WTxTitle = "<REPORT_NAME>";
    public const string WTxDate = "<DATE>";
    public const string WTxAmount = "<QTY>";
    public const string WTxLit = "<LITERATURE>";
    public const string WTxLang = "<LANGUAGE>";
    public const string WTxNamn = "<PUBLISHER>";
    public const string WTxStatus = "<STATUS>";
    public const string WTxNotes = "<NOTES>";
    public const string WTxPrinted = "<PRINTED_DATE>";
}
