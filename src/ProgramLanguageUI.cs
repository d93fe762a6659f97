/// <summary>
/// The placeholder tags of the app persons template that GroupDocumentExporter2 fills.
/// </summary>
internal static class ProgramLanguageUI
{
    public const string CongregationName = "<CONGREGATION_NAME>";
    public const string NWPAppPersons = "<NWP_APP_PERSONS>";
    public const string CongregationInfo = "<CONGREGATION_INFO>";
    public const string CongregationID = "<CONGREGATION_ID>";
    public const string CongregationPin = "<CONGREGATION_PIN>";
    public const string CongregationPinNumber = "<CONGREGATION_PIN_NUMBER>";
    public const string FieldServiceGroupName = "<FIELD_SERVICE_GROUP_NAME>";
    public const string LastName = "<LAST_NAME>";
    public const string FirstName = "<FIRST_NAME>";
    public const string PersonPin = "<PERSON_PIN>";
    public const string PersonDelegate = "<PERSON_DELEGATE>";
    public const string PersonDevices = "<PERSON_DEVICES>";
    public const string PrintedDate = "<PRINTED_DATE>";
}
