/*
 * Holds a person's name, a School value starting at 1 and a date. GetNotes and SetNotes read and
 * write personEmail, and GetRank and SetRank read and write publisherRecordsNumber.
 */
using System;
using Newtonsoft.Json;

internal sealed class PersonRecord
{
    private int publisherRecordsNumber = 0;

    public string PersonName { get; set; } = string.Empty;

    private string personEmail = string.Empty;

    public string GetNotes()
    {
        return personEmail;
    }
    public void SetNotes(string TS)
    {
        personEmail = TS;
    }

    public int GetRank()
    {
        return publisherRecordsNumber;
    }
    public void SetRank(int TS)
    {
        publisherRecordsNumber = TS;
    }

    public int School { get; set; } = 1;

    public DateTime Date { get; set; }
}
