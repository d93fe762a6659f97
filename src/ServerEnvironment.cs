/// <summary>
/// Plain data holder for an ID and four settable strings describing a server environment.
/// </summary>
public sealed class ServerEnvironment
{
    public int ID { get; set; }
    public string DisplayName { get; set; }
    public string ServerName { get; set; }
    public string API { get; set; }
    public string CloudFunctions { get; set; }
}
