using System.Collections.Generic;

/// <summary>
/// Hashes of the first name and PIN, plus flags and document IDs recording which stored records
/// exist for this person.
/// </summary>
public sealed class PersonVerificationState
{
    public int PersonID { get; set; } = 0;
    public string FirstNameHash { get; set; } = string.Empty;
    public string PinHash { get; set; } = string.Empty;
    public bool AuthenticationExists { get; set; } = false;
    public bool AccountExists { get; set; } = false;
    public bool SummaryExists { get; set; } = false;
    public List<string> AuthenticationDocumentIDs { get; set; } = new List<string>();
    public List<string> DeviceDocumentIDs { get; set; } = new List<string>();
    // As the app connector's reply names it; "undefined" marks a person it could not read.
    public string accountStatus { get; set; }
}
