/*
 * Holds one calendar day for display: its date, a preformatted display string, a name and whether
 * it has an event; each property just reads or writes its backing field without validation.
 */
using System;

public sealed class CalendarEntry
{
    private DateTime _date = new DateTime();
    private string _name = null;
    private bool _hasevent = false;
    private string _strDisplayDate = string.Empty;

    public CalendarEntry()
    {
    }

    public DateTime Date
    {
        get { return _date; }
        set { _date = value; }
    }

    public string DisplayDate
    {
        get { return _strDisplayDate; }
        set { _strDisplayDate = value; }
    }
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
    public bool HasEvent
    {
        get { return _hasevent; }
        set { _hasevent = value; }
    }
}
