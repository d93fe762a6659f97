using System;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// The fixed parts of the diagnostic log files: records are lines of one envelope, the envelope
    /// is protected with the key the log reader uses, and part files are named
    /// session + marker + part number + extension.
    /// </summary>
    internal static class DiagnosticLogSchema
    {
        internal const string RecordSeparator = "\n";
        internal const string LogFileMarker = "_";
        internal const string LogFileExtension = ".txt";
        internal const string PersistedJsonField = "PersistedJSON";
        internal static string EncryptionKey => StringResolver.GetString(-280757734);
    }

    /// <summary>
    /// The field names of one written log record: version, time, session, sequence number, kind
    /// and count.
    /// </summary>
    internal sealed class PersistedRecord
    {
        public int V { get; set; }
        public DateTime T { get; set; }
        public string S { get; set; }
        public long Q { get; set; }
        public string K { get; set; }
        public long N { get; set; }
    }

    /// <summary>
    /// The field names of one written envelope: version and the joined records.
    /// </summary>
    internal sealed class PersistedRecordEnvelope
    {
        public int V { get; set; }
        public string R { get; set; }
    }
}
