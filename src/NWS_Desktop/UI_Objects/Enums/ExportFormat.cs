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
        Html,
        Image,
        XPS,
        RTF,
        ODT,
        Doc,
        // The same formats under the names some exporters use.
        Docx = Word,
        Pdf = PDF,
        Png = Image,
        word = Word, odt = ODT, Rtf = RTF, rtf = RTF, Jpeg = JPEG, jpeg = JPEG
    };
}
