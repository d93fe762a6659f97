/*
 * A plain holder for one person's record stored as public fields. It covers names, contact
 * details, family, dates, baptism and hope, and a long run of privilege and role flags.
 */
namespace NWS_Desktop.Models
{
    public class TimothyObject
    {
        /// <summary>
        /// These are public fields, not properties. WPF data binding sees only properties, so these
        /// members cannot be bound directly.
        /// </summary>
        public int uniqueId;
        public string nameFirst;
        public string nameMiddle;
        public string nameLast;
        public string suffix;
        public string displayName;
        public bool deaf;
        public bool blind;
        public bool familyHead;
        /// <summary>
        /// familyID and familyHead are stored as given, with no check that they agree with each
        /// other.
        /// </summary>
        public int familyID;
        public string phoneHome;
        public string phoneMobile;
        public string emailMain;
        public string gender;
        public bool privilegePioneer;
        public bool privilegePioneerSpecial;
        public bool privilegeFieldMissionary;
        public bool pioneerInfirm;
        public string pioneerSchool;
        public bool moved;
        public bool elderlyInfirm;
        public bool child;
        public string pioneerNumber;
        /// <summary>
        /// The pioneer start, birth and baptism dates are strings rather than DateTime, so any
        /// parsing and its format are left to the code that reads them.
        /// </summary>
        public string pioneerStartDate;
        public bool inactive;
        public string dateBirth;
        public string hope;
        public string dateBaptism;
        public bool privilegeNo;
        public bool privilegeUBP;
        public bool privilegePublisher;
        public bool ldcVolunteer;
        public bool isBaptized;
        public bool privilegeElder;
        public bool privilegeMS;
        public bool elderCBOE;
        public bool elderSec;
        public bool elderSO;
        public bool elderWTSC;
        public bool elderLMMO;
        public bool elderAuxCounselor;
        public bool groupOverseer;
        public bool groupAssistant;
        public bool servantAccounts;
        public bool servantTerritory;
        public bool talkCoordinator;
        public bool servantAV;
        public bool servantKHOC;
        /// <summary>
        /// The home address is held as one string, not split into parts.
        /// </summary>
        public string addressHomeFull;
    }
}
