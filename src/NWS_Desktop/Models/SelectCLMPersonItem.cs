/*
 * A plain holder of settable properties for one person, with no logic: ID, names, gender,
 * privilege, warning text and flags, away status, group, a selection flag, and a recent date with
 * its description.
 */
using System;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    public class SelectCLMPersonItem
    {
        public int PersonID { get; set; }
        public string WarningText { get; set; }
        public bool Away { get; set; }
        public bool WarningPart { get; set; }
        public bool WarningPartWithinGap { get; set; }
        public bool WarningDuty { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Gender Gender { get; set; }
        public Privilege Privilege { get; set; }
        /// <summary>
        /// Nullable, so it can hold no date at all.
        /// </summary>
        public DateTime? RecentDate { get; set; }
        public string RecentDescription { get; set; }
        public string Group { get; set; }
        public bool Selected { get; set; }
    }
}
