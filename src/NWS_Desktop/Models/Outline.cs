/*
 * Holds one outline record, with its number, title, update date text, notes, and when and by whom
 * it was last given. It also derives a display label and a parsed update date from these values.
 */
using System;
using MicroMvvm;

namespace NWS_Desktop.Models
{
    public class Outline : ObservableObject
    {
        private int number;
        private string title = string.Empty;
        private string updated = string.Empty;
        private string notes = string.Empty;
        private DateTime? lastGiven;
        private string lastGivenName = string.Empty;

        public Outline()
        {
        }

        public int Number { get => number; set => number = value; }
        public string Title { get => title; set => title = value; }
        //update field is a string e.g. "2024-01-22". yyyy-mm-dd
        public string Updated { get => updated; set => updated = value; }
        //notes field, free format
        public string Notes { get => notes; set => notes = value; }

        public DateTime? LastGiven { get => lastGiven; set => lastGiven = value; }
        public string LastGivenName { get => lastGivenName; set => lastGivenName = value; }
        /// <summary>
        /// Number 12 and Title "Faith" give "12 - Faith".
        /// </summary>
        public string DisplayName { get => Number.ToString() + " - " + Title; } //for UI use
        /// <summary>
        /// Parses Updated strictly as yyyy-MM-dd. If parsing fails because the text is empty, null
        /// or in another format, result stays default(DateTime), so this returns DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime? LastUpdated { get { 
                DateTime.TryParseExact(Updated, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result);
                return result;
            } 
        }
    }
}
