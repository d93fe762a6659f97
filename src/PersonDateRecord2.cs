/*
 * Stores a date, person name, type and a private note read through GetNote and changed through
 * SetNote; the strings start empty rather than null.
 */
using System;

public sealed class PersonDateRecord2
{
    public DateTime Date { get; set; }
    public string PersonName { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    private string _note = string.Empty;
    public string GetNote() => _note;
    public void SetNote(string note) => _note = note;
}
