/*
 * Lists the connection states that the sharing operations report to the view model.
 */
namespace NWS_Desktop.UI_Objects.Enums
{
    public enum SharingRequestStates
    {
        NotEnabled,
        Connected,
        Connecting,
        Error
    }
}
