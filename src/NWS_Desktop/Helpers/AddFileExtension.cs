namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Whether a file picker adds the expected extension to a name given without it.
    /// </summary>
    public enum AddFileExtension
    {
        Required,
        Optional
    }
}
