/*
 * Holds a summary for one person: name parts, warning text, a nullable reference date and three
 * flags kept in private fields behind get and set methods.
 */
using System;

public sealed class PersonSummary
{
    public int PersonID { get; set; }

    /// <summary>
    /// The flags start false and change only through their setters.
    /// </summary>
    bool isExcluded;
    bool isDeleted;
    bool isSpecial;

    public bool GetIsExcluded()
    {
        return isExcluded;
    }

    public void SetIsExcluded(bool b)
    {
        isExcluded = b;
    }

    public bool GetIsDeleted()
    {
        return isDeleted;
    }

    public void SetIsDeleted(bool b)
    {
        isDeleted = b;
    }

    public bool GetIsSpecial()
    {
        return isSpecial;
    }

    public void SetIsSpecial(bool b)
    {
        isSpecial = b;
    }

    public string WarningText { get; set; }

    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;

    /// <summary>
    /// Starts null until SetReferenceDate is called.
    /// </summary>
    DateTime? referenceDate;

    public DateTime? GetReferenceDate()
    {
        return referenceDate;
    }

    public void SetReferenceDate(DateTime? dt)
    {
        referenceDate = dt;
    }

}
