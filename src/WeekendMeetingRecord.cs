/*
 * Holds one weekend meeting record as plain mutable fields. Date, congregation, notes and two
 * custom assignment slots are properties, and every other value goes through a Get/Set or Is/Set
 * method pair. No accessor checks or changes anything, so values come back exactly as stored. A
 * new instance has empty strings, zero numbers, false for confirmation and the default DateTime.
 */
using System;

public sealed class WeekendMeetingRecord
{
    /// <summary>
    /// Stays at default(DateTime), that is DateTime.MinValue, until Date is set; nothing checks
    /// that a real date was given.
    /// </summary>
    private System.DateTime date;

    /// <summary>
    /// The int fields start at 0 and accept any value; for example, SetDurationMinutes(-5) stores
    /// -5 and GetDurationMinutes returns it.
    /// </summary>
    private int sequenceNumber;
    private int partNumber;
    /// <summary>
    /// False until SetConfirmed(true); it is read through IsConfirmed rather than a Get method.
    /// </summary>
    private bool confirmed;

    private int talkNumber;

    private int durationMinutes;
    private int pageCount;

    /// <summary>
    /// String fields start empty, so getters return an empty string rather than null unless a
    /// setter was given null.
    /// </summary>
    private string congregation = string.Empty;
    private string speakerName = string.Empty;
    private string hostName = string.Empty;

    private string notes = string.Empty;
    private string location = string.Empty;
    private string eventTitle = string.Empty;
    private string customWeekendAssignment1 = string.Empty;
    private string customWeekendAssignment2 = string.Empty;
    private string studyConductor = string.Empty;
    private string readerName = string.Empty;
    private string attendantName = string.Empty;
    private string songLeader = string.Empty;
    private string contactPhone = string.Empty;
    private string contactEmail = string.Empty;

    /// <summary>
    /// Sets nothing itself; all starting state comes from the field initializers.
    /// </summary>
    public WeekendMeetingRecord()
    {
    }

    /// <summary>
    /// Date, Congregation, Notes and the two custom assignment slots are the only properties; every
    /// other field is reached only through its method pair.
    /// </summary>
    public System.DateTime Date { get => date; set => date = value; }
    public string Congregation { get => congregation; set => congregation = value; }

    /// <summary>
    /// Returns the stored reference as is, so a null passed to SetSpeakerName comes back as null.
    /// </summary>
    public string GetSpeakerName()
    {
        return speakerName;
    }

    public void SetSpeakerName(string value)
    {
        speakerName = value;
    }

    public int GetSequenceNumber()
    {
        return sequenceNumber;
    }

    public void SetSequenceNumber(int value)
    {
        sequenceNumber = value;
    }

    public string GetHostName()
    {
        return hostName;
    }

    public void SetHostName(string value)
    {
        hostName = value;
    }

    public int GetPartNumber()
    {
        return partNumber;
    }

    public void SetPartNumber(int value)
    {
        partNumber = value;
    }

    public bool IsConfirmed()
    {
        return confirmed;
    }

    public void SetConfirmed(bool value)
    {
        confirmed = value;
    }

    public string Notes { get => notes; set => notes = value; }

    public int GetTalkNumber()
    {
        return talkNumber;
    }

    public void SetTalkNumber(int value)
    {
        talkNumber = value;
    }

    public string GetLocation()
    {
        return location;
    }

    public void SetLocation(string value)
    {
        location = value;
    }

    public string GetEventTitle()
    {
        return eventTitle;
    }

    public void SetEventTitle(string value)
    {
        eventTitle = value;
    }

    public string CustomWeekendAssignment1 { get => customWeekendAssignment1; set => customWeekendAssignment1 = value; }

    public string CustomWeekendAssignment2 { get => customWeekendAssignment2; set => customWeekendAssignment2 = value; }

    public string GetStudyConductor()
    {
        return studyConductor;
    }

    public void SetStudyConductor(string value)
    {
        studyConductor = value;
    }

    public string GetReaderName()
    {
        return readerName;
    }

    public void SetReaderName(string value)
    {
        readerName = value;
    }

    public string GetAttendantName()
    {
        return attendantName;
    }

    public void SetAttendantName(string value)
    {
        attendantName = value;
    }

    public string GetSongLeader()
    {
        return songLeader;
    }

    public void SetSongLeader(string value)
    {
        songLeader = value;
    }

    /// <summary>
    /// The duration is stored in whatever unit the caller uses; the class does no conversion.
    /// </summary>
    public int GetDurationMinutes()
    {
        return durationMinutes;
    }

    public void SetDurationMinutes(int value)
    {
        durationMinutes = value;
    }

    public string GetContactPhone()
    {
        return contactPhone;
    }

    public void SetContactPhone(string value)
    {
        contactPhone = value;
    }

    public string GetContactEmail()
    {
        return contactEmail;
    }

    public void SetContactEmail(string value)
    {
        contactEmail = value;
    }

    /// <summary>
    /// The page count, like the other numbers, has no range check.
    /// </summary>
    public int GetPageCount()
    {
        return pageCount;
    }

    public void SetPageCount(int value)
    {
        pageCount = value;
    }
}
