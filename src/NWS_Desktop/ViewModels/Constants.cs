namespace NWS.Shared.HelperClasses
{
    /// <summary>
    /// File dialog filters of the import/export screen.
    /// </summary>
    public static class Constants
    {
        public const string FILE_EXPORT_FILTER = "JSON files (*.json)|*.json";
        public const string FILE_OPEN_FILTERS_CSV = "CSV files (*.csv)|*.csv";
    }
}
