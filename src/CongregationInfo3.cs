#pragma warning disable IDE0079
#pragma warning disable CA1416

/// <summary>
/// Plain congregation record; the overseer property keeps the overseer's ID.
/// </summary>
public sealed class CongregationInfo3
{
    private int id;
    private string name;
    private int overseerId;

    public int Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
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

    public int overseer
    {
        get
        {
            return overseerId;
        }
        set
        {
            overseerId = value;
        }
    }
}
