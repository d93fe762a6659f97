namespace NWS_Desktop.Models
{
    /// <summary>
    /// A sharing log as sent to and read from the sharing server: the shown log plus who made the
    /// change and whether the server data was missing.
    /// </summary>
    public class SharingLog1 : SharingLog
    {
        public string PersonAndVersion { get; set; }
        public bool ServerDataNotExist { get; set; }
    }
}
