/// <summary>
/// Holds a region code, a name and an alternative name; no field is initialised, so all three start
/// null, and the accessors store values unchanged.
/// </summary>
public sealed class RegionInfo2
{
    private string regionCode;
    private string altName;
    private string name;

    public string RegionCode
    {
        get
        {
            return regionCode;
        }
        set
        {
            regionCode = value;
        }
    }
    public string GetAltName()
    {
        return altName;

    }
    public void SetAltName(string value)
    {
        altName = value;

    }
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
}
