/*
 * A plain holder of settable properties for one person, with no logic: IDs, names, privilege,
 * warning and away flags, a nullable recent date and the public talks they can give.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    public class SelectUserAssignment
    {
        public int PersonID { get; set; }

        public int LegacyPersonID { get; set; }

        public int GroupID { get; set; }

        ///<summary>Only matters for Neighbourhood Congregation meetings. Keep empty string for the Group meetings.</summary>
        public string NeighborCongregationID { get; set; } = string.Empty; 

        public string WarningText { get; set; }

        public bool Away { get; set; }

        public bool WarningPartThisMeeting { get; set; }

        public bool WarningDuty { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name { get; set; }

        public Privilege Privilege { get; set; }

        public DateTime? RecentThisAssignment { get; set; }

        public string PublicTalksCanGive { get; set; }
    }
}
