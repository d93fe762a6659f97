using System;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// One month of the Life and Ministry schedule read from a CLM Explorer export.
    /// </summary>
    public class Theocraticmonth
    {
        public DateTime LastModifiedTime { get; set; }
    }
}
