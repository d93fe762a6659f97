namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// Output formats the exporter can save the filled template to.
    /// </summary>
    public enum ExportFormat
    {
        Word,
        PDF,
        JPEG,
        Html
    };
}
