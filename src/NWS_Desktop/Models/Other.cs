// The report and schedule windows name these selection objects by what they select.
global using ReportMonth = NWS_Desktop.Models.Month;
global using ServiceWeek = NWS_Desktop.Models.Week;
global using ServiceYear = global::NumberedSelection;
global using ReportTemplate = global::TemplateFile;
global using HistoryItem = global::PublicTalk;
global using MissingReportPerson = NWS_Desktop.Models.NavigatePublisherRecordViewObject;
using Newtonsoft.Json;
using MicroMvvm;
using System;
using System.Linq;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.Models
{
    // Person record decoded from CSV
    public class PersonCSV
    {
        /// <summary>
        /// All string members start as empty strings, so a column that is never assigned reads as
        /// "" rather than null. The class stores raw text and does no parsing or validation of its
        /// own.
        /// </summary>
        public string Name { get; set; } = "";
        /// <summary>
        /// FirstName, MiddleName and LastName sit beside the single Name field. Nothing in this
        /// class combines them or prefers one form, so whatever reads the record decides which wins
        /// when both are filled.
        /// </summary>
        public string FirstName { get; set; } = "";
        public string MiddleName { get; set; } = "";
        public string LastName { get; set; } = "";

        // shorthands
        public string First { get; set; } = "";
        public string Middle { get; set; } = "";
        public string Last { get; set; } = "";

        /// <summary>
        /// The four phone fields are kept side by side as separate text values, and none is derived
        /// from another.
        /// </summary>
        public string Phone { get; set; } = "";
        public string PhoneHome { get; set; } = "";
        public string PhoneMobile { get; set; } = "";
        public string PhoneWork { get; set; } = "";
        public string Address { get; set; } = "";
        public string Email { get; set; } = "";
        /// <summary>
        /// Gender is one text column, while Male and Female are separate columns. The class holds
        /// all three as given and does not reconcile them.
        /// </summary>
        public string Gender { get; set; } = "";
        public string Male { get; set; } = "";
        public string Female { get; set; } = "";
        /// <summary>
        /// This is nullable yet initialised to 0, so it becomes null only when null is assigned
        /// explicitly. A record whose value is never set reads 0, not null.
        /// </summary>
        public int? FieldServiceGroupID { get; set; } = 0;
        /// <summary>
        /// GroupID follows the same rule: it starts at 0 and is null only by explicit assignment.
        /// </summary>
        public int? GroupID { get; set; } = 0;
        public string GroupName { get; set; } = "";
        public string GroupResponsibility { get; set; } = "";
        public string FamilyHead { get; set; } = "";
        /// <summary>
        /// FamilyID likewise starts at 0 rather than null.
        /// </summary>
        public int? FamilyID { get; set; } = 0;
        public string FamilyName { get; set; } = "";
        public string CLMStudent { get; set; } = "";
        public string AllowedHall { get; set; } = "";

        /// <summary>
        /// Privilege and status markers such as Active, Elder and MS are plain strings, not
        /// booleans, so whatever text the CSV held is kept unchanged.
        /// </summary>
        public string Privilege { get; set; } = "";
        public string Active { get; set; } = "";
        public string Regular { get; set; } = "";
        public string Elder { get; set; } = "";
        public string MS { get; set; } = "";
        public string Publisher { get; set; } = "";
        public string UBP { get; set; } = "";
        /// <summary>
        /// PioneerStatus holds one combined value. RP, AP, SP and the spelled-out RegularPioneer,
        /// AuxiliaryPioneer and SpecialPioneer hold the same kinds of status as separate columns.
        /// All seven are independent here.
        /// </summary>
        public string PioneerStatus { get; set; } = "";
        public string RP { get; set; } = "";
        public string AP { get; set; } = "";
        public string SP { get; set; } = "";
        public string RegularPioneer { get; set; } = "";
        public string AuxiliaryPioneer { get; set; } = "";
        public string SpecialPioneer { get; set; } = "";
        public string Missionary { get; set; } = "";

        public string CustomInformation1 { get; set; } = "";

        /// <summary>
        /// The numbered custom entries come in pairs. Slots 1, 2, 3 and 7 pair with a Date string,
        /// and slots 4, 5 and 6 pair with a Text string.
        /// </summary>
        public string CustomSpiritual1 { get; set; } = "";
        public string CustomSpiritual1Date { get; set; } = "";
        public string CustomSpiritual2 { get; set; } = "";
        public string CustomSpiritual2Date { get; set; } = "";
        public string CustomSpiritual3 { get; set; } = "";
        public string CustomSpiritual3Date { get; set; } = "";
        public string CustomSpiritual4 { get; set; } = "";
        public string CustomSpiritual4Text { get; set; } = "";
        public string CustomSpiritual5 { get; set; } = "";
        public string CustomSpiritual5Text { get; set; } = "";
        public string CustomSpiritual6 { get; set; } = "";
        public string CustomSpiritual6Text { get; set; } = "";
        public string CustomSpiritual7 { get; set; } = "";
        public string CustomSpiritual7Date { get; set; } = "";
        /// <summary>
        /// These marker columns are strings as well, and each one defaults to an empty string.
        /// </summary>
        public string Anointed { get; set; } = "";
        public string Removed { get; set; } = "";
        public string ElderlyInfirm { get; set; } = "";
        public string Child { get; set; } = "";

        public string RPNumber { get; set; } = "";
        public string Notes { get; set; } = "";

        /// <summary>
        /// DOB and DateOfBirth are two separate columns for the same kind of value. Every date here
        /// is unparsed text, so its format is whatever the CSV used.
        /// </summary>
        public string DOB { get; set; } = "";
        public string DateOfBirth { get; set; } = "";
        public string DateOfBaptism { get; set; } = "";
        public string DateOfRP { get; set; } = "";
        public string DateOfRemoved { get; set; } = "";
        public string DateOfFirstMonth { get; set; } = "";
    }

    // object for selecting month of public talk schedule
    public class Month
    {
        /// <summary>
        /// Date, Number and Name are set independently, and nothing keeps Number or Name in step
        /// with Date.
        /// </summary>
        public DateTime Date { get; set; }
        public int Number { get; set; }
        public string? Name { get; set; }
        /// <summary>
        /// These are plain auto-properties with no change notification, unlike the ObservableObject
        /// types below. A bound view learns of a new IsSelected value only when it reads the
        /// property again.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    // item for selecting duty persons
    public class SelectDutyPersonItem
    {
        /// <summary>
        /// The person is identified by number. The names are separate properties and are not looked
        /// up from PersonID here.
        /// </summary>
        public int PersonID { get; set; }
        /// <summary>
        /// This defaults to an empty string rather than null.
        /// </summary>
        public string NeighborCongregationID { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public int GroupID { get; set; }
        /// <summary>
        /// WarningText is nullable and starts as null. The boolean flags below are independent of
        /// it, and each starts false.
        /// </summary>
        public string? WarningText { get; set; }
        public bool Away { get; set; }
        public bool WarningPartThisMeeting { get; set; }

        /// <summary>
        /// Duty warnings are split into this meeting, future and recent, each with its own flag, so
        /// more than one can be true at once.
        /// </summary>
        public bool WarningDutyThisMeeting { get; set; }
        public bool WarningDutyFuture { get; set; }

        public bool WarningDutyRecent { get; set; }
        /// <summary>
        /// This is a nullable date, where null means no date is recorded. Nothing here ties it to
        /// WarningDutyRecent.
        /// </summary>
        public DateTime? RecentThisDuty { get; set; }
    }

    // object for selecting week of duties schedule
    class Week
    {
        /// <summary>
        /// Week is declared without an access modifier, so the type is internal to its assembly.
        /// The global ServiceWeek alias names it.
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// DisplayDate is stored separately and is not computed from Date, so the two can disagree
        /// unless both are set together.
        /// </summary>
        public string? DisplayDate { get; set; }
        public bool IsSelected { get; set; }
    }

    // person and month of a missing report, for opening that publisher record
    public class NavigatePublisherRecordViewObject
    {
        public int ReportMissingPerson { get; set; }
        /// <summary>
        /// A full DateTime stands for the month, and this class does not fix which day of the month
        /// it holds.
        /// </summary>
        public DateTime ReportMissingDate { get; set; }
    }

    // object for selecting year of report
    class Year
    {
        /// <summary>
        /// This is another plain selection item: Number and IsSelected are auto-properties with no
        /// change notification.
        /// </summary>
        public int Number { get; set; }
        public bool IsSelected { get; set; }
    }

    // object for selecting days of week for meetings in Congregation settings
    class DayofWeek : ObservableObject
    {
        private int _number;
        private string _name;
        /// <summary>
        /// The constructor sets the backing fields directly, so no property-changed notification is
        /// raised during construction.
        /// </summary>
        public DayofWeek(int number, string name)
        {
            _number = number;
            _name = name;
        }
        /// <summary>
        /// This constructor leaves _number at 0 and _name null, so Name reads null until it is
        /// assigned.
        /// </summary>
        public DayofWeek()
        {
        }
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                // Only a different value is stored and announced, so assigning the current value
                // again raises nothing.
                if (_number != value)
                {
                    _number = value;
                    RaisePropertyChanged("Number");
                }
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Strings are compared by value here, so assigning an equal string raises no
                // notification.
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }
    }

    // duties schedule week
    public class DutiesSchedule : ObservableObject
    {
        private DateTime _date;
        /// <summary>
        /// Date is read and written through DateOnlyJsonConverter instead of Newtonsoft's default
        /// DateTime handling.
        /// </summary>
        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                // The setter announces Date only. CleaningLawnDisplayDate and
                // CleaningLawnMonthYear are recomputed from Date on every read but get no
                // notification of their own.
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged("Date");
                }
            }
        }

        /// <summary>
        /// This shows the seven days from Date through Date plus six. Within one month only the end
        /// day is appended: a Date on the 3rd of March gives "Mar 03-09". Across a month end both
        /// ends carry the month: the 29th of March gives "Mar 29-Apr 04". Month abbreviations
        /// follow the current culture.
        /// </summary>
        public string CleaningLawnDisplayDate
        {
            get
            {
                // Only month numbers are compared. A span from late December into January has
                // months 12 and 1, so it takes the two-month form.
                if (Date.Month == Date.AddDays(6).Month)
                {
                    return Date.ToString("MMM dd") + "-" + Date.AddDays(6).ToString("dd");
                }
                else
                {
                    return Date.ToString("MMM dd") + "-" + Date.AddDays(6).ToString("MMM dd");
                }
            }
        }

        /// <summary>
        /// The result is the month as two digits, a space, then the four-digit year, so a Date in
        /// March gives "03" followed by the year.
        /// </summary>
        public string CleaningLawnMonthYear
        {
            get
            {
                return Date.ToString("MM yyyy");
            }
        }

        /// <summary>
        /// Each duty slot is a pair of an ID and a name. Nothing here derives one from the other,
        /// so whoever assigns a person sets both. ID setters announce only themselves.
        /// </summary>
        private int _attendant1PersonID;
        public int Attendant1PersonID
        {
            get
            {
                return _attendant1PersonID;
            }
            set
            {
                if (_attendant1PersonID != value)
                {
                    _attendant1PersonID = value;
                    RaisePropertyChanged("Attendant1PersonID");
                }
            }
        }

        /// <summary>
        /// This is nullable but starts as "". Name setters also announce the combined display
        /// property they feed.
        /// </summary>
        private string? _attendant1PersonName = "";
        public string? Attendant1PersonName
        {
            get
            {
                return _attendant1PersonName;
            }
            set
            {
                if (_attendant1PersonName != value)
                {
                    _attendant1PersonName = value;
                    RaisePropertyChanged("Attendant1PersonName");
                    // AttendantDisplayName is computed from this name, so it must be re-announced
                    // whenever this value changes, or a bound view would keep the old joined text.
                    RaisePropertyChanged("AttendantDisplayName");
                }
            }
        }

        private int _attendant2PersonID;
        public int Attendant2PersonID
        {
            get
            {
                return _attendant2PersonID;
            }
            set
            {
                if (_attendant2PersonID != value)
                {
                    _attendant2PersonID = value;
                    RaisePropertyChanged("Attendant2PersonID");
                }
            }
        }

        private string? _attendant2PersonName = "";
        public string? Attendant2PersonName
        {
            get
            {
                return _attendant2PersonName;
            }
            set
            {
                if (_attendant2PersonName != value)
                {
                    _attendant2PersonName = value;
                    RaisePropertyChanged("Attendant2PersonName");
                    RaisePropertyChanged("AttendantDisplayName");
                }
            }
        }

        private int _attendant3PersonID;
        public int Attendant3PersonID
        {
            get
            {
                return _attendant3PersonID;
            }
            set
            {
                if (_attendant3PersonID != value)
                {
                    _attendant3PersonID = value;
                    RaisePropertyChanged("Attendant3PersonID");
                }
            }
        }

        /// <summary>
        /// Slots 3 and 4 feed AttendantExtraDisplayName instead of AttendantDisplayName.
        /// </summary>
        private string? _attendant3PersonName = "";
        public string? Attendant3PersonName
        {
            get
            {
                return _attendant3PersonName;
            }
            set
            {
                if (_attendant3PersonName != value)
                {
                    _attendant3PersonName = value;
                    RaisePropertyChanged("Attendant3PersonName");
                    RaisePropertyChanged("AttendantExtraDisplayName");
                }
            }
        }

        private int _attendant4PersonID;
        public int Attendant4PersonID
        {
            get
            {
                return _attendant4PersonID;
            }
            set
            {
                if (_attendant4PersonID != value)
                {
                    _attendant4PersonID = value;
                    RaisePropertyChanged("Attendant4PersonID");
                }
            }
        }

        private string? _attendant4PersonName = "";
        public string? Attendant4PersonName
        {
            get
            {
                return _attendant4PersonName;
            }
            set
            {
                if (_attendant4PersonName != value)
                {
                    _attendant4PersonName = value;
                    RaisePropertyChanged("Attendant4PersonName");
                    RaisePropertyChanged("AttendantExtraDisplayName");
                }
            }
        }

        /// <summary>
        /// This joins attendants 1 and 2. With "A" and "" it returns "A", and with "A" and "B" it
        /// returns "A &amp; B". Only an exactly empty second name counts as absent. A null second
        /// name is not "", and because string concatenation treats null as empty, it yields "A
        /// &amp; ".
        /// </summary>
        public string? AttendantDisplayName
        {
            get
            {
                if (Attendant2PersonName == "")
                {
                    return Attendant1PersonName;
                }
                else
                {
                    return Attendant1PersonName + " & " + Attendant2PersonName;
                }
            }
        }

        /// <summary>
        /// The same rule applies to attendants 3 and 4. An Attendant4PersonName equal to "" gives
        /// the third name alone; otherwise the result is "C &amp; D".
        /// </summary>
        public string? AttendantExtraDisplayName
        {
            get
            {
                if (Attendant4PersonName == "")
                {
                    return Attendant3PersonName;
                }
                else
                {
                    return Attendant3PersonName + " & " + Attendant4PersonName;
                }
            }
        }

        private int _soundPersonID;
        public int SoundPersonID
        {
            get
            {
                return _soundPersonID;
            }
            set
            {
                if (_soundPersonID != value)
                {
                    _soundPersonID = value;
                    RaisePropertyChanged("SoundPersonID");
                }
            }
        }

        /// <summary>
        /// Sound, video and platform names are non-nullable strings starting as "". They feed no
        /// combined property, so their setters announce only themselves.
        /// </summary>
        private string _soundPersonName = "";
        public string SoundPersonName
        {
            get
            {
                return _soundPersonName;
            }
            set
            {
                if (_soundPersonName != value)
                {
                    _soundPersonName = value;
                    RaisePropertyChanged("SoundPersonName");
                }
            }
        }

        private int _videoPersonID;
        public int VideoPersonID
        {
            get
            {
                return _videoPersonID;
            }
            set
            {
                if (_videoPersonID != value)
                {
                    _videoPersonID = value;
                    RaisePropertyChanged("VideoPersonID");
                }
            }
        }

        private string _videoPersonName = "";
        public string VideoPersonName
        {
            get
            {
                return _videoPersonName;
            }
            set
            {
                if (_videoPersonName != value)
                {
                    _videoPersonName = value;
                    RaisePropertyChanged("VideoPersonName");
                }
            }
        }

        private int _microphone1PersonID;
        public int Microphone1PersonID
        {
            get
            {
                return _microphone1PersonID;
            }
            set
            {
                if (_microphone1PersonID != value)
                {
                    _microphone1PersonID = value;
                    RaisePropertyChanged("Microphone1PersonID");
                }
            }
        }

        /// <summary>
        /// All four microphone names feed MicrophoneDisplayName, so each setter re-announces it.
        /// </summary>
        private string _microphone1PersonName = "";
        public string Microphone1PersonName
        {
            get
            {
                return _microphone1PersonName;
            }
            set
            {
                if (_microphone1PersonName != value)
                {
                    _microphone1PersonName = value;
                    RaisePropertyChanged("Microphone1PersonName");
                    RaisePropertyChanged("MicrophoneDisplayName");
                }
            }
        }

        private int _microphone2PersonID;
        public int Microphone2PersonID
        {
            get
            {
                return _microphone2PersonID;
            }
            set
            {
                if (_microphone2PersonID != value)
                {
                    _microphone2PersonID = value;
                    RaisePropertyChanged("Microphone2PersonID");
                }
            }
        }

        private string _microphone2PersonName = "";
        public string Microphone2PersonName
        {
            get
            {
                return _microphone2PersonName;
            }
            set
            {
                if (_microphone2PersonName != value)
                {
                    _microphone2PersonName = value;
                    RaisePropertyChanged("Microphone2PersonName");
                    RaisePropertyChanged("MicrophoneDisplayName");
                }
            }
        }

        private int _microphone3PersonID;
        public int Microphone3PersonID
        {
            get
            {
                return _microphone3PersonID;
            }
            set
            {
                if (_microphone3PersonID != value)
                {
                    _microphone3PersonID = value;
                    RaisePropertyChanged("Microphone3PersonID");
                }
            }
        }

        private string _microphone3PersonName = "";
        public string Microphone3PersonName
        {
            get
            {
                return _microphone3PersonName;
            }
            set
            {
                if (_microphone3PersonName != value)
                {
                    _microphone3PersonName = value;
                    RaisePropertyChanged("Microphone3PersonName");
                    RaisePropertyChanged("MicrophoneDisplayName");
                }
            }
        }

        private int _microphone4PersonID;
        public int Microphone4PersonID
        {
            get
            {
                return _microphone4PersonID;
            }
            set
            {
                if (_microphone4PersonID != value)
                {
                    _microphone4PersonID = value;
                    RaisePropertyChanged("Microphone4PersonID");
                }
            }
        }

        private string _microphone4PersonName = "";
        public string Microphone4PersonName
        {
            get
            {
                return _microphone4PersonName;
            }
            set
            {
                if (_microphone4PersonName != value)
                {
                    _microphone4PersonName = value;
                    RaisePropertyChanged("Microphone4PersonName");
                    RaisePropertyChanged("MicrophoneDisplayName");
                }
            }
        }

        /// <summary>
        /// This checks the slots in order and stops at the first empty one. Names A, "", C give
        /// just "A"; A, B, "" give "A &amp; B"; A, B, C, "" give "A/B &amp; C"; all four give "A/B
        /// &amp; C/D". A name placed after an empty slot is never shown.
        /// </summary>
        public string? MicrophoneDisplayName
        {
            get
            {
                if (Microphone2PersonName == "")
                {
                    return Microphone1PersonName;
                }
                else if (Microphone3PersonName == "")
                {
                    return Microphone1PersonName + " & " + Microphone2PersonName;
                }
                else if (Microphone4PersonName == "")
                {
                    return Microphone1PersonName + "/" + Microphone2PersonName + " & " + Microphone3PersonName;
                }
                else {
                    return Microphone1PersonName + "/" + Microphone2PersonName + " & " + Microphone3PersonName + "/" + Microphone4PersonName;
                }
            }
        }

        private int _platformPersonID;
        public int PlatformPersonID
        {
            get
            {
                return _platformPersonID;
            }
            set
            {
                if (_platformPersonID != value)
                {
                    _platformPersonID = value;
                    RaisePropertyChanged("PlatformPersonID");
                }
            }
        }

        private string _platformPersonName = "";
        public string PlatformPersonName
        {
            get
            {
                return _platformPersonName;
            }
            set
            {
                if (_platformPersonName != value)
                {
                    _platformPersonName = value;
                    RaisePropertyChanged("PlatformPersonName");
                }
            }
        }

        /// <summary>
        /// The two custom duty slots follow the attendant pattern and feed CustomDutyDisplayName.
        /// </summary>
        private int _customDuty1PersonID;
        public int CustomDuty1PersonID
        {
            get
            {
                return _customDuty1PersonID;
            }
            set
            {
                if (_customDuty1PersonID != value)
                {
                    _customDuty1PersonID = value;
                    RaisePropertyChanged("CustomDuty1PersonID");
                }
            }
        }

        private string _customDuty1PersonName = "";
        public string CustomDuty1PersonName
        {
            get
            {
                return _customDuty1PersonName;
            }
            set
            {
                if (_customDuty1PersonName != value)
                {
                    _customDuty1PersonName = value;
                    RaisePropertyChanged("CustomDuty1PersonName");
                    RaisePropertyChanged("CustomDutyDisplayName");
                }
            }
        }

        private int _customDuty2PersonID;
        public int CustomDuty2PersonID
        {
            get
            {
                return _customDuty2PersonID;
            }
            set
            {
                if (_customDuty2PersonID != value)
                {
                    _customDuty2PersonID = value;
                    RaisePropertyChanged("CustomDuty2PersonID");
                }
            }
        }

        private string _customDuty2PersonName = "";
        public string CustomDuty2PersonName
        {
            get
            {
                return _customDuty2PersonName;
            }
            set
            {
                if (_customDuty2PersonName != value)
                {
                    _customDuty2PersonName = value;
                    RaisePropertyChanged("CustomDuty2PersonName");
                    RaisePropertyChanged("CustomDutyDisplayName");
                }
            }
        }

        /// <summary>
        /// When CustomDuty2PersonName equals "", only the first name is returned; otherwise both
        /// are joined as "X &amp; Y".
        /// </summary>
        public string CustomDutyDisplayName
        {
            get
            {
                if (CustomDuty2PersonName == "")
                {
                    return CustomDuty1PersonName;
                }
                else
                {
                    return CustomDuty1PersonName + " & " + CustomDuty2PersonName;
                }
            }
        }

        /// <summary>
        /// This is a plain auto-property defaulting to true, with no change notification.
        /// CleaningLawnDisplayDate does not read it and always shows a seven-day span.
        /// </summary>
        public bool FullWeek { get; set; } = true;

        /// <summary>
        /// Cleaning assignments point at groups rather than persons but keep the same ID-plus-name
        /// pattern, with name setters feeding the joined group names.
        /// </summary>
        private int _cleaningType1Group1ID;
        public int CleaningType1Group1ID
        {
            get
            {
                return _cleaningType1Group1ID;
            }
            set
            {
                if (_cleaningType1Group1ID != value)
                {
                    _cleaningType1Group1ID = value;
                    RaisePropertyChanged("CleaningType1Group1ID");
                }
            }
        }

        private string _cleaningType1Group1Name = "";
        public string CleaningType1Group1Name
        {
            get
            {
                return _cleaningType1Group1Name;
            }
            set
            {
                if (_cleaningType1Group1Name != value)
                {
                    _cleaningType1Group1Name = value;
                    RaisePropertyChanged("CleaningType1Group1Name");
                    RaisePropertyChanged("CleaningType1GroupNames");
                }
            }
        }

        private int _cleaningType1Group2ID;
        public int CleaningType1Group2ID
        {
            get
            {
                return _cleaningType1Group2ID;
            }
            set
            {
                if (_cleaningType1Group2ID != value)
                {
                    _cleaningType1Group2ID = value;
                    RaisePropertyChanged("CleaningType1Group2ID");
                }
            }
        }

        private string _cleaningType1Group2Name = "";
        public string CleaningType1Group2Name
        {
            get
            {
                return _cleaningType1Group2Name;
            }
            set
            {
                if (_cleaningType1Group2Name != value)
                {
                    _cleaningType1Group2Name = value;
                    RaisePropertyChanged("CleaningType1Group2Name");
                    RaisePropertyChanged("CleaningType1GroupNames");
                }
            }
        }

        /// <summary>
        /// As with the other joins, an empty second group name returns the first alone; otherwise
        /// both are joined by " &amp; ".
        /// </summary>
        public string CleaningType1GroupNames
        {
            get
            {
                if (CleaningType1Group2Name == "")
                {
                    return CleaningType1Group1Name;
                }
                else
                {
                    return CleaningType1Group1Name + " & " + CleaningType1Group2Name;
                }
            }
        }

        private int _cleaningType2Group1ID;
        public int CleaningType2Group1ID
        {
            get
            {
                return _cleaningType2Group1ID;
            }
            set
            {
                if (_cleaningType2Group1ID != value)
                {
                    _cleaningType2Group1ID = value;
                    RaisePropertyChanged("CleaningType2Group1ID");
                }
            }
        }

        private string _cleaningType2Group1Name = "";
        public string CleaningType2Group1Name
        {
            get
            {
                return _cleaningType2Group1Name;
            }
            set
            {
                if (_cleaningType2Group1Name != value)
                {
                    _cleaningType2Group1Name = value;
                    RaisePropertyChanged("CleaningType2Group1Name");
                    RaisePropertyChanged("CleaningType2GroupNames");
                }
            }
        }

        private int _cleaningType2Group2ID;
        public int CleaningType2Group2ID
        {
            get
            {
                return _cleaningType2Group2ID;
            }
            set
            {
                if (_cleaningType2Group2ID != value)
                {
                    _cleaningType2Group2ID = value;
                    RaisePropertyChanged("CleaningType2Group2ID");
                }
            }
        }

        private string _cleaningType2Group2Name = "";
        public string CleaningType2Group2Name
        {
            get
            {
                return _cleaningType2Group2Name;
            }
            set
            {
                if (_cleaningType2Group2Name != value)
                {
                    _cleaningType2Group2Name = value;
                    RaisePropertyChanged("CleaningType2Group2Name");
                    RaisePropertyChanged("CleaningType2GroupNames");
                }
            }
        }

        /// <summary>
        /// The same rule applies to the second cleaning type.
        /// </summary>
        public string CleaningType2GroupNames
        {
            get
            {
                if (CleaningType2Group2Name == "")
                {
                    return CleaningType2Group1Name;
                }
                else
                {
                    return CleaningType2Group1Name + " & " + CleaningType2Group2Name;
                }
            }
        }

        /// <summary>
        /// Lawn and garden has a single slot and no combined display property, so its setters
        /// announce only themselves.
        /// </summary>
        private int _lawnGardenID;
        public int LawnGardenID
        {
            get
            {
                return _lawnGardenID;
            }
            set
            {
                if (_lawnGardenID != value)
                {
                    _lawnGardenID = value;
                    RaisePropertyChanged("LawnGardenID");
                }
            }
        }

        private string _lawnGardenName = "";
        public string LawnGardenName
        {
            get
            {
                return _lawnGardenName;
            }
            set
            {
                if (_lawnGardenName != value)
                {
                    _lawnGardenName = value;
                    RaisePropertyChanged("LawnGardenName");
                }
            }
        }

    }

    /// <summary>
    /// This is a plain holder of help texts, with one property per step or note of each help
    /// section. Every property starts null, and none raises a change notification.
    /// </summary>
    public class HelpUI
    {
        // general
        public string? Step { get; set; }
        /// <summary>
        /// HelpStepAllDone and HelpAdditionalTextAutoSave sit in the general group rather than in
        /// one section's group below.
        /// </summary>
        public string? HelpStepAllDone {  get; set; }

        public string? HelpAdditionalTextAutoSave { get; set; }

        // congregation help
        public string? CongregationHelpStep1 { get; set; }
        public string? CongregationHelpStep2 { get; set; }
        public string? CongregationHelpAdditionalText1 { get; set; }
        public string? CongregationHelpAdditionalText2 { get; set; }

        // persons help
        public string? PersonsHelpStep1 { get; set; }
        public string? PersonsHelpStep2 { get; set; }
        public string? PersonsHelpStep3 { get; set; }
        public string? PersonsHelpStep4 { get; set; }
        public string? PersonsHelpStep5 { get; set; }
        public string? PersonsHelpAdditionalText2 { get; set; }
        public string? PersonsHelpAdditionalText3 { get; set; }

        // schedule help
        public string? ScheduleHelpStep1 { get; set; }
        public string? ScheduleHelpStep2 { get; set; }
        public string? ScheduleHelpStep3 { get; set; }
        public string? ScheduleHelpStep4 { get; set; }
        /// <summary>
        /// Step 5 of the schedule help is split into two texts, 5a and 5b, while every other step
        /// has one.
        /// </summary>
        public string? ScheduleHelpStep5a { get; set; }
        public string? ScheduleHelpStep5b { get; set; }
        public string? ScheduleHelpStep6 { get; set; }
        public string? ScheduleHelpStep7 { get; set; }
        public string? ScheduleHelpAdditionalText2 { get; set; }
        public string? ScheduleHelpAdditionalText3 { get; set; }

        // reports help
        public string? ReportsHelpStep1 { get; set; }
        public string? ReportsHelpStep2 { get; set; }
        public string? ReportsHelpStep3 { get; set; }
        public string? ReportsHelpStep4 { get; set; }
        public string? ReportsHelpStep5 { get; set; }
        /// <summary>
        /// Additional text 2 of the reports help is likewise split into 2a and 2b.
        /// </summary>
        public string? ReportsHelpAdditionalText2a { get; set; }
        public string? ReportsHelpAdditionalText2b { get; set; }

        // settings help
        public string? SettingsHelpStep1 { get; set; }
        public string? SettingsHelpStep2 { get; set; }
        public string? SettingsHelpStep3 { get; set; }
        public string? SettingsHelpAdditionalText1 { get; set; }
        public string? SettingsHelpAdditionalText2 { get; set; }
    }

    /// <summary>
    /// Language extends ObservableObject, but only Name, along with LegacyName, which writes the
    /// same field, raises a change notification. The other properties are plain.
    /// </summary>
    public class Language : ObservableObject
    {
        // additional fields

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public Int64 Timestamp { get; set; } = 0;

        /// <summary>
        /// DefaultValueHandling.Include makes Newtonsoft write this member even when it holds its
        /// default, here null, whatever the serializer-wide setting. Timestamp above is written
        /// even at 0 for the same reason.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [JsonConverter(typeof(NullableDateOnlyJsonConverter))]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Deleted is written even when false, for the same reason.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Deleted { get; set; } = false;

        /// <summary>
        /// This marks the entry deleted in place rather than removing it. DeleteLog must take Name
        /// before Name is blanked, or the log would record an empty string. ExpiryDate becomes
        /// today's local date plus DATA_EXPIRY_DAYS_DELETED_DATA days, and the caller supplies the
        /// timestamp.
        /// </summary>
        public void Delete(Int64 timestamp)
        {
            Deleted = true;
            DeleteLog = Name;
            Timestamp = timestamp;
            // This goes through the Name setter, so a non-empty name raises a Name change
            // notification.
            Name = "";
            ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
        }

        //parameters
        private string _name = "";

        /// <summary>
        /// Null is turned into "". The check compares against the raw value first, so when _name is
        /// already "", assigning null still stores "" and raises a notification.
        /// </summary>
        [JsonProperty("Name")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value ?? "";
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// This property is private, write-only and mapped to the JSON key "c". Newtonsoft can fill
        /// it on reading but, with no getter, never writes it. It fills only a blank name: if
        /// "Name" is read first with a value, "c" is ignored, and if "c" comes first, a later
        /// non-blank "Name" overwrites it, so a non-blank "Name" wins either way.
        /// </summary>
        [JsonProperty("c")]
        private string LegacyName
        {
            set
            {
                // IsNullOrWhiteSpace also treats a name made only of spaces as blank, so such a
                // name is replaced by the "c" value.
                if (string.IsNullOrWhiteSpace(_name))
                {
                    _name = value ?? "";
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Code through WOLAddress are read from JSON under these keys but never written, because
        /// the ShouldSerialize methods below return false.
        /// </summary>
        [JsonProperty("Code")]
        public string Code { get; set; } = "";

        [JsonProperty("EnglishName")]
        public string EnglishName { get; set; } = "";

        [JsonProperty("CultureInfoCode")]
        public string CultureInfoCode { get; set; } = "";

        [JsonProperty("GoogleCode")]
        public string GoogleCode { get; set; } = "";

        [JsonProperty("MobileCode")]
        public string MobileCode { get; set; } = "";

        [JsonProperty("UseSpaces")]
        public bool UseSpaces { get; set; } = false;

        [JsonProperty("WOLAddress")]
        public string WOLAddress { get; set; } = "";

        // ignored parameters

        // id number
        public int ID { get; set; } = 0;
        /// <summary>
        /// Newtonsoft calls a public method named ShouldSerialize plus the property name before
        /// writing that property. Each of these returns false, so these seven properties stay out
        /// of serialized output while still being read in.
        /// </summary>
        public bool ShouldSerializeCode() { return false; }
        public bool ShouldSerializeEnglishName() { return false; }
        public bool ShouldSerializeCultureInfoCode() { return false; }
        public bool ShouldSerializeGoogleCode() { return false; }
        public bool ShouldSerializeMobileCode() { return false; }
        public bool ShouldSerializeUseSpaces() { return false; }
        public bool ShouldSerializeWOLAddress() { return false; }

        /// <summary>
        /// This holds the name saved by Delete, under the JSON key "log".
        /// </summary>
        [JsonProperty(PropertyName = "log")]
        public string DeleteLog { get; set; } = "";

        /// <summary>
        /// DisplayName is computed only, and JsonIgnore keeps it out of JSON in both directions.
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // Equal names are shown once, so "X" and "X" give "X".
                if (EnglishName == Name)
                {
                    return EnglishName;
                }
                else
                {
                    // Otherwise both are joined and trimmed. EnglishName "German" with Name
                    // "Deutsch" gives "German Deutsch". A blank Name, as after Delete, gives just
                    // "German", and a blank EnglishName gives the Name alone.
                    return (EnglishName + " " + Name).Trim();
                }
            }
        }
    }

    // public talk history
    public class PublicTalkHistory
    {

    }

    // document template model
    public class Template : ObservableObject
    {
        /// <summary>
        /// This is a plain auto-property with no change notification, unlike Type, LanguageCode,
        /// Name, Size and Multiple.
        /// </summary>
        public string FilePath { get; set; } = "";

        /// <summary>
        /// Type, LanguageCode, Name and Size all default to "" and raise a notification only when
        /// the new value differs.
        /// </summary>
        private string _type = "";
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        private string _languageCode = "";
        public string LanguageCode
        {
            get
            {
                return _languageCode;
            }
            set
            {
                if (_languageCode != value)
                {
                    _languageCode = value;
                    RaisePropertyChanged("LanguageCode");
                }
            }
        }

        private string _name = "";
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// There is no initializer, so Thumbnail is null until assigned. System.Drawing.Image is
        /// disposable, and this class never disposes it, leaving that to whoever owns the instance.
        /// </summary>
        public System.Drawing.Image Thumbnail { get; set; }

        private string _size = "";
        public string Size
        {
            get
            {
                return _size;
            }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    RaisePropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Multiple starts at 1, and the setter accepts any int, including zero or a negative
        /// value, without a range check.
        /// </summary>
        private int _multiple = 1;
        public int Multiple
        {
            get
            {
                return _multiple;
            }
            set
            {
                if (_multiple != value)
                {
                    _multiple = value;
                    RaisePropertyChanged("Multiple");
                }
            }
        }

        /// <summary>
        /// This is a plain flag defaulting to false, with no change notification.
        /// </summary>
        public bool Custom { get; set; } = false;
    }
}
