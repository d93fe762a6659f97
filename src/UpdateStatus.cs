/*
 * Holds one status entry with a date, a display date, four text lines and a completion flag, and
 * its strings start empty.
 */
using System;

public sealed class UpdateStatus
{
    public DateTime Date { get; set; }

    public string DisplayDate { get; set; } = string.Empty;

    public string PrimaryText { get; set; } = string.Empty;

    public string SecondaryText { get; set; } = string.Empty;

    public string TertiaryText { get; set; } = string.Empty;

    public string QuaternaryText { get; set; } = string.Empty;

    public bool Completed { get; set; }
}
