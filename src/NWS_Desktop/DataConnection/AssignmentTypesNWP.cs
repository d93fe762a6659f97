using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.DataConnection
{
    /// <summary>Assignment types as the phone app knows them; Unknown is not sent to the app.</summary>
    public enum AssignmentTypesNWP
    {
        Unknown,
        LocalPublicTalk,
        AwayPublicTalk,
        Chairman,
        WatchtowerReader,
        CustomWeekend1,
        CustomWeekend2,
        FieldServiceConductor,
        CustomFieldService,
        Hospitality,
        PublicWitnessing,
        MidweekMeeting
    }
}

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>The app's number for an assignment type; midweek meeting parts all share one number.</summary>
        internal static int ConvertAssignmentTypeToAssignmentTypeNWP(AssignmentTypes assignmentType, bool midweekMeeting = false)
        {
            if (midweekMeeting)
                return (int)AssignmentTypesNWP.MidweekMeeting;
            return Enum.TryParse(assignmentType.ToString(), out AssignmentTypesNWP assignmentTypeNWP) ? (int)assignmentTypeNWP : (int)AssignmentTypesNWP.Unknown;
        }
    }
}
