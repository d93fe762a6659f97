/*
 * A midweek meeting entry holds its date, a display form of the date that defaults to empty, a
 * name, and an event flag.
 */
using CsvHelper.Configuration.Attributes;
using NWS_Desktop.Helpers;
using System;
using System.Runtime.CompilerServices;

namespace NWS_Desktop.Models
{
    public class MidweekMeeting
    {
        public DateTime Date { get; set; }
        public string DisplayDate { get; set; } = "";
        public string Name { get; set; }
        public bool HasEvent { get; set; }
    }
}
