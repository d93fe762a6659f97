namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// Kinds of sharing events and requests exchanged with the sharing server (stored there as a
    /// number, so the order must not change), and the data sets that can be asked for again.
    /// </summary>
    public enum SharedDataSet
    {
        SharingEnabled,
        SharingRegionChanged,
        SharingDisabled,
        SharingPasswordChanged,
        ExpiredCongregationDeleted,
        DeletedBySupport,
        DeviceFirstConnected,
        DeviceExpired,
        FailedLoginAttempt,
        SharedPersonAdded,
        SharedPersonRemoved,
        UserAccessChanged,
        MobileEnabled,
        AppPinChanged,
        MobileDisabled,
        PublisherAppEnabled,
        PublisherAppDisabled,
        AppEnabled,
        AppDisabled,
        Attendance,
        AddPerson,
        AddSharedPerson,
        UpdateSharedPerson,
        Schedules,
        PublisherRecords,
        Territories
    }
}
