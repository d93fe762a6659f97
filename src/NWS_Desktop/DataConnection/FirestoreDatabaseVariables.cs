namespace NWS_Desktop
{
    /// <summary>
    /// Collection and field names of the daily history documents that ServerLogSync writes and
    /// reads: CollectionRoot/{congregation}/Collection_DeviceActionDailyRecords/{group}_{day}.
    /// </summary>
    public static class FirestoreDatabaseVariables
    {
        public const string CollectionRoot = "Congregations";
        public const string Collection_DeviceActionDailyRecords = "DeviceActionDailyRecords";
        public const string Field_AppLogDataGroupInt = "AppLogDataGroupInt";
        public const string Field_CommunicationKeyInt = "CommunicationKeyInt";
        public const string Field_RecordsArray = "Records";
        public const string Field_ExpiryDate = "ExpiryDate";

        // The app database: CollectionRoot/{congregation}/...
        public const string Collection_SharedData = "SharedData";
        public const string Document_DataTimestamps = "DataTimestamps";
        public const string Collection_ReceivedAppData = "ReceivedAppData";
        public const string Document_ReceivedAppData = "AppData";
        public const string Collection_Territories = "Territories";
        public const string Collection_TerritoryAddresses = "TerritoryAddresses";
        public const string Collection_TerritoryAssignments = "TerritoryAssignments";
        public const string Collection_TerritoryAssignmentsCache = "TerritoryAssignmentsCache";
        public const string Collection_PublicWitnessingReservations = "PublicWitnessingReservations";
        public const string Collection_Devices = "Devices";
        public const string Collection_ServerRestore = "ServerRestore";
        public const string Document_ServerRestorePending = "Pending";
        public const string Field_Data = "Data";
        public const string Field_Timestamp = "Timestamp";
        public const string Field_LastModified = "LastModified";
        public const string Field_DocumentCount = "DocumentCount";               // On the first of a data type's documents: how many documents hold its data
    }
}
