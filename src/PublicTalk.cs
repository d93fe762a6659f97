using System;

#pragma warning disable IDE0079
#pragma warning disable CA1416

/// <summary>
/// Plain record of a talk; Date is nullable because a talk may have no date yet. The note is
/// reached by methods, not a property, so binding to Note does not work.
/// </summary>
public sealed class PublicTalk
{
    private int id;
    private DateTime? date;
    private string name;
    private string note;
    private string congregation;
    private string outline;

    public int ID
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

    public DateTime? Date
    {
        get
        {
            return date;
        }
        set
        {
            date = value;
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

    public string GetNote()
    {
        return note;
    }

    public void SetNote(string value)
    {
        note = value;
    }

    public string Congregation
    {
        get
        {
            return congregation;
        }
        set
        {
            congregation = value;
        }
    }

    public string Outline
    {
        get
        {
            return outline;
        }
        set
        {
            outline = value;
        }
    }
}
