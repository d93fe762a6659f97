/// <summary>
/// Holds a number together with a settable flag marking it selected.
/// </summary>
internal sealed class NumberedSelection
{
    public int Number { get; set; }
    public bool IsSelected { get; set; }
}
