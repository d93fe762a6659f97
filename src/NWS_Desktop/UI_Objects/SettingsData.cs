namespace NWS_Desktop.UI_Objects
{
    /// <summary>
    /// Settings the program carries in its embedded resources (ProgramConstants.AppSettings).
    /// </summary>
    internal class SettingsData
    {
        private string dataKeyPart = string.Empty;

        /// <summary>
        /// The program's part of the key that the data files are encrypted with.
        /// </summary>
        internal string GetDataKeyPart()
        {
            return dataKeyPart;
        }
    }
}
