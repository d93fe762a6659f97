namespace NWS_Desktop.DataConnection
{
    /// <summary>Date formats of the values the phone app sends (the same as the app is sent, e.g. AppObjectCreator).</summary>
    internal static class Constants
    {
        public const string ServerUniversalShortString = "yyyy-MM-dd";
        public const string ServerUniversalLongString = "yyyy-MM-dd HH:mm:ss";
    }

    /// <summary>Codes reported when received app data cannot be imported.</summary>
    internal enum ErrorsEnum
    {
        ReceivedMeetingAttendanceDidNotExistOrLess6 = 1,
        ReceivedmessageDataIDIncorrect,
        ReceivedPublisherReportInvalidIDObject,
        AwayPeriodInvalid,
        MessageFormatInvalid,
        HospitalityRequestInvalidDate
    }
}
