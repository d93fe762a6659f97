/// <summary>
/// Pairs an integer ID with a display name and has no other behaviour.
/// </summary>
public sealed class IdNameItem
{
    public int ID { get; set; }

    public string Name { get; set; }
}
