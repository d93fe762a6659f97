namespace NWS_Desktop.UI_Objects
{
    // Fixed texts the file pickers of the import/export screen use.
    public static class ProgramUIConstants
    {
        public const string DOTS = "...";
        public const string CSV_FILES_ALL_FILES = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
    }
}
