namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// What was sent to the app, in the order AppSendDataViewModel sends it. Labels are looked up
    /// by number in ProgramUI.AppDataSentLogCategories.
    /// </summary>
    public enum AppDataSentLogCategories
    {
        CongregationAndSettings,
        InformationBoard,
        CongregationEvents,
        MidweekMeeting,
        WeekendMeeting,
        FieldService,
        Duties,
        PersonAuthentication,
        Persons,
        Territories
    }

    /// <summary>
    /// What was received from the app: the same kinds, in the same order, as DataChangeTypes.
    /// Labels are looked up by number in ProgramUI.AppDataReceivedLogCategories.
    /// </summary>
    public enum AppDataReceivedLogCategories
    {
        PublisherReport,
        PersonInformation,
        EmergencyContact,
        AwayPeriod,
        RequestLiterature,
        RequestHospitality,
        RequestTerritory,
        MidweekMeetingAttendance,
        WeekendMeetingAttendance,
        PublicWitnessingReservation,
        TerritoryAssignment,
        TerritoryWorkingNotes,
        TerritoryAddressStatus,
        TerritoryNewAddress,
        MaintenanceTaskCompleted,
        RequestAuxiliaryPioneer
    }
}
