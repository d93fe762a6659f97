/*
 * Holds one part's data as plain fields that callers set and read without any checks; order, note
 * and kind go through Get/Set method pairs rather than properties, and IsFirst is derived from the
 * order.
 */
using System;
using NWS_Desktop.UI_Objects.Enums;

public sealed class PartRecord
{
    private string title;
    private DateTime date;
    private int length;
    /// <summary>
    /// Position of the part; the value 0 is what IsFirst treats as first.
    /// </summary>
    private int order;
    private int personId;
    private string note;
    private PartTypes kind;
    private bool isLanguageGroup;


    public PartRecord()
    {

    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }
    public DateTime Date
    {
        get { return date; }
        set { date = value; }
    }
    public int Length
    {
        get { return length; }
        set { length = value; }
    }

    public int GetOrder()
    {
        return order;
    }
    public void SetOrder(int value)
    {
        order = value;
    }

    public int PersonID
    {
        get { return personId; }
        set { personId = value; }
    }
    public string GetNote()
    {
        return note;
    }

    public void SetNote(string value)
    {
        note = value;
    }

    public PartTypes GetKind()
    {
        return kind;
    }

    public void SetKind(PartTypes value)
    {
        kind = value;
    }
    public bool IsLanguageGroup
    {
        get { return isLanguageGroup; }
        set { isLanguageGroup = value; }
    }
    /// <summary>
    /// Order defaults to 0, so a new record counts as first until SetOrder stores another value;
    /// any other value, negative included, gives false.
    /// </summary>
    public bool IsFirst() { return this.GetOrder() == 0; }
}
