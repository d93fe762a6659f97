/*
 * Models a named group of person IDs with optional language-group meeting settings, stored as JSON
 * under short keys. The member list and the captain go through private object-typed JSON
 * properties whose setters normalize integers or digit-bearing strings into int IDs and set
 * WasLegacyConverted when text was read. Turning IsLanguageGroup off resets the language meeting
 * fields, and Delete turns the record into a tombstone that keeps the old name in DeleteLog until
 * an expiry date. AddPerson and RemovePerson edit the member list and raise a change notice for
 * it.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace NWS_Desktop.Models
{

  /// <summary>
  /// Change notices fire only from setters that call RaisePropertyChanged; ID, Timestamp, Deleted,
  /// DeleteLog and the memory-only properties assign their fields silently.
  /// </summary>
  public class OtherGroup : ObservableObject, ISyncableEntity
  {

    #region Default
    public OtherGroup() { }
    #endregion

    #region Base Properties   
    /// <summary>
    /// ID has no [JsonProperty], so Json.NET writes it under its own name "ID".
    /// </summary>
    public int ID { get => id; set => id = value; }
    /// <summary>
    /// DefaultValueHandling.Include forces Timestamp, Deleted and ExpiryDate into the JSON even
    /// when they hold 0, false or null, so a serializer set to skip defaults still writes them.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public long Timestamp { get => timestamp; set => timestamp = value; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool Deleted { get => deleted; set => deleted = value; }

    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include), JsonConverter(typeof(NullableDateTimeConverter))]
    public DateTime? ExpiryDate { get => expiryDate; set { if (expiryDate != value) { expiryDate = value; RaisePropertyChanged("ExpiryDate"); } } }

    [JsonProperty(PropertyName = "log")]
    public string DeleteLog { get => deleteLog; set => deleteLog = value; }
    #endregion

    #region Methods

    /// <summary>
    /// Name is copied into DeleteLog before it is cleared; swapping those two steps would log an
    /// empty string. Setting IsLanguageGroup to false runs ClearLanguageData through its setter
    /// only if the group was a language group, and the expiry date counts whole days from today's
    /// local date.
    /// </summary>
    public void Delete(long timestamp)
    {
      Deleted = true;
      DeleteLog = this.Name;
      this.Timestamp = timestamp;
      this.Name = string.Empty;
      // A new collection is assigned rather than clearing the old one, so any holder of the old
      // collection keeps its contents, and the changed reference makes the setter raise its
      // notice.
      this.PersonsInGroup = new ObservableCollection<int>();
      IsLanguageGroup = false;
      ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
    }

    #endregion

    /// <summary>
    /// The short keys "a" to "o" are what stored JSON uses; renaming one stops existing data from
    /// being read into that property.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a")]
    public string Name { get => nameField; set { if (nameField != value) { nameField = value; RaisePropertyChanged("Name"); } } }

    /// <summary>
    /// A null assignment becomes an empty collection, so PersonsInGroup is never null after a set,
    /// and the field initializer covers a new object.
    /// </summary>
    [JsonIgnore]
    public ObservableCollection<int> PersonsInGroup { get => personsInGroupField; set { if (personsInGroupField != value) { personsInGroupField = value ?? new ObservableCollection<int>(); RaisePropertyChanged("PersonsInGroup"); } } }

    /// <summary>
    /// Json.NET reads private properties marked [JsonProperty]. Replace makes it build a new value
    /// and call the setter instead of filling the existing collection, so every incoming list
    /// passes through ConvertPersonsInGroup. On write the getter returns the int collection.
    /// </summary>
    [JsonProperty(PropertyName = "b", ObjectCreationHandling = ObjectCreationHandling.Replace)]
    private object jsonPersonsInGroup { get => PersonsInGroup; set => PersonsInGroup = ConvertPersonsInGroup(value); }

    /// <summary>
    /// True after a read when any member entry or the captain value came from text or another
    /// non-integer form; the private setter leaves it to the converters.
    /// </summary>
    [JsonIgnore]
    public bool WasLegacyConverted { get => wasLegacyConverted; private set => wasLegacyConverted = value; }

    /// <summary>
    /// Turns any supported JSON shape into a list of positive person IDs; null or an unknown shape
    /// gives an empty list. Entries that are 0 or negative are dropped, and duplicates are kept.
    /// This method resets WasLegacyConverted; ConvertCaptainID, which runs after it, only sets it.
    /// </summary>
    private ObservableCollection<int> ConvertPersonsInGroup(object value)
    {
      // Resetting first makes the flag describe only the latest read of the member list.
      WasLegacyConverted = false;
      ObservableCollection<int> list = new ObservableCollection<int>();
      if (value == null)
      {
        return list;
      }

      // An already-typed int sequence, such as one assigned in code, is copied without touching
      // the flag.
      if (value is IEnumerable<int>)
      {
        foreach (int number in (IEnumerable<int>)value)
        {
          if (number > 0)
          {
            list.Add(number);
          }
        }

        return list;
      }

      if (value is IEnumerable<string>)
      {
        WasLegacyConverted = true;
        foreach (string item in (IEnumerable<string>)value)
        {
          int number = ExtractPersonID(item);
          if (number > 0)
          {
            list.Add(number);
          }
        }

        return list;
      }

      // A JArray, which Json.NET gives for an array read into an object-typed property, matches
      // here because it enumerates JToken items; those items are JValue objects and so reach the
      // final else.
      if (value is IEnumerable<object>)
      {
        foreach (object item in (IEnumerable<object>)value)
        {
          if (item is int)
          {
            int number = (int)item;
            if (number > 0)
            {
              list.Add(number);
            }
          }
          else if (item is long)
          {
            long number = (long)item;
            if (number > 0)
            {
              list.Add((int)number);
            }
          }
          else if (item is string)
          {
            WasLegacyConverted = true;
            int number = ExtractPersonID((string)item);
            if (number > 0)
            {
              list.Add(number);
            }
          }
          else
          {
            // Only a JValue holding a string sets the flag; a numeric JValue is read through
            // ExtractPersonID from its text, so the JValue 17 gives "17" and then 17.
            if (item is JValue && ((JValue)item).Type == JTokenType.String)
            {
              WasLegacyConverted = true;
            }
            int number = ExtractPersonID(item);
            if (number > 0)
            {
              list.Add(number);
            }
          }
        }

        return list;
      }

      // Any other shape, such as a single number, yields an empty list.
      return list;
    }

    /// <summary>
    /// Keeps only the digit characters of the value's text, so "P-0042" gives "0042" and then 42;
    /// null, blank or digit-free input returns 0, which every caller skips.
    /// </summary>
    private static int ExtractPersonID(object value)
    {
      if (value == null)
      {
        return 0;
      }

      string text = value.ToString();
      if (string.IsNullOrWhiteSpace(text))
      {
        return 0;
      }

      string digits = new string(text.Where(Char.IsDigit).ToArray());
      if (string.IsNullOrWhiteSpace(digits))
      {
        return 0;
      }

      return ParseInt32LastChars(digits);
    }

    /// <summary>
    /// Keeping the last nine digits stops int.Parse from overflowing, since nine digits reach at
    /// most 999,999,999, below int.MaxValue; for example "12345678901" becomes "345678901".
    /// </summary>
    private static int ParseInt32LastChars(string digits)
    {
      if (digits.Length > 9)
      {
        digits = digits.Substring(digits.Length - 9, 9);
      }

      return int.Parse(digits);
    }

    [JsonIgnore]
    public int CaptainID { get => captainIDField; set { if (captainIDField != value) { captainIDField = value; RaisePropertyChanged("CaptainID"); } } }

    /// <summary>
    /// Include writes a captain of 0 even when defaults are skipped; as with the member list, the
    /// value is read as an untyped object and normalized by the setter.
    /// </summary>
    [JsonProperty(PropertyName = "c", DefaultValueHandling = DefaultValueHandling.Include)]
    private object jsonCaptainID { get => CaptainID; set => CaptainID = ConvertCaptainID(value); }

    /// <summary>
    /// Integers, boxed as long by Json.NET or as int when set in code, pass straight through and
    /// leave the flag alone; any other value, such as the string "ID 15", sets the flag and keeps
    /// only its digits, giving 15. ConvertPersonsInGroup clears the flag, so a flag set here
    /// survives only if the member list is not read after it.
    /// </summary>
    private int ConvertCaptainID(object value)
    {
      if (value == null)
      {
        return 0;
      }

      if (value is long)
      {
        return (int)(long)value;
      }

      if (value is int)
      {
        return (int)value;
      }

      WasLegacyConverted = true;
      return ExtractPersonID(value);
    }

    /// <summary>
    /// Because the setter returns early on an unchanged value, only a real change to false clears
    /// the language data; setting true leaves the fields as they are.
    /// </summary>
    [JsonProperty(PropertyName = "d")]
    public bool IsLanguageGroup { get => isLanguageGroup; set { if (isLanguageGroup != value) { isLanguageGroup = value; RaisePropertyChanged("IsLanguageGroup"); if (value == false) { ClearLanguageData(); }; } } }

    [DefaultValue("E")]
    [JsonProperty(PropertyName = "e")]
    public string LanguageCode { get => languageCode; set { if (languageCode != value) { languageCode = value; RaisePropertyChanged("LanguageCode"); } } }

    [JsonProperty(PropertyName = "f")]
    public bool HasMidweekMeeting { get => hasMidweekMeeting; set { if (hasMidweekMeeting != value) { hasMidweekMeeting = value; RaisePropertyChanged("HasMidweekMeeting"); } } }

    [JsonProperty(PropertyName = "g")]
    public bool HasWeekendMeeting { get => hasWeekendMeeting; set { if (hasWeekendMeeting != value) { hasWeekendMeeting = value; RaisePropertyChanged("HasWeekendMeeting"); } } }

    [JsonProperty(PropertyName = "h")]
    public int WeekendMeetingDay { get => weekendMeetingDay; set { if (weekendMeetingDay != value) { weekendMeetingDay = value; RaisePropertyChanged("WeekendMeetingDay"); } } }

    [JsonProperty(PropertyName = "i"), JsonConverter(typeof(DateTimeJsonConverter))]
    public DateTime WeekendMeetingTime { get => weekendMeetingTime; set { if (weekendMeetingTime != value) { weekendMeetingTime = value; RaisePropertyChanged("WeekendMeetingTime"); } } }

    /// <summary>
    /// Wednesday as an int is 3; this default, the field initializer and ClearLanguageData all use
    /// the same value.
    /// </summary>
    [DefaultValue((int)DayOfWeek.Wednesday)]
    [JsonProperty(PropertyName = "j")]
    public int MidweekMeetingDay { get => midweekMeetingDay; set { if (midweekMeetingDay != value) { midweekMeetingDay = value; RaisePropertyChanged("MidweekMeetingDay"); } } }

    [JsonProperty(PropertyName = "k"), JsonConverter(typeof(DateTimeJsonConverter))]
    public DateTime MidweekMeetingTime { get => midweekMeetingTime; set { if (midweekMeetingTime != value) { midweekMeetingTime = value; RaisePropertyChanged("MidweekMeetingTime"); } } }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "l")]
    public string OnlineMeetingID { get => onlineMeetingID; set { if (onlineMeetingID != value) { onlineMeetingID = value; RaisePropertyChanged("OnlineMeetingID"); } } }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "m")]
    public string OnlineMeetingPassword { get => onlineMeetingPassword; set { if (onlineMeetingPassword != value) { onlineMeetingPassword = value; RaisePropertyChanged("OnlineMeetingPassword"); } } }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "n")]
    public string OnlineMeetingLink { get => onlineMeetingLink; set { if (onlineMeetingLink != value) { onlineMeetingLink = value; RaisePropertyChanged("OnlineMeetingLink"); } } }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "o")]
    public string DialInNumber { get => dialInNumber; set { if (dialInNumber != value) { dialInNumber = value; RaisePropertyChanged("DialInNumber"); } } }

    #region Memory-only Properties

    /// <summary>
    /// These values are never written to JSON, start null, and are not reset by ClearLanguageData
    /// or Delete.
    /// </summary>
    [JsonIgnore]
    public ProgramUI LanguageUI { get => languageUI; set => languageUI = value; }

    [JsonIgnore]
    public CultureInfo LanguageCultureInfo { get => languageCultureInfo; set => languageCultureInfo = value; }

    [JsonIgnore]
    public List<Outline> LanguageOutlines { get => languageOutlines; set => languageOutlines = value; }

    [JsonIgnore]
    public List<Song> LanguageSongs { get => languageSongs; set => languageSongs = value; }

    /// <summary>
    /// Resets the language fields to the same values as their field initializers, each through its
    /// setter so change notices fire; the meeting times are left unchanged.
    /// </summary>
    private void ClearLanguageData()
    {
      LanguageCode = "E";
      HasMidweekMeeting = HasWeekendMeeting = false;
      WeekendMeetingDay = 0;
      MidweekMeetingDay = (int)DayOfWeek.Wednesday;
      OnlineMeetingID = OnlineMeetingPassword = OnlineMeetingLink = DialInNumber = string.Empty;
    }
    #endregion

    /// <summary>
    /// The Contains check keeps this method from adding a duplicate, though a list read from JSON
    /// may already hold duplicates. The notice on PersonsInGroup comes on top of the collection's
    /// own CollectionChanged, for bindings that watch the property.
    /// </summary>
    public void AddPerson(int personID)
    {
      if (!PersonsInGroup.Contains(personID))
      {
        PersonsInGroup.Add(personID);
        RaisePropertyChanged("PersonsInGroup");
      }
    }

    /// <summary>
    /// Remove takes out only the first matching entry, so a duplicate read from JSON stays in the
    /// list.
    /// </summary>
    public void RemovePerson(int personID)
    {
      if (PersonsInGroup.Contains(personID))
      {
        PersonsInGroup.Remove(personID);
        RaisePropertyChanged("PersonsInGroup");
      }
    }

    private ObservableCollection<int> personsInGroupField = new ObservableCollection<int>();
    private string nameField = string.Empty;
    private string languageCode = "E";
    private int captainIDField;
    private bool isLanguageGroup;
    private bool wasLegacyConverted;
    private bool hasMidweekMeeting;
    private bool hasWeekendMeeting;
    private int weekendMeetingDay;
    /// <summary>
    /// Convert.ToDateTime parses a time-only string using the current date, so the date part is the
    /// day the object was created and the time of day is 19:00.
    /// </summary>
    private DateTime weekendMeetingTime = Convert.ToDateTime("19:00");
    private int midweekMeetingDay = (int)DayOfWeek.Wednesday;
    private DateTime midweekMeetingTime = Convert.ToDateTime("19:30");
    private string onlineMeetingID = string.Empty;
    private string onlineMeetingPassword = string.Empty;
    private string onlineMeetingLink = string.Empty;
    private string dialInNumber = string.Empty;

    #region Memory-only Properties
    private ProgramUI languageUI;
    private CultureInfo languageCultureInfo;
    private List<Outline> languageOutlines;
    private List<Song> languageSongs;

    [JsonIgnore]
    public bool SendToApp { get => sendToApp; set => sendToApp = value; }
    #endregion

    #region Private Fields
    private int id;
    private long timestamp;
    private bool deleted;
    private DateTime? expiryDate;
    private string deleteLog = string.Empty;
    private bool sendToApp;
    #endregion
  }

}
