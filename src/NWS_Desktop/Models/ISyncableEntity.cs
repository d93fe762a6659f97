namespace NWS_Desktop.Models
{
    /// <summary>
    /// A record that is shared between devices: the sharing code merges it by Timestamp and drops
    /// it after ExpiryDate, as it does every IExpiringItem.
    /// </summary>
    public interface ISyncableEntity : IExpiringItem
    {
    }
}
