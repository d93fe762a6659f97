namespace NWS_Desktop.Properties
{
    /// <summary>
    /// The program's fixed settings: file types offered in file dialogs, the separator put between
    /// the parts of a suggested file name, import log names and map defaults.
    /// </summary>
    internal sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        public string XlsxFileExtension { get; set; } = ".xlsx";

        public string XlsxFilesFilter { get; set; } = "Excel files (*.xlsx)|*.xlsx";

        public string JwpubFileExtension { get; set; } = ".jwpub";

        public string JwpubFilesFilter { get; set; } = "JWPUB files (*.jwpub)|*.jwpub";

        public string ItemSeparator { get; set; } = " - ";

        public string ImportLogCongregation { get; set; } = "Congregation_Import";

        public string ImportLogCLMScheduleHistory { get; set; } = "CLM_Schedule_History_Import";

        public string DefaultLanguageCode { get; set; } = "E";

        public string MessageHeader { get; set; } = "NWS Desktop";

        // 6 selects the offline map tiles described by OfflineTerritoryMapTileOptions.
        public int TerritoryMapProvider { get; set; }

        public string OfflineTerritoryMapTileOptions { get; set; }
    }
}
