/*
 * Holds one week's duty roster as a bindable model: a start Date, plus an ID and a name for each
 * duty slot (attendants, sound, video, microphones, platform, custom duties, two cleaning types
 * with two groups each, and lawn or garden). Each setter that notifies does so only when the new
 * value differs from the stored one. Each name setter in a multi-slot group also raises the
 * combined display property for that group. Display properties are rebuilt from the stored names
 * on every read, joining filled slots with ' | ' or ', '. The week is read as seven days starting
 * at Date.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Spire.Doc;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;

/// <summary>
/// Derives from ObservableObject so setters can call RaisePropertyChanged with the property name as
/// a string; bindings refresh only when that string matches a bound property name exactly.
/// </summary>
public sealed class CleaningLawnWeek : ObservableObject
{
    #region "Properties"

    /// <summary>
    /// Defaults to true, so a new week counts as full unless a caller clears it.
    /// </summary>
    private bool _fullWeek = true;
    public bool FullWeek
    {
        get
        {
            return _fullWeek;
        }
        set
        {
            // Stores the flag without calling RaisePropertyChanged, so a bound view picks up a new
            // value only when it next reads the property.
            _fullWeek = value;
        }
    }

    private DateTime _Date;
    /// <summary>
    /// Serialization and deserialization of Date go through this converter instead of Newtonsoft's
    /// default DateTime handling.
    /// </summary>
    [JsonConverter(typeof(DateOnlyJsonConverter2))]
    public DateTime Date
    {
        get { return _Date; }
        set
        {
            // The inequality check stops a repeated assignment of the same date from raising a
            // second notification.
            if (_Date != value)
            {
                _Date = value;
                // Only Date is announced here; CleaningLawnDisplayDate and CleaningLawnMonthYear
                // are recomputed when read but get no notification of their own from this setter.
                RaisePropertyChanged("Date");
            }
        }
    }

    /// <summary>
    /// Describes the seven-day span from Date to Date plus six days, each end written as a
    /// two-digit day and full month name in the current culture. A Date on the 28th of a 31-day
    /// month gives '28' with that month, then ' - ', then '03' with the following month, because
    /// AddDays rolls over the month end.
    /// </summary>
    public string CleaningLawnDisplayDate
    {
        get
        {
            if (Date.Month == Date.AddDays(6).Month)
            {
                return Date.ToString("dd MMMM") + " - " + Date.AddDays(6).ToString("dd MMMM");
            }
            else
            {
                return Date.ToString("dd MMMM") + " - " + Date.AddDays(6).ToString("dd MMMM");
            }
        }
    }

    /// <summary>
    /// Gives the month name and four-digit year of the start Date only, so a week that ends in the
    /// next month is still grouped under the month it starts in.
    /// </summary>
    public string CleaningLawnMonthYear
    {
        get
        {
            return Date.ToString("MMMM, yyyy");
        }
    }

    /// <summary>
    /// Each duty keeps an ID field and a separate name field. Setting one never updates the other,
    /// so callers must assign both to keep them consistent.
    /// </summary>
    private int _Attendant1PersonID;
    public int Attendant1PersonID
    {
        get { return _Attendant1PersonID; }
        set
        {
            if (_Attendant1PersonID != value)
            {
                _Attendant1PersonID = value;
                RaisePropertyChanged("Attendant1PersonID");
            }
        }
    }

    /// <summary>
    /// Names start as String.Empty rather than null, which the display properties rely on when they
    /// test a slot with == string.Empty.
    /// </summary>
    private string _Attendant1PersonName = String.Empty;
    public string Attendant1PersonName
    {
        get { return _Attendant1PersonName; }
        set
        {
            if (_Attendant1PersonName != value)
            {
                _Attendant1PersonName = value;
                RaisePropertyChanged("Attendant1PersonName");
                // Attendant slots 1 and 2 feed AttendantDisplayName, so both name setters announce
                // it as well as themselves.
                RaisePropertyChanged("AttendantDisplayName");
            }
        }
    }

    private int _Attendant2PersonID;
    public int Attendant2PersonID
    {
        get { return _Attendant2PersonID; }
        set
        {
            if (_Attendant2PersonID != value)
            {
                _Attendant2PersonID = value;
                RaisePropertyChanged("Attendant2PersonID");
            }
        }
    }

    private string _Attendant2PersonName = String.Empty;
    public string Attendant2PersonName
    {
        get { return _Attendant2PersonName; }
        set
        {
            if (_Attendant2PersonName != value)
            {
                _Attendant2PersonName = value;
                RaisePropertyChanged("Attendant2PersonName");
                RaisePropertyChanged("AttendantDisplayName");
            }
        }
    }

    private int _Attendant3PersonID;
    public int Attendant3PersonID
    {
        get { return _Attendant3PersonID; }
        set
        {
            if (_Attendant3PersonID != value)
            {
                _Attendant3PersonID = value;
                RaisePropertyChanged("Attendant3PersonID");
            }
        }
    }

    private string _Attendant3PersonName = String.Empty;
    public string Attendant3PersonName
    {
        get { return _Attendant3PersonName; }
        set
        {
            if (_Attendant3PersonName != value)
            {
                _Attendant3PersonName = value;
                RaisePropertyChanged("Attendant3PersonName");
                // Slots 3 and 4 feed the separate AttendantExtraDisplayName rather than
                // AttendantDisplayName.
                RaisePropertyChanged("AttendantExtraDisplayName");
            }
        }
    }

    private int _Attendant4PersonID;
    public int Attendant4PersonID
    {
        get { return _Attendant4PersonID; }
        set
        {
            if (_Attendant4PersonID != value)
            {
                _Attendant4PersonID = value;
                RaisePropertyChanged("Attendant4PersonID");
            }
        }
    }

    private string _Attendant4PersonName = String.Empty;
    public string Attendant4PersonName
    {
        get { return _Attendant4PersonName; }
        set
        {
            if (_Attendant4PersonName != value)
            {
                _Attendant4PersonName = value;
                RaisePropertyChanged("Attendant4PersonName");
                RaisePropertyChanged("AttendantExtraDisplayName");
            }
        }
    }

    /// <summary>
    /// Joins attendants 1 and 2 with ' | ' when the second is filled: names A and B give 'A | B',
    /// while A with an empty second slot gives just 'A'.
    /// </summary>
    public string AttendantDisplayName
    {
        get
        {
            // Only an exact empty string counts as an empty slot. A null second name falls through
            // to the joined form and yields the first name followed by ' | '.
            if (Attendant2PersonName == string.Empty)
            {
                return Attendant1PersonName;
            }
            else
            {
                return Attendant1PersonName + " | " + Attendant2PersonName;
            }
        }
    }

    /// <summary>
    /// Applies the same rule as AttendantDisplayName to slots 3 and 4. If slot 4 is filled while
    /// slot 3 is empty, the result starts with ' | '.
    /// </summary>
    public string AttendantExtraDisplayName
    {
        get
        {
            if (Attendant4PersonName == string.Empty)
            {
                return Attendant3PersonName;
            }
            else
            {
                return Attendant3PersonName + " | " + Attendant4PersonName;
            }
        }
    }

    /// <summary>
    /// Sound, video and platform duties each have a single slot, so their name setters raise no
    /// combined display property.
    /// </summary>
    private int _SoundPersonID;
    public int SoundPersonID
    {
        get { return _SoundPersonID; }
        set
        {
            if (_SoundPersonID != value)
            {
                _SoundPersonID = value;
                RaisePropertyChanged("SoundPersonID");
            }
        }
    }


    /// <summary>
    /// Starting at String.Empty keeps the displayed text empty, not null, for an unassigned sound
    /// slot.
    /// </summary>
    private string _SoundPersonName = String.Empty;
    public string SoundPersonName
    {
        get { return _SoundPersonName; }
        set
        {
            if (_SoundPersonName != value)
            {
                _SoundPersonName = value;
                RaisePropertyChanged("SoundPersonName");
            }
        }
    }

    private int _VideoPersonID;
    public int VideoPersonID
    {
        get { return _VideoPersonID; }
        set
        {
            if (_VideoPersonID != value)
            {
                _VideoPersonID = value;
                RaisePropertyChanged("VideoPersonID");
            }
        }
    }

    private string _VideoPersonName = String.Empty;
    public string VideoPersonName
    {
        get { return _VideoPersonName; }
        set
        {
            if (_VideoPersonName != value)
            {
                _VideoPersonName = value;
                RaisePropertyChanged("VideoPersonName");
            }
        }
    }

    private int _Microphone1PersonID;
    public int Microphone1PersonID
    {
        get { return _Microphone1PersonID; }
        set
        {
            if (_Microphone1PersonID != value)
            {
                _Microphone1PersonID = value;
                RaisePropertyChanged("Microphone1PersonID");
            }
        }
    }

    private string _Microphone1PersonName = String.Empty;
    public string Microphone1PersonName
    {
        get { return _Microphone1PersonName; }
        set
        {
            if (_Microphone1PersonName != value)
            {
                _Microphone1PersonName = value;
                RaisePropertyChanged("Microphone1PersonName");
                // All four microphone name setters announce MicrophoneDisplayName, because its
                // text depends on every slot.
                RaisePropertyChanged("MicrophoneDisplayName");
            }
        }
    }

    private int _Microphone2PersonID;
    public int Microphone2PersonID
    {
        get { return _Microphone2PersonID; }
        set
        {
            if (_Microphone2PersonID != value)
            {
                _Microphone2PersonID = value;
                RaisePropertyChanged("Microphone2PersonID");
            }
        }
    }

    private string _Microphone2PersonName = String.Empty;
    public string Microphone2PersonName
    {
        get { return _Microphone2PersonName; }
        set
        {
            if (_Microphone2PersonName != value)
            {
                _Microphone2PersonName = value;
                RaisePropertyChanged("Microphone2PersonName");
                RaisePropertyChanged("MicrophoneDisplayName");
            }
        }
    }

    private int _Microphone3PersonID;
    public int Microphone3PersonID
    {
        get { return _Microphone3PersonID; }
        set
        {
            if (_Microphone3PersonID != value)
            {
                _Microphone3PersonID = value;
                RaisePropertyChanged("Microphone3PersonID");
            }
        }
    }

    private string _Microphone3PersonName = String.Empty;
    public string Microphone3PersonName
    {
        get { return _Microphone3PersonName; }
        set
        {
            if (_Microphone3PersonName != value)
            {
                _Microphone3PersonName = value;
                RaisePropertyChanged("Microphone3PersonName");
                RaisePropertyChanged("MicrophoneDisplayName");
            }
        }
    }

    private int _Microphone4PersonID;
    public int Microphone4PersonID
    {
        get { return _Microphone4PersonID; }
        set
        {
            if (_Microphone4PersonID != value)
            {
                _Microphone4PersonID = value;
                RaisePropertyChanged("Microphone4PersonID");
            }
        }
    }

    private string _Microphone4PersonName = String.Empty;
    public string Microphone4PersonName
    {
        get { return _Microphone4PersonName; }
        set
        {
            if (_Microphone4PersonName != value)
            {
                _Microphone4PersonName = value;
                RaisePropertyChanged("Microphone4PersonName");
                RaisePropertyChanged("MicrophoneDisplayName");
            }
        }
    }

    /// <summary>
    /// Builds the microphone line by checking slots in order and stopping at the first empty one
    /// from slot 2 on. Names A, B, C, D give 'A, B | C, D'; A, B, C give 'A, B | C'; A, B give 'A |
    /// B'; A alone gives 'A'. Once a third name exists, ' | ' divides slots 1–2 from slots 3–4.
    /// </summary>
    public string MicrophoneDisplayName
    {
        get
        {
            // An empty slot 2 hides slots 3 and 4 even if they hold names, because the later
            // branches are never reached.
            if (Microphone2PersonName == string.Empty)
            {
                return Microphone1PersonName;
            }
            else if (Microphone3PersonName == string.Empty)
            {
                return Microphone1PersonName + " | " + Microphone2PersonName;
            }
            else if (Microphone4PersonName == string.Empty)
            {
                // With slot 3 filled and slot 4 empty, the first pair is joined with ', ' and slot
                // 3 follows after ' | '.
                return Microphone1PersonName + ", " + Microphone2PersonName + " | " + Microphone3PersonName;
            }
            else
            {
                return Microphone1PersonName + ", " + Microphone2PersonName + " | " + Microphone3PersonName + ", " + Microphone4PersonName;
            }
        }
    }

    private int _PlatformPersonID;
    public int PlatformPersonID
    {
        get { return _PlatformPersonID; }
        set
        {
            if (_PlatformPersonID != value)
            {
                _PlatformPersonID = value;
                RaisePropertyChanged("PlatformPersonID");
            }
        }
    }

    private string _PlatformPersonName = String.Empty;
    public string PlatformPersonName
    {
        get { return _PlatformPersonName; }
        set
        {
            if (_PlatformPersonName != value)
            {
                _PlatformPersonName = value;
                RaisePropertyChanged("PlatformPersonName");
            }
        }
    }

    /// <summary>
    /// The custom duty pair works like the attendant pairs, and its names combine into
    /// CustomDutyDisplayName.
    /// </summary>
    private int _CustomDuty1PersonID;
    public int CustomDuty1PersonID
    {
        get { return _CustomDuty1PersonID; }
        set
        {
            if (_CustomDuty1PersonID != value)
            {
                _CustomDuty1PersonID = value;
                RaisePropertyChanged("CustomDutyPerson1ID");
            }
        }
    }

    private string _CustomDuty1PersonName = String.Empty;
    public string CustomDuty1PersonName
    {
        get { return _CustomDuty1PersonName; }
        set
        {
            if (_CustomDuty1PersonName != value)
            {
                _CustomDuty1PersonName = value;
                RaisePropertyChanged("CustomDuty1PersonName");
                RaisePropertyChanged("CustomDutyDisplayName");
            }
        }
    }

    private int _CustomDuty2PersonID;
    public int CustomDuty2PersonID
    {
        get { return _CustomDuty2PersonID; }
        set
        {
            if (_CustomDuty2PersonID != value)
            {
                _CustomDuty2PersonID = value;
                RaisePropertyChanged("CustomDutyPerson2ID");
            }
        }
    }

    private string _CustomDuty2PersonName = String.Empty;
    public string CustomDuty2PersonName
    {
        get { return _CustomDuty2PersonName; }
        set
        {
            if (_CustomDuty2PersonName != value)
            {
                _CustomDuty2PersonName = value;
                RaisePropertyChanged("CustomDuty2PersonName");
                RaisePropertyChanged("CustomDutyDisplayName");
            }
        }
    }

    /// <summary>
    /// Uses the same joining rule as the other two-slot groups: 'X | Y' when slot 2 is filled,
    /// otherwise slot 1 alone.
    /// </summary>
    public string CustomDutyDisplayName
    {
        get
        {
            if (CustomDuty2PersonName == string.Empty)
            {
                return CustomDuty1PersonName;
            }
            else
            {
                return CustomDuty1PersonName + " | " + CustomDuty2PersonName;
            }
        }
    }

    /// <summary>
    /// Each of the two cleaning types can take two groups, and each group name setter raises the
    /// matching CleaningTypeNGroupNames property.
    /// </summary>
    private int _CleaningType1Group1ID;
    public int CleaningType1Group1ID
    {
        get { return _CleaningType1Group1ID; }
        set
        {
            if (_CleaningType1Group1ID != value)
            {
                _CleaningType1Group1ID = value;
                RaisePropertyChanged("CleaningType1Group1ID");
            }
        }
    }

    private string _CleaningType1Group1Name = String.Empty;
    public string CleaningType1Group1Name
    {
        get { return _CleaningType1Group1Name; }
        set
        {
            if (_CleaningType1Group1Name != value)
            {
                _CleaningType1Group1Name = value;
                RaisePropertyChanged("CleaningType1Group1Name");
                // Both group name setters announce CleaningType1GroupNames, so a bound view
                // refreshes the joined text when either group changes.
                RaisePropertyChanged("CleaningType1GroupNames");
            }
        }
    }

    private int _CleaningType1Group2ID;
    public int CleaningType1Group2ID
    {
        get { return _CleaningType1Group2ID; }
        set
        {
            if (_CleaningType1Group2ID != value)
            {
                _CleaningType1Group2ID = value;
                RaisePropertyChanged("CleaningType1Group2ID");
            }
        }
    }

    private string _CleaningType1Group2Name = String.Empty;
    public string CleaningType1Group2Name
    {
        get { return _CleaningType1Group2Name; }
        set
        {
            if (_CleaningType1Group2Name != value)
            {
                _CleaningType1Group2Name = value;
                RaisePropertyChanged("CleaningType1Group2Name");
                RaisePropertyChanged("CleaningType1GroupNames");
            }
        }
    }

    /// <summary>
    /// Joins the type 1 group names. With only the first group set, the result is that name alone,
    /// with no separator.
    /// </summary>
    public string CleaningType1GroupNames
    {
        get
        {
            if (CleaningType1Group2Name == string.Empty)
            {
                return CleaningType1Group1Name;
            }
            else
            {
                return CleaningType1Group1Name + " | " + CleaningType1Group2Name;
            }
        }
    }

    private int _CleaningType2Group1ID;
    public int CleaningType2Group1ID
    {
        get { return _CleaningType2Group1ID; }
        set
        {
            if (_CleaningType2Group1ID != value)
            {
                _CleaningType2Group1ID = value;
                RaisePropertyChanged("CleaningType2Group1ID");
            }
        }
    }


    private string _CleaningType2Group1Name = String.Empty;
    public string CleaningType2Group1Name
    {
        get { return _CleaningType2Group1Name; }
        set
        {
            if (_CleaningType2Group1Name != value)
            {
                _CleaningType2Group1Name = value;
                RaisePropertyChanged("CleaningType2Group1Name");
                // Type 2 group names raise only CleaningType2GroupNames, so type 1 and type 2
                // display texts refresh independently.
                RaisePropertyChanged("CleaningType2GroupNames");
            }
        }
    }

    private int _CleaningType2Group2ID;
    public int CleaningType2Group2ID
    {
        get { return _CleaningType2Group2ID; }
        set
        {
            if (_CleaningType2Group2ID != value)
            {
                _CleaningType2Group2ID = value;
                RaisePropertyChanged("CleaningType2Group2ID");
            }
        }
    }

    private string _CleaningType2Group2Name = String.Empty;
    public string CleaningType2Group2Name
    {
        get { return _CleaningType2Group2Name; }
        set
        {
            if (_CleaningType2Group2Name != value)
            {
                _CleaningType2Group2Name = value;
                RaisePropertyChanged("CleaningType2Group2Name");
                RaisePropertyChanged("CleaningType2GroupNames");
            }
        }
    }

    /// <summary>
    /// Builds the type 2 text the same way as type 1, independently of type 1.
    /// </summary>
    public string CleaningType2GroupNames
    {
        get
        {
            if (CleaningType2Group2Name == string.Empty)
            {
                return CleaningType2Group1Name;
            }
            else
            {
                return CleaningType2Group1Name + " | " + CleaningType2Group2Name;
            }
        }
    }

    /// <summary>
    /// The lawn and garden duty has one ID and one name, with no combined display property.
    /// </summary>
    private int _LawnGardenID;
    public int LawnGardenID
    {
        get { return _LawnGardenID; }
        set
        {
            if (_LawnGardenID != value)
            {
                _LawnGardenID = value;
                RaisePropertyChanged("LawnGardenID");
            }
        }
    }

    private string _LawnGardenName = String.Empty;
    public string LawnGardenName
    {
        get { return _LawnGardenName; }
        set
        {
            if (_LawnGardenName != value)
            {
                _LawnGardenName = value;
                RaisePropertyChanged("LawnGardenName");
            }
        }
    }
    #endregion
}
