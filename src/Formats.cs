/// <summary>
/// The hidden column names the territory import looks for. Like StringResolver, nothing is decoded:
/// each name is its own text.
/// </summary>
internal static class Formats
{
    public const string byw = nameof(byw);
    public const string byx = nameof(byx);
    public const string bzq = nameof(bzq);
    public const string bzu = nameof(bzu);
    public const string bzw = nameof(bzw);
    public const string bzx = nameof(bzx);
    public const string bzy = nameof(bzy);
    public const string bzz = nameof(bzz);
    public const string caa = nameof(caa);
    public const string cab = nameof(cab);
    public const string cac = nameof(cac);
    public const string cat = nameof(cat);
}
