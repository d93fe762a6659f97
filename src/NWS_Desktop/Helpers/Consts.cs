namespace NWS_Desktop.Helpers
{
    public static class Consts
    {
        public const string CSVFilter = "CSV files (*.csv)|*.csv";
    }
}
