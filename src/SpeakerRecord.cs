/*
 * Plain mutable record for one speaker: identifiers, name parts, contact details, two flags, notes
 * and a list of outline numbers.
 */
using System.Collections.Generic;

public sealed class SpeakerRecord
{
    public int speaker_id { get; set; }
    public int congregation_id { get; set; }
    public int member_id { get; set; }
    public string firstname { get; set; }
    public string lastname { get; set; }
    public string suffix { get; set; }
    public string address { get; set; }
    public string phone { get; set; }
    public string mobile { get; set; }
    public string email { get; set; }
    public bool is_elder { get; set; }
    public bool is_approved_out { get; set; }
    public string notes { get; set; }
    /// <summary>
    /// Starts as null; no list is created here.
    /// </summary>
    public List<int> outlines { get; set; }
}
