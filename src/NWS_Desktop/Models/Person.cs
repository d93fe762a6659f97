/*
 * Holds one person record as a change-notifying object for data binding, stored and synced by
 * Newtonsoft.Json under short property keys. Every settable property follows one pattern: compare
 * with the backing field, store the value, then raise change notifications for itself and for any
 * computed property that reads it. Some setters also push changes onto other flags; for example,
 * clearing Privilege, Active, CLMStudent or a base 'Printed' flag clears related values. During
 * deserialization the ID comes in through a private JSON-only property that accepts numbers or
 * digit-bearing text and records whether a text conversion happened. Delete turns the record into
 * a tombstone: it stamps the deletion, keeps a short log, wipes personal data and sets an expiry
 * date. Read-only helpers build name formats, ages, coordinates, talk numbers and tri-state
 * summaries over groups of assignment flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

namespace NWS_Desktop.Models;

/// <summary>
/// Derives from ObservableObject for RaisePropertyChanged. Setters call it only on a real change,
/// so assigning the value already held raises nothing.
/// </summary>
public class Person : ObservableObject, ISyncableEntity
{
    // The paper sizes are shown by ProgramUI.PaperSizes.
    public const string FileExtensionExcelXLS = ".xls", FileExtensionExcelXLSX = ".xlsx", A4_PaperSizeName = "A4", Letter_PaperSizeName = "Letter";
    /// <summary>
    /// Backing store for ID. JSON reads and writes it through JSON_IN_ID under the key "ID", not
    /// through the public ID property, which the serializer ignores.
    /// </summary>
    private int _id;
    private DateTime? _expiryDate;
    /// <summary>
    /// Text fields start empty rather than null, so name joins and comparisons work on a new
    /// Person. Setters still accept null.
    /// </summary>
    private string _congregationID = string.Empty;
    private string _firstName = string.Empty;
    private string _lastName = string.Empty;
    private string _middleName = string.Empty;
    private string _displayName = string.Empty;
    private string _suffix = string.Empty;
    private bool _familyHead;
    private int _familyID;
    private string _address = string.Empty;
    private double? _addressLatitude;
    private double? _addressLongitude;
    private string _email = string.Empty;
    private string _email2 = string.Empty;
    private string _phoneHome = string.Empty;
    private string _phoneMobile = string.Empty;
    private string _phoneWork = string.Empty;
    private DateTime? _dob;
    private DateTime? _dateOfBaptism;
    private DateTime? _dateOfRP;
    private DateTime? _dateOfPioneerSchool;
    private bool _infirmRP;
    private DateTime? _dateOfRemoved;
    private DateTime? _dateReinstated;
    private DateTime? _dateOfFirstMonth;
    private DateTime? _dateLastVisited;
    private Gender _gender;
    private Privilege _privilege;
    private DateTime? _dateOfPrivilege;
    private int _allowedHall;
    private PioneerStatusTypes _pioneerStatus;
    private GroupResponsibilities _groupResponsibility;
    private bool _moved;
    private bool _doesNotReportHere;
    /// <summary>
    /// _active and _regular start true to match the DefaultValue(true) attributes on Active and
    /// Regular, so a new person is active and regular until changed.
    /// </summary>
    private bool _active = true;
    private bool _regular = true;
    private bool _printedStudyWatchtower;
    private bool _printedStudyWatchtowerLarge;
    private bool _printedMeetingWorkbook;
    private bool _printedMeetingWorkbookLarge;
    private bool _anointed;
    private bool _elderlyInfirm;
    private bool _removed;
    private bool _clmStudent;
    private bool _child;
    private bool _deaf;
    private bool _blind;
    private bool _incarcerated;
    private bool _kingdomHallKey;
    private bool _customInformation1;
    private bool _customSpiritual1;
    private DateTime? _customSpiritual1Date;
    private bool _customSpiritual2;
    private DateTime? _customSpiritual2Date;
    private bool _customSpiritual3;
    private DateTime? _customSpiritual3Date;
    private bool _customSpiritual4;
    private string _customSpiritual4Text = string.Empty;
    private bool _customSpiritual5;
    private string _customSpiritual5Text = string.Empty;
    private bool _customSpiritual6;
    private string _customSpiritual6Text = string.Empty;
    private bool _customSpiritual7;
    private DateTime? _customSpiritual7Date;
    private string _notes = string.Empty;
    private string _notesSpiritual = string.Empty;
    private bool _temporaryAccommodationsForDisasterVictims;
    private string _notesEmergency = string.Empty;
    private int _fieldServiceGroupID;
    private bool _linkAddressToFamily;
    private string _publicTalksCanGive = string.Empty;
    /// <summary>
    /// Starts at 4 to match the DefaultValue(4) attribute on AwayFrequencyPeriod.
    /// </summary>
    private int _awayFrequencyPeriod = 4;
    private int _awayFrequencyType;
    private string _publicNotes = string.Empty;
    private string _khKeyNumber = string.Empty;
    private int _appPIN;
    private bool _disableNWPAppAccess;
    private bool _removePersonalInformationFromApp;
    private string _authenticationStatus = string.Empty;
    private bool? _appAuthenticationExists;
    private string? _appApprovalFailure;
    private bool? _appAccountExists;
    private int? _appDeviceCount;
    /// <summary>
    /// Both notification preferences start true, matching their DefaultValue(true) attributes, and
    /// Delete leaves them unchanged.
    /// </summary>
    private bool _notificationsInformationBoardAndEvents = true;
    private bool _notificationsAssignmentsAndDuties = true;
    private int _delegateID;
    /// <summary>
    /// Created empty so LastPublisherRecord is non-null on a new Person. Delete assigns a new empty
    /// collection rather than clearing this one.
    /// </summary>
    private ObservableCollection<PublisherReport> _lastPublisherRecord = new ObservableCollection<PublisherReport>();
    private int _lastPublisherRecordServiceYear;
    /// <summary>
    /// AwayPeriods and FuturePublicTalks start as empty lists. Commitments still guards against a
    /// null AwayPeriods in case a null list is assigned later.
    /// </summary>
    private List<AwayPeriod> _awayPeriods = new List<AwayPeriod>();
    private List<DateTime> _futurePublicTalks = new List<DateTime>();
    private bool _useForChairman;
    private bool _useForAuxiliaryCounselor;
    private bool _useForPrayers;
    private bool _useForFillins;
    private bool _useForTreasuresTalk;
    private bool _useForTreasuresGems;
    private bool _useForTreasuresBR;
    private bool _useForApplyIC;
    private bool _useForApplyRV;
    private bool _useForApplyBS;
    private bool _useForApplyExplaining;
    private bool _useForApplyAssistant;
    private bool _useForApplyStudentTalk;
    private bool _useForLanguageGroupOnly;
    private bool _useForLivingParts;
    private bool _useForCBS;
    private bool _useForCBSReader;
    private bool _useForPublicTalksLocal;
    private bool _useForPublicTalksAway;
    private bool _useForWeekendChairman;
    private bool _useForWatchtowerReader;
    private bool _useForCustomWeekendAssignment1;
    private bool _useForCustomWeekendAssignment2;
    private bool _useForHospitality;
    private bool _useForLanguageGroupOnlyWeekend;
    private int _dutyAvailableMeetings;
    private bool _useForDuty1;
    private bool _useForDuty2;
    private bool _useForDuty3;
    private bool _useForDuty4;
    private bool _useForDuty5;
    private bool _useForDuty6;
    private bool _useForDuty7;
    private bool _useForDuty8;
    private bool _useForDuty9;
    private bool _useForMaintenance;
    private bool _useForCleaningType1;
    private bool _useForCleaningType2;
    private bool _useForCleaningType3;
    private bool _useForCleaningType4;
    private bool _useForGardenCareType1;
    private bool _useForGardenCareType2;
    private bool _useForPublicWitnessing;
    private bool _useForPublicWitnessingKeyPerson;
    private bool _useForConductFSGroups;
    private bool _useForCustomFS;
    private bool _useForFSPrayers;
    private bool _isSelected;
    private int _addressID;

    /// <summary>
    /// Initializes a new Person
    /// </summary>
    public Person()
    {
    }
    #region "JSON Properties"

    /// <summary>
    /// Person ID
    /// </summary>
    /// <remarks>This is the primary unique record ID used throughout the application</remarks>
    [JsonIgnore]
    public int ID
    {
        get => _id;
        set
        {
            if (_id != value)
            {
                _id = value;
                RaisePropertyChanged(nameof(ID));
            }
        }
    }

    /// <summary>
    /// The same Person ID under the name that assignments, duties and reports read and set.
    /// </summary>
    [JsonIgnore]
    public int PersonID { get => ID; set => ID = value; }

    /// <summary>
    /// Private JSON-only alias for ID. Newtonsoft.Json picks it up because of the JsonProperty
    /// attribute and writes ID as a number. Reading takes any JSON token as object, so files
    /// holding the ID as text still load. DefaultValueHandling.Include keeps an ID of 0 in the
    /// output.
    /// </summary>
    [JsonProperty("ID", DefaultValueHandling = DefaultValueHandling.Include)]
    private object? JSON_IN_ID
    {
        get => ID;
        // Every incoming ID passes through JsonToPersonId, which also sets WasLegacyConverted as a
        // side effect.
        set => ID = JsonToPersonId(value);
    }

    /// <summary>
    /// Reports whether the last ID read from JSON came from text rather than a number. It is
    /// overwritten on each deserialized ID and is not itself stored.
    /// </summary>
    [JsonIgnore]
    public bool WasLegacyConverted { get; private set; }

    /// <summary>
    /// Converts a raw JSON value to an ID. Null gives 0. Integral numbers, which Newtonsoft.Json
    /// reads as long, are cast to int. Anything else is treated as legacy text and parsed by digit
    /// extraction.
    /// </summary>
    private int JsonToPersonId(object? jsonValue)
    {
        // Reset first, so a Person read more than once does not keep a stale true flag from an
        // earlier value.
        WasLegacyConverted = false;

        if (jsonValue == null)
            return 0;

        if (jsonValue is long l)
            return (int)l;

        if (jsonValue is int i)
            return i;

        // The flag is set before parsing, so text with no digits still counts as converted even
        // though the result is 0.
        WasLegacyConverted = true;
        return JsonToPersonIdFromText(jsonValue);
    }
    /// <summary>
    /// Text route: stringify the value, keep only its digit characters and parse those. Example:
    /// "P-00123" keeps "00123" and yields 123, while "abc" keeps nothing and yields 0.
    /// </summary>
    private static int JsonToPersonIdFromText(object? jsonValue)
    {
        if (jsonValue == null)
            return 0;

        var text = jsonValue.ToString();
        if (string.IsNullOrWhiteSpace(text))
            return 0;

        // Extract digits if any
        var digitsOnly = new string(text.Where(char.IsDigit).ToArray());
        if (string.IsNullOrWhiteSpace(digitsOnly))
            return 0;

        // digitsOnly is a string, so this call binds to the string overload below, not back to
        // this object overload.
        return JsonToPersonIdFromText(digitsOnly);
    }
    /// <summary>
    /// Parses a digit-only string, keeping only its last nine digits so the value fits an int (at
    /// most 999,999,999, below int.MaxValue). Example: "1234567890123" keeps "567890123". An empty
    /// string would make int.Parse throw; the caller prevents that by returning 0 first.
    /// </summary>
    private static int JsonToPersonIdFromText(string digitsOnly)
    {
        // Keep up to the last 9 digits to avoid overflow issues when converting to int
        if (digitsOnly.Length > 9)
        {
            digitsOnly = digitsOnly.Substring(digitsOnly.Length - 9, 9);
        }

        return int.Parse(digitsOnly);
    }

    /// <summary>
    /// Legacy Person ID, retained for migrating old databases
    /// </summary>
    [JsonProperty(PropertyName = "mid")]
    public int LegacyPersonID { get; set; }

    /// <summary>
    /// True when id has a non-zero value equal to either the current ID or LegacyPersonID, so a
    /// caller holding either number finds this person. Null or 0 never matches, even for a person
    /// whose LegacyPersonID is 0.
    /// </summary>
    public bool MatchesPersonIDOrID(int? id) => id.HasValue && id != 0 && (ID == id || LegacyPersonID == id);

    /// <summary>
    /// Importers match persons by first and last name, ignoring case and surrounding spaces.
    /// </summary>
    public bool NameMatch(string firstName, string lastName) => string.Equals(FirstName?.Trim(), firstName?.Trim(), StringComparison.OrdinalIgnoreCase) && string.Equals(LastName?.Trim(), lastName?.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Compares only first and last names, using NameMatch's trimmed, case-insensitive rule. IDs,
    /// middle names and suffixes are ignored, so two different people with the same first and last
    /// names match. Example: " a " and "A" are equal.
    /// </summary>
    public bool IsMatch(Person person) => NameMatch(person.FirstName, person.LastName);

    /// <summary>
    /// UTC timestamp of record, used for order and syncing
    /// </summary>
    /// <remarks>The time when this person was last updated</remarks>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public long Timestamp { get; set; }

    /// <summary>
    /// Indicates if this record is deleted (for Sync checking)
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool Deleted { get; set; }

    /// <summary>
    /// When Contact Information is due to be removed from apps and Sync
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? ExpiryDate
    {
        get => _expiryDate;
        set
        {
            if (_expiryDate != value)
            {
                _expiryDate = value;
                RaisePropertyChanged(nameof(ExpiryDate));
            }
        }
    }

    /// <summary>
    /// Stored under "log". Delete fills it with first name, last name and congregation ID separated
    /// by spaces, captured before those fields are wiped.
    /// </summary>
    [JsonProperty(PropertyName = "log")]
    public string DeleteLog { get; set; } = string.Empty;
    /// <summary>
    /// Turns the record into a deletion tombstone stamped with the given timestamp. Each value is
    /// set through its property, so bindings hear every change. ID, LegacyPersonID, CongregationID,
    /// Gender, Active, Regular, AwayPeriods, FuturePublicTalks and all UseFor flags are left as
    /// they are.
    /// </summary>
    public void Delete(long timestamp)
    {
        Deleted = true;
        // Must run before the names are cleared below; after that, the names survive only in this
        // log.
        DeleteLog = FirstName + " " + LastName + " " + CongregationID;
        Timestamp = timestamp;

        // Wipe out person's info
        FirstName = LastName = MiddleName = DisplayName = Suffix = Address = Email = Email2 = PublicTalksCanGive = string.Empty;

        // Wipe out person's sensitive info
        PhoneHome = PhoneMobile = PhoneWork = KHKeyNumber = PublicNotes = Notes = NotesSpiritual = NotesEmergency = CustomSpiritual4Text = CustomSpiritual5Text = CustomSpiritual6Text = string.Empty;

        // Wipe out person's dates
        CustomSpiritual1Date = CustomSpiritual2Date = CustomSpiritual3Date = CustomSpiritual7Date = DOB = DateOfBaptism = DateOfRP = DateOfPioneerSchool = DateOfPrivilege = DateLastVisited = DateOfRemoved = DateOfFirstMonth = DateReinstated = null;

        // Wipe out person's data
        LastPublisherRecord = [];
        // Going through the FamilyHead setter also refreshes NotFamilyHead and CanEditAddress.
        FamilyHead = false;

        // PUB is neither No nor UBP, so the Privilege setter's cascades do not fire here.
        // PioneerStatus is reset explicitly on the next line.
        Privilege = Privilege.PUB;
        PioneerStatus = PioneerStatusTypes.No;
        GroupResponsibility = GroupResponsibilities.None;

        FamilyID = 0;
        // Coordinates become 0 rather than null. HasAddressCoordinates treats 0 as missing, so
        // both read as having no coordinates.
        AddressLongitude = AddressLatitude = 0;

        // The expiry is counted from today's local date plus
        // ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA days, not from the timestamp argument.
        ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);

        // Deleted is an auto-property that raises nothing when set. This string-named notification
        // is the only change signal Delete sends for that state.
        RaisePropertyChanged("NotificationsCanSend");
    }

    #region "Basic Information"

    /// <summary>
    /// Congregation ID this person belongs to
    /// </summary>
    /// <remarks>This is important, as all records are sent to all Clients, so the Clients need to know which
    /// congregation this person belongs to. This allows them to filter out people (that they don't have a key for).</remarks>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cid")]
    public string CongregationID
    {
        get => _congregationID;
        set
        {
            if (_congregationID != value)
            {
                _congregationID = value;
                RaisePropertyChanged(nameof(CongregationID));
            }
        }
    }

    /// <summary>
    /// First Name
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a")]
    public string FirstName
    {
        get => _firstName;
        set
        {
            if (_firstName != value)
            {
                // A first-name change also refreshes FullName and DisplayName, which may be
                // computed from it, plus the string-named NotificationsCanSend.
                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
                RaisePropertyChanged(nameof(FullName));
                RaisePropertyChanged(nameof(DisplayName));
                RaisePropertyChanged("NotificationsCanSend");
            }
        }
    }

    /// <summary>
    /// Last Name
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "b")]
    public string LastName
    {
        get => _lastName;
        set
        {
            if (_lastName != value)
            {
                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
                RaisePropertyChanged(nameof(FullName));
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
    }

    /// <summary>
    /// Middle Name
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "c")]
    public string MiddleName
    {
        get => _middleName;
        set
        {
            if (_middleName != value)
            {
                _middleName = value;
                RaisePropertyChanged(nameof(MiddleName));
                RaisePropertyChanged(nameof(FullName));
            }
        }
    }

    /// <summary>
    /// Display Name - Edited name or first/last
    /// </summary>
    [JsonProperty(PropertyName = "d")]
    public string DisplayName
    {
        // With no stored display name (null, empty or whitespace), the getter builds one from
        // first and last names. It uses "Last First" order only when the running NwsApplication's
        // settings ask for it; with no application or settings it uses "First Last". Example:
        // first "A" with an empty last name gives "A" after trimming. The suffix is never included
        // here.
        get => string.IsNullOrWhiteSpace(_displayName) ? ((((Application.Current as NwsApplication)?.NWSDataObject?.Settings?.DisplayLastNameFirstName ?? false) ? LastName + " " + FirstName : FirstName + " " + LastName).Trim()) : _displayName;
        set
        {
            // Compares against the stored field, not the computed value. Assigning the computed
            // name therefore stores it explicitly, and it stops following later name changes.
            if (_displayName != value)
            {
                _displayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
    }

    /// <summary>
    /// Suffix (for formal names)
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bg")]
    public string Suffix
    {
        get => _suffix;
        set
        {
            if (_suffix != value)
            {
                _suffix = value;
                RaisePropertyChanged(nameof(Suffix));
                RaisePropertyChanged(nameof(FullName));
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
    }

    /// <summary>
    /// First and last names trimmed, plus the suffix after a space when it has visible text.
    /// Example: first "A", last "B", suffix "Jr." gives "A B Jr.".
    /// </summary>
    [JsonIgnore]
    public string FullNameNoMiddle
    {
        get
        {
            var result = (FirstName + " " + LastName).Trim();
            if (!string.IsNullOrWhiteSpace(Suffix))
                result += " " + Suffix;
            return result;
        }
    }

    [JsonIgnore]
    public string FullName
    {
        get
        {
            // The middle name is included only when it has visible text. Trimming drops the
            // leading space left by an empty first name, e.g. first "", middle "M", last "B" gives
            // "M B".
            var result = !string.IsNullOrWhiteSpace(MiddleName) ? (FirstName + " " + MiddleName + " " + LastName).Trim() : (FirstName + " " + LastName).Trim();
            if (!string.IsNullOrWhiteSpace(Suffix))
                result += " " + Suffix;

            return result;
        }
    }

    /// <summary>
    /// Last name, then first name, with no comma, middle name or suffix.
    /// </summary>
    [JsonIgnore]
    public string FullNameReverse => (LastName + " " + FirstName).Trim();

    /// <summary>
    /// Exact empty check: a last name made only of spaces still produces a comma. Example: last
    /// "B", first "A" gives "B, A"; last "" gives just "A".
    /// </summary>
    [JsonIgnore]
    public string FullNameReverseComma => LastName != string.Empty ? LastName + ", " + FirstName : FirstName;

    /// <summary>
    /// Trim removes only surrounding spaces. An empty last name therefore leaves a leading ", ",
    /// while an empty middle name leaves nothing extra. Example: "B, A M", or "B, A" without a
    /// middle name.
    /// </summary>
    [JsonIgnore]
    public string FullNameReverseWithMiddleComma => (LastName + ", " + FirstName + " " + MiddleName).Trim();

    /// <summary>
    /// Changing head status refreshes CanEditAddress, since a family-linked address is editable
    /// only by the family head.
    /// </summary>
    [JsonProperty(PropertyName = "e")]
    public bool FamilyHead
    {
        get => _familyHead;
        set
        {
            if (_familyHead != value)
            {
                _familyHead = value;
                RaisePropertyChanged(nameof(FamilyHead));
                RaisePropertyChanged(nameof(NotFamilyHead));
                RaisePropertyChanged(nameof(CanEditAddress));
            }
        }
    }

    [JsonIgnore]
    public bool NotFamilyHead => !FamilyHead;

    [JsonProperty(PropertyName = "f")]
    public int FamilyID
    {
        get => _familyID;
        set
        {
            if (_familyID != value)
            {
                _familyID = value;
                RaisePropertyChanged(nameof(FamilyID));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "g")]
    public string Address
    {
        get => _address;
        set
        {
            if (_address != value)
            {
                _address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }
    }

    /// <summary>
    /// Address Lat Coordinate
    /// </summary>
    [JsonProperty(PropertyName = "ek")]
    public double? AddressLatitude
    {
        get => _addressLatitude;
        set
        {
            if (_addressLatitude != value)
            {
                _addressLatitude = value;
                RaisePropertyChanged(nameof(AddressLatitude));
                // Both coordinate setters raise HasAddressCoordinates because it depends on both
                // values.
                RaisePropertyChanged(nameof(HasAddressCoordinates));
            }
        }
    }

    /// <summary>
    /// Address Long Coordinate
    /// </summary>
    [JsonProperty(PropertyName = "el")]
    public double? AddressLongitude
    {
        get => _addressLongitude;
        set
        {
            if (_addressLongitude != value)
            {
                _addressLongitude = value;
                RaisePropertyChanged(nameof(AddressLongitude));
                RaisePropertyChanged(nameof(HasAddressCoordinates));
            }
        }
    }

    /// <summary>
    /// Null and exactly 0 both count as missing, and both coordinates must be present. Example:
    /// latitude 51.5 with longitude 0 gives false.
    /// </summary>
    [JsonIgnore]
    public bool HasAddressCoordinates => AddressLatitude is not null and not 0 && AddressLongitude is not null and not 0;

    /// <summary>
    /// "latitude,longitude" with a dot as decimal mark, as the map links write them; empty without
    /// coordinates.
    /// </summary>
    [JsonIgnore]
    public string Coordinates => HasAddressCoordinates ? AddressLatitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + AddressLongitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "h")]
    public string Email
    {
        get => _email;
        set
        {
            if (_email != value)
            {
                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "db")]
    public string Email2
    {
        get => _email2;
        set
        {
            if (_email2 != value)
            {
                _email2 = value;
                RaisePropertyChanged(nameof(Email2));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "i")]
    public string PhoneHome
    {
        get => _phoneHome;
        set
        {
            if (_phoneHome != value)
            {
                _phoneHome = value;
                RaisePropertyChanged(nameof(PhoneHome));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "j")]
    public string PhoneMobile
    {
        get => _phoneMobile;
        set
        {
            if (_phoneMobile != value)
            {
                _phoneMobile = value;
                RaisePropertyChanged(nameof(PhoneMobile));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "k")]
    public string PhoneWork
    {
        get => _phoneWork;
        set
        {
            if (_phoneWork != value)
            {
                _phoneWork = value;
                RaisePropertyChanged(nameof(PhoneWork));
            }
        }
    }

    /// <summary>
    /// DOB changes refresh both age properties. They are computed from DateTime.Now at each read,
    /// so they do not update on their own as time passes.
    /// </summary>
    [JsonProperty(PropertyName = "l"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DOB
    {
        get => _dob;
        set
        {
            if (_dob != value)
            {
                _dob = value;
                RaisePropertyChanged(nameof(DOB));
                RaisePropertyChanged(nameof(AgeYears));
                RaisePropertyChanged(nameof(AgeYearsNumber));
            }
        }
    }
    /// <summary>
    /// Age in years with one decimal: total days divided by 365.0, formatted with the current
    /// culture's "n1" pattern. Empty without a date. Example: 3652 days gives "10.0".
    /// </summary>
    [JsonIgnore]
    public string AgeYears => DOB == null ? string.Empty : ((DateTime.Now - DOB.Value).TotalDays / 365.0).ToString("n1");

    /// <summary>
    /// Whole years: whole days divided by 365.25, truncated by the cast, with -1 meaning no date.
    /// The two age properties can differ near a birthday: 3652 days gives 9 here but "10.0" in
    /// AgeYears.
    /// </summary>
    [JsonIgnore]
    public int AgeYearsNumber => DOB == null ? -1 : (int)((DateTime.Now - DOB.Value).Days / 365.25);

    [JsonProperty(PropertyName = "m"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateOfBaptism
    {
        get => _dateOfBaptism;
        set
        {
            if (_dateOfBaptism != value)
            {
                _dateOfBaptism = value;
                RaisePropertyChanged(nameof(DateOfBaptism));
                RaisePropertyChanged(nameof(BaptizedYears));
            }
        }
    }
    /// <summary>
    /// Same computation as AgeYears, counted from the baptism date instead of the birth date.
    /// </summary>
    [JsonIgnore]
    public string BaptizedYears => DateOfBaptism == null ? string.Empty : ((DateTime.Now - DateOfBaptism.Value).TotalDays / 365.0).ToString("n1");

    [JsonProperty(PropertyName = "n"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateOfRP
    {
        get => _dateOfRP;
        set
        {
            if (_dateOfRP != value)
            {
                _dateOfRP = value;
                RaisePropertyChanged(nameof(DateOfRP));
            }
        }
    }

    /// <summary>
    /// Also re-announced by the PioneerStatus setter whenever the status changes.
    /// </summary>
    [JsonProperty(PropertyName = "o"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateOfPioneerSchool
    {
        get => _dateOfPioneerSchool;
        set
        {
            if (_dateOfPioneerSchool != value)
            {
                _dateOfPioneerSchool = value;
                RaisePropertyChanged(nameof(DateOfPioneerSchool));
            }
        }
    }

    /// <summary>
    /// Is this person in Regular Pioneer Infirmity
    /// </summary>
    [JsonProperty(PropertyName = "dy")]
    public bool InfirmRP
    {
        get => _infirmRP;
        set
        {
            if (_infirmRP != value)
            {
                _infirmRP = value;
                RaisePropertyChanged(nameof(InfirmRP));
            }
        }
    }

    /// <summary>
    /// DateOfRemoved and DateReinstated are independent of each other and of the Removed flag; no
    /// setter here links them.
    /// </summary>
    [JsonProperty(PropertyName = "p"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateOfRemoved
    {
        get => _dateOfRemoved;
        set
        {
            if (_dateOfRemoved != value)
            {
                _dateOfRemoved = value;
                RaisePropertyChanged(nameof(DateOfRemoved));
            }
        }
    }

    [JsonProperty(PropertyName = "dd"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateReinstated
    {
        get => _dateReinstated;
        set
        {
            if (_dateReinstated != value)
            {
                _dateReinstated = value;
                RaisePropertyChanged(nameof(DateReinstated));
            }
        }
    }

    [JsonProperty(PropertyName = "q"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateOfFirstMonth
    {
        get => _dateOfFirstMonth;
        set
        {
            if (_dateOfFirstMonth != value)
            {
                _dateOfFirstMonth = value;
                RaisePropertyChanged(nameof(DateOfFirstMonth));
            }
        }
    }

    [JsonProperty(PropertyName = "ei"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateLastVisited
    {
        get => _dateLastVisited;
        set
        {
            if (_dateLastVisited != value)
            {
                _dateLastVisited = value;
                RaisePropertyChanged(nameof(DateLastVisited));
            }
        }
    }

    /// <summary>
    /// DefaultValueHandling.Include writes Gender even when it holds the enum's default value.
    /// </summary>
    [JsonProperty(PropertyName = "t", DefaultValueHandling = DefaultValueHandling.Include)]
    public Gender Gender
    {
        get => _gender;
        set
        {
            if (_gender != value)
            {
                _gender = value;
                RaisePropertyChanged(nameof(Gender));
            }
        }
    }

    [JsonProperty(PropertyName = "u")]
    public Privilege Privilege
    {
        get => _privilege;
        set
        {
            if (_privilege != value)
            {
                _privilege = value;
                RaisePropertyChanged(nameof(Privilege));
                RaisePropertyChanged(nameof(Inactive));
                RaisePropertyChanged("NotificationsCanSend");


                // These side effects run after the notifications above. Privilege.No makes the
                // person inactive, and the Active setter in turn clears Regular.
                if (Privilege == Privilege.No)
                {
                    Active = false;
                }

                // Pioneer status is cleared for No and UBP only. Other privileges leave it
                // unchanged, and switching back later does not restore it.
                if (Privilege == Privilege.No || Privilege == Privilege.UBP)
                {
                    PioneerStatus = PioneerStatusTypes.No;
                }
            }
        }
    }
    /// <summary>
    /// Not touched when Privilege changes; Delete clears it.
    /// </summary>
    [JsonProperty(PropertyName = "cx"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? DateOfPrivilege
    {
        get => _dateOfPrivilege;
        set
        {
            if (_dateOfPrivilege != value)
            {
                _dateOfPrivilege = value;
                RaisePropertyChanged(nameof(DateOfPrivilege));
            }
        }
    }

    /// <summary>
    /// The CLMStudent setter resets this to 0 when student status is turned off.
    /// </summary>
    [JsonProperty(PropertyName = "v")]
    public int AllowedHall
    {
        get => _allowedHall;
        set
        {
            if (_allowedHall != value)
            {
                _allowedHall = value;
                RaisePropertyChanged(nameof(AllowedHall));
            }
        }
    }

    [JsonProperty(PropertyName = "w")]
    public PioneerStatusTypes PioneerStatus
    {
        get => _pioneerStatus;
        set
        {
            if (_pioneerStatus != value)
            {
                _pioneerStatus = value;
                RaisePropertyChanged(nameof(PioneerStatus));
                RaisePropertyChanged(nameof(DateOfPioneerSchool));
            }
        }
    }

    /// <summary>
    /// True only for regular pioneer, special pioneer or field missionary. Every other status,
    /// including No, gives false.
    /// </summary>
    [JsonIgnore]
    public bool IsRPSPFM => this.PioneerStatus is PioneerStatusTypes.RegularPioneer or PioneerStatusTypes.SpecialPioneer or PioneerStatusTypes.FieldMissionary;

    [JsonProperty(PropertyName = "x")]
    public GroupResponsibilities GroupResponsibility
    {
        get => _groupResponsibility;
        set
        {
            if (_groupResponsibility != value)
            {
                _groupResponsibility = value;
                RaisePropertyChanged(nameof(GroupResponsibility));
            }
        }
    }

    /// <summary>
    /// A moved person fails IsAppPerson.
    /// </summary>
    [JsonProperty(PropertyName = "y")]
    public bool Moved
    {
        get => _moved;
        set
        {
            if (_moved != value)
            {
                _moved = value;
                RaisePropertyChanged(nameof(Moved));
                RaisePropertyChanged("NotificationsCanSend");
            }
        }
    }

    [JsonProperty(PropertyName = "aa")]
    public bool DoesNotReportHere
    {
        get => _doesNotReportHere;
        set
        {
            if (_doesNotReportHere != value)
            {
                _doesNotReportHere = value;
                RaisePropertyChanged(nameof(DoesNotReportHere));
            }
        }
    }

    [DefaultValue(true)]
    [JsonProperty(PropertyName = "ab")]
    public bool Active
    {
        get => _active;
        set
        {
            if (_active != value)
            {
                _active = value;
                RaisePropertyChanged(nameof(Active));
                RaisePropertyChanged(nameof(Inactive));

                // Deactivating also clears Regular. Reactivating leaves Regular false until it is
                // set again.
                if (!value)
                    Regular = false;
            }
        }
    }

    /// <summary>
    /// Only people whose privilege is not No count as inactive, so a Privilege.No record with
    /// Active false is excluded. That dependency is why the Privilege setter also raises Inactive.
    /// </summary>
    [JsonIgnore]
    public bool Inactive => !Active && Privilege != Privilege.No;

    [DefaultValue(true)]
    [JsonProperty(PropertyName = "ac")]
    public bool Regular
    {
        get => _regular;
        set
        {
            if (_regular != value)
            {
                _regular = value;
                RaisePropertyChanged(nameof(Regular));
            }
        }
    }

    /// <summary>
    /// Has person been given a Study Watchtower (or large one if both 'Printed' checked)
    /// </summary>
    [JsonProperty(PropertyName = "dw")]
    public bool PrintedStudyWatchtower
    {
        get => _printedStudyWatchtower;
        set
        {
            if (_printedStudyWatchtower != value)
            {
                _printedStudyWatchtower = value;
                RaisePropertyChanged(nameof(PrintedStudyWatchtower));

                // Clearing the standard copy also clears the large copy. Setting the Large flag
                // directly does not set this base flag.
                if (!value)
                    PrintedStudyWatchtowerLarge = false;
            }
        }
    }

    /// <summary>
    /// If present, user has been given a large study Watchtower
    /// </summary>
    [JsonProperty(PropertyName = "ea")]
    public bool PrintedStudyWatchtowerLarge
    {
        get => _printedStudyWatchtowerLarge;
        set
        {
            if (_printedStudyWatchtowerLarge != value)
            {
                _printedStudyWatchtowerLarge = value;
                RaisePropertyChanged(nameof(PrintedStudyWatchtowerLarge));
            }
        }
    }

    /// <summary>
    /// Has person been given a Meeting Workbook (or large one if both 'Printed' checked)
    /// </summary>
    [JsonProperty(PropertyName = "dx")]
    public bool PrintedMeetingWorkbook
    {
        get => _printedMeetingWorkbook;
        set
        {
            if (_printedMeetingWorkbook != value)
            {
                _printedMeetingWorkbook = value;
                RaisePropertyChanged(nameof(PrintedMeetingWorkbook));

                // Same rule as for the study Watchtower: clearing the workbook flag clears its
                // large variant, but not the reverse.
                if (!value)
                    PrintedMeetingWorkbookLarge = false;
            }
        }
    }
    /// <summary>
    /// If present, user has been given a large Meeting Workbook
    /// </summary>
    [JsonProperty(PropertyName = "eb")]
    public bool PrintedMeetingWorkbookLarge
    {
        get => _printedMeetingWorkbookLarge;
        set
        {
            if (_printedMeetingWorkbookLarge != value)
            {
                _printedMeetingWorkbookLarge = value;
                RaisePropertyChanged(nameof(PrintedMeetingWorkbookLarge));
            }
        }
    }

    [JsonProperty(PropertyName = "ad")]
    public bool Anointed
    {
        get => _anointed;
        set
        {
            if (_anointed != value)
            {
                _anointed = value;
                RaisePropertyChanged(nameof(Anointed));
            }
        }
    }

    [JsonProperty(PropertyName = "ae")]
    public bool ElderlyInfirm
    {
        get => _elderlyInfirm;
        set
        {
            if (_elderlyInfirm != value)
            {
                _elderlyInfirm = value;
                RaisePropertyChanged(nameof(ElderlyInfirm));
            }
        }
    }

    /// <summary>
    /// A removed person fails IsAppPerson; the setter also raises the string-named
    /// NotificationsCanSend.
    /// </summary>
    [JsonProperty(PropertyName = "af")]
    public bool Removed
    {
        get => _removed;
        set
        {
            if (_removed != value)
            {
                _removed = value;
                RaisePropertyChanged(nameof(Removed));
                RaisePropertyChanged("NotificationsCanSend");
            }
        }
    }

    [JsonProperty(PropertyName = "ag")]
    public bool CLMStudent
    {
        get => _clmStudent;
        set
        {
            if (_clmStudent != value)
            {
                _clmStudent = value;
                RaisePropertyChanged(nameof(CLMStudent));
                RaisePropertyChanged("NotificationsCanSend");

                // Turning off student status clears seven assignment flags: the six Apply flags
                // and UseForTreasuresBR. It also resets AllowedHall to 0. Turning it back on
                // restores none of them.
                if (!CLMStudent)
                {
                    UseForApplyAssistant = UseForApplyStudentTalk = UseForApplyExplaining = UseForApplyBS = UseForApplyRV = UseForApplyIC = UseForTreasuresBR = false;
                    AllowedHall = 0;
                }
            }
        }
    }

    [JsonProperty(PropertyName = "ah")]
    public bool Child
    {
        get => _child;
        set
        {
            if (_child != value)
            {
                _child = value;
                RaisePropertyChanged(nameof(Child));
            }
        }
    }

    [JsonProperty(PropertyName = "ai")]
    public bool Deaf
    {
        get => _deaf;
        set
        {
            if (_deaf != value)
            {
                _deaf = value;
                RaisePropertyChanged(nameof(Deaf));
            }
        }
    }

    [JsonProperty(PropertyName = "aj")]
    public bool Blind
    {
        get => _blind;
        set
        {
            if (_blind != value)
            {
                _blind = value;
                RaisePropertyChanged(nameof(Blind));
            }
        }
    }

    [JsonProperty(PropertyName = "ef")]
    public bool Incarcerated
    {
        get => _incarcerated;
        set
        {
            if (_incarcerated != value)
            {
                _incarcerated = value;
                RaisePropertyChanged(nameof(Incarcerated));
            }
        }
    }

    [JsonProperty(PropertyName = "am")]
    public bool KingdomHallKey
    {
        get => _kingdomHallKey;
        set
        {
            if (_kingdomHallKey != value)
            {
                _kingdomHallKey = value;
                RaisePropertyChanged(nameof(KingdomHallKey));
            }
        }
    }

    [JsonProperty(PropertyName = "an")]
    public bool CustomInformation1
    {
        get => _customInformation1;
        set
        {
            if (_customInformation1 != value)
            {
                _customInformation1 = value;
                RaisePropertyChanged(nameof(CustomInformation1));
            }
        }
    }

    /// <summary>
    /// The numbered CustomSpiritual flags pair with a date (1, 2, 3, 7) or a text (4, 5, 6). Flag
    /// and companion are independent, so clearing a flag keeps its date or text. Delete wipes the
    /// dates and texts but keeps the flags.
    /// </summary>
    [JsonProperty(PropertyName = "ao")]
    public bool CustomSpiritual1
    {
        get => _customSpiritual1;
        set
        {
            if (_customSpiritual1 != value)
            {
                _customSpiritual1 = value;
                RaisePropertyChanged(nameof(CustomSpiritual1));
            }
        }
    }

    [JsonProperty(PropertyName = "ap"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? CustomSpiritual1Date
    {
        get => _customSpiritual1Date;
        set
        {
            if (_customSpiritual1Date != value)
            {
                _customSpiritual1Date = value;
                RaisePropertyChanged(nameof(CustomSpiritual1Date));
            }
        }
    }

    [JsonProperty(PropertyName = "aq")]
    public bool CustomSpiritual2
    {
        get => _customSpiritual2;
        set
        {
            if (_customSpiritual2 != value)
            {
                _customSpiritual2 = value;
                RaisePropertyChanged(nameof(CustomSpiritual2));
            }
        }
    }

    [JsonProperty(PropertyName = "ar"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? CustomSpiritual2Date
    {
        get => _customSpiritual2Date;
        set
        {
            if (_customSpiritual2Date != value)
            {
                _customSpiritual2Date = value;
                RaisePropertyChanged(nameof(CustomSpiritual2Date));
            }
        }
    }

    [JsonProperty(PropertyName = "ds")]
    public bool CustomSpiritual3
    {
        get => _customSpiritual3;
        set
        {
            if (_customSpiritual3 != value)
            {
                _customSpiritual3 = value;
                RaisePropertyChanged(nameof(CustomSpiritual3));
            }
        }
    }

    [JsonProperty(PropertyName = "dt"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? CustomSpiritual3Date
    {
        get => _customSpiritual3Date;
        set
        {
            if (_customSpiritual3Date != value)
            {
                _customSpiritual3Date = value;
                RaisePropertyChanged(nameof(CustomSpiritual3Date));
            }
        }
    }

    [JsonProperty(PropertyName = "as")]
    public bool CustomSpiritual4
    {
        get => _customSpiritual4;
        set
        {
            if (_customSpiritual4 != value)
            {
                _customSpiritual4 = value;
                RaisePropertyChanged(nameof(CustomSpiritual4));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "at")]
    public string CustomSpiritual4Text
    {
        get => _customSpiritual4Text;
        set
        {
            if (_customSpiritual4Text != value)
            {
                _customSpiritual4Text = value;
                RaisePropertyChanged(nameof(CustomSpiritual4Text));
            }
        }
    }

    [JsonProperty(PropertyName = "au")]
    public bool CustomSpiritual5
    {
        get => _customSpiritual5;
        set
        {
            if (_customSpiritual5 != value)
            {
                _customSpiritual5 = value;
                RaisePropertyChanged(nameof(CustomSpiritual5));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "av")]
    public string CustomSpiritual5Text
    {
        get => _customSpiritual5Text;
        set
        {
            if (_customSpiritual5Text != value)
            {
                _customSpiritual5Text = value;
                RaisePropertyChanged(nameof(CustomSpiritual5Text));
            }
        }
    }

    [JsonProperty(PropertyName = "du")]
    public bool CustomSpiritual6
    {
        get => _customSpiritual6;
        set
        {
            if (_customSpiritual6 != value)
            {
                _customSpiritual6 = value;
                RaisePropertyChanged(nameof(CustomSpiritual6));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "dv")]
    public string CustomSpiritual6Text
    {
        get => _customSpiritual6Text;
        set
        {
            if (_customSpiritual6Text != value)
            {
                _customSpiritual6Text = value;
                RaisePropertyChanged(nameof(CustomSpiritual6Text));
            }
        }
    }

    [JsonProperty(PropertyName = "ak")]
    public bool CustomSpiritual7
    {
        get => _customSpiritual7;
        set
        {
            if (_customSpiritual7 != value)
            {
                _customSpiritual7 = value;
                RaisePropertyChanged(nameof(CustomSpiritual7));
            }
        }
    }

    [JsonProperty(PropertyName = "al"), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? CustomSpiritual7Date
    {
        get => _customSpiritual7Date;
        set
        {
            if (_customSpiritual7Date != value)
            {
                _customSpiritual7Date = value;
                RaisePropertyChanged(nameof(CustomSpiritual7Date));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "aw")]
    public string Notes
    {
        get => _notes;
        set
        {
            if (_notes != value)
            {
                _notes = value;
                RaisePropertyChanged(nameof(Notes));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "eg")]
    public string NotesSpiritual
    {
        get => _notesSpiritual;
        set
        {
            if (_notesSpiritual != value)
            {
                _notesSpiritual = value;
                RaisePropertyChanged(nameof(NotesSpiritual));
            }
        }
    }

    [JsonProperty(PropertyName = "ej")]
    public bool TemporaryAccommodationsForDisasterVictims
    {
        get => _temporaryAccommodationsForDisasterVictims;
        set
        {
            if (_temporaryAccommodationsForDisasterVictims != value)
            {
                _temporaryAccommodationsForDisasterVictims = value;
                RaisePropertyChanged(nameof(TemporaryAccommodationsForDisasterVictims));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "eh")]
    public string NotesEmergency
    {
        get => _notesEmergency;
        set
        {
            if (_notesEmergency != value)
            {
                _notesEmergency = value;
                RaisePropertyChanged(nameof(NotesEmergency));
            }
        }
    }

    [JsonProperty(PropertyName = "ax")]
    public int FieldServiceGroupID
    {
        get => _fieldServiceGroupID;
        set
        {
            if (_fieldServiceGroupID != value)
            {
                _fieldServiceGroupID = value;
                RaisePropertyChanged(nameof(FieldServiceGroupID));
            }
        }
    }

    /// <summary>
    /// Changing the link raises CanEditAddress. With the link on, only the family head can edit the
    /// address.
    /// </summary>
    [JsonProperty(PropertyName = "ay")]
    public bool LinkAddressToFamily
    {
        get => _linkAddressToFamily;
        set
        {
            if (_linkAddressToFamily != value)
            {
                _linkAddressToFamily = value;
                RaisePropertyChanged(nameof(LinkAddressToFamily));
                RaisePropertyChanged(nameof(CanEditAddress));
            }
        }
    }

    /// <summary>
    /// Editable when the address is not linked, or when it is linked and this person is the family
    /// head. Example: linked and not head gives false.
    /// </summary>
    [JsonIgnore]
    public bool CanEditAddress => !LinkAddressToFamily || FamilyHead;

    /// <summary>
    /// Free text; PublicTalkNumbersCanGive reads the talk numbers out of it.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "az")]
    public string PublicTalksCanGive
    {
        get => _publicTalksCanGive;
        set
        {
            if (_publicTalksCanGive != value)
            {
                _publicTalksCanGive = value;
                RaisePropertyChanged(nameof(PublicTalksCanGive));
            }
        }
    }

    /// <summary>
    /// Splits PublicTalksCanGive on commas, trims each part and keeps those that parse as integers.
    /// Example: "12, 45,x,,7" gives 12, 45, 7, and a range such as "3-5" is skipped, not expanded.
    /// A new list is built on every read, so edits to the returned list are not saved.
    /// </summary>
    [JsonIgnore]
    public List<int> PublicTalkNumbersCanGive
    {
        get
        {
            if (string.IsNullOrWhiteSpace(PublicTalksCanGive))
                return new List<int>();

            var numbers = new List<int>();
            foreach (var part in PublicTalksCanGive.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(part.Trim(), out var number))
                    numbers.Add(number);
            }
            return numbers;
        }
    }

    [DefaultValue(4)]
    [JsonProperty(PropertyName = "ba")]
    public int AwayFrequencyPeriod
    {
        get => _awayFrequencyPeriod;
        set
        {
            if (_awayFrequencyPeriod != value)
            {
                _awayFrequencyPeriod = value;
                RaisePropertyChanged(nameof(AwayFrequencyPeriod));
            }
        }
    }

    [JsonProperty(PropertyName = "bb")]
    public int AwayFrequencyType
    {
        get => _awayFrequencyType;
        set
        {
            if (_awayFrequencyType != value)
            {
                _awayFrequencyType = value;
                RaisePropertyChanged(nameof(AwayFrequencyType));
            }
        }
    }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "bc")]
    public string PublicNotes
    {
        get => _publicNotes;
        set
        {
            if (_publicNotes != value)
            {
                _publicNotes = value;
                RaisePropertyChanged(nameof(PublicNotes));
            }
        }
    }

    /// <summary>
    /// Wiped by Delete together with the other sensitive text fields.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "bd")]
    public string KHKeyNumber
    {
        get => _khKeyNumber;
        set
        {
            if (_khKeyNumber != value)
            {
                _khKeyNumber = value;
                RaisePropertyChanged(nameof(KHKeyNumber));
            }
        }
    }

    [JsonProperty(PropertyName = "be")]
    public int AppPIN
    {
        get => _appPIN;
        set
        {
            if (_appPIN != value)
            {
                _appPIN = value;
                RaisePropertyChanged(nameof(AppPIN));
            }
        }
    }

    /// <summary>
    /// Disabling access makes IsAppPerson false and raises the string-named NotificationsCanSend.
    /// </summary>
    [JsonProperty(PropertyName = "bf")]
    public bool DisableNWPAppAccess
    {
        get => _disableNWPAppAccess;
        set
        {
            if (_disableNWPAppAccess != value)
            {
                _disableNWPAppAccess = value;
                RaisePropertyChanged(nameof(DisableNWPAppAccess));
                RaisePropertyChanged("NotificationsCanSend");
            }
        }
    }

    [JsonProperty(PropertyName = "en")]
    public bool RemovePersonalInformationFromApp
    {
        get => _removePersonalInformationFromApp;
        set
        {
            if (_removePersonalInformationFromApp != value)
            {
                _removePersonalInformationFromApp = value;
                RaisePropertyChanged(nameof(RemovePersonalInformationFromApp));
            }
        }
    }

    /// <summary>
    /// True only when app access is enabled, the first name has visible text, and the person is not
    /// removed, moved or deleted. The person must also have a privilege other than No, or be a
    /// student. Example: Privilege.No with CLMStudent true still qualifies. It is computed on each
    /// read, and no setter raises a change for it.
    /// </summary>
    [JsonIgnore]
    public bool IsAppPerson => !DisableNWPAppAccess && !string.IsNullOrWhiteSpace(FirstName) && !Removed && (Privilege != Privilege.No || CLMStudent) && !Moved && !Deleted;

    /// <summary>
    /// Runtime status text, not saved to JSON. Setting it refreshes AuthenticationValid.
    /// </summary>
    [JsonIgnore]
    public string AuthenticationStatus
    {
        get => _authenticationStatus;
        set
        {
            if (_authenticationStatus != value)
            {
                _authenticationStatus = value;
                RaisePropertyChanged(nameof(AuthenticationStatus));
                RaisePropertyChanged(nameof(AuthenticationValid));
            }
        }
    }

    /// <summary>
    /// Three states: null when no status text is held, true when the text begins with "ACTIVE"
    /// (ordinal, case-sensitive), false for any other text. Example: "active" gives false.
    /// </summary>
    [JsonIgnore]
    public bool? AuthenticationValid => !string.IsNullOrEmpty(AuthenticationStatus) ? AuthenticationStatus.StartsWith("ACTIVE", StringComparison.Ordinal) : null;

    /// <summary>
    /// This and the following App properties are runtime-only and nullable. They start null and are
    /// never written to JSON.
    /// </summary>
    [JsonIgnore]
    public bool? AppAuthenticationExists
    {
        get => _appAuthenticationExists;
        set
        {
            if (_appAuthenticationExists != value)
            {
                _appAuthenticationExists = value;
                RaisePropertyChanged(nameof(AppAuthenticationExists));
            }
        }
    }
    [JsonIgnore]
    public string? AppApprovalFailure
    {
        get => _appApprovalFailure;
        set
        {
            if (_appApprovalFailure != value)
            {
                _appApprovalFailure = value;
                RaisePropertyChanged(nameof(AppApprovalFailure));
            }
        }
    }

    [JsonIgnore]
    public bool? AppAccountExists
    {
        get => _appAccountExists;
        set
        {
            if (_appAccountExists != value)
            {
                _appAccountExists = value;
                RaisePropertyChanged(nameof(AppAccountExists));
            }
        }
    }

    [JsonIgnore]
    public int? AppDeviceCount
    {
        get => _appDeviceCount;
        set
        {
            if (_appDeviceCount != value)
            {
                _appDeviceCount = value;
                RaisePropertyChanged(nameof(AppDeviceCount));
            }
        }
    }

    [DefaultValue(true)]
    [JsonProperty(PropertyName = "cv")]
    public bool NotificationsInformationBoardAndEvents
    {
        get => _notificationsInformationBoardAndEvents;
        set
        {
            if (_notificationsInformationBoardAndEvents != value)
            {
                _notificationsInformationBoardAndEvents = value;
                RaisePropertyChanged(nameof(NotificationsInformationBoardAndEvents));
            }
        }
    }

    [DefaultValue(true)]
    [JsonProperty(PropertyName = "cw")]
    public bool NotificationsAssignmentsAndDuties
    {
        get => _notificationsAssignmentsAndDuties;
        set
        {
            if (_notificationsAssignmentsAndDuties != value)
            {
                _notificationsAssignmentsAndDuties = value;
                RaisePropertyChanged(nameof(NotificationsAssignmentsAndDuties));
            }
        }
    }

    /// <summary>
    /// ID of this person's Publisher's Record Delegate (the person reports on their behalf)
    /// </summary>
    [JsonProperty(PropertyName = "bi")]
    public int DelegateID
    {
        get => _delegateID;
        set
        {
            if (_delegateID != value)
            {
                _delegateID = value;
                RaisePropertyChanged(nameof(DelegateID));
            }
        }
    }

    /// <summary>
    /// The change check compares references. Assigning a different collection with the same reports
    /// raises a change; assigning the same instance does not.
    /// </summary>
    [JsonProperty(PropertyName = "di")]
    public ObservableCollection<PublisherReport> LastPublisherRecord
    {
        get => _lastPublisherRecord;
        set
        {
            if (_lastPublisherRecord != value)
            {
                _lastPublisherRecord = value;
                RaisePropertyChanged(nameof(LastPublisherRecord));
            }
        }
    }

    [JsonProperty(PropertyName = "dj")]
    public int LastPublisherRecordServiceYear
    {
        get => _lastPublisherRecordServiceYear;
        set
        {
            if (_lastPublisherRecordServiceYear != value)
            {
                _lastPublisherRecordServiceYear = value;
                RaisePropertyChanged(nameof(LastPublisherRecordServiceYear));
            }
        }
    }

    /// <summary>
    /// Since ObservableCollection isn't notified when objects inside the collection change property values
    /// this method is used by the controlling class to cause this property to be notified of a change
    /// </summary>
    public void LastPublisherRecordUpdated()
    {
        RaisePropertyChanged(nameof(LastPublisherRecord));
    }

    /// <summary>
    /// Same reference-only change check as the other collections, so adding or removing items
    /// raises nothing. Commitments formats these periods.
    /// </summary>
    [JsonProperty(PropertyName = "cs")]
    public List<AwayPeriod> AwayPeriods
    {
        get => _awayPeriods;
        set
        {
            if (_awayPeriods != value)
            {
                _awayPeriods = value;
                RaisePropertyChanged(nameof(AwayPeriods));
            }
        }
    }

    /// <summary>
    /// Stored under "fPT". Each date goes through DateOnlyJsonConverter2 as an item converter,
    /// while the list itself uses default handling.
    /// </summary>
    [JsonProperty("fPT", ItemConverterType = typeof(DateOnlyJsonConverter2))]
    public List<DateTime> FuturePublicTalks
    {
        get => _futurePublicTalks;
        set
        {
            if (_futurePublicTalks != value)
            {
                _futurePublicTalks = value;
                RaisePropertyChanged(nameof(FuturePublicTalks));
            }
        }
    }
    #endregion "Basic Information"

    #region "Schedules"

    /// <summary>
    /// Can take meeting chairman duties
    /// </summary>
    [JsonProperty(PropertyName = "bk")]
    public bool UseForChairman
    {
        get => _useForChairman;
        set
        {
            if (_useForChairman != value)
            {
                _useForChairman = value;
                RaisePropertyChanged(nameof(UseForChairman));
            }
        }
    }

    [JsonProperty(PropertyName = "bl")]
    public bool UseForAuxiliaryCounselor
    {
        get => _useForAuxiliaryCounselor;
        set
        {
            if (_useForAuxiliaryCounselor != value)
            {
                _useForAuxiliaryCounselor = value;
                RaisePropertyChanged(nameof(UseForAuxiliaryCounselor));
            }
        }
    }

    [JsonProperty(PropertyName = "bm")]
    public bool UseForPrayers
    {
        get => _useForPrayers;
        set
        {
            if (_useForPrayers != value)
            {
                _useForPrayers = value;
                RaisePropertyChanged(nameof(UseForPrayers));
            }
        }
    }

    /// <summary>
    /// Not part of any UseForAll summary, so it never affects their tri-state values.
    /// </summary>
    [JsonProperty(PropertyName = "bn")]
    public bool UseForFillins
    {
        get => _useForFillins;
        set
        {
            if (_useForFillins != value)
            {
                _useForFillins = value;
                RaisePropertyChanged(nameof(UseForFillins));
            }
        }
    }

    [JsonProperty(PropertyName = "bo")]
    public bool UseForTreasuresTalk
    {
        get => _useForTreasuresTalk;
        set
        {
            if (_useForTreasuresTalk != value)
            {
                _useForTreasuresTalk = value;
                RaisePropertyChanged(nameof(UseForTreasuresTalk));
            }
        }
    }

    [JsonProperty(PropertyName = "bp")]
    public bool UseForTreasuresGems
    {
        get => _useForTreasuresGems;
        set
        {
            if (_useForTreasuresGems != value)
            {
                _useForTreasuresGems = value;
                RaisePropertyChanged(nameof(UseForTreasuresGems));
            }
        }
    }

    /// <summary>
    /// Also cleared when CLMStudent is turned off, even though UseForAllTreasures counts it with
    /// the Treasures flags.
    /// </summary>
    [JsonProperty(PropertyName = "bq")]
    public bool UseForTreasuresBR
    {
        get => _useForTreasuresBR;
        set
        {
            if (_useForTreasuresBR != value)
            {
                _useForTreasuresBR = value;
                RaisePropertyChanged(nameof(UseForTreasuresBR));
            }
        }
    }

    /// <summary>
    /// Cleared, along with the other Apply flags, when CLMStudent is turned off.
    /// </summary>
    [JsonProperty(PropertyName = "br")]
    public bool UseForApplyIC
    {
        get => _useForApplyIC;
        set
        {
            if (_useForApplyIC != value)
            {
                _useForApplyIC = value;
                RaisePropertyChanged(nameof(UseForApplyIC));
            }
        }
    }

    [JsonProperty(PropertyName = "bs")]
    public bool UseForApplyRV
    {
        get => _useForApplyRV;
        set
        {
            if (_useForApplyRV != value)
            {
                _useForApplyRV = value;
                RaisePropertyChanged(nameof(UseForApplyRV));
            }
        }
    }

    [JsonProperty(PropertyName = "bt")]
    public bool UseForApplyBS
    {
        get => _useForApplyBS;
        set
        {
            if (_useForApplyBS != value)
            {
                _useForApplyBS = value;
                RaisePropertyChanged(nameof(UseForApplyBS));
            }
        }
    }

    [JsonProperty(PropertyName = "ee")]
    public bool UseForApplyExplaining
    {
        get => _useForApplyExplaining;
        set
        {
            if (_useForApplyExplaining != value)
            {
                _useForApplyExplaining = value;
                RaisePropertyChanged(nameof(UseForApplyExplaining));
            }
        }
    }

    [JsonProperty(PropertyName = "bu")]
    public bool UseForApplyAssistant
    {
        get => _useForApplyAssistant;
        set
        {
            if (_useForApplyAssistant != value)
            {
                _useForApplyAssistant = value;
                RaisePropertyChanged(nameof(UseForApplyAssistant));
            }
        }
    }

    [JsonProperty(PropertyName = "bv")]
    public bool UseForApplyStudentTalk
    {
        get => _useForApplyStudentTalk;
        set
        {
            if (_useForApplyStudentTalk != value)
            {
                _useForApplyStudentTalk = value;
                RaisePropertyChanged(nameof(UseForApplyStudentTalk));
            }
        }
    }

    /// <summary>
    /// Like UseForLanguageGroupOnlyWeekend, not counted in any UseForAll summary.
    /// </summary>
    [JsonProperty(PropertyName = "dc")]
    public bool UseForLanguageGroupOnly
    {
        get => _useForLanguageGroupOnly;
        set
        {
            if (_useForLanguageGroupOnly != value)
            {
                _useForLanguageGroupOnly = value;
                RaisePropertyChanged(nameof(UseForLanguageGroupOnly));
            }
        }
    }

    [JsonProperty(PropertyName = "bw")]
    public bool UseForLivingParts
    {
        get => _useForLivingParts;
        set
        {
            if (_useForLivingParts != value)
            {
                _useForLivingParts = value;
                RaisePropertyChanged(nameof(UseForLivingParts));
            }
        }
    }

    [JsonProperty(PropertyName = "bx")]
    public bool UseForCBS
    {
        get => _useForCBS;
        set
        {
            if (_useForCBS != value)
            {
                _useForCBS = value;
                RaisePropertyChanged(nameof(UseForCBS));
            }
        }
    }

    [JsonProperty(PropertyName = "by")]
    public bool UseForCBSReader
    {
        get => _useForCBSReader;
        set
        {
            if (_useForCBSReader != value)
            {
                _useForCBSReader = value;
                RaisePropertyChanged(nameof(UseForCBSReader));
            }
        }
    }

    [JsonProperty(PropertyName = "bz")]
    public bool UseForPublicTalksLocal
    {
        get => _useForPublicTalksLocal;
        set
        {
            if (_useForPublicTalksLocal != value)
            {
                _useForPublicTalksLocal = value;
                RaisePropertyChanged(nameof(UseForPublicTalksLocal));
            }
        }
    }

    [JsonProperty(PropertyName = "ca")]
    public bool UseForPublicTalksAway
    {
        get => _useForPublicTalksAway;
        set
        {
            if (_useForPublicTalksAway != value)
            {
                _useForPublicTalksAway = value;
                RaisePropertyChanged(nameof(UseForPublicTalksAway));
            }
        }
    }

    [JsonProperty(PropertyName = "cb")]
    public bool UseForWeekendChairman
    {
        get => _useForWeekendChairman;
        set
        {
            if (_useForWeekendChairman != value)
            {
                _useForWeekendChairman = value;
                RaisePropertyChanged(nameof(UseForWeekendChairman));
            }
        }
    }

    [JsonProperty(PropertyName = "cd")]
    public bool UseForWatchtowerReader
    {
        get => _useForWatchtowerReader;
        set
        {
            if (_useForWatchtowerReader != value)
            {
                _useForWatchtowerReader = value;
                RaisePropertyChanged(nameof(UseForWatchtowerReader));
            }
        }
    }

    [JsonProperty(PropertyName = "ce")]
    public bool UseForCustomWeekendAssignment1
    {
        get => _useForCustomWeekendAssignment1;
        set
        {
            if (_useForCustomWeekendAssignment1 != value)
            {
                _useForCustomWeekendAssignment1 = value;
                RaisePropertyChanged(nameof(UseForCustomWeekendAssignment1));
            }
        }
    }

    [JsonProperty(PropertyName = "cf")]
    public bool UseForCustomWeekendAssignment2
    {
        get => _useForCustomWeekendAssignment2;
        set
        {
            if (_useForCustomWeekendAssignment2 != value)
            {
                _useForCustomWeekendAssignment2 = value;
                RaisePropertyChanged(nameof(UseForCustomWeekendAssignment2));
            }
        }
    }

    [JsonProperty(PropertyName = "cg")]
    public bool UseForHospitality
    {
        get => _useForHospitality;
        set
        {
            if (_useForHospitality != value)
            {
                _useForHospitality = value;
                RaisePropertyChanged(nameof(UseForHospitality));
            }
        }
    }

    [JsonProperty(PropertyName = "em")]
    public bool UseForLanguageGroupOnlyWeekend
    {
        get => _useForLanguageGroupOnlyWeekend;
        set
        {
            if (_useForLanguageGroupOnlyWeekend != value)
            {
                _useForLanguageGroupOnlyWeekend = value;
                RaisePropertyChanged(nameof(UseForLanguageGroupOnlyWeekend));
            }
        }
    }

    /// <summary>
    /// Verify if this person can take this duty (as per their setting)
    /// </summary>
    /// <param name="dutyType">Duty/Part ([Name] [P1-PX])</param>
    /// <returns>True if this person can take this duty</returns>
    public bool CanDoDuty(DutyTypes dutyType)
    {
        // Each DutyN part maps to the single UseForDutyN flag. Duty 4 has four parts; the others
        // have two. Example: Duty4P3 returns UseForDuty4. Any duty type not listed returns false.
        switch (dutyType)
        {
            case DutyTypes.Duty1P1:
            case DutyTypes.Duty1P2:
                return this.UseForDuty1;
            case DutyTypes.Duty2P1:
            case DutyTypes.Duty2P2:
                return this.UseForDuty2;
            case DutyTypes.Duty3P1:
            case DutyTypes.Duty3P2:
                return this.UseForDuty3;
            case DutyTypes.Duty4P1:
            case DutyTypes.Duty4P2:
            case DutyTypes.Duty4P3:
            case DutyTypes.Duty4P4:
                return this.UseForDuty4;
            case DutyTypes.Duty5P1:
            case DutyTypes.Duty5P2:
                return this.UseForDuty5;
            case DutyTypes.Duty6P1:
            case DutyTypes.Duty6P2:
                return this.UseForDuty6;
            case DutyTypes.Duty7P1:
            case DutyTypes.Duty7P2:
                return this.UseForDuty7;
            case DutyTypes.Duty8P1:
            case DutyTypes.Duty8P2:
                return this.UseForDuty8;
            case DutyTypes.Duty9P1:
            case DutyTypes.Duty9P2:
                return this.UseForDuty9;
            default:
                return false;
        }
    }

    [JsonProperty(PropertyName = "ed")]
    public int DutyAvailableMeetings
    {
        get => _dutyAvailableMeetings;
        set
        {
            if (_dutyAvailableMeetings != value)
            {
                _dutyAvailableMeetings = value;
                RaisePropertyChanged(nameof(DutyAvailableMeetings));
            }
        }
    }

    /// <summary>
    /// CanDoDuty reads this for both Duty1 parts.
    /// </summary>
    [JsonProperty(PropertyName = "ch")]
    public bool UseForDuty1
    {
        get => _useForDuty1;
        set
        {
            if (_useForDuty1 != value)
            {
                _useForDuty1 = value;
                RaisePropertyChanged(nameof(UseForDuty1));
            }
        }
    }

    [JsonProperty(PropertyName = "ci")]
    public bool UseForDuty2
    {
        get => _useForDuty2;
        set
        {
            if (_useForDuty2 != value)
            {
                _useForDuty2 = value;
                RaisePropertyChanged(nameof(UseForDuty2));
            }
        }
    }

    [JsonProperty(PropertyName = "dk")]
    public bool UseForDuty3
    {
        get => _useForDuty3;
        set
        {
            if (_useForDuty3 != value)
            {
                _useForDuty3 = value;
                RaisePropertyChanged(nameof(UseForDuty3));
            }
        }
    }

    [JsonProperty(PropertyName = "cj")]
    public bool UseForDuty4
    {
        get => _useForDuty4;
        set
        {
            if (_useForDuty4 != value)
            {
                _useForDuty4 = value;
                RaisePropertyChanged(nameof(UseForDuty4));
            }
        }
    }

    [JsonProperty(PropertyName = "ck")]
    public bool UseForDuty5
    {
        get => _useForDuty5;
        set
        {
            if (_useForDuty5 != value)
            {
                _useForDuty5 = value;
                RaisePropertyChanged(nameof(UseForDuty5));
            }
        }
    }

    [JsonProperty(PropertyName = "cl")]
    public bool UseForDuty6
    {
        get => _useForDuty6;
        set
        {
            if (_useForDuty6 != value)
            {
                _useForDuty6 = value;
                RaisePropertyChanged(nameof(UseForDuty6));
            }
        }
    }

    [JsonProperty(PropertyName = "cm")]
    public bool UseForDuty7
    {
        get => _useForDuty7;
        set
        {
            if (_useForDuty7 != value)
            {
                _useForDuty7 = value;
                RaisePropertyChanged(nameof(UseForDuty7));
            }
        }
    }

    [JsonProperty(PropertyName = "cn")]
    public bool UseForDuty8
    {
        get => _useForDuty8;
        set
        {
            if (_useForDuty8 != value)
            {
                _useForDuty8 = value;
                RaisePropertyChanged(nameof(UseForDuty8));
            }
        }
    }

    [JsonProperty(PropertyName = "dz")]
    public bool UseForDuty9
    {
        get => _useForDuty9;
        set
        {
            if (_useForDuty9 != value)
            {
                _useForDuty9 = value;
                RaisePropertyChanged(nameof(UseForDuty9));
            }
        }
    }

    /// <summary>
    /// Counted in UseForAllDuties alongside the nine duty flags, though CanDoDuty never reads it.
    /// </summary>
    [JsonProperty(PropertyName = "co")]
    public bool UseForMaintenance
    {
        get => _useForMaintenance;
        set
        {
            if (_useForMaintenance != value)
            {
                _useForMaintenance = value;
                RaisePropertyChanged(nameof(UseForMaintenance));
            }
        }
    }

    [JsonProperty(PropertyName = "dm")]
    public bool UseForCleaningType1
    {
        get => _useForCleaningType1;
        set
        {
            if (_useForCleaningType1 != value)
            {
                _useForCleaningType1 = value;
                RaisePropertyChanged(nameof(UseForCleaningType1));
            }
        }
    }

    [JsonProperty(PropertyName = "dn")]
    public bool UseForCleaningType2
    {
        get => _useForCleaningType2;
        set
        {
            if (_useForCleaningType2 != value)
            {
                _useForCleaningType2 = value;
                RaisePropertyChanged(nameof(UseForCleaningType2));
            }
        }
    }

    [JsonProperty(PropertyName = "do")]
    public bool UseForCleaningType3
    {
        get => _useForCleaningType3;
        set
        {
            if (_useForCleaningType3 != value)
            {
                _useForCleaningType3 = value;
                RaisePropertyChanged(nameof(UseForCleaningType3));
            }
        }
    }

    [JsonProperty(PropertyName = "dp")]
    public bool UseForCleaningType4
    {
        get => _useForCleaningType4;
        set
        {
            if (_useForCleaningType4 != value)
            {
                _useForCleaningType4 = value;
                RaisePropertyChanged(nameof(UseForCleaningType4));
            }
        }
    }

    [JsonProperty(PropertyName = "dq")]
    public bool UseForGardenCareType1
    {
        get => _useForGardenCareType1;
        set
        {
            if (_useForGardenCareType1 != value)
            {
                _useForGardenCareType1 = value;
                RaisePropertyChanged(nameof(UseForGardenCareType1));
            }
        }
    }

    [JsonProperty(PropertyName = "dr")]
    public bool UseForGardenCareType2
    {
        get => _useForGardenCareType2;
        set
        {
            if (_useForGardenCareType2 != value)
            {
                _useForGardenCareType2 = value;
                RaisePropertyChanged(nameof(UseForGardenCareType2));
            }
        }
    }

    #endregion

    #region "Field Service"
    [JsonProperty(PropertyName = "cp")]
    public bool UseForPublicWitnessing
    {
        get => _useForPublicWitnessing;
        set
        {
            if (_useForPublicWitnessing != value)
            {
                _useForPublicWitnessing = value;
                RaisePropertyChanged(nameof(UseForPublicWitnessing));

                // Clearing public witnessing clears key-person status. Setting the key-person flag
                // alone does not turn public witnessing on.
                if (!value)
                    UseForPublicWitnessingKeyPerson = false;
            }
        }
    }

    [JsonProperty(PropertyName = "ec")]
    public bool UseForPublicWitnessingKeyPerson
    {
        get => _useForPublicWitnessingKeyPerson;
        set
        {
            if (_useForPublicWitnessingKeyPerson != value)
            {
                _useForPublicWitnessingKeyPerson = value;
                RaisePropertyChanged(nameof(UseForPublicWitnessingKeyPerson));
            }
        }
    }

    [JsonProperty(PropertyName = "cq")]
    public bool UseForConductFSGroups
    {
        get => _useForConductFSGroups;
        set
        {
            if (_useForConductFSGroups != value)
            {
                _useForConductFSGroups = value;
                RaisePropertyChanged(nameof(UseForConductFSGroups));
            }
        }
    }

    [JsonProperty(PropertyName = "da")]
    public bool UseForCustomFS
    {
        get => _useForCustomFS;
        set
        {
            if (_useForCustomFS != value)
            {
                _useForCustomFS = value;
                RaisePropertyChanged(nameof(UseForCustomFS));
            }
        }
    }

    [JsonProperty(PropertyName = "cr")]
    public bool UseForFSPrayers
    {
        get => _useForFSPrayers;
        set
        {
            if (_useForFSPrayers != value)
            {
                _useForFSPrayers = value;
                RaisePropertyChanged(nameof(UseForFSPrayers));
            }
        }
    }

    /// <summary>
    /// Tri-state summary used by every UseForAll property below: true when all listed flags are
    /// set, null when only some are, false when none are. Example: only UseForChairman set gives
    /// null. These have no setters and are not raised when a member flag changes. UseForPrayers is
    /// a member of both this group and UseForAllLiving.
    /// </summary>
    [JsonIgnore]
    public bool? UseForAllTreasures
    {
        get
        {
            if (UseForChairman && UseForAuxiliaryCounselor && UseForPrayers && UseForTreasuresTalk && UseForTreasuresGems && UseForTreasuresBR)
                return true;
            else if (UseForChairman || UseForAuxiliaryCounselor || UseForPrayers || UseForTreasuresTalk || UseForTreasuresGems || UseForTreasuresBR)
                return null; // Indeterminable
            return false;
        }
    }

    [JsonIgnore]
    public bool? UseForAllApply
    {
        get
        {
            // CLMStudent counts as a member, so a student with no Apply flags reads null rather
            // than false.
            if (CLMStudent && UseForApplyIC && UseForApplyRV && UseForApplyBS && UseForApplyExplaining && UseForApplyStudentTalk && UseForApplyAssistant)
                return true;
            else if (CLMStudent || UseForApplyIC || UseForApplyRV || UseForApplyBS || UseForApplyExplaining || UseForApplyStudentTalk || UseForApplyAssistant)
                return null; // Indeterminable
            return false;
        }
    }

    [JsonIgnore]
    public bool? UseForAllLiving
    {
        get
        {
            // Four flags, including UseForPrayers, which the Treasures summary also counts.
            if (UseForLivingParts && UseForCBS && UseForPrayers && UseForCBSReader)
                return true;
            else if (UseForLivingParts || UseForCBS || UseForPrayers || UseForCBSReader)
                return null; // Indeterminable
            return false;
        }
    }

    [JsonIgnore]
    public bool? UseForAllPublicTalks
    {
        get
        {
            // Weekend group of seven flags, including hospitality and the two custom weekend
            // assignments; UseForLanguageGroupOnlyWeekend is not a member.
            if (UseForWeekendChairman && UseForWatchtowerReader && UseForPublicTalksLocal && UseForPublicTalksAway && UseForCustomWeekendAssignment1 && UseForCustomWeekendAssignment2 && UseForHospitality)
                return true;
            else if (UseForWeekendChairman || UseForWatchtowerReader || UseForPublicTalksLocal || UseForPublicTalksAway || UseForCustomWeekendAssignment1 || UseForCustomWeekendAssignment2 || UseForHospitality)
                return null; // Indeterminable
            return false;
        }
    }

    [JsonIgnore]
    public bool? UseForAllFieldService
    {
        get
        {
            // Key-person status for public witnessing is not a member of this group.
            if (UseForPublicWitnessing && UseForConductFSGroups && UseForCustomFS && UseForFSPrayers)
                return true;
            else if (UseForPublicWitnessing || UseForConductFSGroups || UseForCustomFS || UseForFSPrayers)
                return null; // Indeterminable
            return false;
        }
    }

    [JsonIgnore]
    public bool? UseForAllDuties
    {
        get
        {
            // Ten flags: the nine duties plus maintenance. Cleaning and garden care have their own
            // summary below.
            if (UseForDuty1 && UseForDuty2 && UseForDuty3 && UseForDuty4 && UseForDuty5 && UseForDuty6 && UseForDuty7 && UseForDuty8 && UseForDuty9 && UseForMaintenance)
                return true;
            else if (UseForDuty1 || UseForDuty2 || UseForDuty3 || UseForDuty4 || UseForDuty5 || UseForDuty6 || UseForDuty7 || UseForDuty8 || UseForDuty9 || UseForMaintenance)
                return null; // Indeterminable
            return false;
        }
    }
    [JsonIgnore]
    public bool? UseForAllCleaningGardenCare
    {
        get
        {
            // Six flags: the four cleaning types and the two garden-care types.
            if (UseForCleaningType1 && UseForCleaningType2 && UseForCleaningType3 && UseForCleaningType4 && UseForGardenCareType1 && UseForGardenCareType2)
                return true;
            else if (UseForCleaningType1 || UseForCleaningType2 || UseForCleaningType3 || UseForCleaningType4 || UseForGardenCareType1 || UseForGardenCareType2)
                return null; // Indeterminable
            return false;
        }
    }
    #endregion

    #region "Control / App Sync"

    /// <summary>
    /// UI selection state only, not saved to JSON.
    /// </summary>
    [JsonIgnore]
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
    }

    /// <summary>
    /// Runtime-only number, not saved to JSON and separate from the Address text.
    /// </summary>
    [JsonIgnore]
    public int AddressID
    {
        get => _addressID;
        set
        {
            if (_addressID != value)
            {
                _addressID = value;
                RaisePropertyChanged(nameof(AddressID));
            }
        }
    }

    /// <summary>
    /// ImportID and ImportSpeakerID are runtime-only and not saved to JSON; nothing in this class
    /// reads them.
    /// </summary>
    [JsonIgnore]
    public int ImportID { get; set; }

    [JsonIgnore]
    public int ImportSpeakerID { get; set; }

    /// <summary>
    /// Circuit of the person's congregation (a public speaker's neighbor congregation).
    /// </summary>
    [JsonIgnore]
    public string CircuitID => (Application.Current as NwsApplication)?.NWSDataObject?.PublicSpeakerCongregationsList.FirstOrDefault(c => c.ID == CongregationID)?.CircuitID;

    /// <summary>
    /// The away periods as "from - to" dates joined by ';' (what the person is unavailable for).
    /// </summary>
    [JsonIgnore]
    public string Commitments => string.Join(ProgramConstants.L_CHR_SEM, (AwayPeriods ?? new()).Select(a => a.FromDate.ToShortDateString() + " - " + a.ToDate.ToShortDateString()));

    /// <summary>
    /// Names of the assignments the person is used for (the UseFor... flags that are set), joined by ';'.
    /// </summary>
    [JsonIgnore]
    public string Privileges => string.Join(ProgramConstants.L_CHR_SEM, GetType().GetProperties().Where(p => p.PropertyType == typeof(bool) && p.Name.StartsWith("UseFor") && (bool)p.GetValue(this)).Select(p => p.Name.Substring(6)));

    /// <summary>
    /// The three section flags are runtime-only. SendToApp below reads and writes them together.
    /// </summary>
    [JsonIgnore]
    public bool SendToAppAuthentication { get; set; }

    [JsonIgnore]
    public bool SendToAppBasicInformation { get; set; }

    [JsonIgnore]
    public bool SendToAppContactInformation { get; set; }

    /// <summary>
    /// True when any of the three app sections is flagged; setting it flags or clears all three.
    /// SendToAppPublicSpeaker is not included.
    /// </summary>
    [JsonIgnore]
    public bool SendToApp
    {
        // Any one section flag makes this true. Example: only contact information flagged gives
        // true.
        get => SendToAppAuthentication || SendToAppBasicInformation || SendToAppContactInformation;
        // The chained assignment writes the same value to all three flags, so setting false also
        // clears flags that were set one by one.
        set => SendToAppAuthentication = SendToAppBasicInformation = SendToAppContactInformation = value;
    }

    /// <summary>
    /// Runtime-only text, not saved to JSON.
    /// </summary>
    [JsonIgnore]
    public string? AppImportID { get; set; }

    /// <summary>
    /// Indicates that this person is configured to give Public Talks
    /// </summary>
    [JsonIgnore]
    public bool SendToAppPublicSpeaker { get; set; }
    #endregion "Control / App Sync"
    #endregion
}
