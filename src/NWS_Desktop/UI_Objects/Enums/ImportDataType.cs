namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// The kinds of data a KHS import can bring in. Each value is the position of its text in
    /// ProgramUI.KHSDataToImportTypes, so the texts picked in the import dialog map back by index.
    /// Students and aides come in with the Life and Ministry schedule, reports with the publisher
    /// reports.
    /// </summary>
    public enum ImportDataType
    {
        Congregation = 0,
        FieldService = 2,
        Persons = 5,
        EmergencyContacts = 6,
        PublisherRecords = 8,
        Reports = PublisherRecords,
        Students = 9,
        Aides = Students,
        Weekend = 10
    }
}
