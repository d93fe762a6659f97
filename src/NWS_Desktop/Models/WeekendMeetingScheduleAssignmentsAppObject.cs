/*
 * Holds one weekend meeting's assignments for one language group as a bindable record that can be
 * saved as JSON, and fills it from the program's shared data. CreateSchedule takes a date and
 * language group and stamps the week and group. It picks the group's or the congregation's labels,
 * outlines and songs. It then looks up that week's schedule, any congregation event and each
 * assignment type for the date and group, and copies display names and IDs into the properties.
 * Most name and title setters raise change notifications only when the value differs; ID and flag
 * properties are plain and raise none.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using MicroMvvm;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// The setters call ObservableObject's RaisePropertyChanged with the property name as a string.
    /// Each string must match its property name exactly, or bound views will not refresh.
    /// </summary>
    internal class WeekendMeetingScheduleAssignmentsAppObject : ObservableObject
    {
        // Public talk privilege
        [JsonProperty(PropertyName = "nM")]
        public bool NoMeeting { get; set; }

        /// <summary>
        /// Starts empty rather than null, so an unset title is written and shown as an empty
        /// string.
        /// </summary>
        private string _publicTalkTitle = "";
        /// <summary>
        /// Marks "" as this property's default for Newtonsoft.Json, so serializer settings for
        /// default values can omit or fill in an empty title. The short key on the next line is
        /// what is stored: renaming the C# property keeps saved data readable, but changing the key
        /// does not.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "pTT")]
        public string PublicTalkTitle
        {
            get => _publicTalkTitle;
            set
            {
                // Comparing before storing means an unchanged value raises no PropertyChanged
                // event; string != compares contents, not references.
                if (_publicTalkTitle != value)
                {
                    _publicTalkTitle = value;
                    RaisePropertyChanged("PublicTalkTitle");
                }
            }
        }

        /// <summary>
        /// Zero means no outline number is set. CreateSchedule resets it to 0 only when no public
        /// talk is assigned.
        /// </summary>
        private int _publicTalkNumber = 0;
        [JsonProperty(PropertyName = "pTN")]
        public int PublicTalkNumber
        {
            get => _publicTalkNumber;
            set
            {
                if (_publicTalkNumber != value)
                {
                    _publicTalkNumber = value;
                    RaisePropertyChanged("PublicTalkNumber");
                }
            }
        }

        private string _publicTalkSongTitle = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "pTST")]
        public string PublicTalkSongTitle
        {
            get => _publicTalkSongTitle;
            set
            {
                if (_publicTalkSongTitle != value)
                {
                    _publicTalkSongTitle = value;
                    RaisePropertyChanged("PublicTalkSongTitle");
                }
            }
        }

        private string _publicSpeakerName = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "pSN")]
        public string PublicSpeakerName
        {
            get => _publicSpeakerName;
            set
            {
                if (_publicSpeakerName != value)
                {
                    _publicSpeakerName = value;
                    RaisePropertyChanged("PublicSpeakerName");
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no notification, so changing the ID never refreshes bound
        /// views, unlike the name beside it.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "pSID")]
        public string PublicSpeakerPersonID { get; set; } = "";

        private string _publicSpeakerCongregation = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "pSC")]
        public string PublicSpeakerCongregation
        {
            get => _publicSpeakerCongregation;
            set
            {
                if (_publicSpeakerCongregation != value)
                {
                    _publicSpeakerCongregation = value;
                    RaisePropertyChanged("PublicSpeakerCongregation");
                }
            }
        }

        // Service talk theme and closing song
        private string _cOServiceTalkThemeAndSong = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cOT")]
        public string COServiceTalkThemeAndSong
        {
            get => _cOServiceTalkThemeAndSong;
            set
            {
                if (_cOServiceTalkThemeAndSong != value)
                {
                    _cOServiceTalkThemeAndSong = value;
                    RaisePropertyChanged("COServiceTalkThemeAndSong");
                }
            }
        }

        // Away weekend speakers
        private List<string> _weekendAwaySpeakersList = new List<string>();
        /// <summary>
        /// Holds display strings, each a name and a congregation on two lines, not IDs; the
        /// matching IDs are kept in WeekendAwayPublicSpeakersPersonIDList.
        /// </summary>
        [JsonProperty(PropertyName = "wASNL")]
        public List<string> WeekendAwaySpeakersList
        {
            get => _weekendAwaySpeakersList;
            set
            {
                // This is a reference comparison: assigning a new list raises events, but editing
                // the current list in place does not, so CreateSchedule raises them itself.
                if (_weekendAwaySpeakersList != value)
                {
                    _weekendAwaySpeakersList = value;
                    RaisePropertyChanged("WeekendAwaySpeakersList");
                    // Also notifies the joined text, which is computed from this list and has no
                    // setter of its own.
                    RaisePropertyChanged("WeekendAwaySpeakersNames");
                }
            }
        }
        /// <summary>
        /// Computed on every read and left out of JSON. Entries already contain a newline, so two
        /// speakers give four lines of text.
        /// </summary>
        [JsonIgnore]
        public string WeekendAwaySpeakersNames => string.Join(System.Environment.NewLine, this.WeekendAwaySpeakersList);

        // Weekend chairman privilege
        private string _weekendChairmanName = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cN")]
        public string WeekendChairmanName
        {
            get => _weekendChairmanName;
            set
            {
                if (_weekendChairmanName != value)
                {
                    _weekendChairmanName = value;
                    RaisePropertyChanged("WeekendChairmanName");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "cID")]
        public string WeekendChairmanPersonID { get; set; } = "";

        // Watchtower reader privilege
        private string _weekendReaderName = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "rN")]
        public string WeekendReaderName
        {
            get => _weekendReaderName;
            set
            {
                if (_weekendReaderName != value)
                {
                    _weekendReaderName = value;
                    RaisePropertyChanged("WeekendReaderName");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "rID")]
        public string WeekendReaderPersonID { get; set; } = "";

        // Weekend custom privilege 1 (1st)
        private string _weekendCustom1Name = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "c1N")]
        public string WeekendCustom1Name
        {
            get => _weekendCustom1Name;
            set
            {
                if (_weekendCustom1Name != value)
                {
                    _weekendCustom1Name = value;
                    RaisePropertyChanged("WeekendCustom1Name");
                }
            }
        }
        [DefaultValue("")]
        [JsonProperty(PropertyName = "c1ID")]
        public string WeekendCustom1PersonID { get; set; } = "";

        // Weekend custom privilege 2 (2nd)
        private string _weekendCustom2Name = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "c2N")]
        public string WeekendCustom2Name
        {
            get => _weekendCustom2Name;
            set
            {
                if (_weekendCustom2Name != value)
                {
                    _weekendCustom2Name = value;
                    RaisePropertyChanged("WeekendCustom2Name");
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "c2ID")]
        public string WeekendCustom2PersonID { get; set; } = "";

        // Weekend hospitality privilege
        [JsonProperty(PropertyName = "hA")]
        public bool WeekendHospitalityAvailability { get; set; }

        private string _weekendHospitalityName = "";
        [DefaultValue("")]
        [JsonProperty(PropertyName = "hN")]
        public string WeekendHospitalityName
        {
            get => _weekendHospitalityName;
            set
            {
                if (_weekendHospitalityName != value)
                {
                    _weekendHospitalityName = value;
                    RaisePropertyChanged("WeekendHospitalityName");
                }
            }
        }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "hID")]
        public string WeekendHospitalityPersonID { get; set; } = "";

        /// <summary>
        /// Filled by CreateSchedule in yyyy-MM-dd form with invariant culture.
        /// </summary>
        [JsonProperty(PropertyName = "wd")]
        public string WeekDate { get; set; } = "";

        /// <summary>
        /// Written only when CreateSchedule is called with updated set to true; otherwise the
        /// earlier stamp remains.
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public string Timestamp { get; set; } = "";

        [DefaultValue("")]
        [JsonProperty(PropertyName = "lGID")]
        public string LanguageGroupID { get; set; } = "";

        /// <summary>
        /// Runs parallel to WeekendAwaySpeakersList: CreateSchedule adds to both in the same loop,
        /// so the same index in each refers to the same away speaker.
        /// </summary>
        [JsonProperty(PropertyName = "wASIDL")]
        public List<string> WeekendAwayPublicSpeakersPersonIDList { get; set; } = new List<string>();

        /// <summary>
        /// Returns early, changing nothing, when the date is DateTime.MinValue or no language group
        /// is given. The week, timestamp and group ID are written before the no-meeting check, so a
        /// skipped week still carries them while the assignment fields keep their earlier contents.
        /// </summary>
        public void CreateSchedule(NWSDataObject _nwsDataObject, System.DateTime date, OtherGroup? languageGroup, bool updated)
        {
            if (date == System.DateTime.MinValue || languageGroup == null)
            {
                return;
            }

            // Invariant culture keeps digits and separators fixed whatever the user's locale.
            this.WeekDate = date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

            Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date, _nwsDataObject, languageGroup);

            if (updated)
            {
                // Uses local time; the quoted colons stay literal whatever time separator the
                // current culture uses.
                this.Timestamp = System.DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss");
            }

            this.LanguageGroupID = languageGroup.ID.ToString();

            UI_Objects.ProgramUI congregationCulture = _nwsDataObject.CongregationLanguageUI;
            var congregationOutlines = _nwsDataObject.CongregationLanguageOutlines;
            var congregationSongs = _nwsDataObject.CongregationLanguageSongs;

            // A group ID above zero selects that group's own labels, outlines and songs, and ID 0
            // keeps the congregation's. This decides the language of the closing-song label, talk
            // title and song title below.
            if (languageGroup.ID > 0)
            {
                congregationCulture = languageGroup.LanguageUI;
                congregationOutlines = languageGroup.LanguageOutlines;
                congregationSongs = languageGroup.LanguageSongs;
            }

            // skip week if there is no meeting
            WeekendMeetingSchedule? scheduleWeekend = _nwsDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date.Date == date.Date && languageGroup.ID > 0 && x.LanguageGroupID == languageGroup.ID);
            // The lookup above matches only when the group ID is above zero. For group 0
            // scheduleWeekend is null, so NoMeeting keeps its earlier value and hospitality
            // availability later falls back to false.
            if (scheduleWeekend != null)
            {
                this.NoMeeting = scheduleWeekend.NoMeeting;

                // A week with no meeting stops here, so the event, talk and assignment fields are
                // not refreshed.
                if (NoMeeting)
                {
                    return;
                }
            }

            // congregation event this weekend
            CongregationEvent? congregationEvent = Helpers.HelperMethods.GetCongregationEventThisWeekend(_nwsDataObject, date, languageGroup.ID);
            // With no event this weekend the service-talk text is left as it was; any event other
            // than a circuit overseer visit clears it.
            if (congregationEvent != null)
            {
                if (congregationEvent.Type == Enums.EventTypes.CircuitOverseer)
                {
                    COServiceTalkThemeAndSong = congregationEvent.WeekendServiceTalkTheme;
                    // A closing song of 0 means none. Any other number adds a second line: the
                    // theme, a newline, then the selected ClosingSong label, a colon and the
                    // number, for example 123.
                    if (congregationEvent.WeekendClosingSong != 0)
                    {
                        COServiceTalkThemeAndSong = COServiceTalkThemeAndSong + System.Environment.NewLine + congregationCulture.ClosingSong + ": " + congregationEvent.WeekendClosingSong;
                    }
                }
                else
                {
                    COServiceTalkThemeAndSong = "";
                }
            }

            // add assignment informations
            var publicTalkAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.PublicTalk && x.Date.Date == date.Date && x.LanguageGroupID == languageGroup.ID);
            var chairmanAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.Chairman && x.Date.Date == date.Date && x.LanguageGroupID == languageGroup.ID);
            var readerAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.WatchtowerReader && x.Date.Date == date.Date && x.LanguageGroupID == languageGroup.ID);
            var custom1Assignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.CustomWeekend1 && x.Date.Date == date.Date && x.LanguageGroupID == languageGroup.ID);
            var custom2Assignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.CustomWeekend2 && x.Date.Date == date.Date && x.LanguageGroupID == languageGroup.ID);
            var hospitalityAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Type == Enums.AssignmentTypes.Hospitality && x.Date.Date == date.Date && x.LanguageGroupID == languageGroup.ID);


            // Each assignment lookup above takes the first entry matching the type, the calendar
            // day with time ignored, and the language group; any later duplicate is ignored.
            if (publicTalkAssignment != null)
            {
                // Without an outline list the assignment's stored outline name is used as is, and
                // PublicTalkNumber keeps its earlier value. The same happens when the list has no
                // outline with the assigned number.
                if (congregationOutlines == null)
                {
                    this.PublicTalkTitle = publicTalkAssignment.OutlineName;
                }
                else
                {
                    // Matching by number gives the title in the selected language and sets the
                    // number with it.
                    Outline? outline = congregationOutlines.FirstOrDefault(x => x.Number == publicTalkAssignment.OutlineNumber);
                    if (outline != null)
                    {
                        this.PublicTalkTitle = outline.Title;
                        this.PublicTalkNumber = outline.Number;
                    }
                    else
                    {
                        this.PublicTalkTitle = publicTalkAssignment.OutlineName;
                    }
                }

            // The song title is refreshed only when a song is set; without one the earlier song
            // title stays.
            if (publicTalkAssignment.Song.HasValue) { this.PublicTalkSongTitle = _nwsDataObject.GetSongAndTitle(publicTalkAssignment.Song, congregationSongs); }

                // A speaker from this congregation is looked up in the person list, with the
                // speaker ID passed as text and 0 as the numeric ID. A visiting speaker goes
                // through the public-speaker lookup, which also receives the assignment.
                if (publicTalkAssignment.PublicSpeakerCongregationID == _nwsDataObject.Congregation.ID)
                {
                    this.PublicSpeakerName = _nwsDataObject.GetPersonName(0, Enums.NameFormats.DisplayName, publicTalkAssignment.SpeakerID.ToString());
                }
                else
                {
                    this.PublicSpeakerName = _nwsDataObject.GetPublicSpeakerName(publicTalkAssignment.SpeakerID, Enums.NameFormats.DisplayName, publicTalkAssignment);
                }

                // The stored ID is the assignment's UserID, not the SpeakerID used to find the
                // name above.
                this.PublicSpeakerPersonID = publicTalkAssignment.UserID.ToString();

                this.PublicSpeakerCongregation = _nwsDataObject.GetPublicSpeakerCongregationName(publicTalkAssignment.PublicSpeakerCongregationID, publicTalkAssignment);

                // The speaker's hospitality availability comes from the weekend schedule, and is
                // reset to false when no talk is assigned.
                this.WeekendHospitalityAvailability = scheduleWeekend?.AvailableForHospitality ?? false;
            }
            else
            {
                // With no talk assigned every talk field is reset, so an object reused for another
                // week shows nothing left over.
                this.PublicTalkTitle = "";
                this.PublicTalkNumber = 0;
                this.PublicTalkSongTitle = "";
                this.PublicSpeakerName = "";
                this.PublicSpeakerPersonID = "";
                this.PublicSpeakerCongregation = "";
                this.WeekendHospitalityAvailability = false;
            }

            // Chairman and reader are looked up by UserID alone; when either is not assigned, both
            // its name and its ID are cleared.
            if (chairmanAssignment != null)
            {
                this.WeekendChairmanName = _nwsDataObject.GetPersonName(chairmanAssignment.UserID, Enums.NameFormats.DisplayName, "");
                this.WeekendChairmanPersonID = chairmanAssignment.UserID.ToString();
            }
            else
            {
                this.WeekendChairmanName = this.WeekendChairmanPersonID = "";
            }

            if (readerAssignment != null)
            {
                this.WeekendReaderName = _nwsDataObject.GetPersonName(readerAssignment.UserID, Enums.NameFormats.DisplayName, "");
                this.WeekendReaderPersonID = readerAssignment.UserID.ToString();
            }
            else
            {
                this.WeekendReaderName = this.WeekendReaderPersonID = "";
            }

            if (custom1Assignment != null)
            {
                // A UserID of 0 marks a free-text entry: the typed UserName is shown and no person
                // ID is written. If UserName is blank as well, the name and ID keep their earlier
                // values.
                if (custom1Assignment.UserID != 0)
                {
                    this.WeekendCustom1Name = _nwsDataObject.GetPersonName(custom1Assignment.UserID, Enums.NameFormats.DisplayName, "");
                    this.WeekendCustom1PersonID = custom1Assignment.UserID.ToString();
                }
                else if (!string.IsNullOrWhiteSpace(custom1Assignment.UserName))
                {
                    this.WeekendCustom1Name = custom1Assignment.UserName;
                }
            }
            else
            {
                this.WeekendCustom1Name = this.WeekendCustom1PersonID = "";
            }

            // Follows the same rules as the first custom privilege.
            if (custom2Assignment != null)
           {
                if (custom2Assignment.UserID != 0)
                {
                    this.WeekendCustom2Name = _nwsDataObject.GetPersonName(custom2Assignment.UserID, Enums.NameFormats.DisplayName, "");
                    this.WeekendCustom2PersonID = custom2Assignment.UserID.ToString();
                }
                else if (!string.IsNullOrWhiteSpace(custom2Assignment.UserName))
                {
                    this.WeekendCustom2Name = custom2Assignment.UserName;
                }
            }
            else
            {
                this.WeekendCustom2Name = this.WeekendCustom2PersonID = "";
            }

            // The hospitality name comes from GetAssignmentName, which is given the whole
            // assignment instead of an ID and a name format.
            if (hospitalityAssignment!=  null)
            {
                this.WeekendHospitalityPersonID = hospitalityAssignment.UserID.ToString();
                this.WeekendHospitalityName = _nwsDataObject.GetAssignmentName(hospitalityAssignment);
            }
            else
            {
                this.WeekendHospitalityName = this.WeekendHospitalityPersonID = "";
            }

            // The lists are cleared and refilled in place, so the property setter never runs; the
            // two events at the end tell bound views to read them again.
            WeekendAwaySpeakersList.Clear();
            WeekendAwayPublicSpeakersPersonIDList.Clear();
            // Away talks are matched by day and type only, not by language group, and assignments
            // still holding the pending person ID are skipped.
            foreach(Assignment? assignment in _nwsDataObject.AssignmentsList.Where(x => x.Date.Date == date.Date && x.Type == Enums.AssignmentTypes.AwayPublicTalk).Where(x => x.UserID != ProgramConstants.PERSON_ID_PENDING))
            {
                // Each entry is the speaker's display name, a newline, then the outgoing
                // congregation's name in parentheses.
                WeekendAwaySpeakersList.Add(_nwsDataObject.GetPersonName(assignment.UserID, Enums.NameFormats.DisplayName, "") + System.Environment.NewLine + "(" + _nwsDataObject.GetPublicSpeakerCongregationName(assignment.OutgoingTalkCongregationID, assignment) + ")");

                WeekendAwayPublicSpeakersPersonIDList.Add(assignment.UserID.ToString());
            }

            RaisePropertyChanged("WeekendAwaySpeakersList");
            RaisePropertyChanged("WeekendAwaySpeakersNames");
        }
    }
}
