/*
 * One row of publisher activity in CSV form. It defaults to DateTime.MinValue, person ID 0 and
 * empty names and remarks. The nullable counts and the AP flag start null, so an unset value stays
 * distinct from zero or false.
 */
using System;
using System.Runtime.CompilerServices;

namespace NWS_Desktop.Models
{
    internal class PublisherRecordCSV
    {
        public DateTime Date { get; set; } = DateTime.MinValue;
        public int? PersonID { get; set; } = 0;
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Name { get; set; } = "";
        public bool SharedInMinistry { get; set; }
        public float? Hours { get; set; }
        public int? BibleStudies { get; set; }
        public int? Credit { get; set; }
        public string Remarks { get; set; } = "";
        public bool? AP { get; set; }
    }
}
