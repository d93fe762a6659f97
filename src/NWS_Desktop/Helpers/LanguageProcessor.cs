namespace NWS_Desktop.Helpers
{
    public static class LanguageProcessor
    {
        /// <summary>
        /// The text of the current language for the key: the language file's text of that name.
        /// A key the language does not hold comes back as it is.
        /// </summary>
        public static string Translate(string key)
        {
            var ui = PublicSpeakerSharing.MainWindow.CongregationDataForCurrentSession?.ProgramUI;
            string text = ui?.GetType().GetProperty(key)?.GetValue(ui) as string;
            return string.IsNullOrEmpty(text) ? key : text;
        }
    }
}
