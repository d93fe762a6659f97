namespace NWS_Desktop.UI_Objects.Enums
{
    /// <summary>
    /// The detail of a person a lookup returns.
    /// </summary>
    public enum PersonDetailTypes
    {
        Email
    }
}
