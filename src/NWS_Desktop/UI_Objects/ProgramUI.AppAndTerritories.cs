namespace NWS_Desktop.UI_Objects;

public partial class ProgramUI
{
    // Texts of the app and territory screens, read from the language file by name like the other
    // plain texts of this class.
    public string AppCongregationPINMessage { get; set; }
    public string NewCongregationPIN_ { get; set; }
    public string WarningOpeningFolder1 { get; set; }
    public string WarningOpeningFolder3 { get; set; }
}
