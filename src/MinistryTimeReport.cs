#nullable disable

/// <summary>
/// Plain data with no change notification; bound views do not refresh when a property is set after
/// binding.
/// </summary>
public sealed class MinistryTimeReport
{
    /// <summary>
    /// the memberID of the person with whom the report is associated with.
    /// </summary>
    public int memberId { get; set; }
    public string name { get; set; }
    public string yearMonth { get; set; }
    public string remarks { get; set; }
    /// <summary>
    /// Flags the publisher as being a shared-in-ministry publisher.
    /// </summary>
    public bool sharedinministry { get; set; }
    public int studies { get; set; }
    public float hours { get; set; }
    public int credithours { get; set; }
    public int par { get; set; }
}
