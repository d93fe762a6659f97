namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// The data sets local storage writes back one at a time.
    /// </summary>
    public enum CommonDataSetTypes
    {
        Students,
        Notes,
        Resources,
        Persons,
        PublisherReports
    }
}
