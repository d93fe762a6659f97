/*
 * Holds one person's ID, display name, privilege, warning flag, a nullable recent date, and the
 * public talks they can give as text; it has no logic.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    public class SelectPublicTalkPersonItem
    {
        public int PersonID { get; set; }
        public bool Warning { get; set; }
        public string DisplayName { get; set; }
        public Privilege Privilege { get; set; }
        public DateTime? RecentPublicTalkLocal { get; set; }
        public string PublicTalksCanGive { get; set; }
    }
}
