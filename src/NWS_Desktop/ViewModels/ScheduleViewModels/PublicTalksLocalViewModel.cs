/*
 * Shows one language group's weekend schedule, week by week: the incoming public talk plus the
 * chairman, Watchtower reader, two custom parts and hospitality. Each part is edited through a
 * modal dialog that binds back to this view model. Every edit writes straight into the shared
 * congregation data object's assignment, weekend-meeting and request lists.
 * SetPublicTalkIncomingSchedule then rebuilds the rows and reselects a week. Changing the selected
 * row index loads that week's meeting record, speaker contact and part assignments, which the
 * dialogs and side panels read. Outgoing speaker-sharing requests are signalled only by raising
 * change notifications named ProcessOutgoingNewRequest and ProcessOutgoingOpenRequest.
 */
#pragma warning disable IDE0028

using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.ScheduleViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    /// <summary>
    /// Drives the local public talk schedule and its dialogs for the selected language group. All
    /// data lives in the shared BRILEVIODataObject, and rows are rebuilt from it after every change
    /// rather than edited.
    /// </summary>
    internal class PublicTalksLocalViewModel : ObservableObject
    {
        /// <summary>
        /// The public talk selection dialog is kept in a field so that the OK command and the new
        /// sharing request command can close it from inside. It stays null until
        /// SelectPublicSpeakerTalkExecute first opens it, and afterwards it still refers to the
        /// last window shown.
        /// </summary>
        private PublicTalksLocalSelectPublicTalkView PublicTalkPersonView;

        /// <summary>
        /// Holds every list this class reads or changes: assignments, weekend meeting records,
        /// speakers, congregations, requests and localized text. The row collections built here are
        /// projections of it and are thrown away on each rebuild.
        /// </summary>
        private readonly CongregationDataViewModel _brilevioDataObject;
        /// <summary>
        /// Set to the argument of SetPublicTalkIncomingSchedule and reset to false by
        /// RefreshDisplay. It therefore stays true after a navigating rebuild until the selected
        /// index next changes and triggers a refresh.
        /// </summary>
        public bool IsNavigateToPublicTalksLocal = false;

        private bool _isProcessing;

        /// <summary>
        /// Index into LanguageGroupsWeekendMeeting. An index past the end makes
        /// SelectedLanguageGroup null, and the ID lookups then fall back to -2.
        /// </summary>
        private int _selectedLanguageGroupIndex = 0;
        /// <summary>
        /// Index into PublicTalkIncomingSchedule. FindIndex can set it to -1 when the wanted week
        /// has no row, and SelectedDisplayWeekendSchedule is then null, which disables most
        /// commands.
        /// </summary>
        private int _selectedDisplayWeekendScheduleIndex = 0;
        private WeekendMeetingSchedule _selectedWeekendMeetingSchedule;
        private Assignment _publicSpeakerAssignment = null;
        /// <summary>
        /// Remembered by SelectAssignmentExecute so that UpdateSelectUserList, which also runs from
        /// the SelectedAssignToType setter, builds candidates for the part the dialog is editing.
        /// </summary>
        private AssignmentTypes _selectedAssignmentType;
        private string _assignmentTitle;

        private List<SelectUserAssignment> _selectUserList;
        private SelectUserAssignment _selectedUser;
        private string _customUserName;
        private AssignToTypes _selectedAssignToType;

        private Assignment _weekendChairmanAssignment;
        private Assignment _watchtowerReaderAssignment;
        private Assignment _customWeekendAssignment1;
        private Assignment _customWeekendAssignment2;
        private Assignment _hospitalityAssignment;

        /// <summary>
        /// Switches the talk dialog between a listed speaker and a free-typed visiting speaker. The
        /// setter clears the fields of whichever mode is left.
        /// </summary>
        private bool _otherSpeakerSelected;
        private bool _specialOutlineSelected;

        /// <summary>
        /// Has no public property. It is filled together with the contact details for the selected
        /// week and only gates CanSendEmailReminderConfirmationOrInvitation.
        /// </summary>
        private string _selectedPublicSpeakerEmail = "";
        private string _publicSpeakerSearchText;
        private PublicSpeakerCongregation _selectedPublicSpeakerCongregation;
        private Person _selectedPublicSpeaker;
        private Outline _selectedOutline;
        private string _visitingSpeakerName;
        private string _visitingSpeakerCongregation;
        private string _specialTalkTheme;

        private List<Outline> _congregationPublicTalkHistory;

        private bool _filterBySelectedOutline = false;
        /// <summary>
        /// Outline list mode: 0 lists all outlines, 1 lists only the outlines the selected speaker
        /// can give, and N above 1 lists outlines not given here within the last N-1 years.
        /// </summary>
        private int _selectedPublicTalkOutlineFilter = 0;

        /// <summary>
        /// Both swap indices point into SwapDatesDisplay and into the local date list that
        /// SwapExecute builds alongside it.
        /// </summary>
        private int _selectedSwapToDateIndex = 0;
        private int _selectedSwapFromDateIndex = 0;

        /// <summary>
        /// The past-history editor opens on January two years before the current year.
        /// </summary>
        private int _selectedPastHistoryYear = DateTime.Now.Year - 2;
        private int _selectedPastMonth = 1;

        private ObservableCollection<DisplayWeekendSchedule> _publicTalkIncomingSchedule = new ObservableCollection<DisplayWeekendSchedule>();
        private ObservableCollection<DisplayWeekendSchedule> _publicTalkPastHistoryList = new ObservableCollection<DisplayWeekendSchedule>();

        private DisplayWeekendSchedule _selectedPastHistory;

        private Outline _selectedPastHistoryOutline;

        private bool _pastHistoryPublicSpeakerUnknown;

        private PublicSpeakerRequest _selectedPublicSpeakerRequest;
        private string _selectedPublicSpeakerContactDetails = "";

        private string _selectUserSearchText = "";
        /// <summary>
        /// SetPublicSpeakerCongregationList treats this value as matching every circuit, so by
        /// default all congregations are offered.
        /// </summary>
        private string _selectedCircuitID = "0001-0001";

        private ObservableCollection<PublicSpeakerCongregation> _publicSpeakerCongregationList = new ObservableCollection<PublicSpeakerCongregation>();
        private ObservableCollection<Person> _publicSpeakers = new ObservableCollection<Person>();

        /// <summary>
        /// Number of further weeks auto-assign fills after the selected one.
        /// AutoAssignWeeksAvailable offers 1 to 12.
        /// </summary>
        private int _autoAssignWeeks = 3;

        public bool AutoAssignChairman { get; set; } = true;
        public bool AutoAssignWatchtowerReader { get; set; } = true;
        public bool AutoAssignHospitality { get; set; } = true;

        private List<string> _swapDatesDisplay = new List<string>();

        /// <summary>
        /// Only stores the shared data object. No rows exist until SetPublicTalkIncomingSchedule is
        /// first called.
        /// </summary>
        public PublicTalksLocalViewModel(CongregationDataViewModel brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        /// <summary>
        /// Only the change notifications of these two flags are raised in this class, as signals to
        /// listeners. Their values are not assigned here.
        /// </summary>
        public bool ProcessOutgoingNewRequest { get; set; }
        public bool ProcessOutgoingOpenRequest { get; set; }
        public DateTime SelectedPublicSpeakerRequestDate { get; set; }

        public bool IsProcessing { get => _isProcessing; set { if (_isProcessing != value) { _isProcessing = value; RaisePropertyChanged("IsProcessing"); } } }

        /// <summary>
        /// Every query in this class filters on the selected group's ID, so a change raises the
        /// dependent properties and rebuilds the whole schedule for the new group.
        /// </summary>
        public int SelectedLanguageGroupIndex
        {
            get => _selectedLanguageGroupIndex;
            set
            {
                if (_selectedLanguageGroupIndex != value)
                {
                    _selectedLanguageGroupIndex = value;
                    RaisePropertyChanged("SelectedLanguageGroupIndex");
                    RaisePropertyChanged("SelectedLanguageGroup");
                    RaisePropertyChanged("IsLanguageGroupSelected");
                    RaisePropertyChanged("IsCongregationSharedAndNotLanguageGroup");
                    SetPublicTalkIncomingSchedule();
                }
            }
        }
        public OtherGroup SelectedLanguageGroup
        {
            get
            {
                // ElementAtOrDefault yields null for an index outside the list instead of
                // throwing.
                return _brilevioDataObject.LanguageGroupsWeekendMeeting.ElementAtOrDefault(SelectedLanguageGroupIndex);
            }
        }

        public bool IsLanguageGroupSelected
        {
            get
            {
                // The main congregation is treated as a group with no positive ID. Sharing-request
                // handling runs only when this is false.
                return SelectedLanguageGroup != null && SelectedLanguageGroup.ID > 0;
            }
        }

        public ObservableCollection<DisplayWeekendSchedule> PublicTalkIncomingSchedule
        {
            get { return _publicTalkIncomingSchedule; }
            set { if (_publicTalkIncomingSchedule != value) { _publicTalkIncomingSchedule = value; RaisePropertyChanged("PublicTalkIncomingSchedule"); }  }
        }

        /// <summary>
        /// The order inside the setter matters: the week's meeting record and speaker contact are
        /// loaded before RefreshDisplay, so the notifications it raises read the new week's state.
        /// </summary>
        public int SelectedDisplayWeekendScheduleIndex
        {
            get => _selectedDisplayWeekendScheduleIndex;
            set
            {
                if (_selectedDisplayWeekendScheduleIndex != value)
                {
                    _selectedDisplayWeekendScheduleIndex = value;
                    RaisePropertyChanged("SelectedDisplayWeekendScheduleIndex");
                    RaisePropertyChanged("SelectedDisplayWeekendSchedule");
                    SetSelectedWeekendMeetingSchedulePublicSpeakerAssignmentAndRequest();
                    RefreshDisplay();
                }
            }
        }
        public DisplayWeekendSchedule SelectedDisplayWeekendSchedule
        {
            get
            {
                // -1, the value FindIndex gives for a missing week, and an index left over from a
                // longer row list both end up here as null.
                if (SelectedDisplayWeekendScheduleIndex < 0 || SelectedDisplayWeekendScheduleIndex >= PublicTalkIncomingSchedule.Count())
                {
                    return null;
                }

                return PublicTalkIncomingSchedule[SelectedDisplayWeekendScheduleIndex];
            }
        }

        public WeekendMeetingSchedule SelectedWeekendMeetingSchedule
        {
            get { return _selectedWeekendMeetingSchedule; }
            set
            {
                if (_selectedWeekendMeetingSchedule != value)
                {
                    _selectedWeekendMeetingSchedule = value;
                    RaisePropertyChanged("SelectedWeekendMeetingSchedule");
                    RaisePropertyChanged("SelectedWeekendMeetingScheduleNoMeeting");
                }
            }
        }

        /// <summary>
        /// NoMeeting is stored on the weekend meeting record rather than on the row, so the
        /// schedule is rebuilt afterwards to carry the new value into the row.
        /// </summary>
        public bool SelectedWeekendMeetingScheduleNoMeeting
        {
            get { return SelectedWeekendMeetingSchedule != null && SelectedWeekendMeetingSchedule.NoMeeting; }
            set
            {
                if (SelectedWeekendMeetingSchedule != null && value != SelectedWeekendMeetingSchedule.NoMeeting)
                {
                    SelectedWeekendMeetingSchedule.NoMeeting = value;
                    RaisePropertyChanged("SelectedWeekendMeetingScheduleNoMeeting");
                    SetPublicTalkIncomingSchedule();
                }
            }
        }

        public bool CanSendEmailReminderConfirmationOrInvitation
        {
            get { return SelectedDisplayWeekendSchedule != null && !string.IsNullOrWhiteSpace(_selectedPublicSpeakerEmail); }
        }

        public List<string> SongList
        {
            get
            {
                // Index 0 is an empty entry and index n holds "n", so the selected index equals
                // the song number: 201 entries for songs 1 to 200.
                return Enumerable.Range(1, 200).Select(x => x.ToString()).Prepend(string.Empty).ToList();

            }
        }

        /// <summary>
        /// 0 stands for no song, both when reading a null OpeningSong and when writing.
        /// </summary>
        public int SelectedSongIndex
        {
            get
            {
                if (SelectedDisplayWeekendSchedule == null || !SelectedDisplayWeekendSchedule.OpeningSong.HasValue) { return 0; }
                return (int)SelectedDisplayWeekendSchedule.OpeningSong;
            }
            set
            {
                // Skips writes that change nothing. With no song stored, only a non-zero value
                // counts as a change; with song 5 stored, any value other than 5 does, including 0
                // to clear it.
                if (SelectedDisplayWeekendSchedule != null && (SelectedDisplayWeekendSchedule.OpeningSong.HasValue ? SelectedDisplayWeekendSchedule.OpeningSong.Value != value : value != 0))
                {
                    // UpdatedDate is set before the rebuild so that
                    // SetDefaultSelectedDisplayWeekendScheduleIndex reselects this same week
                    // afterwards.
                    UpdatedDate = SelectedDisplayWeekendSchedule.Date;

                    if (value == 0)
                    {
                        SelectedDisplayWeekendSchedule.OpeningSong = null;
                    }
                    else
                    {
                        SelectedDisplayWeekendSchedule.OpeningSong = value;
                    }

                    // The song is kept on the week's local talk assignment. UpdateAssignmentSong
                    // does nothing when the week has none, and the rebuilt row then shows no song.
                    UpdateAssignmentSong(SelectedDisplayWeekendSchedule.Date, value);
                    SetPublicTalkIncomingSchedule();

                    RaisePropertyChanged("SelectedSongIndex");
                }
            }
        }

        public Assignment PublicSpeakerAssignment
        {
            get { return _publicSpeakerAssignment; }
            set
            {
                if (_publicSpeakerAssignment != value)
                {
                    _publicSpeakerAssignment = value;
                    RaisePropertyChanged("PublicSpeakerAssignment");
                }
            }
        }

        public string SelectedPublicSpeakerContactDetails
        {
            get { return _selectedPublicSpeakerContactDetails; }
            set
            {
                if (_selectedPublicSpeakerContactDetails != value)
                {
                    _selectedPublicSpeakerContactDetails = value;
                    RaisePropertyChanged("SelectedPublicSpeakerContactDetails");
                    RaisePropertyChanged("CanSelectPublicSpeakerContactDetails");
                }
            }
        }
        public bool CanSelectPublicSpeakerContactDetails
        {
            get { return !string.IsNullOrWhiteSpace(SelectedPublicSpeakerContactDetails); }
        }

        public bool CanSelectSong
        {
            get
            {
                // The row's speaker name is an empty string when neither an assignment nor an open
                // sharing request supplied one.
                return SelectedDisplayWeekendSchedule != null && SelectedDisplayWeekendSchedule.PublicSpeakerName != "";
            }
        }
        /// <summary>
        /// Confirmation is stored on the weekend meeting record, not on the talk assignment. The
        /// getter reads the row copy, and the setter writes the record and then rebuilds the rows.
        /// </summary>
        public bool SpeakerConfirmed
        {
            get
            {
                return SelectedDisplayWeekendSchedule != null && SelectedDisplayWeekendSchedule.SpeakerConfirmed;

            }
            set
            {
                if (SelectedDisplayWeekendSchedule != null && SelectedDisplayWeekendSchedule.SpeakerConfirmed != value)
                {
                    UpdatedDate = SelectedDisplayWeekendSchedule.Date;
                    UpdateSpeakerConfirmed(SelectedDisplayWeekendSchedule.Date, value);
                    SetPublicTalkIncomingSchedule();
                    RaisePropertyChanged("SpeakerConfirmed");
                }
            }
        }

        /// <summary>
        /// Any non-zero HospitalityStatus reads as true. Writing stores 1 for true and 0 for false.
        /// </summary>
        public bool SpeakerAvailableHospitality
        {
            get
            {
                return SelectedDisplayWeekendSchedule != null && SelectedDisplayWeekendSchedule.HospitalityStatus != 0;

            }
            set
            {
                if (SelectedDisplayWeekendSchedule != null && (SelectedDisplayWeekendSchedule.HospitalityStatus != 0) != value)
                {
                    UpdatedDate = SelectedDisplayWeekendSchedule.Date;
                    UpdateSpeakerAvailableHospitality(SelectedDisplayWeekendSchedule.Date, value);
                    SetPublicTalkIncomingSchedule();
                    RaisePropertyChanged("SpeakerAvailableHospitality");
                }
            }
        }

        /// <summary>
        /// Notes are read from and written to the week's local talk assignment directly, without a
        /// rebuild, so the row's NotesDisplay and HasNotes catch up at the next rebuild. With no
        /// assignment, the getter returns an empty string and the setter ignores the value.
        /// </summary>
        public string SelectedPublicSpeakerAssignmentNotes
        {
            get
            {
                if (SelectedDisplayWeekendSchedule != null)
                {
                    var a = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
                    if (a != null) return a.Notes;
                }

                return "";
            }
            set
            {
                if (SelectedDisplayWeekendSchedule != null)
                {
                    var a = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
                    if (a != null && value != a.Notes)
                    {
                        a.Notes = value;
                        RaisePropertyChanged("SelectedPublicSpeakerAssignmentNotes");
                    }
                }
            }
        }

        /// <summary>
        /// Date of the week edited last. SetDefaultSelectedDisplayWeekendScheduleIndex reselects it
        /// after a rebuild unless the rebuild came from navigation.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// A new list is built on each read, so binding always sees the current localized texts.
        /// FreeText lets a part be given to a typed name with no ID.
        /// </summary>
        public List<AssignToTypeItem> WeekendAssignmentAssignToTypes
        {
            get
            {
                return new List<AssignToTypeItem>()
                {
                    new AssignToTypeItem() { Type = AssignToTypes.Person, Text = _brilevioDataObject.ProgramUI.Person},
                    new AssignToTypeItem() { Type = AssignToTypes.FieldServiceGroup, Text = _brilevioDataObject.ProgramUI.FieldServiceGroups },
                    new AssignToTypeItem() { Type = AssignToTypes.OtherGroup, Text = _brilevioDataObject.ProgramUI.OtherGroups },
                    new AssignToTypeItem() { Type = AssignToTypes.FreeText, Text = _brilevioDataObject.ProgramUI.FreeText},
                };
            }
        }

        /// <summary>
        /// Same choices without FreeText. AutoAssignExecute also proceeds only for these three
        /// types, because auto-assign stores an ID.
        /// </summary>
        public List<AssignToTypeItem> WeekendAssignmentAutoAssignToTypes
        {
            get
            {
                return new List<AssignToTypeItem>()
                {
                    new AssignToTypeItem() { Type = AssignToTypes.Person, Text = _brilevioDataObject.ProgramUI.Person},
                    new AssignToTypeItem() { Type = AssignToTypes.FieldServiceGroup, Text = _brilevioDataObject.ProgramUI.FieldServiceGroups },
                    new AssignToTypeItem() { Type = AssignToTypes.OtherGroup, Text = _brilevioDataObject.ProgramUI.OtherGroups }
                };
            }
        }

        public string AssignmentTitle { get { return _assignmentTitle; } set { if (_assignmentTitle != value) { _assignmentTitle = value; RaisePropertyChanged("AssignmentTitle"); } } }
        public List<SelectUserAssignment> SelectUserList { get { return _selectUserList; } set { if (_selectUserList != value) { _selectUserList = value; RaisePropertyChanged("SelectUserList"); } } }
        public SelectUserAssignment SelectedUser { get { return _selectedUser; } set { if (_selectedUser != value) { _selectedUser = value; RaisePropertyChanged("SelectedUser"); } } }
        /// <summary>
        /// Refreshing the view reruns FilterSelectUserList over the current list. The view is null
        /// until UpdateSelectUserList first runs, hence the null-conditional call.
        /// </summary>
        public string SelectUserSearchText
        {
            get { return _selectUserSearchText; }
            set
            {
                if (_selectUserSearchText == value)
                {
                    return;
                }

                _selectUserSearchText = value;
                RaisePropertyChanged("SelectUserSearchText");
                SelectUserListView?.Refresh();
            }
        }

        /// <summary>
        /// Replaced by each UpdateSelectUserList call with the default view of the new
        /// SelectUserList.
        /// </summary>
        public ICollectionView SelectUserListView { get; private set; }

        public string CustomUserName { get { return _customUserName; } set { if (_customUserName != value) { _customUserName = value; RaisePropertyChanged("CustomUserName"); } } }
        /// <summary>
        /// Persons and groups need different candidate lists, so a change rebuilds the list and
        /// clears the input of the mode just left.
        /// </summary>
        public AssignToTypes SelectedAssignToType { get { return _selectedAssignToType; } set { if (_selectedAssignToType != value) { _selectedAssignToType = value; RaisePropertyChanged("SelectedAssignToType"); RaisePropertyChanged("IsFreeTextSelected"); UpdateSelectUserList(); } } }
        public bool IsFreeTextSelected { get { return SelectedAssignToType == AssignToTypes.FreeText; } }

        public Assignment WeekendChairmanAssignment { get { return _weekendChairmanAssignment; } set { if (_weekendChairmanAssignment != value) { _weekendChairmanAssignment = value; RaisePropertyChanged("WeekendChairmanAssignment"); } } }
        public Assignment WatchtowerReaderAssignment { get { return _watchtowerReaderAssignment; } set { if (_watchtowerReaderAssignment != value) { _watchtowerReaderAssignment = value; RaisePropertyChanged("WatchtowerReaderAssignment"); } } }
        public Assignment CustomWeekendAssignment1 { get { return _customWeekendAssignment1; } set { if (_customWeekendAssignment1 != value) { _customWeekendAssignment1 = value; RaisePropertyChanged("CustomWeekendAssignment1"); } } }
        public Assignment CustomWeekendAssignment2 { get { return _customWeekendAssignment2; } set { if (_customWeekendAssignment2 != value) { _customWeekendAssignment2 = value; RaisePropertyChanged("CustomWeekendAssignment2"); } } }
        public Assignment HospitalityAssignment { get { return _hospitalityAssignment; } set { if (_hospitalityAssignment != value) { _hospitalityAssignment = value; RaisePropertyChanged("HospitalityAssignment"); } } }

        /// <summary>
        /// The listed speaker and the visiting speaker are exclusive: turning this on clears the
        /// congregation and speaker, and turning it off clears the visiting name and congregation.
        /// </summary>
        public bool OtherSpeakerSelected
        {
            get => _otherSpeakerSelected;
            set
            {
                if (_otherSpeakerSelected != value)
                {
                    _otherSpeakerSelected = value;
                    RaisePropertyChanged("OtherSpeakerSelected");

                    if (value)
                    {
                        SelectedPublicSpeakerCongregation = null;
                        SelectedPublicSpeaker = null;
                    }
                    else
                    {
                        VisitingSpeakerName = VisitingSpeakerCongregation = "";
                    }
                }
            }
        }
        /// <summary>
        /// Likewise a numbered outline and a free special theme are exclusive: turning this on
        /// clears the outline, and turning it off clears the theme.
        /// </summary>
        public bool SpecialOutlineSelected
        {
            get => _specialOutlineSelected;
            set
            {
                if (_specialOutlineSelected != value)
                {
                    _specialOutlineSelected = value;
                    RaisePropertyChanged("SpecialOutlineSelected");

                    if (value)
                    {
                        SelectedOutline = null;
                    }
                    else
                    {
                        SpecialTalkTheme = "";
                    }
                }
            }
        }

        /// <summary>
        /// The search narrows both the congregation list and the speaker list, so both are
        /// refiltered.
        /// </summary>
        public string PublicSpeakerSearchText { get => _publicSpeakerSearchText; set { if (_publicSpeakerSearchText != value) { _publicSpeakerSearchText = value; RaisePropertyChanged("PublicSpeakerSearchText"); SetPublicSpeakerCongregationList();  SetPublicSpeakers(); } } }
        /// <summary>
        /// Speakers are listed per congregation, so a change reloads PublicSpeakers before the
        /// dependent flags are raised.
        /// </summary>
        public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
        {
            get => _selectedPublicSpeakerCongregation;
            set
            {
                if (_selectedPublicSpeakerCongregation != value)
                {
                    _selectedPublicSpeakerCongregation = value;
                    RaisePropertyChanged("SelectedPublicSpeakerCongregation");
                    SetPublicSpeakers();
                    RaisePropertyChanged("IsPublicSpeakerCongregationSelected");
                    RaisePropertyChanged("IsCongregationSharedAndNotLanguageGroup");
                }
            }
        }
        public bool IsPublicSpeakerCongregationSelected
        {
            get { return SelectedPublicSpeakerCongregation != null; }
        }

        /// <summary>
        /// True for a shared congregation other than our own while no language group is selected.
        /// The OK command warns in that case when no sharing request exists.
        /// </summary>
        public bool IsCongregationSharedAndNotLanguageGroup
        {
            get { return !IsLanguageGroupSelected && SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.Shared && SelectedPublicSpeakerCongregation.ID != _brilevioDataObject.Congregation.ID; }
        }

        public Person SelectedPublicSpeaker
        {
            get => _selectedPublicSpeaker;
            set
            {
                if (_selectedPublicSpeaker != value)
                {
                    _selectedPublicSpeaker = value;
                    RaisePropertyChanged("SelectedPublicSpeaker");
                    RaisePropertyChanged("IsPublicSpeakerSelected");

                    // Switching the outline filter to 1 recomputes the history through its setter.
                    // If the filter is already 1 the setter would skip, so the history is
                    // recomputed directly instead.
                    if (value != null)
                    {
                        // Show favourites
                        if (SelectedPublicTalkOutlineFilter != 1) SelectedPublicTalkOutlineFilter = 1;
                        else { SetCongregationPublicTalkHistory(); }
                    }
                }
            }
        }

        public bool IsPublicSpeakerSelected
        {
            get { return SelectedPublicSpeaker != null; }
        }

        public Outline SelectedOutline
        {
            get => _selectedOutline;
            set
            {
                if (_selectedOutline != value)
                {
                    _selectedOutline = value;
                    RaisePropertyChanged("SelectedOutline");
                    RaisePropertyChanged("SelectedOutlineUpdatedDate");

                    // With outline filtering on, the congregations and speakers who can give the
                    // new outline change with it.
                    if (FilterBySelectedOutline)
                    {
                        SetPublicSpeakerCongregationList();
                        SetPublicSpeakers();
                    }

                    // Outline notes pop up as a modal dialog as soon as the outline is set,
                    // including when SetExistingPublicTalk loads a saved outline.
                    if (value != null && value.Notes != "")
                    {
                        Application.Current.Dispatcher.Invoke(new Action(delegate ()
                        {
                            var viewPublicTalkNotes = new CustomMessageInformationMedium(value.DisplayName, value.Notes, "")
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            viewPublicTalkNotes.ShowDialog();
                        }));
                    }
                }
            }
        }
        public string SelectedOutlineUpdatedDate
        {
            // Builds the localized "updated" word, a separator and the month and year in the
            // current culture. It is empty when the outline has no date or the date is
            // DateTime.MinValue.
            get { return SelectedOutline != null && SelectedOutline.LastUpdated.HasValue && SelectedOutline.LastUpdated.Value != DateTime.MinValue ? _brilevioDataObject.ProgramUI.Updated + _brilevioDataObject.ProgramUI.SPACECHAR + SelectedOutline.LastUpdated.Value.ToString("MMMM yyyy") : ""; }
        }
        public string VisitingSpeakerName { get => _visitingSpeakerName; set { if (_visitingSpeakerName != value) { _visitingSpeakerName = value; RaisePropertyChanged("VisitingSpeakerName"); } } }
        public string VisitingSpeakerCongregation { get => _visitingSpeakerCongregation; set { if (_visitingSpeakerCongregation != value) { _visitingSpeakerCongregation = value; RaisePropertyChanged("VisitingSpeakerCongregation"); } } }

        public string DisplayDate
        {
            get
            {
                // Row dates are Saturdays, and the helper turns one into the actual weekend
                // meeting date and time for the selected group before it is formatted.
                return SelectedDisplayWeekendSchedule != null ? HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(SelectedDisplayWeekendSchedule.Date, _brilevioDataObject, SelectedLanguageGroup).ToString(_brilevioDataObject.Settings.DateFormat) : "";
            }
        }

        public CongregationEvent SpecialEvent
        {
            get
            {
                if (SelectedDisplayWeekendSchedule == null) return null; else return HelperMethods.GetCongregationEventThisWeekend(_brilevioDataObject, SelectedDisplayWeekendSchedule.Date, SelectedLanguageGroup?.ID ?? -2);
            }
        }

        public string SpecialEventName
        {
            get
            {
                // EventTypeToIndex maps the event type to its position in the localized event type
                // names, and the name is shown in parentheses.
                return SpecialEvent == null ? "" : "(" + _brilevioDataObject.ProgramUI.EventTypes[HelperMethods.EventTypeToIndex(SpecialEvent.Type)] + ")";
            }
        }

        public bool IsCOEvent
        {
            get { return SpecialEvent != null && SpecialEvent.Type == EventTypes.CircuitOverseer; }
        }

        /// <summary>
        /// A new circuit only refilters the congregation list. The speaker list follows only when
        /// the selected congregation changes.
        /// </summary>
        public string SelectedCircuitID
        {
            get { return _selectedCircuitID; }
            set
            {
                if (_selectedCircuitID != value)
                {
                    _selectedCircuitID = value;
                    RaisePropertyChanged("SelectedCircuitID");
                    SetPublicSpeakerCongregationList();
                }
            }
        }

        public ObservableCollection<PublicSpeakerCongregation> PublicSpeakerCongregationList { get => _publicSpeakerCongregationList; set { if (_publicSpeakerCongregationList != value) { _publicSpeakerCongregationList = value; RaisePropertyChanged("PublicSpeakerCongregationList"); } } }
        public ObservableCollection<Person> PublicSpeakers { get => _publicSpeakers; set { if (_publicSpeakers != value) { _publicSpeakers = value; RaisePropertyChanged("PublicSpeakers"); } } }
        public string SpecialTalkTheme { get => _specialTalkTheme; set { if (_specialTalkTheme != value) { _specialTalkTheme = value; RaisePropertyChanged("SpecialTalkTheme"); } } }

        public List<Outline> CongregationPublicTalkHistory { get { return _congregationPublicTalkHistory; } set { if (_congregationPublicTalkHistory != value) { _congregationPublicTalkHistory = value; RaisePropertyChanged("CongregationPublicTalkHistory"); } } }
        public bool FilterBySelectedOutline
        {
            get => _filterBySelectedOutline;
            set
            {
                if (_filterBySelectedOutline != value)
                {
                    _filterBySelectedOutline = value;
                    RaisePropertyChanged("FilterBySelectedOutline");

                    // Filter 1 lists the selected speaker's outlines, so toggling the outline
                    // filter drops back to all outlines before both lists are refiltered.
                    if (SelectedPublicTalkOutlineFilter == 1)
                    {
                        SelectedPublicTalkOutlineFilter = 0;
                    }

                    SetPublicSpeakerCongregationList();
                    SetPublicSpeakers();
                }
            }
        }

        public int SelectedPublicTalkOutlineFilter { get => _selectedPublicTalkOutlineFilter; set { if (_selectedPublicTalkOutlineFilter != value) { _selectedPublicTalkOutlineFilter = value; RaisePropertyChanged("SelectedPublicTalkOutlineFilter"); SetCongregationPublicTalkHistory(); } }  }

        public List<int> AutoAssignWeeksAvailable
        {
            get
            {
                return Enumerable.Range(1, 12).ToList();

            }
        }


        public int AutoAssignWeeks { get => _autoAssignWeeks; set { if (_autoAssignWeeks != value) { _autoAssignWeeks = value; RaisePropertyChanged("AutoAssignWeeks"); } } }

        public bool AutoAssignCustom1 { get; set; }
        public bool AutoAssignCustom2 { get; set; }

        public List<string> SwapDatesDisplay { get => _swapDatesDisplay; set { if (_swapDatesDisplay != value) { _swapDatesDisplay = value; RaisePropertyChanged("SwapDatesDisplay"); } } }
        public int SelectedSwapToDateIndex { get => _selectedSwapToDateIndex; set { if (_selectedSwapToDateIndex != value) { _selectedSwapToDateIndex = value; RaisePropertyChanged("SelectedSwapToDateIndex"); } } }
        public int SelectedSwapFromDateIndex { get => _selectedSwapFromDateIndex; set { if (_selectedSwapFromDateIndex != value) { _selectedSwapFromDateIndex = value; RaisePropertyChanged("SelectedSwapFromDateIndex"); } } }

        /// <summary>
        /// Year and month both pick the month shown in the past-history editor, so changing either
        /// rebuilds its rows.
        /// </summary>
        public int SelectedPastHistoryYear { get => _selectedPastHistoryYear; set { if (_selectedPastHistoryYear != value) { _selectedPastHistoryYear = value; RaisePropertyChanged("SelectedPastHistoryYear"); SetPublicTalkPastHistoryList();  } } }
        public int SelectedPastMonth { get => _selectedPastMonth; set { if (_selectedPastMonth != value) { _selectedPastMonth = value; RaisePropertyChanged("SelectedPastMonth"); SetPublicTalkPastHistoryList(); } } }
        public ObservableCollection<DisplayWeekendSchedule> PublicTalkPastHistoryList { get => _publicTalkPastHistoryList; set { if (_publicTalkPastHistoryList != value) { _publicTalkPastHistoryList = value; RaisePropertyChanged("PublicTalkPastHistoryList"); } } }
        public DisplayWeekendSchedule SelectedPastHistory
        {
            get => _selectedPastHistory;
            set
            {
                // Selecting a past row loads its outline, congregation and speaker into the shared
                // picker state that the history editor binds to.
                if (_selectedPastHistory != value) { _selectedPastHistory = value; RaisePropertyChanged("SelectedPastHistory"); RaisePropertyChanged("PastHistorySelecteded"); SetPublicTalkPastHistoryDisplay(); }
            }
        }
        public bool PastHistorySelecteded { get { return SelectedPastHistory != null; } }
        public Outline SelectedPastHistoryOutline { get => _selectedPastHistoryOutline; set { if (_selectedPastHistoryOutline != value) { _selectedPastHistoryOutline = value; RaisePropertyChanged("SelectedPastHistoryOutline"); } } }
        public bool PastHistoryPublicSpeakerUnknown { get => _pastHistoryPublicSpeakerUnknown; set { if (_pastHistoryPublicSpeakerUnknown != value) { _pastHistoryPublicSpeakerUnknown = value; RaisePropertyChanged("PastHistoryPublicSpeakerUnknown"); RaisePropertyChanged("PastHistoryPublicSpeakerIsKnown"); } } }
        public bool PastHistoryPublicSpeakerIsKnown { get { return !PastHistoryPublicSpeakerUnknown; } }

        /// <summary>
        /// An open or confirmed sharing request for the week blocks direct editing of speaker and
        /// outline. ClearPerson and ClearOutline check CanEditSpeakerAndOutline.
        /// </summary>
        public PublicSpeakerRequest SelectedPublicSpeakerRequest { get => _selectedPublicSpeakerRequest; set { if (_selectedPublicSpeakerRequest != value) { _selectedPublicSpeakerRequest = value; RaisePropertyChanged("SelectedPublicSpeakerRequest"); RaisePropertyChanged("CanEditSpeakerAndOutline"); } } }

        public bool CanEditSpeakerAndOutline { get { return SelectedPublicSpeakerRequest == null; } }
        public ICommand SelectPublicSpeakerTalk
        {
            // A new RelayCommand is created on every read, so its CanExecute always reads the
            // current selection and access rights.
            get { return new RelayCommand(SelectPublicSpeakerTalkExecute, CanSelectPublicSpeakerTalkExecute); }
        }

        private bool CanSelectPublicSpeakerTalkExecute()
        {
            return SelectedDisplayWeekendSchedule != null && _brilevioDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// Entry point for scheduling the week's talk. It first finds an active sharing request for
        /// the week. Then it prepares the picker lists and loads the saved talk. Finally it either
        /// signals the request flow or opens the talk dialog, and rebuilds the rows once that
        /// dialog closes.
        /// </summary>
        public void SelectPublicSpeakerTalkExecute()
        {
            // Set first so the rebuild at the end reselects this week.
            UpdatedDate = SelectedDisplayWeekendSchedule.Date;
            // Cleared so a request found for another week does not carry over.
            SelectedPublicSpeakerRequest = null;

            if (!IsLanguageGroupSelected)
            {
                // Cancelled requests and requests replied with no approvals are left out. When
                // several remain, the loop keeps the last one that qualifies.
                var requests = _brilevioDataObject.PublicSpeakerRequestsList.Where(x => x.RequesterCongregationID == _brilevioDataObject.Congregation.ID && x.RequestStatus != PublicSpeakerRequestStatuses.RepliedNoApprovals && x.RequestStatus != PublicSpeakerRequestStatuses.Cancelled && x.RequestedDates.Contains(SelectedDisplayWeekendSchedule.Date.Date));
                foreach (var request in requests)
                {
                    // A confirmed request counts only when this exact date has a confirmed
                    // approval, and otherwise it is passed over.
                    if (request.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || request.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                    {
                        if (request.PublicSpeakerRequestApprovals.Any(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && x.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                        {
                            SelectedPublicSpeakerRequest = request;
                        }
                        continue;
                    }

                    if (request.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || request.RequestStatus == PublicSpeakerRequestStatuses.Edited || request.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                    {
                        SelectedPublicSpeakerRequest = request;
                    }
                }
            }

            // Order matters: SetExistingPublicTalk sets the congregation, whose setter fills
            // PublicSpeakers, and only then can it look up the speaker in that list. The outline
            // history is built last, from the state just loaded.
            SetPublicSpeakerCongregationList();
            SetExistingPublicTalk();
            SetCongregationPublicTalkHistory();

            if (SelectedPublicSpeakerRequest != null)
            {
                RaisePropertyChanged("ProcessOutgoingOpenRequest");
            }
            else
            {
                // ShowDialog is modal, so the rebuild below runs only after the dialog closes. By
                // then the OK command has already written any change.
                PublicTalkPersonView = new PublicTalksLocalSelectPublicTalkView
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                PublicTalkPersonView.ShowDialog();
            }

            SetPublicTalkIncomingSchedule();
        }

        public ICommand SelectPublicTalkPersonOKButton
        {
            get { return new RelayCommand(SelectPublicTalkPersonOKButtonExecute); }
        }
        private void SelectPublicTalkPersonOKButtonExecute()
        {
            // Choosing a speaker from another shared congregation without a sharing request asks
            // for confirmation. Declining returns before the dialog is closed, so the user can
            // keep editing.
            if (SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.Shared && SelectedPublicSpeakerCongregation.ID != _brilevioDataObject.Congregation.ID && SelectedPublicSpeaker != null && SelectedPublicSpeakerRequest == null)
            {
                var ok = new CustomWarningSmallView(_brilevioDataObject.ProgramUI.CongregationSharedButRequestNotSent, _brilevioDataObject.ProgramUI.AreYouSureScheduleWithoutRequest)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                if(ok != true) return;
            }

            PublicTalkPersonView?.Close();

            Assignment existingAssignment = null;
            // An existing talk assignment for the week is edited in place. A new one is created
            // here but only added to the list further down, if it is not empty.
            var incomingPublicSpeaker = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
            if (incomingPublicSpeaker == null)
            {
                existingAssignment = new Assignment { ID = _brilevioDataObject.AssignmentNextID(), Date = SelectedDisplayWeekendSchedule.Date, Type = AssignmentTypes.LocalPublicTalk, LanguageGroupID = SelectedLanguageGroup?.ID ?? -2 };
            }
            else
            {
                existingAssignment = incomingPublicSpeaker;
            }

            if (SelectedPublicSpeakerCongregation != null)
            {
                // A chosen speaker's own congregation ID overrides this value below, so the picked
                // congregation only stands when no speaker is chosen.
                existingAssignment.PublicSpeakerCongregationID = SelectedPublicSpeakerCongregation.ID;
            }
            else
            {
                existingAssignment.PublicSpeakerCongregationID = "";
            }

            if (!string.IsNullOrWhiteSpace(VisitingSpeakerCongregation))
            {
                existingAssignment.OtherCongregationName = VisitingSpeakerCongregation;
            }
            else
            {
                existingAssignment.OtherCongregationName = "";
            }

            if (SelectedPublicSpeaker != null)
            {
                existingAssignment.UserID = SelectedPublicSpeaker.PersonID;
                existingAssignment.PublicSpeakerCongregationID = SelectedPublicSpeaker.CongregationID;
            } else
            {
                if (existingAssignment.UserID > 0 && existingAssignment.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                {
                    existingAssignment.SendToApp = true; // To erase speaker on users device
                }

                // Clearing the speaker also clears the user ID, which feeds the emptiness test
                // below.
                existingAssignment.UserID = 0;
            }

            if (!string.IsNullOrWhiteSpace(VisitingSpeakerName))
            {
                existingAssignment.VisitingSpeakerName = VisitingSpeakerName;
            }
            else
            {
                existingAssignment.VisitingSpeakerName = "";
            }

            if (SelectedOutline != null)
            {
                // A numbered outline and a special theme are written independently, and each is
                // reset to 0 or empty when not set.
                existingAssignment.OutlineNumber = SelectedOutline.Number;
            }
            else
            {
                existingAssignment.OutlineNumber = 0;
            }

            if (SpecialTalkTheme != "")
            {
                existingAssignment.OutlineName = SpecialTalkTheme;
            }
            else
            {
                existingAssignment.OutlineName = "";
            }

            // Assignment has been cleared so delete
            if (string.IsNullOrWhiteSpace(existingAssignment.PublicSpeakerCongregationID) && string.IsNullOrWhiteSpace(existingAssignment.OtherCongregationName) && existingAssignment.UserID == 0 && string.IsNullOrWhiteSpace(existingAssignment.VisitingSpeakerName))
            {
                // Outline number and theme are not part of the emptiness test, so an outline
                // chosen without any speaker or congregation is deleted along with the record.
                _brilevioDataObject.DeleteAssignment(existingAssignment.ID);
            }
            else if (incomingPublicSpeaker == null) // New record
            {
                // An existing record was changed in place above, so only a new record needs
                // adding.
                _brilevioDataObject.AddUpdateAssignment(existingAssignment, false);
            }

            SetPublicTalkIncomingSchedule();

            // The shared picker state is reset so that the next dialog or the history editor
            // starts empty.
            SelectedPublicSpeakerCongregation = null;
            SelectedPublicSpeaker = null;
            SelectedOutline = null;

            VisitingSpeakerCongregation = VisitingSpeakerName = SpecialTalkTheme = "";
        }

        /// <summary>
        /// All five weekend part commands run the same dialog flow, each with its own assignment
        /// type.
        /// </summary>
        public ICommand SelectWeekendChairman
        {
            get { return new RelayCommand(() => SelectAssignmentExecute(AssignmentTypes.Chairman), CanSelectAssignmentExecute); }
        }
        public ICommand SelectWatchtowerReader
        {
            get { return new RelayCommand(() => SelectAssignmentExecute(AssignmentTypes.WatchtowerReader), CanSelectAssignmentExecute); }
        }

        public ICommand SelectCustomWeekend1
        {
            get { return new RelayCommand(() => SelectAssignmentExecute(AssignmentTypes.CustomWeekend1), CanSelectAssignmentExecute); }
        }
        public ICommand SelectCustomWeekend2
        {
            get { return new RelayCommand(() => SelectAssignmentExecute(AssignmentTypes.CustomWeekend2), CanSelectAssignmentExecute); }
        }
        public ICommand SelectHospitality
        {
            get { return new RelayCommand(() => SelectAssignmentExecute(AssignmentTypes.Hospitality), CanSelectAssignmentExecute); }
        }

        private bool CanSelectAssignmentExecute()
        {
            return SelectedDisplayWeekendSchedule != null && _brilevioDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Edits one weekend part. It pre-fills the dialog from any existing assignment and shows
        /// it. When the choice changed, it replaces the old assignment by deleting it and adding a
        /// new one with a fresh ID, rather than editing it.
        /// </summary>
        private void SelectAssignmentExecute(AssignmentTypes assignmentType)
        {
            _selectedAssignmentType = assignmentType;

            SetAssignmentTitle(_selectedAssignmentType);

            // Cleared before the list is rebuilt, so an earlier search does not hide candidates.
            SelectUserSearchText = "";

            var existingAssignment = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && x.Type == _selectedAssignmentType && x.LanguageGroupID == SelectedLanguageGroup?.ID);
            if (existingAssignment != null)
            {
                SelectedAssignToType = existingAssignment.AssignTo;
                // Called explicitly because the SelectedAssignToType setter rebuilds the list only
                // when the type changes, and the part type may be new even when the assign-to type
                // is not.
                UpdateSelectUserList();
                // UserID holds either a person ID or a group ID depending on AssignTo, so both are
                // tried.
                SelectedUser = SelectUserList.FirstOrDefault(x => x.PersonID == existingAssignment.UserID || x.GroupID == existingAssignment.UserID);
                CustomUserName = existingAssignment.UserName ?? "";
            }
            else
            {
                UpdateSelectUserList();
                SelectedUser = null;
                CustomUserName = "";
            }

            var ok = new SelectUserView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Cancelling leaves the data untouched and only drops the selection.
            if (ok != true)
            {
                SelectedUser = null;
                return;
            }

            UpdatedDate = SelectedDisplayWeekendSchedule.Date;

            // Person mode stores PersonID and group modes store GroupID. No selection gives 0,
            // which leaves only a free-text name able to create an assignment.
            int selectedUserID = SelectedUser == null ? 0 : SelectedAssignToType == AssignToTypes.Person ? SelectedUser.PersonID : SelectedUser.GroupID;
            string customUserName = CustomUserName;

            if (existingAssignment != null)
            {
                // If the person or group, the assign-to type and the typed name are all unchanged,
                // the method returns without rebuilding.
                if (existingAssignment.UserID != selectedUserID || existingAssignment.AssignTo != SelectedAssignToType || customUserName != existingAssignment.UserName)
                {
                    // Delete if change
                    _brilevioDataObject.DeleteAssignment(existingAssignment.ID);
                }
                else
                {
                    SelectedUser = null;
                    return;
                }
            }

            // Update
            if (selectedUserID != 0)
            {
                _brilevioDataObject.AddUpdateAssignment(new Assignment { ID = _brilevioDataObject.AssignmentNextID(), Date = SelectedDisplayWeekendSchedule.Date, Type = _selectedAssignmentType, LanguageGroupID = SelectedLanguageGroup?.ID ?? -2, AssignTo = SelectedAssignToType, UserID = selectedUserID }, false);
            }
            else if (!string.IsNullOrWhiteSpace(customUserName))
            {
                _brilevioDataObject.AddUpdateAssignment(new Assignment { ID = _brilevioDataObject.AssignmentNextID(), Date = SelectedDisplayWeekendSchedule.Date, Type = _selectedAssignmentType, LanguageGroupID = SelectedLanguageGroup?.ID ?? -2, AssignTo = SelectedAssignToType, UserName = customUserName }, false);
            }

            SetPublicTalkIncomingSchedule();

            SelectedUser = null;
        }


        /// <summary>
        /// Types not listed here, including the local public talk, leave the previous title in
        /// place. The custom part titles come from the congregation's schedule settings, not from
        /// the program texts.
        /// </summary>
        private void SetAssignmentTitle(AssignmentTypes assignmentType)
        {
            if (assignmentType == AssignmentTypes.Chairman)
            {
                AssignmentTitle = _brilevioDataObject.ProgramUI.Chairman;
            }
            else if (assignmentType == AssignmentTypes.WatchtowerReader)
            {
                AssignmentTitle = _brilevioDataObject.ProgramUI.WatchtowerReader;
            }
            else if (assignmentType == AssignmentTypes.Hospitality)
            {
                AssignmentTitle = _brilevioDataObject.ProgramUI.Hospitality;
            }
            else if (assignmentType == AssignmentTypes.CustomWeekend1)
            {
                AssignmentTitle = _brilevioDataObject.CongregationSchedule.CustomWeekendAssignment1;
            }
            else if (assignmentType == AssignmentTypes.CustomWeekend2)
            {
                AssignmentTitle = _brilevioDataObject.CongregationSchedule.CustomWeekendAssignment2;
            }
        }

        public ICommand NewPublicSpeakerSharingRequest
        {
            get { return new RelayCommand(NewPublicSpeakerSharingRequestExecute, CanNewPublicSpeakerSharingRequestExecute); }
        }

        private bool CanNewPublicSpeakerSharingRequestExecute()
        {
            return SelectedPublicSpeakerCongregation != null;
        }
        /// <summary>
        /// Starts a new sharing request for the selected week. A talk already scheduled for today
        /// or later is removed after confirmation. A talk on a past week is kept, and the past-date
        /// check below then stops the request.
        /// </summary>
        private void NewPublicSpeakerSharingRequestExecute()
        {
            var existingSchedule = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);

            if (existingSchedule != null && SelectedDisplayWeekendSchedule.Date.Date >= DateTime.Now.Date)
            {
                var ok = new CustomQuestionMediumView(_brilevioDataObject.ProgramUI.PublicSpeakerSharingAlreadyScheduledPublicTalkWillRemove, _brilevioDataObject.ProgramUI.AreYouSure, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                // Declining keeps the scheduled talk and cancels the request.
                if (ok == true) _brilevioDataObject.DeleteAssignment(existingSchedule.ID); else return;
            }

            // DateTime.MinValue for an out-of-range index always counts as past, so the error
            // below is shown.
            SelectedPublicSpeakerRequestDate = SelectedDisplayWeekendScheduleIndex >= 0 && SelectedDisplayWeekendScheduleIndex < PublicTalkIncomingSchedule.Count() ? PublicTalkIncomingSchedule[SelectedDisplayWeekendScheduleIndex].Date : DateTime.MinValue;
            if (SelectedPublicSpeakerRequestDate.Date < DateTime.Now.Date)
            {
                var viewError = new CustomErrorSmallView(_brilevioDataObject.ProgramUI.PublicSpeakerSharingRequestInPast, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                return;
            }

            PublicTalkPersonView?.Close();

            // Signals listeners to begin the new request after the talk dialog has closed.
            RaisePropertyChanged("ProcessOutgoingNewRequest");
        }

        public ICommand ClearPerson
        {
            get { return new RelayCommand(ClearPersonExecute, CanClearPersonExecute); }
        }

        private bool CanClearPersonExecute()
        {
            // Enabled when any speaker field is filled and no sharing request locks the week.
            return (SelectedPublicSpeakerCongregation != null || SelectedPublicSpeaker != null || VisitingSpeakerName != "" || VisitingSpeakerCongregation != "") && CanEditSpeakerAndOutline;
        }
        private void ClearPersonExecute()
        {
            SelectedPublicSpeakerCongregation = null;
            SelectedPublicSpeaker = null;
            VisitingSpeakerName = "";
            VisitingSpeakerCongregation = "";
        }

        public ICommand ClearOutline
        {
            get { return new RelayCommand(ClearOutlineExecute, CanClearOutlineExecute); }
        }

        private bool CanClearOutlineExecute()
        {
            return (SelectedOutline != null || SpecialTalkTheme != "") && CanEditSpeakerAndOutline;
        }
        private void ClearOutlineExecute()
        {
            SelectedOutline = null;
            SpecialTalkTheme = "";
        }

        public ICommand ClearSelectedUser
        {
            get { return new RelayCommand(ClearSelectedUserExecute, CanClearSelectedUserExecute); }
        }

        private bool CanClearSelectedUserExecute()
        {
            return SelectedUser != null;
        }
        private void ClearSelectedUserExecute()
        {
            CustomUserName = "";
            SelectedUser = null;
        }

        public ICommand AutoAssign
        {
            get { return new RelayCommand(AutoAssignExecute, CanAutoAssignExecute); }
        }

        private bool CanAutoAssignExecute()
        {
            return SelectedDisplayWeekendSchedule != null && _brilevioDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _brilevioDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// The dialog sets SelectedAssignToType, the weeks and the part flags. Filling starts from
        /// the selected week, and a FreeText choice does nothing because auto-assign stores IDs.
        /// </summary>
        private void AutoAssignExecute()
        {
            var ok = new PublicTalksLocalAssignmentsAutoAssignView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (ok == true && (SelectedAssignToType == AssignToTypes.Person || SelectedAssignToType == AssignToTypes.FieldServiceGroup || SelectedAssignToType == AssignToTypes.OtherGroup))
            {
                UpdatedDate = SelectedDisplayWeekendSchedule.Date;
                SetAutoAssign((DateTime)UpdatedDate, AutoAssignWeeks, AutoAssignChairman, AutoAssignWatchtowerReader, AutoAssignCustom1, AutoAssignCustom2, AutoAssignHospitality);
                SetPublicTalkIncomingSchedule();
            }
        }

        public ICommand Swap
        {
            get { return new RelayCommand(SwapExecute, CanSwapExecute); }
        }

        private bool CanSwapExecute()
        {
            return SelectedDisplayWeekendSchedule != null && _brilevioDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _brilevioDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// Lets the user exchange the local talks of two weeks, preset to the selected week and the
        /// one after. Either side may have no assignment, which turns the exchange into a move.
        /// </summary>
        private void SwapExecute()
        {
            SwapDatesDisplay.Clear();
            var swapDates = new List<DateTime>();
            // The first and last rows bound the dates offered.
            var startDate = PublicTalkIncomingSchedule.FirstOrDefault().Date;
            var lastDate = PublicTalkIncomingSchedule.LastOrDefault().Date;

            // Every Saturday from the first row up to and including the last one is offered.
            // This includes Saturdays the schedule hides for lack of a meeting record. Four rows a
            // week apart give four choices.
            for (DateTime date = startDate; date <= lastDate; date = date.AddDays(7))
            {
                var item = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date, _brilevioDataObject);
                SwapDatesDisplay.Add(item.ToString(_brilevioDataObject.Settings.ShortDateFormat));
                swapDates.Add(date);
            }

            // IndexOf gives -1 when the date is absent. When the selected row is the last one,
            // the following Saturday is not in swapDates.
            SelectedSwapFromDateIndex = swapDates.IndexOf(SelectedDisplayWeekendSchedule.Date);
            SelectedSwapToDateIndex = swapDates.IndexOf(SelectedDisplayWeekendSchedule.Date.AddDays(7));

            var ok = new PublicTalksLocalSwapView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (ok == true)
            {
                ok = new CustomAreYouSure
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                // Both indices must be valid, and -1 from IndexOf on either side skips the
                // exchange.
                if (ok == true && SelectedSwapFromDateIndex >= 0 && SelectedSwapToDateIndex >= 0)
                {
                    var fromAssignment = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == swapDates[SelectedSwapFromDateIndex].Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
                    var toAssignment = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == swapDates[SelectedSwapToDateIndex].Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);

                    // Talks tied to a sharing request cannot be moved. Only a warning is shown and
                    // nothing changes.
                    if (fromAssignment != null && fromAssignment.RequestID != 0 || toAssignment != null && toAssignment.RequestID != 0)
                    {
                        new CustomWarningInformationView(_brilevioDataObject.ProgramUI.PublicSpeakerSharingCannotSwap)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    }
                    else
                    {
                        // Exchanges only the dates of the two assignments. The other weekend parts
                        // and the weekend meeting records stay on their weeks.
                        if (fromAssignment != null) fromAssignment.Date = swapDates[SelectedSwapToDateIndex];
                        if (toAssignment != null) toAssignment.Date = swapDates[SelectedSwapFromDateIndex];
                        SetPublicTalkIncomingSchedule();
                    }
                }
            }
        }

        public ICommand EditPastHistory
        {
            get { return new RelayCommand(EditPastHistoryExecute, CanEditPastHistoryExecute); }
        }

        private bool CanEditPastHistoryExecute()
        {
            return _brilevioDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _brilevioDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// The history editor works on the shared picker state through its own commands. The
        /// selected past row is cleared when it closes, whatever the result.
        /// </summary>
        private void EditPastHistoryExecute()
        {
            var ok = new PublicTalksLocalEnterPastHistoryView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            SelectedPastHistory = null;
        }

        public ICommand UpdatePublicTalkHistory
        {
            get { return new RelayCommand(UpdatePublicTalkHistoryExecute, CanUpdatePublicTalkHistoryExecute); }
        }

        private bool CanUpdatePublicTalkHistoryExecute()
        {
            return SelectedPastHistory != null && SelectedPastHistoryOutline != null;
        }
        /// <summary>
        /// Writes the edited past row back to the data. When the speaker is marked unknown, or no
        /// congregation is chosen, the visiting speaker name becomes the localized "Unknown". That
        /// keeps the record non-empty even without a speaker.
        /// </summary>
        private void UpdatePublicTalkHistoryExecute()
        {
            int newOutlineNumber = 0;
            string newPublicSpeakerCongregationID = "";
            int newPublicSpeakerID = 0;
            string newVisitingSpeakerName = "";

            if (SelectedPastHistoryOutline != null)
            {
                newOutlineNumber = SelectedPastHistoryOutline.Number;
            }

            // An unknown speaker leaves congregation and speaker at their empty defaults even if
            // they are still selected in the picker.
            if (!PastHistoryPublicSpeakerUnknown)
            {
                if (SelectedPublicSpeakerCongregation != null)
                {
                    newPublicSpeakerCongregationID = SelectedPublicSpeakerCongregation.ID;
                }

                if (SelectedPublicSpeaker != null)
                {
                    newPublicSpeakerID = SelectedPublicSpeaker.PersonID;
                }
            }

            if (PastHistoryPublicSpeakerUnknown || newPublicSpeakerCongregationID == "")
            {
                 newVisitingSpeakerName = _brilevioDataObject.CongregationLanguageUI.Unknown;
            }

            // Update
            var ass = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedPastHistory.Date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
            // An existing record has only these four fields overwritten. Its song, notes and other
            // fields are kept.
            if (ass != null)
            {
                ass.PublicSpeakerCongregationID = newPublicSpeakerCongregationID;
                ass.UserID = newPublicSpeakerID;
                ass.OutlineNumber = newOutlineNumber;
                ass.VisitingSpeakerName = newVisitingSpeakerName;
            } else {
                ass = new Assignment { ID = _brilevioDataObject.AssignmentNextID(), Date = SelectedPastHistory.Date, Type = AssignmentTypes.LocalPublicTalk, PublicSpeakerCongregationID = newPublicSpeakerCongregationID, UserID = newPublicSpeakerID, LanguageGroupID = SelectedLanguageGroup?.ID ?? -2, OutlineNumber = newOutlineNumber, VisitingSpeakerName = newVisitingSpeakerName };
                _brilevioDataObject.AddUpdateAssignment(ass, false);
            }
           
            SetPublicTalkPastHistoryList();
        }

        public ICommand DeletePublicTalkHistory
        {
            get { return new RelayCommand(DeletePublicTalkHistoryExecute, CanDeletePublicTalkHistoryExecute); }
        }

        private bool CanDeletePublicTalkHistoryExecute()
        {
            return SelectedPastHistory != null;
        }
        private void DeletePublicTalkHistoryExecute()
        {
            // Every matching record is removed, duplicates included. ToList takes a copy first, so
            // deleting does not disturb the enumeration.
            var ass = _brilevioDataObject.AssignmentsList.Where(x => x.Date.Date == SelectedPastHistory.Date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID).ToList();

            foreach (var item in ass)
            {
                _brilevioDataObject.DeleteAssignment(item.ID);
            }

            SetPublicTalkPastHistoryList();
        }

        /// <summary>
        /// Rebuilds the rows and then resolves the selected index against the new rows. Reversing
        /// the two steps would select a week in the old list.
        /// </summary>
        public void SetPublicTalkIncomingSchedule(bool navigateToPublicTalksLocal = false)
        {
            IsNavigateToPublicTalksLocal = navigateToPublicTalksLocal;
            ProcessSetPublicTalkIncomingSchedule();
            SetDefaultSelectedDisplayWeekendScheduleIndex(navigateToPublicTalksLocal);
        }

        /// <summary>
        /// Sets the control properties to reflect the currently selected weekend assignments
        /// </summary>
        private void SetWeekendAssignments()
        {
            // Everything is reset first so that a week without a given part shows null. When two
            // records share a type, the later one wins.
            PublicSpeakerAssignment = WeekendChairmanAssignment = WatchtowerReaderAssignment = CustomWeekendAssignment1 = CustomWeekendAssignment2 = HospitalityAssignment = null;

            if (SelectedDisplayWeekendSchedule != null)
            {
                // Update selected User Assignments details
                foreach (var item in _brilevioDataObject.AssignmentsList.Where(x => x.LanguageGroupID == SelectedLanguageGroup?.ID && x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date))
                {
                    if (item.Type == AssignmentTypes.LocalPublicTalk)
                    {
                        PublicSpeakerAssignment = item;
                    }
                    else if (item.Type == AssignmentTypes.Chairman)
                    {
                        WeekendChairmanAssignment = item;
                    }
                    else if (item.Type == AssignmentTypes.WatchtowerReader)
                    {
                        WatchtowerReaderAssignment = item;
                    }
                    else if (item.Type == AssignmentTypes.CustomWeekend1)
                    {
                        CustomWeekendAssignment1 = item;
                    }
                    else if (item.Type == AssignmentTypes.CustomWeekend2)
                    {
                        CustomWeekendAssignment2 = item;
                    }
                    else if (item.Type == AssignmentTypes.Hospitality)
                    {
                        HospitalityAssignment = item;
                    }
                }
            }
        }
        /// <summary>
        /// Builds one row per Saturday that has a weekend meeting record for the selected group.
        /// The range starts at the Saturday GetNextWeekday returns for today minus the
        /// previous-months setting and ends at today plus the future-months setting. For example, 1
        /// month back and 3 ahead gives about 17 Saturdays, fewer when records are missing.
        /// </summary>
        private void ProcessSetPublicTalkIncomingSchedule()
        {
            var incomingSchedule = new ObservableCollection<DisplayWeekendSchedule>();
            // Filtered once by group. The per-date filter inside the loop then reuses this query.
            var assignments = _brilevioDataObject.AssignmentsList.Where(x => x.LanguageGroupID == SelectedLanguageGroup?.ID);

            for (DateTime date = HelperMethods.GetNextWeekday(DateTime.Today.AddMonths(-_brilevioDataObject.Settings.PreviousMonthsToShowOnSchedule), DayOfWeek.Saturday); date <= DateTime.Today.AddMonths(_brilevioDataObject.Settings.FutureMonthsToShowOnSchedule); date = date.AddDays(7))
            {
                // Get assignments for the current date
                Assignment publicTalkAssignment = null;
                Assignment chairmanAssignment = null;
                Assignment watchTowerReaderAssignment = null;
                Assignment cw1Assignment = null;
                Assignment cw2Assignment = null;
                Assignment hospitalityAssignment = null;
                foreach (var item in assignments.Where(x => x.Date.Date == date.Date))
                {
                    if (item.Type == AssignmentTypes.LocalPublicTalk)
                    {
                        publicTalkAssignment = item;
                    }
                    else if (item.Type == AssignmentTypes.Chairman)
                    {
                        chairmanAssignment = item;
                    }
                    else if (item.Type == AssignmentTypes.WatchtowerReader)
                    {
                        watchTowerReaderAssignment = item;
                    }
                    else if (item.Type == AssignmentTypes.CustomWeekend1)
                    {
                        cw1Assignment = item;
                    }
                    else if (item.Type == AssignmentTypes.CustomWeekend2)
                    {
                        cw2Assignment = item;
                    }
                    else if (item.Type == AssignmentTypes.Hospitality)
                    {
                        hospitalityAssignment = item;
                    }
                }

                string publicSpeakerName = "";
                string congregation = "";
                string talk = "";
                int? song = null;
                string notes = "";
                bool hasNotes = false;
                string speakerContactDetails = "";

                // Sharing requests belong to the main congregation, so a language group's rows
                // always show NotRequested.
                var publicSpeakerSharingRequestStatus = PublicSpeakerRequestStatuses.NotRequested;
                if (!IsLanguageGroupSelected)
                {
                    // Only the first active request naming this date is used.
                    var activeSharingRequest = _brilevioDataObject.PublicSpeakerRequestsList.FirstOrDefault(x => x.RequesterCongregationID == _brilevioDataObject.Congregation.ID && x.RequestStatus != PublicSpeakerRequestStatuses.RepliedNoApprovals && x.RequestStatus != PublicSpeakerRequestStatuses.Cancelled && x.RequestedDates.Contains(date.Date));
                    if (activeSharingRequest != null)
                    {
                        if (activeSharingRequest.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || activeSharingRequest.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                        {
                            // A confirmed request only marks the status. Speaker and talk text
                            // then come from the assignment below.
                            if (activeSharingRequest.PublicSpeakerRequestApprovals.Any(x => x.Date.Date == date.Date && x.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                            {
                                publicSpeakerSharingRequestStatus = activeSharingRequest.RequestStatus;
                            }
                        }
                        else if (activeSharingRequest.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || activeSharingRequest.RequestStatus == PublicSpeakerRequestStatuses.Edited || activeSharingRequest.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                        {
                            congregation = _brilevioDataObject.GetPublicSpeakerCongregationName(activeSharingRequest.RequestedCongregationID);
                            publicSpeakerSharingRequestStatus = activeSharingRequest.RequestStatus;
                            talk = HelperMethods.GetPublicSpeakerRequestStatusText(_brilevioDataObject, activeSharingRequest, false);

                            // One approval gives that speaker and prefixes the status text with
                            // its outline number, as in "<outline> - <status>". Otherwise one
                            // requested speaker gives its first outline, and any other count shows
                            // the localized multiple-persons text.
                            if (activeSharingRequest.PublicSpeakerRequestApprovals.Count() == 1)
                            {
                                var a = activeSharingRequest.PublicSpeakerRequestApprovals.FirstOrDefault();
                                if (a != null)
                                {
                                    publicSpeakerName = _brilevioDataObject.GetPublicSpeakerName(a.SpeakerID);
                                    talk = a.Outline.ToString() + " - " + talk;
                                }
                            }
                            else if (activeSharingRequest.RequestedSpeakersAndOutlines.Count() == 1)
                            {
                                var a = activeSharingRequest.RequestedSpeakersAndOutlines.FirstOrDefault();
                                if (a != null)
                                {
                                    publicSpeakerName = _brilevioDataObject.GetPublicSpeakerName(a.SpeakerID);
                                    talk = a.Outlines.FirstOrDefault().ToString() + " - " + talk;
                                }
                            }
                            else
                            {
                                publicSpeakerName = _brilevioDataObject.ProgramUI.MultiplePersons;
                            }
                        }
                    }
                }

                // A saved assignment overrides any name and talk text taken from the request.
                if (publicTalkAssignment != null)
                {
                    // Speakers from our own congregation are named from the person list and others
                    // from the public speaker list, each with its own contact lookup.
                    if (publicTalkAssignment.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                    {

                        publicSpeakerName = _brilevioDataObject.GetPersonName(publicTalkAssignment.UserID, NameFormats.DisplayName);
                        speakerContactDetails = _brilevioDataObject.GetPersonContactDetails(publicTalkAssignment.SpeakerID);
                    }
                    else
                    {
                        publicSpeakerName = _brilevioDataObject.GetPublicSpeakerName(publicTalkAssignment.SpeakerID, NameFormats.DisplayName, publicTalkAssignment);
                        speakerContactDetails = _brilevioDataObject.GetPublicSpeakerContactDetails(publicTalkAssignment.SpeakerID);
                    }

                    // A typed congregation name takes priority over the congregation ID lookup.
                    if (!string.IsNullOrWhiteSpace(publicTalkAssignment.OtherCongregationName))
                    {
                        congregation = publicTalkAssignment.OtherCongregationName;
                    }
                    else
                    {
                        congregation = _brilevioDataObject.GetPublicSpeakerCongregationName(publicTalkAssignment.PublicSpeakerCongregationID, publicTalkAssignment);
                    }

                    // A special theme takes priority over the numbered outline text.
                    if (!string.IsNullOrWhiteSpace(publicTalkAssignment.OutlineName))
                    {
                        talk = publicTalkAssignment.OutlineName;
                    }
                    else
                    {
                        talk = _brilevioDataObject.GetPublicTalkOutlineText(DateTime.MinValue, publicTalkAssignment, false, false);
                    }

                    song = publicTalkAssignment.Song;
                    notes = publicTalkAssignment.Notes;
                    hasNotes = !string.IsNullOrWhiteSpace(publicTalkAssignment.Notes);
                }

                // "-2" is used when no group is selected.
                var languageGroupID = SelectedLanguageGroup?.ID ?? -2;
                var wmSchedule = _brilevioDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date.Date == date.Date && x.LanguageGroupID == languageGroupID);

                // Weeks without a record are skipped, so a row index is not a week offset from the
                // start date.
                if (wmSchedule != null)
                {
                    var newRow = new DisplayWeekendSchedule()
                    {
                        Date = date,
                        PublicSpeakerName = publicSpeakerName,
                        PublicSpeakerAway = _brilevioDataObject.IsAwayForAssignmentOrDuty(null, publicTalkAssignment, null),
                        PublicSpeakerContactDetails = speakerContactDetails,
                        Congregation = congregation,
                        PublicTalk = talk,
                        OpeningSong = song,
                        NotesDisplay = notes,
                        HasNotes = hasNotes,
                        SpeakerConfirmed = wmSchedule.SpeakerConfirmed,
                        HospitalityStatus = wmSchedule.HospitalityStatus,
                        ChairmanName = _brilevioDataObject.GetAssignmentName(chairmanAssignment),
                        ChairmanAway = _brilevioDataObject.IsAwayForAssignmentOrDuty(null, chairmanAssignment, null),
                        WatchtowerReaderName = _brilevioDataObject.GetAssignmentName(watchTowerReaderAssignment),
                        WatchtowerReaderAway = _brilevioDataObject.IsAwayForAssignmentOrDuty(null, watchTowerReaderAssignment, null),
                        Custom1Name = _brilevioDataObject.GetAssignmentName(cw1Assignment),
                        Custom1Away = _brilevioDataObject.IsAwayForAssignmentOrDuty(null, cw1Assignment, null),
                        Custom2Name = _brilevioDataObject.GetAssignmentName(cw2Assignment),
                        Custom2Away = _brilevioDataObject.IsAwayForAssignmentOrDuty(null, cw2Assignment, null),
                        HospitalityName = _brilevioDataObject.GetAssignmentName(hospitalityAssignment),
                        HospitalityAway = _brilevioDataObject.IsAwayForAssignmentOrDuty(null, hospitalityAssignment, null),
                        HasEvent = HelperMethods.GetCongregationEventThisWeekend(_brilevioDataObject, date, SelectedLanguageGroup?.ID ?? -2) != null,
                        NoMeeting = wmSchedule.NoMeeting,
                        PublicSpeakerSharingRequestStatus = publicSpeakerSharingRequestStatus
                    };

                    incomingSchedule.Add(newRow);
                }
            }

            // The collection is replaced as a whole and raises a single change notification. Any
            // selected index must then be recomputed, which SetPublicTalkIncomingSchedule does.
            PublicTalkIncomingSchedule = incomingSchedule;
        }

        /// <summary>
        /// Rebuilds the congregation list in place. Our own congregation comes first, since
        /// ordering descending by a bool puts true first, and the rest follow by name. A
        /// congregation survives the filters only when at least one of its speakers matches.
        /// </summary>
        private void SetPublicSpeakerCongregationList()
        {
            PublicSpeakerCongregationList.Clear();

            foreach (var pullicSpeakerCong in _brilevioDataObject.PublicSpeakerCongregationsWithSelf.Where(x => x != null && (x.CircuitID == SelectedCircuitID || SelectedCircuitID == "0001-0001")).OrderByDescending(x => x.ID == _brilevioDataObject.Congregation.ID).ThenBy(x => x.Name))
            {
                // Skip disabled Circuits if Circuit = All
                if (SelectedCircuitID == "0001-0001")
                {
                    // Only applied for the all-circuits value. A congregation whose circuit is not
                    // found is kept.
                    var circ = _brilevioDataObject.CircuitsList.FirstOrDefault(x => x.ID == pullicSpeakerCong.CircuitID);
                    if (circ != null && circ.Disabled) continue;
                }

                if (FilterBySelectedOutline && SelectedOutline != null)
                {
                    // Our own congregation is tested against its local talk speakers, and others
                    // against the public speaker list.
                    if (pullicSpeakerCong.ID == _brilevioDataObject.Congregation.ID)
                    {
                        if (!_brilevioDataObject.PersonsList.Any(x => x.UseForPublicTalksLocal && x.PublicTalkNumbersCanGive.Contains(SelectedOutline.Number))) continue;
                    }
                    else
                    {
                        if (!_brilevioDataObject.PublicSpeakersList.Any(x => x.CongregationID == pullicSpeakerCong.ID && x.PublicTalkNumbersCanGive.Contains(SelectedOutline.Number))) continue;
                    }
                }


                if (!string.IsNullOrWhiteSpace(PublicSpeakerSearchText))
                {
                    if (pullicSpeakerCong.ID == _brilevioDataObject.Congregation.ID)
                    {
                        // Case-insensitive match, since both sides are upper-cased, on either
                        // display name or full name.
                        if (!_brilevioDataObject.PersonsList.Any(x => x.UseForPublicTalksLocal && (x.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || x.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())))) continue;
                    }
                    else
                    {
                        if (!_brilevioDataObject.PublicSpeakersList.Any(x => x.CongregationID == pullicSpeakerCong.ID && (x.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || x.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())))) continue;
                    }
                }

                PublicSpeakerCongregationList.Add(pullicSpeakerCong);
            }
        }

        /// <summary>
        /// Builds the speaker list for the selected congregation, or an empty list when none is
        /// selected. Our own congregation uses persons set for local or away talks, and others use
        /// the public speakers with that congregation ID. Outline and search filters then narrow
        /// it.
        /// </summary>
        public void SetPublicSpeakers(bool sortByRecent = false)
        {
            PublicSpeakers.Clear();

            var speakers = new List<Person>();

            if (SelectedPublicSpeakerCongregation != null)
            {
                speakers = SelectedPublicSpeakerCongregation.ID == _brilevioDataObject.Congregation.ID ? _brilevioDataObject.PersonsListHere.Where(x => x.UseForPublicTalksAway || x.UseForPublicTalksLocal).ToList() : _brilevioDataObject.PublicSpeakersList.Where(x => x.CongregationID == SelectedPublicSpeakerCongregation.ID).ToList();

                if (FilterBySelectedOutline && SelectedOutline != null)
                {
                    speakers = speakers.Where(x => x.PublicTalkNumbersCanGive.Contains(SelectedOutline.Number)).ToList();
                }

                if (!string.IsNullOrWhiteSpace(PublicSpeakerSearchText))
                {
                    speakers = speakers.Where(x => x.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || x.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())).ToList();
                }
            }

            // Ascending by the value GetRecentAssignmentPT returns for each speaker. Otherwise the
            // source order is kept.
            if (sortByRecent)
            {
                PublicSpeakers = speakers.OrderBy(x => _brilevioDataObject.GetRecentAssignmentPT(x.PersonID)).ToObservableCollection();
            }
            else
            {
                PublicSpeakers = speakers.ToObservableCollection();
            }
        }

        /// <summary>
        /// Recomputes, for each outline, when it was last given for the selected group and by whom,
        /// then picks the list the outline filter asks for. LastGiven is cleared first, so dates
        /// from another group or an earlier run do not remain.
        /// </summary>
        public void SetCongregationPublicTalkHistory()
        {
            var allOutlines = _brilevioDataObject.ProgramLanguageOutlines.ToList();
            foreach (var item in allOutlines)
            {
                item.LastGiven = null;
            }

            foreach (var assignment in _brilevioDataObject.AssignmentsList.Where(x => x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID).ToList())
            {
                var outline = allOutlines.FirstOrDefault(x => x.Number == assignment.OutlineNumber);
                if (outline == null) continue;
                // Keeps only the newest date per outline. For an outline given in two years, the
                // later assignment sets both the date and the last name.
                if (outline.LastGiven.HasValue && outline.LastGiven.Value >= assignment.Date) continue;

                outline.LastGiven = assignment.Date;

                // Who gave it and where from
                if (!string.IsNullOrWhiteSpace(assignment.PublicSpeakerCongregationID) && assignment.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                {
                    outline.LastGivenName = _brilevioDataObject.GetPersonLastName(assignment.SpeakerID);
                }
                else
                {
                    outline.LastGivenName = _brilevioDataObject.GetPublicSpeakerLastName(assignment.SpeakerID, assignment);
                }
            }

            if (SelectedPublicTalkOutlineFilter > 1)
            {
                // Outlines never given always pass. With filter 3 the cutoff is two years ago, so
                // only outlines last given on or before that date remain.
                CongregationPublicTalkHistory = allOutlines.Where(x => x.LastGiven == null || x.LastGiven <= DateTime.Now.AddYears(1 - SelectedPublicTalkOutlineFilter)).ToList();
            }
            else if (SelectedPublicTalkOutlineFilter == 1 && SelectedPublicSpeaker != null)
            {
                // Filter 1 without a selected speaker falls through to all outlines.
                CongregationPublicTalkHistory = allOutlines.Where(x => SelectedPublicSpeaker.PublicTalkNumbersCanGive.Any(y => y == x.Number)).ToList();
            }
            else
            {
                CongregationPublicTalkHistory = allOutlines;
            }            
        }

        /// <summary>
        /// Lists candidates for one weekend part on a date, each with its most recent date for that
        /// part, oldest first. Persons get a warning flag and text, and groups are listed whole.
        /// </summary>
        private List<SelectUserAssignment> GetAssignmentUserList(DateTime date, AssignmentTypes assignmentType, AssignToTypes assignToType = AssignToTypes.Person, bool autoAssign = false)
        {
            IEnumerable<Person> query = null;
            if (assignmentType == AssignmentTypes.Chairman)
            {
                // With the no-group ID (-2), persons limited to language group meetings are left
                // out; otherwise the person must belong to the selected group.
                query = _brilevioDataObject.PersonsListHere.Where(x => x.UseForWeekendChairman && (SelectedLanguageGroup.ID == -2 && !x.UseForLanguageGroupOnlyWeekend || (SelectedLanguageGroup.PersonsInGroup.Contains(x.ID))));
            }
            else if (assignmentType == AssignmentTypes.WatchtowerReader)
            {
                query = _brilevioDataObject.PersonsListHere.Where(x => x.UseForWatchtowerReader && (SelectedLanguageGroup.ID == -2 && !x.UseForLanguageGroupOnlyWeekend || (SelectedLanguageGroup.PersonsInGroup.Contains(x.ID))));
            }
            else if (assignmentType == AssignmentTypes.CustomWeekend1)
            {
                query = _brilevioDataObject.PersonsListHere.Where(x => x.UseForCustomWeekendAssignment1 && (SelectedLanguageGroup.ID == -2 && !x.UseForLanguageGroupOnlyWeekend || (SelectedLanguageGroup.PersonsInGroup.Contains(x.ID))));
            }
            else if (assignmentType == AssignmentTypes.CustomWeekend2)
            {
                query = _brilevioDataObject.PersonsListHere.Where(x => x.UseForCustomWeekendAssignment2 && (SelectedLanguageGroup.ID == -2 && !x.UseForLanguageGroupOnlyWeekend || (SelectedLanguageGroup.PersonsInGroup.Contains(x.ID))));
            }
            else if (assignmentType == AssignmentTypes.Hospitality)
            {
                query = _brilevioDataObject.PersonsListHere.Where(x => x.UseForHospitality && (SelectedLanguageGroup.ID == -2 && !x.UseForLanguageGroupOnlyWeekend || (SelectedLanguageGroup.PersonsInGroup.Contains(x.ID))));
            }

            if (autoAssign)
            {
                // Auto-assign drops anyone already assigned that weekend, on duty, or away. ToList
                // takes the result so later additions do not change it.
                query = query.Where(x => !HasAssignmentThisWeekend(date, x.PersonID, assignmentType, assignToType) && !HasDutyThisWeekend(date, x) && !_brilevioDataObject.IsAway(x.ID, date)).ToList();
            }

            var userList = new List<SelectUserAssignment>();

            if (assignToType == AssignToTypes.Person)
            {
                // Get Congregation Meeting time for this weekend
                var weekendDateTime = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date, _brilevioDataObject);

                foreach (var item in query)
                {
                    string warningText = "";

                    bool award = false;
                    bool warningPartThisMeeting = false;
                    bool warningDuty = false;

                    // Only one warning is kept, by priority: away first, then another part at this
                    // meeting, then a duty.
                    var awayWarningText = HelperMethods.GetAwayWarningText(_brilevioDataObject, item, weekendDateTime);
                    if (!string.IsNullOrWhiteSpace(awayWarningText))
                    {
                        award = true;
                        warningText = awayWarningText;
                    }
                    else
                    {
                        var warningPartThisMeetingText = HelperMethods.GetExistingPartWarningText(_brilevioDataObject, item, date);
                        if (!string.IsNullOrWhiteSpace(warningPartThisMeetingText))
                        {
                            warningPartThisMeeting = true;
                            warningText = warningPartThisMeetingText;
                        }
                        else
                        {
                            var warningDutyText = HelperMethods.GetExistingDutyWarningText(_brilevioDataObject, item, date);
                            if (!string.IsNullOrWhiteSpace(warningDutyText))
                            {
                                warningDuty = true;
                                warningText = warningDutyText;
                            }
                        }
                    }

                    userList.Add(new SelectUserAssignment
                    {
                        Away = award,
                        WarningPartThisMeeting = warningPartThisMeeting,
                        WarningDuty = warningDuty,
                        WarningText = warningText,

                        PersonID = item.PersonID,
                        FirstName = item.FirstName,
                        LastName = item.LastName,
                        Privilege = item.Privilege,
                        RecentThisAssignment = GetRecentAssignmentDate(item.PersonID, assignmentType, assignToType),
                        PublicTalksCanGive = item.PublicTalksCanGive
                    });
                }
            }
            else if (assignToType == AssignToTypes.FieldServiceGroup)
            {
                // Groups are listed without the person query, so the autoAssign filter does not
                // apply to them.
                foreach (var item in _brilevioDataObject.FieldServiceGroupsList)
                {
                    userList.Add(new SelectUserAssignment
                    {
                        GroupID = item.ID,
                        FirstName = item.Name,
                        RecentThisAssignment = GetRecentAssignmentDate(item.ID, assignmentType, assignToType)
                    });
                }
            }
            else if (assignToType == AssignToTypes.OtherGroup)
            {
                foreach (var item in _brilevioDataObject.OtherGroupsList)
                {
                    userList.Add(new SelectUserAssignment
                    {
                        GroupID = item.ID,
                        FirstName = item.Name,
                        RecentThisAssignment = GetRecentAssignmentDate(item.ID, assignmentType, assignToType)
                    });
                }
            }

            // Null dates sort first, so people never given this part lead the list, followed by
            // the longest since their last turn. Auto-assign takes the first entry.
            return userList.OrderBy(x => x.RecentThisAssignment).ToList();
        }

        /// <summary>
        /// Rebuilds the past-history rows in place, one per Saturday of the chosen month, from the
        /// first Saturday GetNextWeekday returns up to the first of the next month. A month yields
        /// four or five rows. Unlike the incoming schedule, a row is made even with no meeting
        /// record or assignment, so missing weeks can be entered.
        /// </summary>
        private void SetPublicTalkPastHistoryList()
        {
            PublicTalkPastHistoryList.Clear();

            var startDate = HelperMethods.GetNextWeekday(new DateTime(SelectedPastHistoryYear, SelectedPastMonth, 1), DayOfWeek.Saturday);

            for (DateTime date = startDate.Date; date.Date < new DateTime(startDate.AddMonths(1).Year, startDate.AddMonths(1).Month, 1); date = date.AddDays(7))
            {
                string publicSpeakerName = "";
                int publicSpeakerID = 0;
                string publicSpeakerCongregation = "";
                string publicSpeakerCongregationID = "";
                int outlineNumber = 0;
                string talk = "";

                var ass = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
                if (ass != null)
                {
                    publicSpeakerCongregationID = ass.PublicSpeakerCongregationID;
                    publicSpeakerID = ass.UserID;
                    outlineNumber = ass.OutlineNumber;

                    if (ass.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                    {
                        publicSpeakerName = _brilevioDataObject.GetPersonName(ass.UserID, NameFormats.FirstLastName);
                    }
                    else
                    {
                        publicSpeakerName = _brilevioDataObject.GetPublicSpeakerName(ass.SpeakerID, NameFormats.FirstLastName, ass);
                    }

                    if (!string.IsNullOrWhiteSpace(ass.OtherCongregationName))
                    {
                        publicSpeakerCongregation = ass.OtherCongregationName;
                    }
                    else
                    {
                        publicSpeakerCongregation = _brilevioDataObject.GetPublicSpeakerCongregationName(ass.PublicSpeakerCongregationID, ass);
                    }

                    // An assignment with no outline shows "0" here rather than an empty string.
                    talk = ass.OutlineNumber.ToString();
                }
        
                var newRow = new DisplayWeekendSchedule()
                {
                    Date = date,
                    PublicSpeakerName = publicSpeakerName,
                    PublicSpeakerID = publicSpeakerID,
                    Congregation = publicSpeakerCongregation,
                    CongregationID = publicSpeakerCongregationID,
                    OutlineNumber = outlineNumber,
                    PublicTalk = talk
                };

                PublicTalkPastHistoryList.Add(newRow);
            }
        }
        /// <summary>
        /// The congregation is set before the speaker, because its setter refills PublicSpeakers,
        /// which the speaker lookup searches. A null selection leaves the picker state as it was.
        /// </summary>
        private void SetPublicTalkPastHistoryDisplay()
        {
            if (SelectedPastHistory != null)
            {
                SelectedPastHistoryOutline = _brilevioDataObject.ProgramLanguageOutlines.FirstOrDefault(x => x.Number == SelectedPastHistory.OutlineNumber);
                SelectedPublicSpeakerCongregation = _brilevioDataObject.PublicSpeakerCongregationsWithSelf.FirstOrDefault(x => x.ID == SelectedPastHistory.CongregationID);
                // Matched by the person ID kept in the row's PublicSpeakerID.
                SelectedPublicSpeaker = PublicSpeakers.FirstOrDefault(x => x.MatchesPersonIDOrID(SelectedPastHistory.PublicSpeakerID));
            }
        }

        /// <summary>
        /// Latest assignment of this type for this ID and assign-to type, or null when there is
        /// none. The assign-to type matters because person and group IDs share the UserID field.
        /// </summary>
        public DateTime? GetRecentAssignmentDate(int userID, AssignmentTypes assignmentType, AssignToTypes assignToType)
        {
            var recentAssignment = _brilevioDataObject.AssignmentsList.Where(x => x.UserID == userID && x.Type == assignmentType && x.AssignTo == assignToType).OrderByDescending(d => d.Date).FirstOrDefault();
            if (recentAssignment != null) return recentAssignment.Date;

            return null;
        }

        /// <summary>
        /// Latest duty of this type for the user, or null when there is none.
        /// </summary>
        public DateTime? GetRecentDuty(int userID, DutyTypes dutyType)
        {
            var recentDuty = _brilevioDataObject.DutiesList.Where(x => x.UserID == userID && x.Type == dutyType).OrderByDescending(d => d.Date).FirstOrDefault();
            if (recentDuty != null) return recentDuty.Date;

            return null;
        }


        /// <summary>
        /// The Watchtower reader check is stricter. Any assignment that date under any assign-to
        /// type excludes the person, and so does being the Watchtower study conductor. For other
        /// parts, any assignment that date with the same assign-to type excludes them.
        /// </summary>
        private bool HasAssignmentThisWeekend(DateTime date, int personID, AssignmentTypes publicTalkAssignmentType, AssignToTypes assignToType)
        {
            if (publicTalkAssignmentType == AssignmentTypes.WatchtowerReader)
            {
                if (_brilevioDataObject.AssignmentsList.Any(x => x.Date.Date == date.Date && x.UserID == personID) || _brilevioDataObject.Congregation.WatchtowerStudyConductorPersonID == personID)
                {
                    return true;
                }
            }

            if (_brilevioDataObject.AssignmentsList.Any(x => x.Date.Date == date.Date && x.UserID == personID && x.AssignTo == assignToType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A person has a duty that weekend when the duty warning text for that date is not blank.
        /// </summary>
        private bool HasDutyThisWeekend(DateTime date, Person person)
        {
            return !String.IsNullOrWhiteSpace(HelperMethods.GetExistingDutyWarningText(_brilevioDataObject, person, date));
        }

        /// <summary>
        /// Clears the enabled part types from the start date on, then fills them week by week. The
        /// end date is inclusive, so weeksToAutoAssign 3 covers the start week and three more, four
        /// weekends in all. Each new assignment is in the data before the next lookup, so recency
        /// rotates candidates from week to week and a person is not picked twice in one weekend.
        /// </summary>
        public void SetAutoAssign(DateTime startDate, int weeksToAutoAssign, bool autoAssignChairman, bool autoAssignWatchtowerReader, bool autoAssignCustom1, bool autoAssignCustom2, bool autoAssignHospitality)
        {
            ClearFutureAssignments(startDate, autoAssignChairman, autoAssignWatchtowerReader, autoAssignCustom1, autoAssignCustom2, autoAssignHospitality);

            for (DateTime nextDate = startDate; nextDate <= startDate.AddDays(7 * weeksToAutoAssign); nextDate = nextDate.AddDays(7))
            {
                // Dont auto assign if there is a congregation event this weekend
                if (HelperMethods.GetCongregationEventThisWeekend(_brilevioDataObject, nextDate, SelectedLanguageGroup?.ID ?? -2) == null)
                {
                    var assignments = new[] {
                        new { Enabled = autoAssignChairman, Type = AssignmentTypes.Chairman },
                        new { Enabled = autoAssignWatchtowerReader, Type = AssignmentTypes.WatchtowerReader },
                        new { Enabled = autoAssignCustom1, Type = AssignmentTypes.CustomWeekend1 },
                        new { Enabled = autoAssignCustom2, Type = AssignmentTypes.CustomWeekend2 },
                        new { Enabled = autoAssignHospitality, Type = AssignmentTypes.Hospitality }
                    };

                    foreach (var assignment in assignments.Where(x => x.Enabled))
                    {
                        // The first entry is the candidate who had this part least recently. If
                        // nobody qualifies, the part stays empty that week.
                        var person = GetAssignmentUserList(nextDate, assignment.Type, SelectedAssignToType, true).FirstOrDefault();
                        if (person != null)
                        {
                            var selectedUserID = SelectedAssignToType == AssignToTypes.Person ? person.PersonID : person.GroupID;

                            _brilevioDataObject.AddUpdateAssignment(new Assignment { ID = _brilevioDataObject.AssignmentNextID(), Date = nextDate, Type = assignment.Type, LanguageGroupID = SelectedLanguageGroup?.ID ?? -2, AssignTo = SelectedAssignToType, UserID = selectedUserID }, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the candidate list for the current part and assign-to type, clears the input of
        /// the other mode, and attaches a new filtered view to the new list.
        /// </summary>
        private void UpdateSelectUserList()
        {
            if (SelectedDisplayWeekendSchedule == null)
            {
                SelectUserList = new List<SelectUserAssignment>();
            }
            else
            {
                if (SelectedAssignToType == AssignToTypes.FreeText)
                {
                    SelectedUser = null;
                }
                else
                {
                    CustomUserName = "";
                }

                SelectUserList = GetAssignmentUserList(SelectedDisplayWeekendSchedule.Date, _selectedAssignmentType, SelectedAssignToType);
            }

            // The default view is taken for each new list instance, so the filter is attached
            // again every time.
            SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
            SelectUserListView.Filter = FilterSelectUserList;
            SelectUserListView.Refresh();
        }

        /// <summary>
        /// Case-insensitive substring search on "first last". Groups carry only a first name, so
        /// they match on their name.
        /// </summary>
        private bool FilterSelectUserList(object item)
        {
            var selectUserAssignment = item as SelectUserAssignment;
            if (selectUserAssignment == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(SelectUserSearchText))
            {
                return true;
            }

            var fullName = (selectUserAssignment.FirstName + " " + selectUserAssignment.LastName).ToLower();
            var searchText = SelectUserSearchText.ToLower();
            return fullName.Contains(searchText);
        }

        /// <summary>
        /// Deletes from the date on, and only for the part types being auto-assigned, so parts that
        /// are not selected keep their manual choices. Each query is copied with ToList before
        /// deleting so the list is not changed while it is being enumerated.
        /// </summary>
        private void ClearFutureAssignments(DateTime date, bool autoAssignChairman, bool autoAssignWatchtowerReader, bool autoAssignCustom1, bool autoAssignCustom2, bool autoAssignHospitality)
        {
            // First delete all Chairmen assignments on or after this date
            if (autoAssignChairman)
                foreach (var ass in _brilevioDataObject.AssignmentsList.Where(x => x.Date.Date >= date.Date && x.Type == AssignmentTypes.Chairman && x.LanguageGroupID == SelectedLanguageGroup?.ID).ToList())
                {
                    _brilevioDataObject.DeleteAssignment(ass.ID);
                }

            // Delete all WatchtowerReader assignments on or after this date
            if (autoAssignWatchtowerReader)
                foreach (var ass in _brilevioDataObject.AssignmentsList.Where(x => x.Date.Date >= date.Date && x.Type == AssignmentTypes.WatchtowerReader && x.LanguageGroupID == SelectedLanguageGroup?.ID).ToList())
                {
                    _brilevioDataObject.DeleteAssignment(ass.ID);
                }

            // Delete all CustomWeekend1 assignments on or after this date
            if (autoAssignCustom1)
                foreach (var ass in _brilevioDataObject.AssignmentsList.Where(x => x.Date.Date >= date.Date && x.Type == AssignmentTypes.CustomWeekend1 && x.LanguageGroupID == SelectedLanguageGroup?.ID).ToList())
                {
                    _brilevioDataObject.DeleteAssignment(ass.ID);
                }

            // Delete all CustomWeekend2 assignments on or after this date
            if (autoAssignCustom2)
                foreach (var ass in _brilevioDataObject.AssignmentsList.Where(x => x.Date.Date >= date.Date && x.Type == AssignmentTypes.CustomWeekend2 && x.LanguageGroupID == SelectedLanguageGroup?.ID).ToList())
                {
                    _brilevioDataObject.DeleteAssignment(ass.ID);
                }

            // Delete all Hospitality assignments on or after this date
            if (autoAssignHospitality)
                foreach (var ass in _brilevioDataObject.AssignmentsList.Where(x => x.Date.Date >= date.Date && x.Type == AssignmentTypes.Hospitality && x.LanguageGroupID == SelectedLanguageGroup?.ID).ToList())
                {
                    _brilevioDataObject.DeleteAssignment(ass.ID);
                }

            // Refreshes the selected week's part properties so they no longer show deleted
            // assignments.
            RefreshDisplay();
        }

        private void UpdateAssignmentSong(DateTime date, int song)
        {
            var ass = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
            if (ass != null)
            {
                // 0 means no song and is stored as null.
                if (song == 0) ass.Song = null; else ass.Song = song;
            }
        }

        /// <summary>
        /// Does nothing when the weekend has no weekend meeting record.
        /// </summary>
        private void UpdateSpeakerConfirmed(DateTime date, bool speakerConfirmed)
        {
            // The ID is taken with the -2 fallback, in parentheses, so the comparison matches the
            // records of the main congregation.
            var wm = _brilevioDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date.Date == date.Date && x.LanguageGroupID == (SelectedLanguageGroup?.ID ?? -2));
            if (wm != null)
            {
                wm.SpeakerConfirmed = speakerConfirmed;
            }
        }

        /// <summary>
        /// Does nothing when the weekend has no weekend meeting record.
        /// </summary>
        private void UpdateSpeakerAvailableHospitality(DateTime date, bool speakerAvailableHospitality)
        {
            var wm = _brilevioDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date.Date == date.Date && x.LanguageGroupID == (SelectedLanguageGroup?.ID ?? -2));
            if (wm != null)
            {
                wm.HospitalityStatus = speakerAvailableHospitality ? 1 : 0;
            }
        }

        /// <summary>
        /// When the found index equals the current one, the setter does nothing and RefreshDisplay
        /// does not run. A week with no row gives -1 and no selection.
        /// </summary>
        public void SetDefaultSelectedDisplayWeekendScheduleIndex(bool navigateToPublicTalksLocal)
        {
            // Select the last updated weekend, otherwise the coming Saturday
            if (UpdatedDate != null && !navigateToPublicTalksLocal)
            {
                var index = PublicTalkIncomingSchedule.ToList().FindIndex(x => x.Date.Date == ((DateTime)UpdatedDate).Date);
                SelectedDisplayWeekendScheduleIndex = index;
            }
            else
            {
                var index = PublicTalkIncomingSchedule.ToList().FindIndex(x => x.Date.Date == HelperMethods.GetNextWeekday(DateTime.Now.Date, DayOfWeek.Saturday).Date);
                SelectedDisplayWeekendScheduleIndex = index;
            }
        }

        /// <summary>
        /// Loads the week's saved talk into the picker. Everything is reset first, including both
        /// mode flags, so the previous week's choice does not linger. Then outline or theme,
        /// congregation, speaker and visiting speaker are filled from the assignment.
        /// </summary>
        private void SetExistingPublicTalk()
        {
            SelectedPublicSpeakerCongregation = null;
            SelectedPublicSpeaker = null;
            SelectedOutline = null;
            VisitingSpeakerCongregation = SpecialTalkTheme = VisitingSpeakerName = "";
            OtherSpeakerSelected = false;
            SpecialOutlineSelected = false;

            // Check for an existing outline
            var publicTalkAssignment = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
            if (publicTalkAssignment != null)
            {
                // A numbered outline takes priority. A theme is loaded only when the outline
                // number is 0.
                if (publicTalkAssignment.OutlineNumber != 0)
                {
                    SelectedOutline = _brilevioDataObject.ProgramLanguageOutlines.FirstOrDefault(X => X.Number == publicTalkAssignment.OutlineNumber);
                }
                else if (publicTalkAssignment.OutlineName != "")
                {
                    SpecialOutlineSelected = true;
                    SpecialTalkTheme = publicTalkAssignment.OutlineName;
                }

                if (publicTalkAssignment.PublicSpeakerCongregationID != "")
                {
                    SelectedPublicSpeakerCongregation = _brilevioDataObject.PublicSpeakerCongregationsWithSelf.FirstOrDefault(x => x.ID == publicTalkAssignment.PublicSpeakerCongregationID);

                    // The speaker is searched in PublicSpeakers, which the congregation setter has
                    // just filled. The match needs both person ID and congregation ID.
                    if (SelectedPublicSpeakerCongregation != null && publicTalkAssignment.UserID != 0)
                    {
                        SelectedPublicSpeaker = PublicSpeakers.FirstOrDefault(x => x.PersonID == publicTalkAssignment.UserID && x.CongregationID == publicTalkAssignment.PublicSpeakerCongregationID);
                    }
                }

                // A typed congregation or visiting speaker switches to visiting mode. This can sit
                // alongside a listed congregation loaded above.
                if (!string.IsNullOrWhiteSpace(publicTalkAssignment.OtherCongregationName) || !string.IsNullOrWhiteSpace(publicTalkAssignment.VisitingSpeakerName))
                {
                    OtherSpeakerSelected = true;
                    VisitingSpeakerCongregation = publicTalkAssignment.OtherCongregationName;
                    VisitingSpeakerName = publicTalkAssignment.VisitingSpeakerName;
                }
            }
        }

        /// <summary>
        /// Loads the selected week's meeting record and the talk speaker's contact details and
        /// email. Both are reset first, so a week without a talk shows none.
        /// </summary>
        private void SetSelectedWeekendMeetingSchedulePublicSpeakerAssignmentAndRequest()
        {
            SelectedPublicSpeakerContactDetails = _selectedPublicSpeakerEmail = "";

            if (SelectedDisplayWeekendSchedule != null)
            {
                var languageGroupID = SelectedLanguageGroup?.ID ?? -2;
                // The language group is matched by its ID, as in the schedule rows.
                SelectedWeekendMeetingSchedule = _brilevioDataObject.WeekendMeetingSchedules.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && x.LanguageGroupID == languageGroupID);

                var a = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && x.Type == AssignmentTypes.LocalPublicTalk && x.LanguageGroupID == SelectedLanguageGroup?.ID);
                if (a != null)
                {
                    SelectedPublicSpeakerContactDetails = _brilevioDataObject.GetPublicSpeakerContactDetails(a.SpeakerID);
                    _selectedPublicSpeakerEmail = _brilevioDataObject.GetPublicSpeakerEmail(a.SpeakerID);
                }
            }
        }

        /// <summary>
        /// Reloads the week's part assignments and raises every property derived from the selected
        /// row, so the panels follow the new selection. It also ends a navigation-triggered rebuild
        /// by clearing IsNavigateToPublicTalksLocal.
        /// </summary>
        private void RefreshDisplay()
        {
            SetWeekendAssignments();
            RaisePropertyChanged("SpecialEvent");
            RaisePropertyChanged("SpecialEventName");
            RaisePropertyChanged("IsCOEvent");
            RaisePropertyChanged("DisplayDate");
            RaisePropertyChanged("CanSelectSong");
            RaisePropertyChanged("SpeakerConfirmed");
            RaisePropertyChanged("SelectedPublicSpeakerAssignmentNotes");
            RaisePropertyChanged("SpeakerAvailableHospitality");
            RaisePropertyChanged("SelectedSongIndex");
            RaisePropertyChanged("CanSendEmailReminderConfirmationOrInvitation");
            IsNavigateToPublicTalksLocal = false;
        }
    }
}
