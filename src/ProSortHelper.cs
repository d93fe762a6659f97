namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Date formats tried when reading dates from imported files. "MY" formats put the month
    /// before the year (month, day, year), "YM" formats put the year first (year, month, day).
    /// The plain ones use a dash, "dot" a full stop, "Slash" a slash and "StrokeSlash" a
    /// backslash. "Format" entries have a four-digit year and two-digit month and day; "Pattern"
    /// entries have a two-digit year and allow one-digit months and days.
    /// </summary>
    internal static class ProSortHelper
    {
        internal const string _proDateFormatMY = "MM-dd-yyyy";
        internal const string _proDateFormatMYdot = "MM.dd.yyyy";
        internal const string _proDateFormatMYSlash = "MM/dd/yyyy";
        internal const string _proDateFormatMYStrokeSlash = @"MM\\dd\\yyyy";
        internal const string _proDateFormatYM = "yyyy-MM-dd";
        internal const string _proDateFormatYMdot = "yyyy.MM.dd";
        internal const string _proDateFormatYMSlash = "yyyy/MM/dd";
        internal const string _proDateFormatYMStrokeSlash = @"yyyy\\MM\\dd";
        internal const string _proDatePatternMYdot = "M.d.yy";
        internal const string _proDatePatternMYSlash = "M/d/yy";
        internal const string _proDatePatternMYStrokeSlash = @"M\\d\\yy";
        internal const string _proDatePatternYMdot = "yy.M.d";
        internal const string _proDatePatternYMSlash = "yy/M/d";
        internal const string _proDatePatternYMStrokeSlash = @"yy\\M\\d";
    }
}
