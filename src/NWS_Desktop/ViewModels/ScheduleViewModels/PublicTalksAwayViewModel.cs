/*
 * Backs a WPF screen for scheduling this congregation's speakers to give public talks at other
 * congregations. SetPublicTalkAwaySchedule builds one row per Saturday and fills up to twelve
 * numbered speaker columns for the current page of away speakers. Grid selection flows from
 * SelectedCell or SelectedDisplayAwayPublicTalks into SelectedPublicSpeaker and SelectedDate,
 * whose setters call RefreshView to look up the matching assignment and re-raise derived
 * properties. AssignTalk and Swap open modal dialogs bound to this same view model, then write to
 * the shared NWSDataObject assignment list and rebuild the schedule. Paging moves a one-based
 * start index through the away speaker list.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.ScheduleViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    /// <summary>
    /// Serves as DataContext for the schedule grid and for the select-talk, swap, warning and
    /// confirmation dialogs it opens, so those dialogs read and write these same properties.
    /// </summary>
    internal class PublicTalksAwayViewModel : ObservableObject
    {
        /// <summary>
        /// Shared data object holding assignments, speakers, congregations, settings and UI text;
        /// assignment lookups and writes in this class go through it.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        private DisplayAwayPublicTalkSchedule? _selectedDisplayAwayPublicTalks;
        private DateTime _selectedDate;
        private DataGridCellInfo _selectedCell;
        private Person? _selectedPublicSpeaker;
        private Assignment? _selectedAssignment;
        private bool _otherCongregationSelected;
        private PublicSpeakerCongregation? _selectedPublicSpeakerCongregation;
        private Outline? _selectedOutline;
        private bool _showAllOutlines;
        /// <summary>
        /// Snapshot of AwayPublicSpeakersListWithPending taken at the last schedule build;
        /// SetSelectedPublicSpeaker maps grid columns against it, so it must match the list the
        /// columns were built from.
        /// </summary>
        private List<Person> _awaySpeakers = new List<Person>();
        private ObservableCollection<DisplayAwayPublicTalkSchedule> _publicTalkAwaySchedule = new ObservableCollection<DisplayAwayPublicTalkSchedule>();
        private SpeakerList _displayAwaySpeakers = new SpeakerList();
        /// <summary>
        /// Sentinel circuit ID that PublicSpeakerCongregations treats as all circuits; it is also
        /// the starting selection.
        /// </summary>
        private string _selectedCircuitID = "0001-0001";
        private string _otherCongregationName = "";
        private int _selectedSwapToDateIndex;
        private Person? _selectedSwapToSpeaker;
        private List<string> _swapDatesDisplay = new List<string>();
        private SharingRequestStates _sharingStatus;
        private string _errorMessage = "";
        private PublicSpeakerRequest? _selectedPublicSpeakerRequest;
        private string _selectedRequestMessage = ""; // Default blank message
        /// <summary>
        /// One-based position in the away speaker list of the speaker shown in the first speaker
        /// column; 1 means the first speaker.
        /// </summary>
        private int _awaySpeakerStartIndex = 1;

        /// <summary>
        /// Edited in the select-talk dialog and compared before and after it to detect changes; it
        /// raises no change notification.
        /// </summary>
        public string Notes { get; set; } = "";
        /// <summary>
        /// Its value is not set in this class; AssignTalkExecute raises a change notification on
        /// this name as a signal when the selected assignment belongs to a sharing request.
        /// </summary>
        public bool ProcessIncomingOpenRequest { get; set; }

        /// <summary>
        /// Stores the data object only; the grid stays empty until SetPublicTalkAwaySchedule runs.
        /// </summary>
        public PublicTalksAwayViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public DisplayAwayPublicTalkSchedule? SelectedDisplayAwayPublicTalks
        {
            get => _selectedDisplayAwayPublicTalks;
            set
            {
                if (_selectedDisplayAwayPublicTalks != value)
                {
                    _selectedDisplayAwayPublicTalks = value;
                    RaisePropertyChanged(nameof(SelectedDisplayAwayPublicTalks));

                    // A null selection leaves SelectedDate unchanged, so the details panel keeps
                    // showing the last chosen weekend.
                    if (value != null)
                    {
                        // Goes through the SelectedDate setter, which calls RefreshView only when
                        // the date actually differs.
                        SelectedDate = value.Date;
                    }
                }
            }
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (_selectedDate != value)
                {
                    _selectedDate = value;
                    RaisePropertyChanged(nameof(SelectedDate));
                    // RefreshView reloads SelectedAssignment for the new date and re-raises every
                    // date-dependent display property.
                    RefreshView();
                }
            }
        }

        public DataGridCellInfo SelectedCell
        {
            get => _selectedCell;
            set
            {
                if (_selectedCell != value)
                {
                    _selectedCell = value;
                    RaisePropertyChanged(nameof(SelectedCell));
                    // Maps the clicked column to a speaker on the current page.
                    SetSelectedPublicSpeaker();
                }
            }
        }

        public Person? SelectedPublicSpeaker
        {
            get => _selectedPublicSpeaker;
            set
            {
                if (_selectedPublicSpeaker != value)
                {
                    _selectedPublicSpeaker = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeaker));
                    // The assignment depends on both speaker and date, so changing either one
                    // reloads it.
                    RefreshView();
                }
            }
        }

        public Assignment? SelectedAssignment
        {
            get => _selectedAssignment;
            set
            {
                if (_selectedAssignment != value)
                {
                    _selectedAssignment = value;
                    RaisePropertyChanged(nameof(SelectedAssignment));

                    // These four properties are computed from SelectedAssignment and hold no state
                    // of their own, so they must be re-raised here for bindings to update.
                    RaisePropertyChanged(nameof(IsLocalTalk));
                    RaisePropertyChanged(nameof(AssignmentHasNotes));
                    RaisePropertyChanged(nameof(CanSendEmailReminder));
                    RaisePropertyChanged(nameof(AssignTalkButtonText));
                }
            }
        }

        /// <summary>
        /// Finds this congregation's away or local talk for the selected speaker on the selected
        /// day, ignoring time of day. Both a date and a speaker are needed; otherwise the selection
        /// is cleared. With several matches, the first in AssignmentsList wins.
        /// </summary>
        private void SetSelectedAssignment()
        {
            if (SelectedDate != DateTime.MinValue && SelectedPublicSpeaker is not null)
            {
                SelectedAssignment = _nwsDataObject.AssignmentsList
                    .FirstOrDefault(x => x.Date.Date == SelectedDate.Date
                        && x.UserID == SelectedPublicSpeaker.PersonID
                        && x.PublicSpeakerCongregationID == _nwsDataObject.Congregation.ID
                        && (x.Type == AssignmentTypes.AwayPublicTalk || x.Type == AssignmentTypes.LocalPublicTalk));
            }
            else
            {
                SelectedAssignment = null;
            }
        }

        /// <summary>
        /// IsLocalTalk is true only for a LocalPublicTalk; AssignmentHasNotes ignores
        /// whitespace-only notes; CanSendEmailReminder needs an away talk later than the current
        /// time, so an assignment dated today at midnight already counts as past.
        /// </summary>
        public bool IsLocalTalk => SelectedAssignment != null && SelectedAssignment.Type == AssignmentTypes.LocalPublicTalk;
        public bool AssignmentHasNotes => SelectedAssignment != null && !string.IsNullOrWhiteSpace(SelectedAssignment.Notes);
        public bool CanSendEmailReminder => SelectedAssignment != null && SelectedAssignment.Type == AssignmentTypes.AwayPublicTalk && SelectedAssignment.Date > DateTime.Now;
        /// <summary>
        /// Caption joined from the destination congregation name returned for the assignment, " #"
        /// and the outline number; empty when no assignment is selected.
        /// </summary>
        public string AssignTalkButtonText
        {
            get
            {
                if (SelectedAssignment is not null)
                {
                    var text = _nwsDataObject.GetPublicSpeakerCongregationName(SelectedAssignment.OutgoingTalkCongregationID, SelectedAssignment);
                    return text + " #" + SelectedAssignment.OutlineNumber;
                }

                return "";
            }
        }

        public CongregationEvent? SpecialEvent
        {
            get
            {
                // DateTime.MinValue is the unset state of SelectedDate before any row is chosen.
                if (SelectedDate != DateTime.MinValue)
                {
                    // Passes the same -2 argument as SetPublicTalkAwaySchedule, so the details
                    // panel and the row's HasEvent flag agree.
                    return HelperMethods.GetCongregationEventThisWeekend(_nwsDataObject, SelectedDate.Date, -2);
                }

                return null;
            }
        }

        public string SpecialEventName
        {
            get
            {
                if (SpecialEvent != null)
                {
                    // EventTypeToIndex converts the event type to a position in the localized
                    // EventTypes list.
                    return _nwsDataObject.ProgramUI.EventTypes[HelperMethods.EventTypeToIndex(SpecialEvent.Type)];
                }

                return "";
            }
        }

        public int SpeakersAwayThisWeekCount
        {
            get
            {
                // Counts away talks on the selected day across the whole assignment list, without
                // the congregation filter the schedule builder applies.
                return _nwsDataObject.AssignmentsList.Count(x => x.Date.Date == SelectedDate.Date && x.Type == AssignmentTypes.AwayPublicTalk);
            }
        }

        public string DisplayDate
        {
            get
            {
                if (SelectedDate != DateTime.MinValue)
                {
                    // A weekend spans Saturday and Sunday; when both fall in one month only the
                    // second day is added, e.g. "March 14 - 15", otherwise both months are named,
                    // e.g. the 31st and the 1st give "January 31 - February 01".
                    if (SelectedDate.Date.Month == SelectedDate.Date.AddDays(1).Month)
                    {
                        return SelectedDate.Date.ToString("MMMM dd", _nwsDataObject.ProgramLanguageCultureInfo) + " - " + SelectedDate.Date.AddDays(1).ToString("dd");
                    }
                    return SelectedDate.Date.ToString("MMMM dd", _nwsDataObject.ProgramLanguageCultureInfo) + " - " + SelectedDate.Date.AddDays(1).ToString("MMMM dd", _nwsDataObject.ProgramLanguageCultureInfo);
                }

                return "";
            }
        }

        public Brush MaximumAwaySpeakersPerWeekColor
        {
            get
            {
                // Red only when the count is strictly above a positive limit; a limit of 0
                // disables the check. With a limit of 2, two away speakers stay black and three
                // turn red, while the row's TooManySpeakersAway flag is already set at two.
                if (_nwsDataObject.Settings.MaximumAwaySpeakersPerWeek > 0 && _nwsDataObject.Settings.MaximumAwaySpeakersPerWeek < SpeakersAwayThisWeekCount)
                {
                    return Brushes.Red;
                }

                return Brushes.Black;
            }
        }

        /// <summary>
        /// The grid binds to this collection; SetPublicTalkAwaySchedule clears and refills the same
        /// instance rather than assigning a new one.
        /// </summary>
        public ObservableCollection<DisplayAwayPublicTalkSchedule> PublicTalkAwaySchedule
        {
            get => _publicTalkAwaySchedule;
            set
            {
                if (_publicTalkAwaySchedule != value)
                {
                    _publicTalkAwaySchedule = value;
                    RaisePropertyChanged(nameof(PublicTalkAwaySchedule));
                }
            }
        }

        /// <summary>
        /// Header names for the speaker columns, rewritten in place on each schedule build.
        /// </summary>
        public SpeakerList DisplayAwaySpeakers
        {
            get => _displayAwaySpeakers;
            set
            {
                if (_displayAwaySpeakers != value)
                {
                    _displayAwaySpeakers = value;
                    RaisePropertyChanged(nameof(DisplayAwaySpeakers));
                }
            }
        }

        public bool OtherCongregationSelected
        {
            get => _otherCongregationSelected;
            set
            {
                if (_otherCongregationSelected != value)
                {
                    _otherCongregationSelected = value;
                    RaisePropertyChanged(nameof(OtherCongregationSelected));

                    // Picking a listed congregation and typing an other name are exclusive;
                    // SetExistingAwayPublicTalkData flips this flag before loading the
                    // congregation or name, since flipping it afterwards would wipe what was just
                    // loaded.
                    if (value)
                    {
                        SelectedPublicSpeakerCongregation = null;
                    }
                    else
                    {
                        OtherCongregationName = "";
                    }
                }
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregations
        {
            get
            {
                // The sentinel keeps congregations whose circuit appears in CircuitsListWithAll;
                // any other ID keeps only congregations in exactly that circuit. Both results are
                // sorted by name and rebuilt on every read.
                if (SelectedCircuitID == "0001-0001") // All Circuits
                {
                    return _nwsDataObject.PublicSpeakerCongregationsList
                        .Where(x => _nwsDataObject.CircuitsListWithAll.Any(y => y.ID == x.CircuitID))
                        .OrderBy(x => x.Name)
                        .ToList();
                }
                else
                {
                    return _nwsDataObject.PublicSpeakerCongregationsList
                        .Where(x => x.CircuitID == SelectedCircuitID)
                        .OrderBy(x => x.Name)
                        .ToList();
                }
            }
        }

        public PublicSpeakerCongregation? SelectedPublicSpeakerCongregation
        {
            get => _selectedPublicSpeakerCongregation;
            set
            {
                if (_selectedPublicSpeakerCongregation != value)
                {
                    _selectedPublicSpeakerCongregation = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
                    // The meeting text is derived from this selection, so it is raised together
                    // with it.
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationMeetingText));
                }
            }
        }

        public string SelectedPublicSpeakerCongregationMeetingText
        {
            get
            {
                // Prefers the congregation chosen in the form, falls back to the one on the
                // selected assignment, and otherwise returns empty.
                if (SelectedPublicSpeakerCongregation is not null)
                {
                    // A weekend in the current calendar year uses the congregation's current
                    // meeting day and time; any other year, past or future, uses the next-year
                    // values. The day name comes from the congregation culture and the time from
                    // Settings.TimeFormat.
                    if (SelectedDate.Year == DateTime.Now.Year)
                    {
                        return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(SelectedPublicSpeakerCongregation.WeekendMeetingDay) + " " +
                            SelectedPublicSpeakerCongregation.WeekendMeetingTime.ToString(_nwsDataObject.Settings.TimeFormat);
                    }
                    return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(SelectedPublicSpeakerCongregation.WeekendMeetingDayNextYear) + " " +
                        SelectedPublicSpeakerCongregation.WeekendMeetingTimeNextYear.ToString(_nwsDataObject.Settings.TimeFormat);
                }
                else if (SelectedAssignment is not null)
                {
                    // Only listed congregations are found; an other-congregation talk stores a
                    // blank ID, so it yields empty text.
                    var congregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == SelectedAssignment.OutgoingTalkCongregationID);
                    if (congregation is not null)
                    {
                        if (SelectedDate.Year == DateTime.Now.Year)
                        {
                            return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(congregation.WeekendMeetingDay) + " " +
                                congregation.WeekendMeetingTime.ToString(_nwsDataObject.Settings.TimeFormat);
                        }
                        return _nwsDataObject.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(congregation.WeekendMeetingDayNextYear) + " " +
                            congregation.WeekendMeetingTimeNextYear.ToString(_nwsDataObject.Settings.TimeFormat);
                    }
                }

                return "";
            }
        }

        public Outline? SelectedOutline
        {
            get => _selectedOutline;
            set
            {
                if (_selectedOutline != value)
                {
                    _selectedOutline = value;
                    RaisePropertyChanged(nameof(SelectedOutline));
                }
            }
        }

        public bool ShowAllOutlines
        {
            get => _showAllOutlines;
            set
            {
                if (_showAllOutlines != value)
                {
                    _showAllOutlines = value;
                    RaisePropertyChanged(nameof(ShowAllOutlines));

                    // The outline list and its empty flag both depend on this switch.
                    RaisePropertyChanged(nameof(PersonPublicTalks));
                    RaisePropertyChanged(nameof(IsNoOutlines));
                }
            }
        }

        /// <summary>
        /// Rebuilds PersonPublicTalks on each read to count it.
        /// </summary>
        public bool IsNoOutlines => PersonPublicTalks.Count <= 0;

        public string SelectedCircuitID
        {
            get => _selectedCircuitID;
            set
            {
                if (_selectedCircuitID != value)
                {
                    _selectedCircuitID = value;
                    RaisePropertyChanged(nameof(SelectedCircuitID));

                    // The congregation list is filtered by circuit, so bindings must re-read it.
                    RaisePropertyChanged(nameof(PublicSpeakerCongregations));
                }
            }
        }

        public string OtherCongregationName
        {
            get => _otherCongregationName;
            set
            {
                if (_otherCongregationName != value)
                {
                    _otherCongregationName = value;
                    RaisePropertyChanged(nameof(OtherCongregationName));
                }
            }
        }

        public List<Outline> PersonPublicTalks
        {
            get
            {
                // Returns ProgramLanguageOutlines directly, with no filter by speaker.
                if (ShowAllOutlines)
                {
                    return _nwsDataObject.ProgramLanguageOutlines;
                }

                // Keeps outlines whose Number appears in the speaker's PublicTalkNumbersCanGive,
                // in outline-list order; with no speaker the list is empty.
                if (SelectedPublicSpeaker is not null)
                {
                    return _nwsDataObject.ProgramLanguageOutlines
                        .Where(X => SelectedPublicSpeaker.PublicTalkNumbersCanGive.Any(Y => Y == X.Number))
                        .ToList();
                }

                return new List<Outline>();
            }
        }

        public List<string> SwapDatesDisplay
        {
            get => _swapDatesDisplay;
            set
            {
                if (_swapDatesDisplay != value)
                {
                    _swapDatesDisplay = value;
                    RaisePropertyChanged(nameof(SwapDatesDisplay));
                }
            }
        }

        /// <summary>
        /// Index into the dates SwapExecute builds; IndexOf gives -1 when SelectedDate is not one
        /// of them.
        /// </summary>
        public int SelectedSwapToDateIndex
        {
            get => _selectedSwapToDateIndex;
            set
            {
                if (_selectedSwapToDateIndex != value)
                {
                    _selectedSwapToDateIndex = value;
                    RaisePropertyChanged(nameof(SelectedSwapToDateIndex));
                }
            }
        }

        public Person? SelectedSwapToSpeaker
        {
            get => _selectedSwapToSpeaker;
            set
            {
                if (_selectedSwapToSpeaker != value)
                {
                    _selectedSwapToSpeaker = value;
                    RaisePropertyChanged(nameof(SelectedSwapToSpeaker));
                }
            }
        }

        public SharingRequestStates SharingStatus
        {
            get => _sharingStatus;
            set
            {
                if (_sharingStatus != value)
                {
                    _sharingStatus = value;
                    RaisePropertyChanged(nameof(SharingStatus));
                }
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged(nameof(ErrorMessage));
                }
            }
        }

        public PublicSpeakerRequest? SelectedPublicSpeakerRequest
        {
            get => _selectedPublicSpeakerRequest;
            set
            {
                if (_selectedPublicSpeakerRequest != value)
                {
                    _selectedPublicSpeakerRequest = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerRequest));
                }
            }
        }

        public string SelectedRequestHeading { get; set; }        
        public string SelectedRequestSummary { get; set; }

        public string SelectedRequestMessage
        {
            get => _selectedRequestMessage;
            set
            {
                if (_selectedRequestMessage != value)
                {
                    _selectedRequestMessage = value;
                    RaisePropertyChanged(nameof(SelectedRequestMessage));
                }
            }
        }

        public int AwaySpeakerStartIndex
        {
            get => _awaySpeakerStartIndex;
            set
            {
                if (_awaySpeakerStartIndex != value)
                {
                    _awaySpeakerStartIndex = value;
                    RaisePropertyChanged(nameof(AwaySpeakerStartIndex));
                    // The end index is computed from the start, so both are raised.
                    RaisePropertyChanged(nameof(AwaySpeakerEndIndex));
                }
            }
        }

        public int AwaySpeakerEndIndex
        {
            // Inclusive last position on the page, not capped by the list length: start 9 with 8
            // per page gives 16 even if only 12 speakers exist.
            get => AwaySpeakerStartIndex + (_nwsDataObject.Settings.AwaySpeakersPerPage - 1);
        }

        /// <summary>
        /// Rebuilds the grid: clears rows, groups this congregation's public and away talk
        /// assignments by day, takes the current page of away speakers, then adds one row per
        /// Saturday from about three months back to FutureMonthsToShowOnSchedule months ahead,
        /// filling each speaker column from GetPublicSpeakerAvailability. Column headers are
        /// written last. It does not reset SelectedPublicSpeaker; the paging commands do that after
        /// calling it.
        /// </summary>
        public void SetPublicTalkAwaySchedule()
        {
            Stopwatch sw = new Stopwatch();
            sw.Restart();
            PublicTalkAwaySchedule.Clear();
            string congregationId = _nwsDataObject.Congregation.ID;
            Settings settings = _nwsDataObject.Settings;
            // Grouping once by day lets each week look up its list in the dictionary instead of
            // rescanning all assignments. Only AwayPublicTalk entries are counted later;
            // PublicTalk entries are grouped but not counted.
            var assignmentsByDate = _nwsDataObject.AssignmentsList
                .Where(x => x.PublicSpeakerCongregationID == congregationId &&
                            (x.Type == AssignmentTypes.PublicTalk || x.Type == AssignmentTypes.AwayPublicTalk))
                .GroupBy(x => x.Date.Date)
                .ToDictionary(g => g.Key, g => g.ToList());

            // Pre Pull Away Speakers List only one time for optimization
            _awaySpeakers = _nwsDataObject.AwayPublicSpeakersListWithPending;
            // Paging takes from this list copy of the snapshot.
            List<Person> speakers = _awaySpeakers.ToList();

            int speakersPerPage = settings.AwaySpeakersPerPage;
            // Converts the one-based start to a zero-based skip, with Math.Max guarding a start
            // below 1. Start 9 with 8 per page takes positions 8 through 15, fewer if the list
            // ends sooner.
            int startIndex = Math.Max(AwaySpeakerStartIndex - 1, 0);

            List<Person> speakersSubset = speakers.Skip(startIndex).Take(speakersPerPage).ToList();

            // An empty page, such as a start past the end of the list, leaves no rows and blank
            // headers.
            if (speakersSubset.Count == 0)
            {
                ClearDisplayAwaySpeakers();
                return;
            }

            // The row range is relative to today, not to SelectedDate.
            DateTime uiDate = DateTime.Now.Date;
            DateTime endDate = uiDate.AddMonths(settings.FutureMonthsToShowOnSchedule);

            // GetNextWeekday picks a Saturday from the date three months back; each step adds
            // seven days, so every row is a Saturday and the last is the final Saturday on or
            // before endDate.
            for (DateTime date = HelperMethods.GetNextWeekday(uiDate.AddMonths(-3), DayOfWeek.Saturday);
                date <= endDate;
                date = date.AddDays(7))
            {
                var weekendDate = date.Date;

                int awayTalksThisWeek = 0;
                if (assignmentsByDate.TryGetValue(weekendDate, out var assignmentsForDay))
                {
                    awayTalksThisWeek = assignmentsForDay.Count(x => x.Type == AssignmentTypes.AwayPublicTalk);
                }

                CongregationEvent? specialEvent = HelperMethods.GetCongregationEventThisWeekend(_nwsDataObject, date, -2);

                // Month is the year and two-digit month as six invariant digits.
                // TooManySpeakersAway is set at or above a positive limit.
                var schedule = new DisplayAwayPublicTalkSchedule
                {
                    Date = date,
                    Month = date.ToString("yyyyMM", CultureInfo.InvariantCulture),
                    HasEvent = specialEvent is not null,
                    TooManySpeakersAway = settings.MaximumAwaySpeakersPerWeek > 0 && awayTalksThisWeek >= settings.MaximumAwaySpeakersPerWeek
                };

                // Column order follows page order: speakersSubset[0] fills Speaker1,
                // speakersSubset[1] fills Speaker2, and so on.
                for (int i = 0; i < speakersSubset.Count; i++)
                {
                    var speaker = speakersSubset[i];
                    // Only the returned assignment is inspected here; availability and request
                    // status go straight into the cell.
                    var (availability, assignmentText, assignment, requestStatus) = HelperMethods.GetPublicSpeakerAvailability(_nwsDataObject, date, speaker, true);

                    string congregationName = string.Empty;

                    // Cells without an assignment keep empty text; with one, the text is the
                    // destination congregation name, two spaces, "#" and the outline number.
                    if (assignment is not null)
                    {
                        var name = _nwsDataObject.GetPublicSpeakerCongregationName(assignment.OutgoingTalkCongregationID, assignment);
                        congregationName = $"{name}  #{assignment.OutlineNumber}";
                    }

                    SetSpeakerCell(schedule, i, congregationName, availability, requestStatus);
                }

                PublicTalkAwaySchedule.Add(schedule);
            }

            // Blanks every header first so columns beyond a short page show no leftover names.
            ClearDisplayAwaySpeakers();
            for (int i = 0; i < speakersSubset.Count; i++)
            {
                var speaker = speakersSubset[i];
                SetDisplayAwaySpeakerName(DisplayAwaySpeakers, i, speaker.DisplayName);
            }

            sw.Stop();
        }

        /// <summary>
        /// Writes one speaker's values into the numbered properties of a row; index 0 to 11 maps to
        /// Speaker1 to Speaker12, and any other index matches no case and writes nothing, so at
        /// most twelve speakers per page are shown.
        /// </summary>
        private static void SetSpeakerCell(DisplayAwayPublicTalkSchedule schedule,
                                           int index,
                                           string text,
                                           PublicTalkOutlineAvailabilityTypes availability,
                                           PublicSpeakerRequestStatuses status)
        {
            switch (index)
            {
                case 0:
                    schedule.Speaker1AssignmentText = text;
                    schedule.Speaker1Availability = availability;
                    schedule.Speaker1SharingRequestStatus = status;
                    break;
                case 1:
                    schedule.Speaker2AssignmentText = text;
                    schedule.Speaker2Availability = availability;
                    schedule.Speaker2SharingRequestStatus = status;
                    break;
                case 2:
                    schedule.Speaker3AssignmentText = text;
                    schedule.Speaker3Availability = availability;
                    schedule.Speaker3SharingRequestStatus = status;
                    break;
                case 3:
                    schedule.Speaker4AssignmentText = text;
                    schedule.Speaker4Availability = availability;
                    schedule.Speaker4SharingRequestStatus = status;
                    break;
                case 4:
                    schedule.Speaker5AssignmentText = text;
                    schedule.Speaker5Availability = availability;
                    schedule.Speaker5SharingRequestStatus = status;
                    break;
                case 5:
                    schedule.Speaker6AssignmentText = text;
                    schedule.Speaker6Availability = availability;
                    schedule.Speaker6SharingRequestStatus = status;
                    break;
                case 6:
                    schedule.Speaker7AssignmentText = text;
                    schedule.Speaker7Availability = availability;
                    schedule.Speaker7SharingRequestStatus = status;
                    break;
                case 7:
                    schedule.Speaker8AssignmentText = text;
                    schedule.Speaker8Availability = availability;
                    schedule.Speaker8SharingRequestStatus = status;
                    break;
                case 8:
                    schedule.Speaker9AssignmentText = text;
                    schedule.Speaker9Availability = availability;
                    schedule.Speaker9SharingRequestStatus = status;
                    break;
                case 9:
                    schedule.Speaker10AssignmentText = text;
                    schedule.Speaker10Availability = availability;
                    schedule.Speaker10SharingRequestStatus = status;
                    break;
                case 10:
                    schedule.Speaker11AssignmentText = text;
                    schedule.Speaker11Availability = availability;
                    schedule.Speaker11SharingRequestStatus = status;
                    break;
                case 11:
                    schedule.Speaker12AssignmentText = text;
                    schedule.Speaker12Availability = availability;
                    schedule.Speaker12SharingRequestStatus = status;
                    break;
            }
        }

        /// <summary>
        /// Same index-to-property mapping as SetSpeakerCell, applied to the column headers.
        /// </summary>
        private static void SetDisplayAwaySpeakerName(SpeakerList speakers,
                                                     int index,
                                                     string name)
        {
            switch (index)
            {
                case 0: speakers.Speaker1 = name; break;
                case 1: speakers.Speaker2 = name; break;
                case 2: speakers.Speaker3 = name; break;
                case 3: speakers.Speaker4 = name; break;
                case 4: speakers.Speaker5 = name; break;
                case 5: speakers.Speaker6 = name; break;
                case 6: speakers.Speaker7 = name; break;
                case 7: speakers.Speaker8 = name; break;
                case 8: speakers.Speaker9 = name; break;
                case 9: speakers.Speaker10 = name; break;
                case 10: speakers.Speaker11 = name; break;
                case 11: speakers.Speaker12 = name; break;
            }
        }


        /// <summary>
        /// Column 0 is the date column, so display index n maps to the nth speaker on the page,
        /// zero-based position AwaySpeakerStartIndex - 1 + n - 1 in _awaySpeakers. With start 5 and
        /// column 3 that is position 6, the seventh speaker, and the bound check 5 - 1 + 3 = 7 must
        /// not exceed the count. Clicks on column 0 or past the list leave SelectedPublicSpeaker
        /// unchanged.
        /// </summary>
        private void SetSelectedPublicSpeaker()
        {
            if (SelectedCell.Column is not null)
            {
                if (SelectedCell.Column.DisplayIndex > 0) // Public Talk Outline Column
                {
                    if (AwaySpeakerStartIndex - 1 + SelectedCell.Column.DisplayIndex <= _awaySpeakers.Count())
                    {
                        SelectedPublicSpeaker = _awaySpeakers.ElementAtOrDefault(AwaySpeakerStartIndex - 1 + SelectedCell.Column.DisplayIndex - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the form fields from the existing assignment before the select-talk dialog opens,
        /// so the dialog shows current values and AssignTalkExecute can compare afterwards.
        /// </summary>
        private void SetExistingAwayPublicTalkData()
        {
            // Get Assignment for selected Date
            SetSelectedAssignment();

            // Set Selected Public Speaker Request - used for sending messages
            SelectedPublicSpeakerRequest = null;
            // The request is matched only by the assignment's RequestID.
            if (SelectedAssignment is not null)
            {
                // Cancelled requests are skipped, so an assignment tied only to a cancelled
                // request behaves like one with no request.
                SelectedPublicSpeakerRequest = _nwsDataObject.PublicSpeakerRequestsList.FirstOrDefault(x => x.ID == SelectedAssignment.RequestID && x.RequestStatus != PublicSpeakerRequestStatuses.Cancelled);
            }

            // Check if this is an "away" public talk assignment
            if (SelectedAssignment is not null)
            {
                // Set Speaker Congregation the Public Talk Assignment is going to
                if (!string.IsNullOrWhiteSpace(SelectedAssignment.OutgoingTalkCongregationID))
                {
                    // A non-blank congregation ID means a listed congregation; turning the flag
                    // off clears any typed name before the congregation is loaded.
                    OtherCongregationSelected = false;
                    SelectedPublicSpeakerCongregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == SelectedAssignment.OutgoingTalkCongregationID);
                }
                else
                {
                    // A blank ID is how SetOutgoingTalk stores an other congregation; turning the
                    // flag on clears the listed congregation before the typed name is restored.
                    OtherCongregationSelected = true;
                    OtherCongregationName = SelectedAssignment.OtherCongregationName;
                }

                // Set Outline
                SelectedOutline = _nwsDataObject.ProgramLanguageOutlines.FirstOrDefault(x => x.Number == SelectedAssignment.OutlineNumber);
                Notes = SelectedAssignment.Notes;
            }
            else
            {
                // Clears notes only; congregation, other name and outline keep what
                // AssignTalkExecute reset them to after its last run.
                Notes = "";
            }
        }

        /// <summary>
        /// Writes the form into an away talk for the selected speaker and date. An existing away
        /// talk from this congregation has its fields written directly and is not passed to
        /// AddUpdateAssignment; otherwise a fresh assignment is added. AssignTalkExecute reaches
        /// this only with a listed congregation or a non-blank other name. The final clear of
        /// SelectedPublicSpeaker runs RefreshView.
        /// </summary>
        private void SetOutgoingTalk()
        {
            // No outline chosen is stored as outline number 0.
            int outlineNumber = 0;
            if (SelectedOutline is not null)
            {
                outlineNumber = SelectedOutline.Number;
            }

            // Set Existing Assignment
            Assignment newAssignment = new Assignment();
            // Only AwayPublicTalk is matched here, unlike SetSelectedAssignment, which also
            // matches local talks.
            Assignment? existingAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDate.Date && x.UserID == SelectedPublicSpeaker.PersonID && x.PublicSpeakerCongregationID == _nwsDataObject.Congregation.ID && x.Type == AssignmentTypes.AwayPublicTalk);

            // If Assignment already exists -> Update
            if (existingAssignment is not null)
            {
                newAssignment = existingAssignment;
            }

            // Set Assignment data
            if (SelectedPublicSpeakerCongregation is not null)
            {
                // ID 0 marks an assignment not yet numbered; an existing one keeps its ID.
                if (newAssignment.ID == 0)
                {
                    newAssignment.ID = _nwsDataObject.AssignmentNextID();
                }

                newAssignment.Date = SelectedDate.Date;
                newAssignment.Type = AssignmentTypes.AwayPublicTalk;
                newAssignment.UserID = SelectedPublicSpeaker.PersonID;
                // A listed congregation is recorded by its ID.
                newAssignment.OutgoingTalkCongregationID = SelectedPublicSpeakerCongregation.ID;
                newAssignment.PublicSpeakerCongregationID = _nwsDataObject.Congregation.ID;
                newAssignment.OutlineNumber = outlineNumber;
            }
            else if (OtherCongregationName != "")
            {
                if (newAssignment.ID == 0)
                {
                    newAssignment.ID = _nwsDataObject.AssignmentNextID();
                }

                newAssignment.Date = SelectedDate.Date;
                newAssignment.Type = AssignmentTypes.AwayPublicTalk;
                newAssignment.UserID = SelectedPublicSpeaker.PersonID;
                newAssignment.PublicSpeakerCongregationID = _nwsDataObject.Congregation.ID;
                newAssignment.OutlineNumber = outlineNumber;
                // A blank congregation ID together with a stored name marks an other congregation;
                // SetExistingAwayPublicTalkData reads it back that way.
                newAssignment.OutgoingTalkCongregationID = "";
                newAssignment.OtherCongregationName = OtherCongregationName;
            }

            // Notes are copied whichever destination branch ran.
            newAssignment.Notes = Notes;

            // Update Assignment
            if (existingAssignment is null)
            {
                // New Assignment
                _nwsDataObject.AddUpdateAssignment(newAssignment, false);
            }

            // Clear Currently selected Public Speaker - for some reason you have to do this or it closes the Public Talk Outline on select
            SelectedPublicSpeaker = null;
        }

        // -------------------------------------------------------- //
        //					Bindings
        // -------------------------------------------------------- //

        public ICommand DataGridSelectionChanged
        {
            get { return new RelayCommand(DataGridSelectionChangedExecute); }
        }
        private void DataGridSelectionChangedExecute()
        {
        }

        public ICommand PreviousPage
        {
            // Each read returns a new RelayCommand wrapping the execute and can-execute methods.
            get { return new RelayCommand(PreviousPageExecute, CanPreviousPageExecute); }
        }
        private bool CanPreviousPageExecute()
        {
            // The first page starts at 1, so going back needs a start above 1.
            return AwaySpeakerStartIndex > 1;
        }
        private void PreviousPageExecute()
        {
            // Moves by one speaker, not a page, then rebuilds and clears the selection, since the
            // columns now point at different speakers.
            AwaySpeakerStartIndex--;
            SetPublicTalkAwaySchedule();
            SelectedPublicSpeaker = null;
        }

        public ICommand PreviousPageMultiple
        {
            get { return new RelayCommand(PreviousPageMultipleExecute, CanPreviousPageMultipleExecute); }
        }
        private bool CanPreviousPageMultipleExecute()
        {
            return AwaySpeakerStartIndex > 1;
        }
        private void PreviousPageMultipleExecute()
        {
            // Moves back a full page and clamps at 1: start 5 with 8 per page gives -3, which
            // becomes 1.
            AwaySpeakerStartIndex -= _nwsDataObject.Settings.AwaySpeakersPerPage;
            if (AwaySpeakerStartIndex < 1)
            {
                AwaySpeakerStartIndex = 1;
            }
            SetPublicTalkAwaySchedule();
            SelectedPublicSpeaker = null;
        }

        public ICommand NextPage
        {
            get { return new RelayCommand(NextPageExecute, CanNextPageExecute); }
        }
        private bool CanNextPageExecute()
        {
            // Allowed while a later start still leaves a full page: with 20 speakers and 8 per
            // page, starts 1 through 12 pass and 13 does not.
            return AwaySpeakerStartIndex <= _nwsDataObject.AwayPublicSpeakersListWithPending.Count - _nwsDataObject.Settings.AwaySpeakersPerPage;
        }
        private void NextPageExecute()
        {
            AwaySpeakerStartIndex++;
            SetPublicTalkAwaySchedule();
            SelectedPublicSpeaker = null;
        }

        public ICommand NextPageMultiple
        {
            get { return new RelayCommand(NextPageMultipleExecute, CanNextPageMultipleExecute); }
        }
        private bool CanNextPageMultipleExecute()
        {
            return AwaySpeakerStartIndex <= _nwsDataObject.AwayPublicSpeakersListWithPending.Count - _nwsDataObject.Settings.AwaySpeakersPerPage;
        }
        private void NextPageMultipleExecute()
        {
            // Jumps a full page and clamps to count - perPage + 1, the last start that fills a
            // page: with 20 and 8, start 9 becomes 17 and is clamped to 13.
            AwaySpeakerStartIndex += _nwsDataObject.Settings.AwaySpeakersPerPage;
            if (AwaySpeakerStartIndex > _nwsDataObject.AwayPublicSpeakersListWithPending.Count() - _nwsDataObject.Settings.AwaySpeakersPerPage + 1)
            {
                AwaySpeakerStartIndex = _nwsDataObject.AwayPublicSpeakersListWithPending.Count() - _nwsDataObject.Settings.AwaySpeakersPerPage + 1;
            }
            SetPublicTalkAwaySchedule();
            SelectedPublicSpeaker = null;
        }

        public ICommand UpdateAwaySpeakersPerPage
        {
            get { return new RelayCommand(UpdateAwaySpeakersPerPageExecute); }
        }
        /// <summary>
        /// Runs after the per-page setting changes, since the end index and the columns depend on
        /// it.
        /// </summary>
        private void UpdateAwaySpeakersPerPageExecute()
        {
            RaisePropertyChanged(nameof(AwaySpeakerEndIndex));
            SetPublicTalkAwaySchedule();
            SelectedPublicSpeaker = null;
        }

        public ICommand AssignTalk
        {
            get { return new RelayCommand(AssignTalkExecute, CanAssignTalkExecute); }
        }
        private bool CanAssignTalkExecute()
        {
            // Needs edit access, a chosen weekend and speaker, and either no matching assignment
            // or one that is not a plain PublicTalk.
            return _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && SelectedDate != DateTime.MinValue && SelectedPublicSpeaker is not null && (SelectedAssignment is null || (SelectedAssignment is not null && SelectedAssignment.Type != AssignmentTypes.PublicTalk));
        }
        /// <summary>
        /// Opens the select-talk dialog for the selected speaker and weekend, then deletes, creates
        /// or updates the away talk depending on what the dialog left in the form. If the
        /// assignment belongs to a sharing request, the dialog is skipped and a
        /// ProcessIncomingOpenRequest notification is raised instead. Both paths end by rebuilding
        /// the schedule and clearing the congregation, other name and outline fields.
        /// </summary>
        public void AssignTalkExecute()
        {
            var speakerPreviousAssignment = GetExistingAssignmentThisWeekend(SelectedDate.Date, SelectedPublicSpeaker);
            // Any assignment that weekend other than an away talk triggers a warning; the warning
            // is informational and the flow continues after it closes.
            if (speakerPreviousAssignment is not null && speakerPreviousAssignment.Type != AssignmentTypes.AwayPublicTalk)
            {
                CustomWarningInformationView customWarningInformationView = new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonAlreadyHasAssignmentThisWeekend + Environment.NewLine + _nwsDataObject.GetAssignmentName(speakerPreviousAssignment.Type))
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customWarningInformationView.ShowDialog();
            }

            // Get Existing Assignment before showing window so you can tell if something changed or not
            SetExistingAwayPublicTalkData();

            var db = _nwsDataObject.PersonsList.FirstOrDefault(x => x.ID == SelectedPublicSpeaker.ID);

            // Save Previous Speaker Congregation and Outline
            var previousSelectedPublicSpeakerCongregation = SelectedPublicSpeakerCongregation;
            // Together with the congregation above, these snapshots are compared after the dialog;
            // any difference decides whether SetOutgoingTalk runs.
            var previousOtherCongregationName = OtherCongregationName;
            var previousSelectedOutline = SelectedOutline;
            var previousNotes = Notes;
            if (SelectedPublicSpeakerRequest is not null)
            {
                // Send to open request details - without showing Assign Public Talk window
                RaisePropertyChanged(nameof(ProcessIncomingOpenRequest));
            }
            else
            {

                PublicTalksAwaySelectPublicTalkView talkView = new PublicTalksAwaySelectPublicTalkView()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };

                // Show Select Public Talk Window
                var dialogResult = talkView.ShowDialog();

                // A result other than true, such as a cancel, skips the write and only runs the
                // rebuild and reset below.
                if (dialogResult == true)
                {
                    // Remove existing assignment if there was one 
                    if (SelectedPublicSpeakerCongregation == null && String.IsNullOrWhiteSpace(OtherCongregationName))
                    {
                        // Clearing both the congregation and the other name means removing the
                        // talk. The selected assignment may be a local talk, since
                        // SetSelectedAssignment matches both types; the fallback lookup matches
                        // only away talks.
                        if (SelectedAssignment is not null)
                        {
                            _nwsDataObject.DeleteAssignment(SelectedAssignment.ID);
                        }
                        else
                        {
                            var existingAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDate.Date && x.UserID == SelectedPublicSpeaker.PersonID && x.PublicSpeakerCongregationID == _nwsDataObject.Congregation.ID && x.Type == AssignmentTypes.AwayPublicTalk);

                            if (existingAssignment is not null)
                            {
                                _nwsDataObject.DeleteAssignment(existingAssignment.ID);
                            }
                        }
                    }
                    else if (previousSelectedPublicSpeakerCongregation != SelectedPublicSpeakerCongregation || previousOtherCongregationName != OtherCongregationName || previousSelectedOutline != SelectedOutline || previousNotes != Notes)
                    {
                        // Unchanged values skip the write, so confirming without edits leaves the
                        // assignment untouched.
                        SetOutgoingTalk();
                    }
                }
            }

            // Rebuilt so the edited cell shows; the form fields are then reset so the next dialog
            // starts from what SetExistingAwayPublicTalkData loads.
            SetPublicTalkAwaySchedule();
            SelectedPublicSpeakerCongregation = null;
            OtherCongregationName = "";
            SelectedOutline = null;
        }

        public ICommand ClearCongregation
        {
            get { return new RelayCommand(ClearCongregationExecute, CanClearCongregationExecute); }
        }
        private bool CanClearCongregationExecute()
        {
            // Always enabled.
            return true;
        }
        private void ClearCongregationExecute()
        {
            // Clears both ways of naming a destination; if the dialog is then confirmed,
            // AssignTalkExecute treats this as a deletion.
            SelectedPublicSpeakerCongregation = null;
            OtherCongregationName = "";
        }

        public ICommand ClearOutline
        {
            get { return new RelayCommand(ClearOutlineExecute, CanClearOutlineExecute); }
        }
        private bool CanClearOutlineExecute()
        {
            return (SelectedOutline is not null);
        }
        private void ClearOutlineExecute()
        {
            SelectedOutline = null;
        }

        // -------------------------------------------------------- //
        //						Swap Button Bindings    				
        // -------------------------------------------------------- //
        public ICommand Swap
        {
            get { return new RelayCommand(SwapExecute, CanSwapExecute); }
        }
        private bool CanSwapExecute()
        {
            // Needs a selected speaker with an away talk not tied to a sharing request (RequestID
            // 0), a program status other than Expired, and edit access.
            return SelectedPublicSpeaker is not null && SelectedAssignment is not null && SelectedAssignment.RequestID == 0 && SelectedAssignment.Type == AssignmentTypes.AwayPublicTalk && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// Moves the selected away talk to another Saturday and/or speaker through the swap dialog,
        /// after a confirmation. It rejects a target speaker who already has an away or local talk
        /// that day, then replaces the old assignment with a new one under a new ID.
        /// </summary>
        private void SwapExecute()
        {
            // The list is cleared and refilled in place without assigning a new list, so its
            // setter raises no notification.
            SwapDatesDisplay.Clear();
            var swapDates = new List<DateTime>();

            // The swap targets are every schedule Saturday, the last row included. This assumes
            // the schedule has been built.
            for (DateTime s = PublicTalkAwaySchedule.FirstOrDefault().Date; s <= PublicTalkAwaySchedule.LastOrDefault().Date; s = s.AddDays(7))
            {
                // Display strings and DateTime values are added in step, so an index in the
                // dialog's list is the same index in swapDates.
                SwapDatesDisplay.Add(s.ToString(_nwsDataObject.Settings.ShortDateFormat));
                swapDates.Add(s);
            }

            // Preselects the current weekend in the dialog; IndexOf returns -1 when SelectedDate
            // is not in the list.
            SelectedSwapToDateIndex = swapDates.IndexOf(SelectedDate);
            // Preselects the same speaker from the away list, matched by ID.
            SelectedSwapToSpeaker = _nwsDataObject.AwayPublicSpeakersListWithPending.FirstOrDefault(x => x.ID == SelectedPublicSpeaker.ID);

            PublicTalksAwaySwapView talkView = new PublicTalksAwaySwapView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // Show Select Public Talk Window
            var dialogResult = talkView.ShowDialog();

            // Choosing the same date and speaker counts as no change and exits before the
            // confirmation.
            if (dialogResult == true)
            {
                // If nothing chanaged, ignore swap
                if (swapDates[SelectedSwapToDateIndex].Date == SelectedDate.Date && SelectedPublicSpeaker.ID == SelectedSwapToSpeaker.ID)
                {
                    return;
                }

                // Confirm
                var dialogResult2 = new CustomAreYouSure()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                // Only a confirmed swap changes data.
                if (dialogResult2 == true)
                {
                    // If speaker has a public talk already that weekend - Public Talk Schedule swap always does away public talks
                    if (_nwsDataObject.AssignmentsList.Any(x => x.Date.Date == swapDates[SelectedSwapToDateIndex].Date && x.UserID == SelectedSwapToSpeaker.PersonID && (x.Type == AssignmentTypes.AwayPublicTalk || x.Type == AssignmentTypes.LocalPublicTalk)))
                    {
                        // Reached when the target speaker already has an away or local talk on the
                        // target day in any congregation; the swap stops without changes.
                        new CustomMessageInformationSmallView("Error: Already has a Public Talk on that date.")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();

                        return;
                    }

                    // variable to store existing assignment in case swapping to same speaker for the outline
                    var existingAssignment = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDate.Date && x.UserID == SelectedPublicSpeaker.PersonID && x.Type == AssignmentTypes.AwayPublicTalk);
                    // The source lookup also ignores congregation and takes the first away talk
                    // for the speaker that day; with none, nothing is written but the schedule is
                    // still rebuilt.
                    if (existingAssignment is not null)
                    {
                        // Add updated assignment to Assignment List
                        Assignment updatedAssignment = new Assignment()
                        {
                            ID = _nwsDataObject.AssignmentNextID(),
                            Date = swapDates[SelectedSwapToDateIndex],
                            Type = AssignmentTypes.AwayPublicTalk,
                            UserID = SelectedSwapToSpeaker.PersonID,
                            OutgoingTalkCongregationID = existingAssignment.OutgoingTalkCongregationID,
                            PublicSpeakerCongregationID = existingAssignment.PublicSpeakerCongregationID,
                            OtherCongregationName = existingAssignment.OtherCongregationName,
                            Notes = existingAssignment.Notes

                        };

                        // If speaker hasn't changed - Keep Outline Number
                        if (SelectedPublicSpeaker.ID == SelectedSwapToSpeaker.ID)
                        {
                            // The outline carries over only when the speaker stays the same; a
                            // different speaker gets the outline number a new Assignment starts
                            // with.
                            updatedAssignment.OutlineNumber = existingAssignment.OutlineNumber;                            
                        }

                        // Delete then add: the moved talk is a new record with a new ID, and its
                        // RequestID is not copied.
                        _nwsDataObject.DeleteAssignment(existingAssignment.ID);
                        _nwsDataObject.AddUpdateAssignment(updatedAssignment, false);
                    }

                    SetPublicTalkAwaySchedule();
                }
            }
        }

        /// <summary>
        /// Blanks every header name; used before refilling and when a page is empty.
        /// </summary>
        private void ClearDisplayAwaySpeakers()
        {
            DisplayAwaySpeakers.Speaker1 = "";
            DisplayAwaySpeakers.Speaker2 = "";
            DisplayAwaySpeakers.Speaker3 = "";
            DisplayAwaySpeakers.Speaker4 = "";
            DisplayAwaySpeakers.Speaker5 = "";
            DisplayAwaySpeakers.Speaker6 = "";
            DisplayAwaySpeakers.Speaker7 = "";
            DisplayAwaySpeakers.Speaker8 = "";
            DisplayAwaySpeakers.Speaker9 = "";
            DisplayAwaySpeakers.Speaker10 = "";
            DisplayAwaySpeakers.Speaker11 = "";
            DisplayAwaySpeakers.Speaker12 = "";
        }

        /// <summary>
        /// SetSelectedAssignment runs first so the raised properties, several of which read
        /// SelectedAssignment, see the new assignment.
        /// </summary>
        private void RefreshView()
        {
            SetSelectedAssignment();
            RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationMeetingText));
            RaisePropertyChanged(nameof(SpecialEvent));
            RaisePropertyChanged(nameof(SpecialEventName));
            RaisePropertyChanged(nameof(DisplayDate));
            RaisePropertyChanged(nameof(AssignTalkButtonText));
            RaisePropertyChanged(nameof(SpeakersAwayThisWeekCount));
            RaisePropertyChanged(nameof(MaximumAwaySpeakersPerWeekColor));
        }

        /// <summary>
        /// Returns the first assignment for this speaker on exactly this day whose type
        /// IsAssignmentPublicTalkOrWeekend accepts, or null for no speaker or no match. Only the
        /// same calendar day is compared, not the whole weekend.
        /// </summary>
        private Assignment? GetExistingAssignmentThisWeekend(DateTime date, Person? speaker)
        {
            if (speaker is null)
            {
                return null;
            }

            return _nwsDataObject.AssignmentsList.FirstOrDefault(x =>
            {
                // Only if the Assignment is this weekend
                if (HelperMethods.IsAssignmentPublicTalkOrWeekend(x.Type))
                {
                    if (x.Date.Date == date.Date)
                    {
                        if (x.UserID == speaker.PersonID)
                        {
                            // Speaker has an assignment this weekend already
                            return true;
                        }
                    }
                }
                return false;
            });
        }
    }
}
