/// <summary>The text forms dates take in the congregation's data files.</summary>
internal static class CongregationDataContracts
{
    // A date and time to the second, as written by DateTimeJsonConverter.
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

    // The longer form with fractions of a second, also accepted on reading.
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
}
