// The public witnessing printers name the shift PublicWitnessingShift.
global using PublicWitnessingShift = WitnessingSlot;
using System;

public sealed class WitnessingSlot : MicroMvvm.ObservableObject
{
    public WitnessingSlot() { }

    /// <summary>
    /// Copies only the day, start and end times, and person limits. ID, the location ID and the
    /// three string fields keep their defaults.
    /// </summary>
    public WitnessingSlot(WitnessingSlot pwlocation)
    {
        DayOfWeek = pwlocation.DayOfWeek;
        StartTime = pwlocation.StartTime;
        EndTime = pwlocation.EndTime;
        MaxPersons = pwlocation.MaxPersons;
        KeyPersons = pwlocation.KeyPersons;
    }

    private int _ID;
    /// <summary>
    /// Unlike most properties here, this setter raises no change notification.
    /// </summary>
    public int ID
    {
        get => _ID;
        set { _ID = value; }
    }

    private int _publicWitnessingLocationID;
    /// <summary>
    /// The short names in these JsonProperty attributes are the keys in serialized JSON. Renaming
    /// them would break data written earlier.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("lID")]
    public int PublicWitnessingLocationID
    {
        get => _publicWitnessingLocationID;
        set { if (_publicWitnessingLocationID != value) { _publicWitnessingLocationID = value; RaisePropertyChanged(nameof(PublicWitnessingLocationID)); } }
    }

    private int _dayOfWeek;
    [Newtonsoft.Json.JsonProperty("dOW")]
    public int DayOfWeek
    {
        get => _dayOfWeek;
        set { if (_dayOfWeek != value) { _dayOfWeek = value; RaisePropertyChanged(nameof(DayOfWeek)); } }
    }

    private DateTime? _startTime;
    [Newtonsoft.Json.JsonProperty("sT")]
    [Newtonsoft.Json.JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? StartTime
    {
        get => _startTime;
        // It also notifies StartTimeTimeOfDay, because that value is computed from StartTime and
        // has no setter of its own.
        set { if (_startTime != value) { _startTime = value; RaisePropertyChanged(nameof(StartTime)); RaisePropertyChanged(nameof(StartTimeTimeOfDay)); } }
    }

    /// <summary>
    /// Not serialized, because it is computed from StartTime every time it is read.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public TimeSpan StartTimeTimeOfDay
    {
        // A start of 09:30 gives 09:30:00. A null start gives TimeSpan.MaxValue, which compares
        // greater than any real time of day.
        get => StartTime?.TimeOfDay ?? TimeSpan.MaxValue;
    }

    private DateTime? _endTime;
    [Newtonsoft.Json.JsonProperty("eT")]
    [Newtonsoft.Json.JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? EndTime
    {
        get => _endTime;
        set { if (_endTime != value) { _endTime = value; RaisePropertyChanged(nameof(EndTime)); } }
    }

    private string _startTimeString;
    [Newtonsoft.Json.JsonProperty("sTS")]
    public string StartTimeString
    {
        get => _startTimeString;
        // Assigns without comparing or notifying, so bound views are not told when it changes. The
        // same holds for both display strings below.
        set { _startTimeString = value; }
    }

    private string _startTimeStringLocalDisplay;
    [Newtonsoft.Json.JsonProperty("s")]
    public string StartTimeStringLocalDisplay
    {
        get => _startTimeStringLocalDisplay;
        set { _startTimeStringLocalDisplay = value; }
    }

    private string _endTimeStringLocalDisplay;
    [Newtonsoft.Json.JsonProperty("e")]
    public string EndTimeStringLocalDisplay
    {
        get => _endTimeStringLocalDisplay;
        set { _endTimeStringLocalDisplay = value; }
    }

    private int _maxPersons;
    [Newtonsoft.Json.JsonProperty("mP")]
    public int MaxPersons
    {
        get => _maxPersons;
        set { if (_maxPersons != value) { _maxPersons = value; RaisePropertyChanged(nameof(MaxPersons)); } }
    }

    private int _keyPersons;
    [Newtonsoft.Json.JsonProperty("k")]
    public int KeyPersons
    {
        get => _keyPersons;
        set { if (_keyPersons != value) { _keyPersons = value; RaisePropertyChanged(nameof(KeyPersons)); } }
    }
}
