/*
 * Plain data classes for Json.NET: one holds a server endpoint with optional transport key fields,
 * the other a member's away period, with dates stored as strings.
 */
using Newtonsoft.Json;

public sealed class ServerEndpoint
{
    public int ID { get; set; }
    public string DisplayName { get; set; }
    public string ServerName { get; set; }
    public string API { get; set; }
    public string CloudFunction { get; set; }
    /// <summary>
    /// When null, this property and the next are left out of serialized JSON rather than written as
    /// null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string TransportKeyID { get; set; }
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string TransportPublicKey { get; set; }
}

public sealed class MemberAwayPeriod
{
    public int memberId { get; set; }
    public string name { get; set; }
    public string AwayDateFrom { get; set; }
    public string AwayDateTo { get; set; }
}
