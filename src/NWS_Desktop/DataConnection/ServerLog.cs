using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One entry of the sharing or app history kept on the server: when, which data, who (person
    /// and program version) and the text. Sharing logs carry DataType and the change sources; app
    /// logs carry AppLogDataGroup and the Sent/Imported flags.
    /// </summary>
    public class ServerLog
    {
        public DateTime DateAndTime { get; set; }
        public DataTypes DataType { get; set; }
        public AppLogDataGroups AppLogDataGroup { get; set; }
        public string LogText { get; set; }
        public string PersonAndVersion { get; set; }
        public int SharedPersonID { get; set; }
        public bool ServerDataNotExist { get; set; }
        public bool Sent { get; set; }
        public bool Imported { get; set; }
        public List<SharingDataChangeSource> SharingDataChangeSources { get; set; }
        public long ReplacementTimestamp { get; set; }
        public Dictionary<string, long> RecordVersions { get; set; }
        public Dictionary<string, string> RecordFingerprints { get; set; }
    }
}
