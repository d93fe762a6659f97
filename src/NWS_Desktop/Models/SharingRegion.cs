namespace NWS_Desktop.Models
{
    /// <summary>
    /// The sharing server region of public speaker sharing; the values are the IDs of the regions in
    /// the configuration's sharing regions (ServerEndpoint.ID).
    /// </summary>
    public enum SharingRegion
    {
        NorthAmerica = 11,
        SouthAmerica = 12,
        Europe = 13,
        AsiaPacific = 14,
        Africa = 15
    }
}
