/*
 * Holds one date's duty, cleaning and garden-care assignments as display names plus assignee IDs,
 * serialized to JSON under short keys and observable for data binding. CreateSchedule fills the
 * whole object from an NWSDataObject: it stamps the date and language group, optionally a
 * timestamp, then handles three sections in turn. Each section picks its lookup date from its own
 * congregation setting, takes the first matching DutiesList record per slot and resolves the
 * assignee into a name. Duty slots accept only person records, while cleaning and garden-care
 * slots also resolve field service groups, other groups and neighbour congregations. The name
 * properties raise PropertyChanged only when their value actually changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Every string member starts as "" rather than null, so a fresh object serializes with empty
    /// slots and the setters' != checks compare against "" on first assignment. The base
    /// ObservableObject supplies RaisePropertyChanged, which the name setters call so bound views
    /// refresh when CreateSchedule writes new names.
    /// </summary>
    class WeekendMeetingScheduleDutiesAppObject : ObservableObject
    {
        //JSON properties: Start
        [JsonProperty(PropertyName = "wd")]
        public string WeekDate { get; set; } = "";

        /// <summary>
        /// Only CreateSchedule rewrites this, and only when its updated flag is true, so otherwise
        /// it keeps whatever was loaded or set earlier. Unlike LanguageGroupID it carries no
        /// [DefaultValue] attribute.
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public string Timestamp { get; set; } = "";

        /// <summary>
        /// Holds the group's ID as text, or "-2" when CreateSchedule receives a null group.
        /// Newtonsoft consults the [DefaultValue("")] only when the serializer's
        /// DefaultValueHandling setting asks for default values to be compared.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "lGID")]
        public string LanguageGroupID { get; set; } = "";

        /// <summary>
        /// The setter compares by string value and raises PropertyChanged only on a real change, so
        /// writing the same name again stays silent. The JSON key is not on this property but on
        /// its backing field below.
        /// </summary>
        public string Duty1P1Name
        {
            get { return _duty1P1Name; }
            set
            {
                // String != is a value comparison, so an equal but separately built string does
                // not count as a change and raises no notification.
                if (_duty1P1Name != value)
                {
                    _duty1P1Name = value;
                    RaisePropertyChanged("Duty1P1Name");
                }
            }
        }
        /// <summary>
        /// The [JsonProperty] makes Newtonsoft read and write this private field under "d1P1N". A
        /// value loaded from JSON goes straight into the field, bypassing the setter, so no
        /// PropertyChanged is raised for it.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P1N")]
        private string _duty1P1Name = "";

        /// <summary>
        /// Same pattern as Duty1P1Name. The string passed to RaisePropertyChanged must match the
        /// property name exactly, or bound controls will not refresh.
        /// </summary>
        public string Duty1P2Name
        {
            get { return _duty1P2Name; }
            set
            {
                if (_duty1P2Name != value)
                {
                    _duty1P2Name = value;
                    RaisePropertyChanged("Duty1P2Name");
                }
            }
        }
        /// <summary>
        /// The key's digit pair follows the property name: d1P2N belongs to duty 1, second slot.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P2N")]
        private string _duty1P2Name = "";

        public string Duty2P1Name
        {
            get { return _duty2P1Name; }
            set
            {
                if (_duty2P1Name != value)
                {
                    _duty2P1Name = value;
                    RaisePropertyChanged("Duty2P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P1N")]
        private string _duty2P1Name = "";

        public string Duty2P2Name
        {
            get { return _duty2P2Name; }
            set
            {
                if (_duty2P2Name != value)
                {
                    _duty2P2Name = value;
                    RaisePropertyChanged("Duty2P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P2N")]
        private string _duty2P2Name = "";

        public string Duty3P1Name
        {
            get { return _duty3P1Name; }
            set
            {
                if (_duty3P1Name != value)
                {
                    _duty3P1Name = value;
                    RaisePropertyChanged("Duty3P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P1N")]
        private string _duty3P1Name = "";

        public string Duty3P2Name
        {
            get { return _duty3P2Name; }
            set
            {
                if (_duty3P2Name != value)
                {
                    _duty3P2Name = value;
                    RaisePropertyChanged("Duty3P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P2N")]
        private string _duty3P2Name = "";

        public string Duty4P1Name
        {
            get { return _duty4P1Name; }
            set
            {
                if (_duty4P1Name != value)
                {
                    _duty4P1Name = value;
                    RaisePropertyChanged("Duty4P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P1N")]
        private string _duty4P1Name = "";

        public string Duty4P2Name
        {
            get { return _duty4P2Name; }
            set
            {
                if (_duty4P2Name != value)
                {
                    _duty4P2Name = value;
                    RaisePropertyChanged("Duty4P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P2N")]
        private string _duty4P2Name = "";

        /// <summary>
        /// Duty 4 is the only duty with a third and fourth slot. CreateSchedule fills them from
        /// DutyTypes.Duty4P3 and Duty4P4 with the same person-only lookup as every other duty slot.
        /// </summary>
        public string Duty4P3Name
        {
            get { return _duty4P3Name; }
            set
            {
                if (_duty4P3Name != value)
                {
                    _duty4P3Name = value;
                    RaisePropertyChanged("Duty4P3Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P3N")]
        private string _duty4P3Name = "";

        public string Duty4P4Name
        {
            get { return _duty4P4Name; }
            set
            {
                if (_duty4P4Name != value)
                {
                    _duty4P4Name = value;
                    RaisePropertyChanged("Duty4P4Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P4N")]
        private string _duty4P4Name = "";

        /// <summary>
        /// Duties 5 to 9 return to two slots each, so the object has twenty duty name slots in all.
        /// </summary>
        public string Duty5P1Name
        {
            get { return _duty5P1Name; }
            set
            {
                if (_duty5P1Name != value)
                {
                    _duty5P1Name = value;
                    RaisePropertyChanged("Duty5P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P1N")]
        private string _duty5P1Name = "";

        public string Duty5P2Name
        {
            get { return _duty5P2Name; }
            set
            {
                if (_duty5P2Name != value)
                {
                    _duty5P2Name = value;
                    RaisePropertyChanged("Duty5P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P2N")]
        private string _duty5P2Name = "";

        public string Duty6P1Name
        {
            get { return _duty6P1Name; }
            set
            {
                if (_duty6P1Name != value)
                {
                    _duty6P1Name = value;
                    RaisePropertyChanged("Duty6P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P1N")]
        private string _duty6P1Name = "";

        public string Duty6P2Name
        {
            get { return _duty6P2Name; }
            set
            {
                if (_duty6P2Name != value)
                {
                    _duty6P2Name = value;
                    RaisePropertyChanged("Duty6P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P2N")]
        private string _duty6P2Name = "";

        public string Duty7P1Name
        {
            get { return _duty7P1Name; }
            set
            {
                if (_duty7P1Name != value)
                {
                    _duty7P1Name = value;
                    RaisePropertyChanged("Duty7P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P1N")]
        private string _duty7P1Name = "";

        public string Duty7P2Name
        {
            get { return _duty7P2Name; }
            set
            {
                if (_duty7P2Name != value)
                {
                    _duty7P2Name = value;
                    RaisePropertyChanged("Duty7P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P2N")]
        private string _duty7P2Name = "";

        public string Duty8P1Name
        {
            get { return _duty8P1Name; }
            set
            {
                if (_duty8P1Name != value)
                {
                    _duty8P1Name = value;
                    RaisePropertyChanged("Duty8P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P1N")]
        private string _duty8P1Name = "";

        public string Duty8P2Name
        {
            get { return _duty8P2Name; }
            set
            {
                if (_duty8P2Name != value)
                {
                    _duty8P2Name = value;
                    RaisePropertyChanged("Duty8P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P2N")]
        private string _duty8P2Name = "";

        public string Duty9P1Name
        {
            get { return _duty9P1Name; }
            set
            {
                if (_duty9P1Name != value)
                {
                    _duty9P1Name = value;
                    RaisePropertyChanged("Duty9P1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P1N")]
        private string _duty9P1Name = "";

        public string Duty9P2Name
        {
            get { return _duty9P2Name; }
            set
            {
                if (_duty9P2Name != value)
                {
                    _duty9P2Name = value;
                    RaisePropertyChanged("Duty9P2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P2N")]
        private string _duty9P2Name = "";

        /// <summary>
        /// Cleaning names can come from a person, a field service group, another group or a
        /// neighbour congregation, depending on the matched record's AssignTo.
        /// </summary>
        public string CleaningType1U1Name
        {
            get { return _cleaningType1U1Name; }
            set
            {
                if (_cleaningType1U1Name != value)
                {
                    _cleaningType1U1Name = value;
                    RaisePropertyChanged("CleaningType1U1Name");
                }
            }
        }
        /// <summary>
        /// The cleaning keys use "G" where the property names use "U", so cT1G1N pairs with
        /// CleaningType1U1Name. A rename on either side must keep this pairing, or stored JSON will
        /// load into the wrong slot.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT1G1N")]
        private string _cleaningType1U1Name = "";

        /// <summary>
        /// CreateSchedule sets this to the matched record's UserID, or 0 when no record matches.
        /// Unlike the duty IDs this is an int, so an empty slot serializes as 0 rather than "".
        /// </summary>
        [JsonProperty(PropertyName = "cT1G1ID")]
        public int CleaningType1U1ID { get; set; }

        public string CleaningType1U2Name
        {
            get { return _cleaningType1U2Name; }
            set
            {
                if (_cleaningType1U2Name != value)
                {
                    _cleaningType1U2Name = value;
                    RaisePropertyChanged("CleaningType1U2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT1G2N")]
        private string _cleaningType1U2Name = "";

        /// <summary>
        /// Also holds UserID even when the record is assigned to a neighbour congregation, because
        /// the cleaning code copies UserID without looking at AssignTo.
        /// </summary>
        [JsonProperty(PropertyName = "cT1G2ID")]
        public int CleaningType1U2ID { get; set; }

        public string CleaningType2U1Name
        {
            get { return _cleaningType2U1Name; }
            set
            {
                if (_cleaningType2U1Name != value)
                {
                    _cleaningType2U1Name = value;
                    RaisePropertyChanged("CleaningType2U1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT2G1N")]
        private string _cleaningType2U1Name = "";

        [JsonProperty(PropertyName = "cT2G1ID")]
        public int CleaningType2U1ID { get; set; }

        public string CleaningType2U2Name
        {
            get { return _cleaningType2U2Name; }
            set
            {
                if (_cleaningType2U2Name != value)
                {
                    _cleaningType2U2Name = value;
                    RaisePropertyChanged("CleaningType2U2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT2G2N")]
        private string _cleaningType2U2Name = "";

        [JsonProperty(PropertyName = "cT2G2ID")]
        public int CleaningType2U2ID { get; set; }

        public string CleaningType3U1Name
        {
            get { return _cleaningType3U1Name; }
            set
            {
                if (_cleaningType3U1Name != value)
                {
                    _cleaningType3U1Name = value;
                    RaisePropertyChanged("CleaningType3U1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT3G1N")]
        private string _cleaningType3U1Name = "";

        [JsonProperty(PropertyName = "cT3G1ID")]
        public int CleaningType3U1ID { get; set; }

        public string CleaningType3U2Name
        {
            get { return _cleaningType3U2Name; }
            set
            {
                if (_cleaningType3U2Name != value)
                {
                    _cleaningType3U2Name = value;
                    RaisePropertyChanged("CleaningType3U2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT3G2N")]
        private string _cleaningType3U2Name = "";

        [JsonProperty(PropertyName = "cT3G2ID")]
        public int CleaningType3U2ID { get; set; }

        /// <summary>
        /// Cleaning type 4 is the last cleaning pair; types 1 to 4 each have two slots, giving
        /// eight cleaning name and ID pairs.
        /// </summary>
        public string CleaningType4U1Name
        {
            get { return _cleaningType4U1Name; }
            set
            {
                if (_cleaningType4U1Name != value)
                {
                    _cleaningType4U1Name = value;
                    RaisePropertyChanged("CleaningType4U1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT4G1N")]
        private string _cleaningType4U1Name = "";

        [JsonProperty(PropertyName = "cT4G1ID")]
        public int CleaningType4U1ID { get; set; }

        public string CleaningType4U2Name
        {
            get { return _cleaningType4U2Name; }
            set
            {
                if (_cleaningType4U2Name != value)
                {
                    _cleaningType4U2Name = value;
                    RaisePropertyChanged("CleaningType4U2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cT4G2N")]
        private string _cleaningType4U2Name = "";

        [JsonProperty(PropertyName = "cT4G2ID")]
        public int CleaningType4U2ID { get; set; }

        /// <summary>
        /// Garden-care keys use "U" like their property names, e.g. gCT1U1N, unlike the cleaning
        /// keys' "G".
        /// </summary>
        public string GardenCareType1U1Name
        {
            get { return _gardenCareType1U1Name; }
            set
            {
                if (_gardenCareType1U1Name != value)
                {
                    _gardenCareType1U1Name = value;
                    RaisePropertyChanged("GardenCareType1U1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT1U1N")]
        private string _gardenCareType1U1Name = "";

        /// <summary>
        /// Stays 0 when the slot is empty and also when the record is assigned to a neighbour
        /// congregation, since that branch of CreateSchedule writes only the name.
        /// </summary>
        [JsonProperty(PropertyName = "gCT1U1ID")]
        public int GardenCareType1U1ID { get; set; }

        public string GardenCareType1U2Name
        {
            get { return _gardenCareType1U2Name; }
            set
            {
                if (_gardenCareType1U2Name != value)
                {
                    _gardenCareType1U2Name = value;
                    RaisePropertyChanged("GardenCareType1U2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT1U2N")]
        private string _gardenCareType1U2Name = "";

        [JsonProperty(PropertyName = "gCT1U2ID")]
        public int GardenCareType1U2ID { get; set; }

        public string GardenCareType2U1Name
        {
            get { return _gardenCareType2U1Name; }
            set
            {
                if (_gardenCareType2U1Name != value)
                {
                    _gardenCareType2U1Name = value;
                    RaisePropertyChanged("GardenCareType2U1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT2U1N")]
        private string _gardenCareType2U1Name = "";

        [JsonProperty(PropertyName = "gCT2U1ID")]
        public int GardenCareType2U1ID { get; set; }

        /// <summary>
        /// Garden care has two types with two slots each, four name and ID pairs in all, all reset
        /// together at the start of the garden-care section.
        /// </summary>
        public string GardenCareType2U2Name
        {
            get { return _gardenCareType2U2Name; }
            set
            {
                if (_gardenCareType2U2Name != value)
                {
                    _gardenCareType2U2Name = value;
                    RaisePropertyChanged("GardenCareType2U2Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "gCT2U2N")]
        private string _gardenCareType2U2Name = "";

        [JsonProperty(PropertyName = "gCT2U2ID")]
        public int GardenCareType2U2ID { get; set; }

        /// <summary>
        /// Duty IDs are strings. CreateSchedule writes UserID.ToString(), e.g. 42 becomes "42", or
        /// "" for an empty slot, so an ID and its name are empty together.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d1P1ID")]
        public string Duty1P1ID { get; set; } = "";

        [DefaultValue("")]    
        [JsonProperty(PropertyName = "d1P2ID")]
        public string Duty1P2ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P1ID")]
        public string Duty2P1ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d2P2ID")]
        public string Duty2P2ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P1ID")]
        public string Duty3P1ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d3P2ID")]
        public string Duty3P2ID { get; set; } = "";

        /// <summary>
        /// Duty 4 has four ID slots here, matching its four name slots above.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P1ID")]
        public string Duty4P1ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P2ID")]
        public string Duty4P2ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P3ID")]
        public string Duty4P3ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d4P4ID")]
        public string Duty4P4ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P1ID")]
        public string Duty5P1ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d5P2ID")]
        public string Duty5P2ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P1ID")]
        public string Duty6P1ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d6P2ID")]
        public string Duty6P2ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P1ID")]
        public string Duty7P1ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d7P2ID")]
        public string Duty7P2ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P1ID")]
        public string Duty8P1ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d8P2ID")]
        public string Duty8P2ID { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P1ID")]
        public string Duty9P1ID { get; set; } = "";

        /// <summary>
        /// Like all the duty IDs this is set directly without change notification, so only the
        /// names update bound views.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "d9P2ID")]
        public string Duty9P2ID { get; set; } = "";

        /// <summary>
        /// Rebuilds every slot of this object for the given date. Each section overwrites all of
        /// its own members, so a second call on the same object keeps nothing from the previous
        /// date. _nwsDataObject, its CongregationSchedule and its DutiesList are dereferenced
        /// without null checks, so all three must be set. The three sections choose their lookup
        /// dates independently, so one call can read records dated on up to three different days.
        /// </summary>
        public void CreateSchedule(NWSDataObject _nwsDataObject, DateTime date, OtherGroup languageGroup, bool updated)
        {
            // Formatting with the invariant culture gives year-month-day with Gregorian numbering
            // whatever the machine's culture is.
            WeekDate = date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            // A null group is stored as the string "-2"; otherwise the group's ID is converted to
            // text.
            LanguageGroupID = languageGroup == null ? "-2" : languageGroup.ID.ToString();
            // Uses local time. The colons are quoted so they are emitted literally and not
            // replaced by the culture's time separator. When updated is false, the previous
            // Timestamp is kept.
            if(updated) Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss");

            #region Duties
            // By default duties are looked up on the exact day. Both sides are compared through
            // .Date, so the time of day never affects a match.
            var dutyDate = date;
            // When duties are grouped by week, the lookup day becomes whatever GetNextWeekday
            // returns for six days before date with Monday. For a Sunday, AddDays(-6) lands on the
            // Monday of that same week, and that Monday is what gets passed in.
            if (_nwsDataObject.CongregationSchedule.DutiesAssignBy == (int)ScheduleGroupings.Week)
            {
                dutyDate = HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Monday);
            }

            // Each slot takes the first record in list order with this type and day, a UserID
            // above zero and AssignTo of Person. Group or congregation records, and records with
            // UserID 0 or below, are skipped, so a duty slot can only show a person. Further
            // matches after the first are ignored.
            Duty duty1P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty1P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty1P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty1P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty2P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty2P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty2P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty2P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty3P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty3P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty3P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty3P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty4P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty4P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty4P3 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P3 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty4P4 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty4P4 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty5P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty5P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty5P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty5P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty6P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty6P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty6P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty6P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty7P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty7P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty7P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty7P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty8P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty8P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty8P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty8P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            Duty duty9P1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty9P1 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);
            // Each of these twenty queries scans DutiesList separately; the filter is the same in
            // every line except for the DutyTypes member.
            Duty duty9P2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Type == DutyTypes.Duty9P2 && x.Date.Date == dutyDate.Date && x.UserID > 0 && x.AssignTo == AssignToTypes.Person);

            // A missing record yields "", so the setter fires only if the slot held a name before.
            // Because of the Person filter above, GetPersonName is the only resolver a duty slot
            // can need.
            Duty1P1Name = duty1P1 != null ? _nwsDataObject.GetPersonName(duty1P1.UserID) : "";
            Duty1P2Name = duty1P2 != null ? _nwsDataObject.GetPersonName(duty1P2.UserID) : "";
            Duty2P1Name = duty2P1 != null ? _nwsDataObject.GetPersonName(duty2P1.UserID) : "";
            Duty2P2Name = duty2P2 != null ? _nwsDataObject.GetPersonName(duty2P2.UserID) : "";
            Duty3P1Name = duty3P1 != null ? _nwsDataObject.GetPersonName(duty3P1.UserID) : "";
            Duty3P2Name = duty3P2 != null ? _nwsDataObject.GetPersonName(duty3P2.UserID) : "";
            Duty4P1Name = duty4P1 != null ? _nwsDataObject.GetPersonName(duty4P1.UserID) : "";
            Duty4P2Name = duty4P2 != null ? _nwsDataObject.GetPersonName(duty4P2.UserID) : "";
            Duty4P3Name = duty4P3 != null ? _nwsDataObject.GetPersonName(duty4P3.UserID) : "";
            Duty4P4Name = duty4P4 != null ? _nwsDataObject.GetPersonName(duty4P4.UserID) : "";
            Duty5P1Name = duty5P1 != null ? _nwsDataObject.GetPersonName(duty5P1.UserID) : "";
            Duty5P2Name = duty5P2 != null ? _nwsDataObject.GetPersonName(duty5P2.UserID) : "";
            Duty6P1Name = duty6P1 != null ? _nwsDataObject.GetPersonName(duty6P1.UserID) : "";
            Duty6P2Name = duty6P2 != null ? _nwsDataObject.GetPersonName(duty6P2.UserID) : "";
            Duty7P1Name = duty7P1 != null ? _nwsDataObject.GetPersonName(duty7P1.UserID) : "";
            Duty7P2Name = duty7P2 != null ? _nwsDataObject.GetPersonName(duty7P2.UserID) : "";
            Duty8P1Name = duty8P1 != null ? _nwsDataObject.GetPersonName(duty8P1.UserID) : "";
            Duty8P2Name = duty8P2 != null ? _nwsDataObject.GetPersonName(duty8P2.UserID) : "";
            Duty9P1Name = duty9P1 != null ? _nwsDataObject.GetPersonName(duty9P1.UserID) : "";
            Duty9P2Name = duty9P2 != null ? _nwsDataObject.GetPersonName(duty9P2.UserID) : "";

            // Same null checks as the names, so a slot's ID and name are always empty or filled
            // together.
            Duty1P1ID = duty1P1 != null ? duty1P1.UserID.ToString() : "";
            Duty1P2ID = duty1P2 != null ? duty1P2.UserID.ToString() : "";
            Duty2P1ID = duty2P1 != null ? duty2P1.UserID.ToString() : "";
            Duty2P2ID = duty2P2 != null ? duty2P2.UserID.ToString() : "";
            Duty3P1ID = duty3P1 != null ? duty3P1.UserID.ToString() : "";
            Duty3P2ID = duty3P2 != null ? duty3P2.UserID.ToString() : "";
            Duty4P1ID = duty4P1 != null ? duty4P1.UserID.ToString() : "";
            Duty4P2ID = duty4P2 != null ? duty4P2.UserID.ToString() : "";
            Duty4P3ID = duty4P3 != null ? duty4P3.UserID.ToString() : "";
            Duty4P4ID = duty4P4 != null ? duty4P4.UserID.ToString() : "";
            Duty5P1ID = duty5P1 != null ? duty5P1.UserID.ToString() : "";
            Duty5P2ID = duty5P2 != null ? duty5P2.UserID.ToString() : "";
            Duty6P1ID = duty6P1 != null ? duty6P1.UserID.ToString() : "";
            Duty6P2ID = duty6P2 != null ? duty6P2.UserID.ToString() : "";
            Duty7P1ID = duty7P1 != null ? duty7P1.UserID.ToString() : "";
            Duty7P2ID = duty7P2 != null ? duty7P2.UserID.ToString() : "";
            Duty8P1ID = duty8P1 != null ? duty8P1.UserID.ToString() : "";
            Duty8P2ID = duty8P2 != null ? duty8P2.UserID.ToString() : "";
            Duty9P1ID = duty9P1 != null ? duty9P1.UserID.ToString() : "";
            Duty9P2ID = duty9P2 != null ? duty9P2.UserID.ToString() : "";

            #endregion

            #region Cleaning
            // Cleaning has its own setting. When CleaningAssignBy is 0, the lookup day goes
            // through the same GetNextWeekday call as weekly duties; any other value keeps the
            // exact date. The test compares against the literal 0, not a ScheduleGroupings member.
            var cleaningDate = date;
            if (_nwsDataObject.CongregationSchedule.CleaningAssignBy == 0)
            {
                cleaningDate = HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Monday);
            }
            // Unlike the duty lookups, no UserID or AssignTo filter applies here. The first record
            // of the type on that day is taken even when its UserID is 0, and it then blocks any
            // later record of the same type.
            var cleaningType1U1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType1U1);
            var cleaningType1U2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType1U2);
            var cleaningType2U1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType2U1);
            var cleaningType2U2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType2U2);
            var cleaningType3U1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType3U1);
            var cleaningType3U2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType3U2);
            var cleaningType4U1 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType4U1);
            var cleaningType4U2 = _nwsDataObject.DutiesList.FirstOrDefault(x => x.Date.Date == cleaningDate.Date && x.Type == DutyTypes.CleaningType4U2);

            // The nested conditionals choose the name source by AssignTo: Person uses
            // GetPersonName, FieldServiceGroup uses GetFieldServiceGroupName and OtherGroup uses
            // GetOtherGroupName, each with UserID. Every other AssignTo value falls through to
            // GetPublicSpeakerCongregationName with NeighborCongregationID. When no record
            // matches, the name is "".
            CleaningType1U1Name = cleaningType1U1 != null ? cleaningType1U1.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType1U1.UserID) : cleaningType1U1.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType1U1.UserID) : cleaningType1U1.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType1U1.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType1U1.NeighborCongregationID) : "";
            // The ID is the record's UserID whatever AssignTo is, including the congregation case,
            // and 0 when no record matches.
            CleaningType1U1ID = cleaningType1U1 != null ? cleaningType1U1.UserID : 0;

            CleaningType1U2Name = cleaningType1U2 != null ? cleaningType1U2.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType1U2.UserID) : cleaningType1U2.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType1U2.UserID) : cleaningType1U2.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType1U2.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType1U2.NeighborCongregationID) : "";
            CleaningType1U2ID = cleaningType1U2 != null ? cleaningType1U2.UserID : 0;

            CleaningType2U1Name = cleaningType2U1 != null ? cleaningType2U1.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType2U1.UserID) : cleaningType2U1.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType2U1.UserID) : cleaningType2U1.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType2U1.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType2U1.NeighborCongregationID) : "";
            CleaningType2U1ID = cleaningType2U1 != null ? cleaningType2U1.UserID : 0;

            CleaningType2U2Name = cleaningType2U2 != null ? cleaningType2U2.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType2U2.UserID) : cleaningType2U2.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType2U2.UserID) : cleaningType2U2.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType2U2.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType2U2.NeighborCongregationID) : "";
            CleaningType2U2ID = cleaningType2U2 != null ? cleaningType2U2.UserID : 0;

            CleaningType3U1Name = cleaningType3U1 != null ? cleaningType3U1.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType3U1.UserID) : cleaningType3U1.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType3U1.UserID) : cleaningType3U1.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType3U1.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType3U1.NeighborCongregationID) : "";
            CleaningType3U1ID = cleaningType3U1 != null ? cleaningType3U1.UserID : 0;

            CleaningType3U2Name = cleaningType3U2 != null ? cleaningType3U2.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType3U2.UserID) : cleaningType3U2.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType3U2.UserID) : cleaningType3U2.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType3U2.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType3U2.NeighborCongregationID) : "";
            CleaningType3U2ID = cleaningType3U2 != null ? cleaningType3U2.UserID : 0;

            CleaningType4U1Name = cleaningType4U1 != null ? cleaningType4U1.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType4U1.UserID) : cleaningType4U1.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType4U1.UserID) : cleaningType4U1.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType4U1.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType4U1.NeighborCongregationID) : "";
            CleaningType4U1ID = cleaningType4U1 != null ? cleaningType4U1.UserID : 0;

            // Each cleaning slot depends only on its own record, so a missing record for one type
            // and slot leaves just that slot empty.
            CleaningType4U2Name = cleaningType4U2 != null ? cleaningType4U2.AssignTo == AssignToTypes.Person ? _nwsDataObject.GetPersonName(cleaningType4U2.UserID) : cleaningType4U2.AssignTo == AssignToTypes.FieldServiceGroup ? _nwsDataObject.GetFieldServiceGroupName(cleaningType4U2.UserID) : cleaningType4U2.AssignTo == AssignToTypes.OtherGroup ? _nwsDataObject.GetOtherGroupName(cleaningType4U2.UserID) : _nwsDataObject.GetPublicSpeakerCongregationName(cleaningType4U2.NeighborCongregationID) : "";
            CleaningType4U2ID = cleaningType4U2 != null ? cleaningType4U2.UserID : 0;
            #endregion

            #region Garden Care
            // Garden care starts from the GetNextWeekday result unconditionally; unlike duties and
            // cleaning, it has no exact-date option.
            var gardenCareDate = HelperMethods.GetNextWeekday(date.AddDays(-6), DayOfWeek.Monday);
            // When GardenCareAssignByPeriod is 1, the lookup day becomes the first of date's month
            // instead. Any date later in that month maps to day 1 of the same month, so only
            // records dated the 1st match.
            if (_nwsDataObject.CongregationSchedule.GardenCareAssignByPeriod == 1)
            {
                gardenCareDate = new DateTime(date.Year, date.Month, 1);
            }
            // A record counts only if it names someone, meaning UserID is not 0 or
            // NeighborCongregationID is not "". A record with UserID 0 and an empty congregation
            // ID is skipped, letting a later record of the same type win. A null
            // NeighborCongregationID is not equal to "" and passes. ToList copies all matches
            // before FirstOrDefault takes the first in list order.
            var gardenCareType1U1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U1).ToList().FirstOrDefault();
            var gardenCareType1U2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType1U2).ToList().FirstOrDefault();
            var gardenCareType2U1 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U1).ToList().FirstOrDefault();
            var gardenCareType2U2 = _nwsDataObject.DutiesList.Where(x => x.Date.Date == gardenCareDate.Date && (x.UserID != 0 || x.NeighborCongregationID != "") && x.Type == DutyTypes.GardenCareType2U2).ToList().FirstOrDefault();

            // All eight garden members are cleared first because the switches below can leave a
            // slot untouched. The NeighborCongregation case sets no ID, and an AssignTo value
            // outside the four cases sets nothing. Without this reset, a reused object would keep
            // the previous date's values in those slots.
            GardenCareType1U1Name = GardenCareType1U2Name = GardenCareType2U1Name = GardenCareType2U2Name = "";
            // Chained assignment writes 0 to each of the four IDs in turn.
            GardenCareType1U1ID = GardenCareType1U2ID = GardenCareType2U1ID = GardenCareType2U2ID = 0;

            // Person, FieldServiceGroup and OtherGroup each store a name and the UserID.
            // NeighborCongregation stores only the congregation name and leaves the ID at 0 from
            // the reset. Any other AssignTo leaves both empty, unlike cleaning, where any unlisted
            // value resolves as a congregation name.
            if (gardenCareType1U1 != null)
            {
                switch (gardenCareType1U1.AssignTo)
                {
                    case AssignToTypes.Person:
                        // The same UserID field serves as a person, field service group or other
                        // group ID; AssignTo decides which resolver reads it.
                        GardenCareType1U1Name = _nwsDataObject.GetPersonName(gardenCareType1U1.UserID);
                        GardenCareType1U1ID = gardenCareType1U1.UserID;
                        break;
                    case AssignToTypes.FieldServiceGroup:
                        GardenCareType1U1Name = _nwsDataObject.GetFieldServiceGroupName(gardenCareType1U1.UserID);
                        GardenCareType1U1ID = gardenCareType1U1.UserID;
                        break;
                    case AssignToTypes.OtherGroup:
                        GardenCareType1U1Name = _nwsDataObject.GetOtherGroupName(gardenCareType1U1.UserID);
                        GardenCareType1U1ID = gardenCareType1U1.UserID;
                        break;
                    // The congregation is identified by NeighborCongregationID rather than UserID,
                    // so there is no int ID to store for this case.
                    case AssignToTypes.NeighborCongregation:
                        GardenCareType1U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType1U1.NeighborCongregationID);
                        break;
                }
            }
            if (gardenCareType1U2 != null)
            {
                switch (gardenCareType1U2.AssignTo)
                {
                    case AssignToTypes.Person:
                        GardenCareType1U2Name = _nwsDataObject.GetPersonName(gardenCareType1U2.UserID);
                        GardenCareType1U2ID = gardenCareType1U2.UserID;
                        break;
                    case AssignToTypes.FieldServiceGroup:
                        GardenCareType1U2Name = _nwsDataObject.GetFieldServiceGroupName(gardenCareType1U2.UserID);
                        GardenCareType1U2ID = gardenCareType1U2.UserID;
                        break;
                    case AssignToTypes.OtherGroup:
                        GardenCareType1U2Name = _nwsDataObject.GetOtherGroupName(gardenCareType1U2.UserID);
                        GardenCareType1U2ID = gardenCareType1U2.UserID;
                        break;
                    case AssignToTypes.NeighborCongregation:
                        GardenCareType1U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType1U2.NeighborCongregationID);
                        break;
                }
            }
            // Second garden type, first slot: the record is looked up with the same day and naming
            // filter as type 1, only with DutyTypes.GardenCareType2U1.
            if (gardenCareType2U1 != null)
            {
                switch (gardenCareType2U1.AssignTo)
                {
                    case AssignToTypes.Person:
                        GardenCareType2U1Name = _nwsDataObject.GetPersonName(gardenCareType2U1.UserID);
                        GardenCareType2U1ID = gardenCareType2U1.UserID;
                        break;
                    case AssignToTypes.FieldServiceGroup:
                        GardenCareType2U1Name = _nwsDataObject.GetFieldServiceGroupName(gardenCareType2U1.UserID);
                        GardenCareType2U1ID = gardenCareType2U1.UserID;
                        break;
                    case AssignToTypes.OtherGroup:
                        GardenCareType2U1Name = _nwsDataObject.GetOtherGroupName(gardenCareType2U1.UserID);
                        GardenCareType2U1ID = gardenCareType2U1.UserID;
                        break;
                    case AssignToTypes.NeighborCongregation:
                        GardenCareType2U1Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType2U1.NeighborCongregationID);
                        break;
                }
            }
            // After this last slot, every member of the object has been written by this call,
            // except Timestamp when updated was false.
            if (gardenCareType2U2 != null)
            {
                switch (gardenCareType2U2.AssignTo)
                {
                    case AssignToTypes.Person:
                        GardenCareType2U2Name = _nwsDataObject.GetPersonName(gardenCareType2U2.UserID);
                        GardenCareType2U2ID = gardenCareType2U2.UserID;
                        break;
                    case AssignToTypes.FieldServiceGroup:
                        GardenCareType2U2Name = _nwsDataObject.GetFieldServiceGroupName(gardenCareType2U2.UserID);
                        GardenCareType2U2ID = gardenCareType2U2.UserID;
                        break;
                    case AssignToTypes.OtherGroup:
                        GardenCareType2U2Name = _nwsDataObject.GetOtherGroupName(gardenCareType2U2.UserID);
                        GardenCareType2U2ID = gardenCareType2U2.UserID;
                        break;
                    case AssignToTypes.NeighborCongregation:
                        GardenCareType2U2Name = _nwsDataObject.GetPublicSpeakerCongregationName(gardenCareType2U2.NeighborCongregationID);
                        break;
                }
            }
            #endregion
        }
    }
}
