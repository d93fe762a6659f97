namespace NWS_Desktop.Models
{
    /// <summary>
    /// Settings that point at one sharing server region.
    /// </summary>
    public class SharingRegion
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public string ServerName { get; set; }
        public string API { get; set; }
        public string CloudFunction { get; set; }
    }
}
