/// <summary>
/// Carries one warning about a person together with that person's name, rank and priority numbers,
/// flags and an optional date, as a mutable record whose accessors only read and write their own
/// fields. Integers start at 0, booleans at false, and Memo, FirstName and LastName at
/// string.Empty. WarningText and HappenedDate start null, so readers must handle null for those two
/// until they are set.
/// </summary>
public sealed class PersonWarning
{
    private int personID = 0;
    private int rank = 0;
    private int priority = 0;
    private string memo = string.Empty;
    /// <summary>
    /// default for a string is null, unlike memo just above, so calling WarningText.Length on a new
    /// instance throws.
    /// </summary>
    private string warningText = default;
    private bool away;
    private bool warningPartThisMeeting;
    private bool flagOne;
    private bool flagTwo;
    private bool flagThree;
    private string firstName = string.Empty;
    private string lastName = string.Empty;
    /// <summary>
    /// A null HappenedDate means no date was recorded; HasValue must be checked before reading
    /// Value.
    /// </summary>
    private System.Nullable<System.DateTime> happenedDate = default;

    public int PersonID
    {
        get
        {
            return personID;
        }
        set
        {
            personID = value;
        }
    }
    /// <summary>
    /// Rank and Priority are plain integers with no range check; both start at 0 and negative
    /// values are stored as given, so any ordering by them is up to callers.
    /// </summary>
    public int GetRank()
    {
        return rank;

    }
    public void SetRank(int value)
    {
        rank = value;

    }
    public int GetPriority()
    {
        return priority;

    }
    public void SetPriority(int value)
    {
        priority = value;

    }
    public string GetMemo()
    {
        return memo;

    }
    public void SetMemo(string value)
    {
        memo = value;

    }
    public string WarningText
    {
        get
        {
            return warningText;
        }
        set
        {
            warningText = value;
        }
    }
    public bool Away
    {
        get
        {
            return away;
        }
        set
        {
            away = value;
        }
    }
    public bool WarningPartThisMeeting
    {
        get
        {
            return warningPartThisMeeting;
        }
        set
        {
            warningPartThisMeeting = value;
        }
    }
    public bool FlagOne
    {
        get
        {
            return flagOne;
        }
        set
        {
            flagOne = value;
        }
    }
    public bool FlagTwo
    {
        get
        {
            return flagTwo;
        }
        set
        {
            flagTwo = value;
        }
    }
    public bool FlagThree
    {
        get
        {
            return flagThree;
        }
        set
        {
            flagThree = value;
        }
    }
    public string FirstName
    {
        get
        {
            return firstName;
        }
        set
        {
            firstName = value;
        }
    }
    public string LastName
    {
        get
        {
            return lastName;
        }
        set
        {
            lastName = value;
        }
    }
    public System.Nullable<System.DateTime> HappenedDate
    {
        get
        {
            return happenedDate;
        }
        set
        {
            happenedDate = value;
        }
    }
}
