/*
 * Holds a date, a name and a note; the note goes through GetNote and SetNote instead of a
 * property.
 */
using System;

internal sealed class DatedNote
{
  private DateTime date;
  private string name;
  private string note;

  public DateTime Date
  {
    get => this.date;
    set => this.date = value;
  }

  public string Name
  {
    get => this.name;
    set => this.name = value;
  }

  public string GetNote() => this.note;

  public void SetNote(string note) => this.note = note;
}
