/*
 * Holds a date and a piece of text as a mutable pair; LogText starts null and Date starts at
 * DateTime's default until assigned.
 */
using System;

public sealed class LogEntry2
{
    private System.DateTime date = default;
    private string logText = default;

    public System.DateTime Date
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
    public string LogText
    {
        get
        {
            return logText;
        }
        set
        {
            logText = value;
        }
    }

}
