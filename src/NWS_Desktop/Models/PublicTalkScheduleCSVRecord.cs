using System;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One row of a public talk schedule CSV file.
    /// </summary>
    public class PublicTalkScheduleCSVRecord
    {
        public DateTime Date { get; set; }
    }
}
