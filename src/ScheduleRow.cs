/*
 * Holds one schedule entry's date, display text, name and two address lines, and joins the name
 * and address parts into single display strings.
 */
using System;

public sealed class ScheduleRow
{
    private DateTime date;
    /// <summary>
    /// Text fields start empty rather than null, so the joined properties give "" until values are
    /// assigned.
    /// </summary>
    private string displayDate = string.Empty;
    private string firstName = string.Empty;
    private string lastName = string.Empty;
    private string address1 = string.Empty;
    private string address2 = string.Empty;

    public ScheduleRow()
    {
    }

    public DateTime Date
    {
        get
        {
            return this.date;
        }
        set
        {
            this.date = value;
        }
    }

    public string DisplayDate
    {
        get
        {
            return this.displayDate;
        }
        set
        {
            this.displayDate = value;
        }
    }

    public string FirstName
    {
        get
        {
            return this.firstName;
        }
        set
        {
            this.firstName = value;
        }
    }

    public string LastName
    {
        get
        {
            return this.lastName;
        }
        set
        {
            this.lastName = value;
        }
    }

    public string Address1
    {
        get
        {
            return this.address1;
        }
        set
        {
            this.address1 = value;
        }
    }

    public string Address2
    {
        get
        {
            return this.address2;
        }
        set
        {
            this.address2 = value;
        }
    }

    /// <summary>
    /// A blank last name returns the first name alone with no trailing space; e.g. "Ann" with ""
    /// gives "Ann", while "Ann" with "Lee" gives "Ann Lee".
    /// </summary>
    public string FullName
    {
        get
        {
            if (string.IsNullOrWhiteSpace(this.LastName))
            {
                return this.FirstName;
            }
            return this.FirstName + " " + this.LastName;
        }
    }

    /// <summary>
    /// Follows the same rule for addresses: the second line is appended after one space only when
    /// it is not blank or whitespace.
    /// </summary>
    public string FullAddress
    {
        get
        {
            if (string.IsNullOrWhiteSpace(this.Address2))
            {
                return this.Address1;
            }
            return this.Address1 + " " + this.Address2;
        }
    }
}
