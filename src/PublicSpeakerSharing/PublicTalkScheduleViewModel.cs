/*
 * Backs the weekend-meeting schedule screen: it builds one DisplayWeekendSchedule row for each
 * weekend in the shown range that has a WeekendMeetingSchedule, and it edits the public talk,
 * chairman, reader, custom and hospitality duties of the selected row. All data lives in the
 * shared CongregationDataViewModel. Edits change its Assignment and schedule objects in place, and
 * then CommitChange rebuilds the rows and reselects the week stored in UpdatedDate. Changing the
 * selected row index loads that weekend's schedule and assignments into the detail properties, and
 * the modal dialogs opened with this object as DataContext read and write those same properties.
 * Person pickers and auto-assign share LoadSelectUserList, which puts first the candidates who
 * have gone longest without the duty.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

#endregion

namespace PublicSpeakerSharing
{
    internal sealed partial class PublicTalkScheduleViewModel : ObservableObject
    {
        /// <summary>
        /// Held from the moment SelectPublicSpeakerTalk opens the editor window until the OK or
        /// sharing command closes it. It is only assigned when no open request was found for the
        /// week, so both of those commands call Close through ?. in case it is null.
        /// </summary>
        private UpdatePublicSpeakerTalkWindow updatePublicSpeakerTalkWindow;

        #region Members

        /// <summary>
        /// Shared data store, set once in the constructor. Every list read or changed here comes
        /// from this object: assignments, weekend schedules, congregations, speakers, requests,
        /// settings and UI text.
        /// </summary>
        private readonly CongregationDataViewModel mainViewModel;
        /// <summary>
        /// Contact card shown for the selected week's speaker. It is reset to empty on every row
        /// change and stays empty for weeks streamed via JWStream.
        /// </summary>
        private string selectedPublicSpeakerContactDetails = string.Empty;
        /// <summary>
        /// Email address read only by CanSendEmailReminderConfirmationOrInvitation. It is written
        /// to the field directly, so that flag is re-announced through PopulateDisplayedAssignments
        /// rather than here.
        /// </summary>
        private string selectedPublicSpeakerContactEmailAddress = string.Empty;

        private bool processOutgoingNewRequest;
        private bool processOutgoingOpenRequest;
        /// <summary>
        /// Weekend date captured by InitiatePublicSpeakerSharing just before it signals a new
        /// request; it is DateTime.MinValue when no valid row was selected.
        /// </summary>
        private DateTime selectedPublicSpeakerRequestDate;

        /// <summary>
        /// Set to CommitChange's argument and cleared whenever PopulateDisplayedAssignments runs.
        /// It therefore stays true after CommitChange(true) only when the reselected index equals
        /// the old one, because the index setter then skips the detail refresh.
        /// </summary>
        public bool refreshPending;
        private bool isProcessing;
        private int selectedLanguageGroupIndex;
        /// <summary>
        /// Rows for the schedule grid, which LoadDisplayWeekendScheduleList rebuilds as a new
        /// collection. Row positions are what selectedDisplayWeekendScheduleIndex refers to.
        /// </summary>
        private ObservableCollection<DisplayWeekendSchedule> publicTalkIncomingSchedule = new ObservableCollection<DisplayWeekendSchedule>();
        /// <summary>
        /// A value of -1, or any index out of range, means no row: SelectedDisplayWeekendSchedule
        /// then returns null, and the commands that need a week are disabled.
        /// </summary>
        private int selectedDisplayWeekendScheduleIndex;
        private WeekendMeetingSchedule selectedWeekendMeetingSchedule;
        private bool selectedPublicTalkOnline;
        private bool selectedPublicTalkJWStream;
        private Assignment publicSpeakerAssignment;
        /// <summary>
        /// Date of the week last edited. CommitChange reselects the row with this date after
        /// rebuilding the list, so each editing path sets it before it commits.
        /// </summary>
        private DateTime? updatedDate;
        /// <summary>
        /// Duty type that the select-user dialog is working on, kept between OpenSelectUserWindow
        /// and the list reloads done by PopulateSelectUserList.
        /// </summary>
        private AssignmentTypes selectedAssignmentType;
        /// <summary>
        /// Candidate list for the select-user dialog; SelectUserListView wraps it and is replaced
        /// each time the list is replaced.
        /// </summary>
        private List<SelectUserAssignment> selectUserList;
        private SelectUserAssignment selectedUser;
        private string selectUserSearchText = string.Empty;
        private ICollectionView selectUserListView;
        private string customUserName;
        private AssignToTypes selectedAssignToType;
        private Assignment weekendChairmanAssignment;
        private Assignment watchtowerReaderAssignment;
        private Assignment customWeekendAssignment1;
        private Assignment customWeekendAssignment2;
        private Assignment hospitalityAssignment;
        private bool otherSpeakerSelected;
        private bool specialOutlineSelected;
        private string publicSpeakerSearchText;
        private PublicSpeakerCongregation selectedPublicSpeakerCongregation;
        private Person selectedPublicSpeaker;
        private Outline selectedOutline;
        private string visitingSpeakerName;
        private string visitingSpeakerCongregation;
        /// <summary>
        /// The literal "All Circuits" is the no-filter value. LoadPublicSpeakerCongregations
        /// compares against it to skip the circuit test, and in that case it hides congregations
        /// whose circuit is disabled.
        /// </summary>
        private string selectedCircuitID = "All Circuits";
        /// <summary>
        /// Filled in place by LoadPublicSpeakerCongregations with Clear and Add, so bindings keep
        /// the same collection instance.
        /// </summary>
        private ObservableCollection<PublicSpeakerCongregation> publicSpeakerCongregationList = new ObservableCollection<PublicSpeakerCongregation>();
        /// <summary>
        /// Replaced with a new collection on each LoadSpeakers call, which the setter announces.
        /// </summary>
        private ObservableCollection<Person> publicSpeakers = new ObservableCollection<Person>();
        private string specialTalkTheme;
        private bool filterBySelectedOutline;
        /// <summary>
        /// Outline filter code. 0 shows every outline, and so does 1 when no speaker is picked. 1
        /// with a speaker shows the outlines that speaker can give. A value n above 1 shows
        /// outlines not given for at least n-1 years. See RefreshPublicTalkHistory.
        /// </summary>
        private int selectedPublicTalkOutlineFilter;
        private List<Outline> congregationPublicTalkHistory;
        /// <summary>
        /// Auto-assign covers this many weeks after the start week plus the start week itself, so
        /// the default of 3 fills 4 weekends.
        /// </summary>
        private int autoAssignWeeks = 3;
        private bool autoAssignChairman = true;
        private bool autoAssignWatchtowerReader = true;
        private bool autoAssignCustom1;
        private bool autoAssignCustom2;
        private bool autoAssignHospitality = true;
        /// <summary>
        /// Display strings for the swap dialog. They match by index the local date list built in
        /// Swap_Execute, and are cleared and refilled in place on each swap.
        /// </summary>
        private List<string> swapDatesDisplay = new List<string>();
        private int selectedSwapToDateIndex;
        private int selectedSwapFromDateIndex;
        /// <summary>
        /// The past-history browser starts in January two years back; changing either the year or
        /// the month reloads that month's rows.
        /// </summary>
        private int selectedPastHistoryYear = DateTime.Now.Year - 2;
        private int selectedPastMonth = 1;
        private ObservableCollection<DisplayWeekendSchedule> publicTalkPastHistoryList = new ObservableCollection<DisplayWeekendSchedule>();
        private DisplayWeekendSchedule selectedPastHistory;
        private Outline selectedPastHistoryOutline;
        private bool pastHistoryPublicSpeakerUnknown;
        /// <summary>
        /// Open or confirmed sharing request that SelectPublicSpeakerTalk found for the selected
        /// week. While it is set, the speaker and outline cannot be edited.
        /// </summary>
        private PublicSpeakerRequest selectedPublicSpeakerRequest;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Only stores the shared view model. Nothing is loaded here, and rows appear once
        /// CommitChange or the language-group setter runs.
        /// </summary>
        public PublicTalkScheduleViewModel(CongregationDataViewModel mainViewModel) : base()
        {
            this.mainViewModel = mainViewModel;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The setter sends no change notification. The class raises PropertyChanged for this name
        /// itself in InitiatePublicSpeakerSharing, without changing the value, as the signal that a
        /// new sharing request should start.
        /// </summary>
        public bool ProcessOutgoingNewRequest
        {
            get => processOutgoingNewRequest;
            set { processOutgoingNewRequest = value; }
        }

        /// <summary>
        /// Same signalling pattern: SelectPublicSpeakerTalk raises the notification for this name
        /// when the week already has an open or confirmed request, instead of opening the editor.
        /// </summary>
        public bool ProcessOutgoingOpenRequest
        {
            get => processOutgoingOpenRequest;
            set { processOutgoingOpenRequest = value; }
        }

        public DateTime SelectedPublicSpeakerRequestDate
        {
            get => selectedPublicSpeakerRequestDate;
            set { selectedPublicSpeakerRequestDate = value; }
        }

        public bool IsProcessing
        {
            get => isProcessing;
            set
            {
                if (isProcessing != value)
                {
                    isProcessing = value;
                    RaisePropertyChanged("IsProcessing");
                }
            }
        }

        /// <summary>
        /// Changing the group reloads everything for the new group. CommitChange(false) rebuilds
        /// the rows and reselects the week in UpdatedDate, or the coming Saturday when no week has
        /// been edited yet.
        /// </summary>
        public int SelectedLanguageGroupIndex
        {
            get => selectedLanguageGroupIndex;
            set
            {
                if (selectedLanguageGroupIndex != value)
                {
                    selectedLanguageGroupIndex = value;
                    RaisePropertyChanged("SelectedLanguageGroupIndex");
                    RaisePropertyChanged("SelectedLanguageGroup");
                    RaisePropertyChanged("IsLanguageGroupSelected");
                    RaisePropertyChanged("WeekendAssignmentAutoAssignToTypes");
                    CommitChange(false);
                }
            }
        }

        /// <summary>
        /// ElementAtOrDefault gives null for an index past the end, so an index out of range reads
        /// as no group rather than throwing.
        /// </summary>
        public OtherGroup SelectedLanguageGroup => mainViewModel.LanguageGroupsWeekendMeeting.ElementAtOrDefault(SelectedLanguageGroupIndex);
        /// <summary>
        /// An entry whose ID is 0 or below counts as not selected; -2 is also the fallback stored
        /// when no group is selected. Request lookups in this class only run while this flag is
        /// false.
        /// </summary>
        public bool IsLanguageGroupSelected => SelectedLanguageGroup != null && SelectedLanguageGroup.ID > 0;

        public ObservableCollection<DisplayWeekendSchedule> PublicTalkIncomingSchedule
        {
            get => publicTalkIncomingSchedule;
            set
            {
                if (publicTalkIncomingSchedule != value)
                {
                    publicTalkIncomingSchedule = value;
                    RaisePropertyChanged("PublicTalkIncomingSchedule");
                }
            }
        }

        /// <summary>
        /// Changing the index is the main refresh path. It loads the week's schedule and speaker
        /// contact, then the assignment slots and every dependent display property. Setting the
        /// same index again does nothing, which is why some callers run those two loaders
        /// themselves.
        /// </summary>
        public int SelectedDisplayWeekendScheduleIndex
        {
            get => selectedDisplayWeekendScheduleIndex;
            set
            {
                if (selectedDisplayWeekendScheduleIndex != value)
                {
                    selectedDisplayWeekendScheduleIndex = value;
                    RaisePropertyChanged("SelectedDisplayWeekendScheduleIndex");
                    RaisePropertyChanged("SelectedDisplayWeekendSchedule");
                    LoadSelectedDataFromWeekendMeetingSchedule();
                    PopulateDisplayedAssignments();
                }
            }
        }

        public DisplayWeekendSchedule SelectedDisplayWeekendSchedule
        {
            get
            {
                // Guards the -1 that FindIndex returns in SelectScheduleIndexByDate when the date
                // has no row, and any index left over from a longer list.
                if (SelectedDisplayWeekendScheduleIndex < 0 || SelectedDisplayWeekendScheduleIndex >= PublicTalkIncomingSchedule.Count())
                {
                    return null;
                }

                return PublicTalkIncomingSchedule[SelectedDisplayWeekendScheduleIndex];
            }
        }

        /// <summary>
        /// The WeekendMeetingSchedule object for the selected week and language group. The setters
        /// below write to this object directly, and CommitChange only rebuilds the display from it.
        /// </summary>
        public WeekendMeetingSchedule SelectedWeekendMeetingSchedule
        {
            get => selectedWeekendMeetingSchedule;
            set
            {
                if (selectedWeekendMeetingSchedule != value)
                {
                    selectedWeekendMeetingSchedule = value;
                    RaisePropertyChanged("SelectedWeekendMeetingSchedule");
                    RaisePropertyChanged("SelectedWeekendMeetingScheduleNoMeeting");
                    RaisePropertyChanged("SelectedPublicTalkOnline");
                    RaisePropertyChanged("SelectedPublicTalkJWStream");
                }
            }
        }

        public bool SelectedWeekendMeetingScheduleNoMeeting
        {
            // Reads false when no schedule is loaded, and the setter ignores writes in that case.
            get => SelectedWeekendMeetingSchedule != null && SelectedWeekendMeetingSchedule.NoMeeting;
            set
            {
                if (SelectedWeekendMeetingSchedule != null && value != SelectedWeekendMeetingSchedule.NoMeeting)
                {
                    // UpdatedDate is set first so that the CommitChange below reselects this same
                    // week after the rows are rebuilt; the other schedule setters follow the same
                    // order.
                    UpdatedDate = SelectedWeekendMeetingSchedule.Date;
                    SelectedWeekendMeetingSchedule.NoMeeting = value;
                    RaisePropertyChanged("SelectedWeekendMeetingScheduleNoMeeting");
                    CommitChange(false);
                }
            }
        }

        /// <summary>
        /// Needs a selected row and a non-blank email address.
        /// LoadSelectedDataFromWeekendMeetingSchedule fills the address only when the week has a
        /// local talk assignment and is not streamed via JWStream.
        /// </summary>
        public bool CanSendEmailReminderConfirmationOrInvitation => SelectedDisplayWeekendSchedule != null && (!string.IsNullOrWhiteSpace(selectedPublicSpeakerContactEmailAddress));

        /// <summary>
        /// 201 entries: index 0 is the blank choice and index n holds the text of song n, so a
        /// combo box index equals the song number. The list is built anew on each read.
        /// </summary>
        public List<string> SongList
        {
            get => Enumerable.Range(1, 200).Select(x => x.ToString()).Prepend(string.Empty).ToList();
        }

        public int SelectedOpeningSongIndex
        {
            // The song number doubles as the list index, and a null or non-positive song reads as
            // 0, the blank entry.
            get => SelectedWeekendMeetingSchedule?.OpeningSong > 0 ? SelectedWeekendMeetingSchedule.OpeningSong.Value : 0;
            set
            {
                // Negative indexes, such as -1 from a cleared combo box, count as 0 and are stored
                // as null. For example, index 57 stores song 57 and index 0 stores null.
                var val = value > 0 ? value : 0;

                if (SelectedWeekendMeetingSchedule != null && SelectedWeekendMeetingSchedule.OpeningSong.GetValueOrDefault() != val)
                {
                    UpdatedDate = SelectedWeekendMeetingSchedule.Date;
                    SelectedWeekendMeetingSchedule.OpeningSong = val != 0 ? (int?)val : null;
                    CommitChange(false);
                    RaisePropertyChanged("SelectedOpeningSongIndex");
                }
            }
        }

        public bool SelectedSpeakerConfirmed
        {
            get => SelectedWeekendMeetingSchedule?.SpeakerConfirmed ?? false;
            set
            {
                if (SelectedWeekendMeetingSchedule != null && SelectedWeekendMeetingSchedule.SpeakerConfirmed != value)
                {
                    UpdatedDate = SelectedWeekendMeetingSchedule.Date;
                    // A confirmed speaker and a JWStream talk exclude each other. Confirming
                    // clears the stream flag both on the schedule and in the editor field, and
                    // announces CanEditSpeaker because the speaker becomes editable again.
                    if (value && SelectedWeekendMeetingSchedule.PublicTalkJWStream)
                    {
                        SelectedWeekendMeetingSchedule.PublicTalkJWStream = false;
                        selectedPublicTalkJWStream = false;
                        RaisePropertyChanged("SelectedPublicTalkJWStream");
                        RaisePropertyChanged("CanEditSpeaker");
                    }
                    SelectedWeekendMeetingSchedule.SpeakerConfirmed = value;
                    RaisePropertyChanged("SelectedSpeakerConfirmed");
                    CommitChange(false);
                }
            }
        }

        /// <summary>
        /// Status is stored as a plain int; it follows the same UpdatedDate-then-CommitChange order
        /// so the edited week stays selected.
        /// </summary>
        public int SelectedHospitalityStatus
        {
            get => SelectedWeekendMeetingSchedule?.HospitalityStatus ?? 0;
            set
            {
                if (SelectedWeekendMeetingSchedule != null && SelectedWeekendMeetingSchedule.HospitalityStatus != value)
                {
                    UpdatedDate = SelectedWeekendMeetingSchedule.Date;
                    SelectedWeekendMeetingSchedule.HospitalityStatus = value;
                    RaisePropertyChanged("SelectedHospitalityStatus");
                    CommitChange(false);
                }
            }
        }

        /// <summary>
        /// Editor-side flag only. SelectPublicTalkPersonOKButton_Execute copies it to the schedule
        /// when the talk is saved, and LoadSelectedDataFromAssignment reloads it from the schedule.
        /// </summary>
        public bool SelectedPublicTalkOnline
        {
            get => selectedPublicTalkOnline;
            set
            {
                if (selectedPublicTalkOnline != value)
                {
                    selectedPublicTalkOnline = value;

                    // Online and JWStream cannot both be on. The stream field is cleared directly,
                    // so the stream setter's clearing of speaker fields is not triggered.
                    if (value && selectedPublicTalkJWStream)
                    {
                        selectedPublicTalkJWStream = false;
                        RaisePropertyChanged("SelectedPublicTalkJWStream");
                    }

                    RaisePropertyChanged("SelectedPublicTalkOnline");
                    RaisePropertyChanged("CanEditSpeaker");
                }
            }
        }

        public bool SelectedPublicTalkJWStream
        {
            get => selectedPublicTalkJWStream;
            set
            {
                if (selectedPublicTalkJWStream != value)
                {
                    selectedPublicTalkJWStream = value;

                    // Turning the stream on clears online and every speaker field through their
                    // setters. The speaker list empties and the typed visiting speaker texts are
                    // cleared, but the outline is kept.
                    if (value)
                    {
                        selectedPublicTalkOnline = false;

                        OtherSpeakerSelected = false;
                        SelectedPublicSpeakerCongregation = null;
                        SelectedPublicSpeaker = null;
                        VisitingSpeakerName = VisitingSpeakerCongregation = string.Empty;
                        RaisePropertyChanged("SelectedPublicTalkOnline");
                    }

                    RaisePropertyChanged("SelectedPublicTalkJWStream");
                    RaisePropertyChanged("CanEditSpeaker");
                }
            }
        }

        public Assignment PublicSpeakerAssignment
        {
            get => publicSpeakerAssignment;
            set
            {
                if (publicSpeakerAssignment != value)
                {
                    publicSpeakerAssignment = value;
                    RaisePropertyChanged("PublicSpeakerAssignment");
                }
            }
        }

        public string SelectedPublicSpeakerContactDetails
        {
            get => selectedPublicSpeakerContactDetails;
            set
            {
                if (selectedPublicSpeakerContactDetails != value)
                {
                    selectedPublicSpeakerContactDetails = value;
                    RaisePropertyChanged("SelectedPublicSpeakerContactDetails");
                    RaisePropertyChanged("CanSelectPublicSpeakerContactDetails");
                }
            }
        }

        public bool CanSelectPublicSpeakerContactDetails => !string.IsNullOrWhiteSpace(SelectedPublicSpeakerContactDetails);

        public bool CanSelectOpeningSong => SelectedWeekendMeetingSchedule != null;

        /// <summary>
        /// Notes edits change only the schedule object and do not set UpdatedDate or call
        /// CommitChange, so the grid's notes column shows them after the next rebuild.
        /// </summary>
        public string SelectedWeekendMeetingScheduleLocalNotes
        {
            get => SelectedWeekendMeetingSchedule?.LocalNotes ?? string.Empty;
            set
            {
                if (SelectedWeekendMeetingSchedule != null && value != SelectedWeekendMeetingSchedule.LocalNotes)
                {
                    SelectedWeekendMeetingSchedule.LocalNotes = value;
                    RaisePropertyChanged("SelectedWeekendMeetingScheduleLocalNotes");
                }
            }
        }

        public string SelectedWeekendMeetingSchedulePublicNotes
        {
            get => SelectedWeekendMeetingSchedule?.PublicNotes ?? string.Empty;
            set
            {
                if (SelectedWeekendMeetingSchedule != null && value != SelectedWeekendMeetingSchedule.PublicNotes)
                {
                    SelectedWeekendMeetingSchedule.PublicNotes = value;
                    RaisePropertyChanged("SelectedWeekendMeetingSchedulePublicNotes");
                }
            }
        }

        /// <summary>
        /// No change notification; the value only steers which row SelectScheduleIndexByDate
        /// reselects.
        /// </summary>
        public DateTime? UpdatedDate
        {
            get => updatedDate;
            set => updatedDate = value;
        }

        /// <summary>
        /// Choices for the manual select-user dialog, including FreeText for a typed name. The
        /// texts come from the UI strings, and a new list is built on each read.
        /// </summary>
        public List<AssignToTypeItem> SelectUserAssignToTypes => new List<AssignToTypeItem>() { new AssignToTypeItem() { Type = AssignToTypes.Person, Text = mainViewModel.ProgramUI.Person},  new AssignToTypeItem() { Type = AssignToTypes.FieldServiceGroup, Text = mainViewModel.ProgramUI.FieldServiceGroups }, new AssignToTypeItem() { Type = AssignToTypes.OtherGroup, Text = mainViewModel.ProgramUI.OtherGroups }, new AssignToTypeItem() { Type = AssignToTypes.FreeText, Text = mainViewModel.ProgramUI.FreeText } };

        /// <summary>
        /// The same choices without FreeText, which matches AutoAssign_Execute: it only acts for
        /// Person or a group type.
        /// </summary>
        public List<AssignToTypeItem> WeekendAssignmentAutoAssignToTypes => new List<AssignToTypeItem>() { new AssignToTypeItem() { Type = AssignToTypes.Person, Text = mainViewModel.ProgramUI.Person }, new AssignToTypeItem() { Type = AssignToTypes.FieldServiceGroup, Text = mainViewModel.ProgramUI.FieldServiceGroups }, new AssignToTypeItem() { Type = AssignToTypes.OtherGroup, Text = mainViewModel.ProgramUI.OtherGroups } };

        private string selectUserViewTitle;

        public string SelectUserViewTitle
        {
            get => selectUserViewTitle;
            set
            {
                if (selectUserViewTitle != value)
                {
                    selectUserViewTitle = value;
                    RaisePropertyChanged("SelectUserViewTitle");
                }
            }
        }

        public List<SelectUserAssignment> SelectUserList
        {
            get => selectUserList;
            set
            {
                if (selectUserList != value)
                {
                    selectUserList = value;
                    RaisePropertyChanged("SelectUserList");
                }
            }
        }

        public SelectUserAssignment SelectedUser
        {
            get => selectedUser;
            set
            {
                if (selectedUser != value)
                {
                    selectedUser = value;
                    RaisePropertyChanged("SelectedUser");
                }
            }
        }

        /// <summary>
        /// The search text filters the current view through SelectUserProcessFilter.
        /// </summary>
        public string SelectUserSearchText
        {
            get => selectUserSearchText;
            set
            {
                if (selectUserSearchText != value)
                {
                    selectUserSearchText = value;
                    RaisePropertyChanged("SelectUserSearchText");
                    // ?. covers the time before PopulateSelectUserList has created a view.
                    SelectUserListView?.Refresh();
                }
            }
        }

        /// <summary>
        /// Default collection view over SelectUserList with SelectUserProcessFilter attached. It is
        /// replaced whenever the list is reloaded, so the filter is attached again each time.
        /// </summary>
        public ICollectionView SelectUserListView
        {
            get => selectUserListView;
            private set => selectUserListView = value;
        }

        public string CustomUserName
        {
            get => customUserName;
            set
            {
                if (customUserName != value)
                {
                    customUserName = value;
                    RaisePropertyChanged("CustomUserName");
                }
            }
        }

        /// <summary>
        /// Switching between person, group and free text rebuilds the candidate list for the duty
        /// in selectedAssignmentType.
        /// </summary>
        public AssignToTypes SelectedAssignToType
        {
            get => selectedAssignToType;
            set
            {
                if (selectedAssignToType != value)
                {
                    selectedAssignToType = value;
                    RaisePropertyChanged("SelectedAssignToType");
                    RaisePropertyChanged("IsPersonSelected");
                    RaisePropertyChanged("IsFreeTextSelected");
                    // This call is skipped when the type does not change, which is why
                    // OpenSelectUserWindow also calls the loader itself.
                    PopulateSelectUserList();
                }
            }
        }

        public bool IsPersonSelected => SelectedAssignToType == AssignToTypes.Person;

        public bool IsFreeTextSelected => SelectedAssignToType == AssignToTypes.FreeText;

        public Assignment WeekendChairmanAssignment
        {
            get => weekendChairmanAssignment;
            set
            {
                if (weekendChairmanAssignment != value)
                {
                    weekendChairmanAssignment = value;
                    RaisePropertyChanged("WeekendChairmanAssignment");
                }
            }
        }

        public Assignment WatchtowerReaderAssignment
        {
            get => watchtowerReaderAssignment;
            set
            {
                if (watchtowerReaderAssignment != value)
                {
                    watchtowerReaderAssignment = value;
                    RaisePropertyChanged("WatchtowerReaderAssignment");
                }
            }
        }

        public Assignment CustomWeekendAssignment1
        {
            get => customWeekendAssignment1;
            set
            {
                if (customWeekendAssignment1 != value)
                {
                    customWeekendAssignment1 = value;
                    RaisePropertyChanged("CustomWeekendAssignment1");
                }
            }
        }

        public Assignment CustomWeekendAssignment2
        {
            get => customWeekendAssignment2;
            set
            {
                if (customWeekendAssignment2 != value)
                {
                    customWeekendAssignment2 = value;
                    RaisePropertyChanged("CustomWeekendAssignment2");
                }
            }
        }

        public Assignment HospitalityAssignment
        {
            get => hospitalityAssignment;
            set
            {
                if (hospitalityAssignment != value)
                {
                    hospitalityAssignment = value;
                    RaisePropertyChanged("HospitalityAssignment");
                }
            }
        }

        /// <summary>
        /// A typed visiting speaker and a picked speaker exclude each other. Choosing the typed
        /// mode clears the picked congregation and speaker, and leaving it clears the typed name
        /// and congregation.
        /// </summary>
        public bool OtherSpeakerSelected
        {
            get => otherSpeakerSelected;
            set
            {
                if (otherSpeakerSelected != value)
                {
                    otherSpeakerSelected = value;
                    RaisePropertyChanged("OtherSpeakerSelected");

                    if (value)
                    {
                        SelectedPublicSpeakerCongregation = null;
                        SelectedPublicSpeaker = null;
                    }
                    else
                    {
                        VisitingSpeakerName = VisitingSpeakerCongregation = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// The same exclusion holds for outlines: a special theme replaces the numbered outline,
        /// and turning the special theme off clears its text.
        /// </summary>
        public bool SpecialOutlineSelected
        {
            get => specialOutlineSelected;
            set
            {
                if (specialOutlineSelected != value)
                {
                    specialOutlineSelected = value;
                    RaisePropertyChanged("SpecialOutlineSelected");

                    if (value)
                    {
                        SelectedOutline = null;
                    }
                    else
                    {
                        SpecialTalkTheme = string.Empty;
                    }
                }
            }
        }

        public string PublicSpeakerSearchText
        {
            get => publicSpeakerSearchText;
            set
            {
                if (publicSpeakerSearchText != value)
                {
                    publicSpeakerSearchText = value;
                    RaisePropertyChanged("PublicSpeakerSearchText");
                    // Both the congregation list and the selected congregation's speakers are
                    // filtered again with the new text.
                    LoadPublicSpeakerCongregations();
                    LoadSpeakers(false);
                }
            }
        }

        public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
        {
            get => selectedPublicSpeakerCongregation;
            set
            {
                if (selectedPublicSpeakerCongregation != value)
                {
                    selectedPublicSpeakerCongregation = value;
                    RaisePropertyChanged("SelectedPublicSpeakerCongregation");
                    // Reloading here keeps PublicSpeakers in step with the chosen congregation.
                    // LoadSelectedDataFromAssignment and LoadSelectedPastHistory set a
                    // congregation and then look up the speaker in PublicSpeakers, so they depend
                    // on this order.
                    LoadSpeakers(false);
                    RaisePropertyChanged("IsPublicSpeakerCongregationSelected");
                    RaisePropertyChanged("CanSendOutgoingPublicTalkScheduleOptionGrid");
                }
            }
        }

        public bool IsPublicSpeakerCongregationSelected => SelectedPublicSpeakerCongregation != null;

        /// <summary>
        /// True for another congregation that shares data, and only when no language group is
        /// selected. The same test, plus a picked speaker and no request, triggers the warning in
        /// SelectPublicTalkPersonOKButton_Execute.
        /// </summary>
        public bool IsCongregationSharedAndNotLanguageGroup => !IsLanguageGroupSelected && SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.Shared &&
            SelectedPublicSpeakerCongregation.ID != mainViewModel.Congregation.ID;

        public Person SelectedPublicSpeaker
        {
            get => selectedPublicSpeaker;
            set
            {
                if (selectedPublicSpeaker != value)
                {
                    selectedPublicSpeaker = value;
                    RaisePropertyChanged("SelectedPublicSpeaker");
                    RaisePropertyChanged("IsPublicSpeakerSelected");

                    // Picking a speaker switches the outline list to that speaker's talks. When
                    // the filter is already 1 its setter would not fire, so the history is
                    // refreshed directly; either way it refreshes once. Clearing the speaker
                    // leaves the filter and the list as they are.
                    if (value != null)
                    {
                        if (SelectedPublicTalkOutlineFilter != 1)
                        {
                            SelectedPublicTalkOutlineFilter = 1;
                        }
                        else
                        {
                            RefreshPublicTalkHistory();
                        }
                    }
                }
            }
        }

        public bool IsPublicSpeakerSelected => SelectedPublicSpeaker != null;

        public Outline SelectedOutline
        {
            get => selectedOutline;
            set
            {
                if (selectedOutline != value)
                {
                    selectedOutline = value;
                    RaisePropertyChanged("SelectedOutline");
                    RaisePropertyChanged("SelectedOutlineUpdatedDate");

                    // With outline filtering on, a new outline changes which congregations and
                    // speakers qualify, so both lists are reloaded.
                    if (FilterBySelectedOutline)
                    {
                        LoadPublicSpeakerCongregations();
                        LoadSpeakers(false);
                    }

                    // An outline with notes opens a modal notes window immediately on any
                    // assignment of this property, including loads from saved assignments.
                    // Dispatcher.Invoke runs the window on the UI thread.
                    if (value != null && value.Notes != string.Empty)
                    {
                        var dispatcher = Application.Current.Dispatcher;
                        dispatcher.Invoke(() =>
                        {
                            var g = new WinInformationMessageLargeText(value.DisplayName, value.Notes, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                            g.ShowDialog();
                        });
                    }
                }
            }
        }

        public string SelectedOutlineUpdatedDate
        {
            // Empty unless LastUpdated holds a real date. Otherwise it is the UI word for updated,
            // a space, and the date in the user's day-month format.
            get => SelectedOutline?.LastUpdated != null && SelectedOutline.LastUpdated.Value != default(DateTime) ? mainViewModel.ProgramUI.Updated + mainViewModel.ProgramUI.SPACECHAR + SelectedOutline.LastUpdated.Value.ToString(mainViewModel.Settings.DayMonthFormat) : string.Empty;
        }

        public string VisitingSpeakerName
        {
            get => visitingSpeakerName;
            set
            {
                if (visitingSpeakerName != value)
                {
                    visitingSpeakerName = value;
                    RaisePropertyChanged("VisitingSpeakerName");
                }
            }
        }

        public string VisitingSpeakerCongregation
        {
            get => visitingSpeakerCongregation;
            set
            {
                if (visitingSpeakerCongregation != value)
                {
                    visitingSpeakerCongregation = value;
                    RaisePropertyChanged("VisitingSpeakerCongregation");
                }
            }
        }

        /// <summary>
        /// Rows store Saturdays. This converts the selected one to the congregation's weekend
        /// meeting date for the selected language group before formatting it.
        /// </summary>
        public string DisplayDate => SelectedDisplayWeekendSchedule != null ? HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(SelectedDisplayWeekendSchedule.Date, mainViewModel, SelectedLanguageGroup, null, 0, true).ToString(mainViewModel.Settings.DateFormat) : string.Empty;

        /// <summary>
        /// Passes -2 when no language group is selected, the same fallback used when assignments
        /// are created.
        /// </summary>
        public CongregationEvent SpecialEvent => SelectedDisplayWeekendSchedule != null ? HelperMethods.FindWeekendCongregationEvent(mainViewModel, SelectedDisplayWeekendSchedule.Date, SelectedLanguageGroup?.ID ?? -2, null) : null;

        /// <summary>
        /// Appends the event type's UI name in brackets, with a leading space. EventTypeToIndex
        /// maps the enum to its position in the UI list.
        /// </summary>
        public string SpecialEventName => SpecialEvent == null ? string.Empty : " (" + mainViewModel.ProgramUI.EventTypes[HelperMethods.EventTypeToIndex(SpecialEvent.Type)] + ")";

        public bool IsCOEvent => SpecialEvent != null && SpecialEvent.Type == EventTypes.CircuitOverseer;

        public string SelectedCircuitID
        {
            get => selectedCircuitID;
            set
            {
                if (value != selectedCircuitID)
                {
                    selectedCircuitID = value;
                    RaisePropertyChanged("SelectedCircuitID");
                    // Only the congregations reload. The speaker list still follows the previously
                    // chosen congregation, even if that congregation is no longer listed.
                    LoadPublicSpeakerCongregations();
                }
            }
        }

        public ObservableCollection<PublicSpeakerCongregation> PublicSpeakerCongregationList
        {
            get => publicSpeakerCongregationList;
            set
            {
                if (publicSpeakerCongregationList != value)
                {
                    publicSpeakerCongregationList = value;
                    RaisePropertyChanged("PublicSpeakerCongregationList");
                }
            }
        }

        public ObservableCollection<Person> PublicSpeakers
        {
            get => publicSpeakers;
            set
            {
                if (publicSpeakers != value)
                {
                    publicSpeakers = value;
                    RaisePropertyChanged("PublicSpeakers");
                }
            }
        }

        public string SpecialTalkTheme
        {
            get => specialTalkTheme;
            set
            {
                if (specialTalkTheme != value)
                {
                    specialTalkTheme = value;
                    RaisePropertyChanged("SpecialTalkTheme");
                }
            }
        }

        public List<Outline> CongregationPublicTalkHistory
        {
            get => congregationPublicTalkHistory;
            set
            {
                if (congregationPublicTalkHistory != value)
                {
                    congregationPublicTalkHistory = value;
                    RaisePropertyChanged("CongregationPublicTalkHistory");
                }
            }
        }

        public bool FilterBySelectedOutline
        {
            get => filterBySelectedOutline;
            set
            {
                if (filterBySelectedOutline != value)
                {
                    // Turning outline filtering on or off drops the per-speaker filter (1) back to
                    // all outlines (0) and then reloads congregations and speakers.
                    filterBySelectedOutline = value;
                    RaisePropertyChanged("FilterBySelectedOutline");

                    if (SelectedPublicTalkOutlineFilter == 1)
                    {
                        SelectedPublicTalkOutlineFilter = 0;
                    }

                    LoadPublicSpeakerCongregations();
                    LoadSpeakers(false);
                }
            }
        }

        public int SelectedPublicTalkOutlineFilter
        {
            get => selectedPublicTalkOutlineFilter;
            set
            {
                if (selectedPublicTalkOutlineFilter != value)
                {
                    selectedPublicTalkOutlineFilter = value;
                    RaisePropertyChanged("SelectedPublicTalkOutlineFilter");
                    RefreshPublicTalkHistory();
                }
            }
        }

        /// <summary>
        /// Week counts offered by the auto-assign dialog, 1 to 12.
        /// </summary>
        public List<int> AutoAssignWeeksAvailable => Enumerable.Range(1, 12).ToList();

        public int AutoAssignWeeks
        {
            get => autoAssignWeeks;
            set
            {
                if (autoAssignWeeks != value)
                {
                    autoAssignWeeks = value;
                    RaisePropertyChanged("AutoAssignWeeks");
                }
            }
        }

        /// <summary>
        /// Plain flags that the auto-assign dialog sets and AutoAssign_Execute passes on; they have
        /// no notifications because nothing here reacts to them.
        /// </summary>
        public bool AutoAssignChairman
        {
            get => autoAssignChairman;
            set { autoAssignChairman = value; }
        }

        public bool AutoAssignWatchtowerReader
        {
            get => autoAssignWatchtowerReader;
            set { autoAssignWatchtowerReader = value; }
        }

        public bool AutoAssignCustom1
        {
            get => autoAssignCustom1;
            set { autoAssignCustom1 = value; }
        }

        public bool AutoAssignCustom2
        {
            get => autoAssignCustom2;
            set { autoAssignCustom2 = value; }
        }

        public bool AutoAssignHospitality
        {
            get => autoAssignHospitality;
            set { autoAssignHospitality = value; }
        }

        /// <summary>
        /// Replacing the list is announced, but Swap_Execute fills the existing list in place.
        /// </summary>
        public List<string> SwapDatesDisplay
        {
            get => swapDatesDisplay;
            set
            {
                if (swapDatesDisplay != value)
                {
                    swapDatesDisplay = value;
                    RaisePropertyChanged("SwapDatesDisplay");
                }
            }
        }

        /// <summary>
        /// Index into SwapDatesDisplay and into the date list built in Swap_Execute. It is -1 when
        /// the week lies outside that range, which makes the swap do nothing.
        /// </summary>
        public int SelectedSwapToDateIndex
        {
            get => selectedSwapToDateIndex;
            set
            {
                if (selectedSwapToDateIndex != value)
                {
                    selectedSwapToDateIndex = value;
                    RaisePropertyChanged("SelectedSwapToDateIndex");
                }
            }
        }

        public int SelectedSwapFromDateIndex
        {
            get => selectedSwapFromDateIndex;
            set
            {
                if (selectedSwapFromDateIndex != value)
                {
                    selectedSwapFromDateIndex = value;
                    RaisePropertyChanged("SelectedSwapFromDateIndex");
                }
            }
        }

        public int SelectedPastHistoryYear
        {
            get => selectedPastHistoryYear;
            set
            {
                if (selectedPastHistoryYear != value)
                {
                    selectedPastHistoryYear = value;
                    RaisePropertyChanged("SelectedPastHistoryYear");
                    // Each change rebuilds that month's rows.
                    LoadPublicTalkPastHistoryList();
                }
            }
        }

        public int SelectedPastMonth
        {
            get => selectedPastMonth;
            set
            {
                if (selectedPastMonth != value)
                {
                    selectedPastMonth = value;
                    RaisePropertyChanged("SelectedPastMonth");
                    LoadPublicTalkPastHistoryList();
                }
            }
        }

        public ObservableCollection<DisplayWeekendSchedule> PublicTalkPastHistoryList
        {
            get => publicTalkPastHistoryList;
            set
            {
                if (publicTalkPastHistoryList != value)
                {
                    publicTalkPastHistoryList = value;
                    RaisePropertyChanged("PublicTalkPastHistoryList");
                }
            }
        }

        public DisplayWeekendSchedule SelectedPastHistory
        {
            get => selectedPastHistory;
            set
            {
                if (selectedPastHistory != value)
                {
                    selectedPastHistory = value;
                    RaisePropertyChanged("SelectedPastHistory");
                    RaisePropertyChanged("PastHistorySelecteded");
                    // Selecting a past row loads its outline, congregation and speaker into the
                    // speaker fields that the talk editor also uses; the past-history window edits
                    // them there.
                    LoadSelectedPastHistory();
                }
            }
        }

        public bool PastHistorySelecteded => SelectedPastHistory != null;

        public Outline SelectedPastHistoryOutline
        {
            get => selectedPastHistoryOutline;
            set
            {
                if (selectedPastHistoryOutline != value)
                {
                    selectedPastHistoryOutline = value;
                    RaisePropertyChanged("SelectedPastHistoryOutline");
                }
            }
        }

        /// <summary>
        /// When set, UpdatePublicTalkHistory_Execute ignores the chosen congregation and speaker
        /// and stores the language's unknown-speaker text.
        /// </summary>
        public bool PastHistoryPublicSpeakerUnknown
        {
            get => pastHistoryPublicSpeakerUnknown;
            set
            {
                if (pastHistoryPublicSpeakerUnknown != value)
                {
                    pastHistoryPublicSpeakerUnknown = value;
                    RaisePropertyChanged("PastHistoryPublicSpeakerUnknown");
                    RaisePropertyChanged("PastHistoryPublicSpeakerIsKnown");
                }
            }
        }

        public bool PastHistoryPublicSpeakerIsKnown => !PastHistoryPublicSpeakerUnknown;

        public PublicSpeakerRequest SelectedPublicSpeakerRequest
        {
            get => selectedPublicSpeakerRequest;
            set
            {
                if (selectedPublicSpeakerRequest != value)
                {
                    selectedPublicSpeakerRequest = value;
                    RaisePropertyChanged("SelectedPublicSpeakerRequest");
                    RaisePropertyChanged("CanEditSpeakerAndOutline");
                    // CanEditSpeaker is announced too, because it also depends on the request
                    // being null.
                    RaisePropertyChanged("CanEditSpeaker");
                }
            }
        }

        /// <summary>
        /// While a sharing request covers the week, speaker and outline are both locked;
        /// CanEditSpeaker also locks the speaker, but not the outline, for JWStream weeks.
        /// </summary>
        public bool CanEditSpeakerAndOutline => SelectedPublicSpeakerRequest == null;

        public bool CanEditSpeaker => CanEditSpeakerAndOutline && !SelectedPublicTalkJWStream;

        #endregion Properties

        #region Commands

        /// <summary>
        /// Opens the talk editor for the selected week. Without a language group, the requests from
        /// this congregation that cover the date are scanned. Later matches overwrite earlier ones,
        /// so the last qualifying request wins, and cancelled or replied-without-approval requests
        /// never match.
        /// </summary>
        public ICommand SelectPublicSpeakerTalk => new RelayCommand(() =>
        {
            UpdatedDate = SelectedDisplayWeekendSchedule.Date;

            SelectedPublicSpeakerRequest = null;

            if (!IsLanguageGroupSelected)
            {
                foreach (var x in mainViewModel.PublicSpeakerRequestsList.Where(a => a.RequesterCongregationID == mainViewModel.Congregation.ID
                && a.RequestStatus != PublicSpeakerRequestStatuses.RepliedNoApprovals && a.RequestStatus != PublicSpeakerRequestStatuses.Cancelled
                && a.RequestedDates.Any(d => d.Date == SelectedDisplayWeekendSchedule.Date.Date)))
                {
                    // A confirmed request only counts when an approval for this exact date is
                    // confirmed. The continue skips the open-status test, which a confirmed status
                    // could not pass anyway.
                    if (x.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || x.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                    {
                        // if speaker is confirmed, then show it
                        if (x.PublicSpeakerRequestApprovals.Any(a => a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && a.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                        {
                            SelectedPublicSpeakerRequest = x;
                            continue;
                        }
                    }

                    // Requests still waiting for a speaker choice or a reply also lock the editor.
                    if (x.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || x.RequestStatus == PublicSpeakerRequestStatuses.Edited || x.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                    {
                        SelectedPublicSpeakerRequest = x;
                    }
                }
            }

            // Order matters: congregations load before LoadSelectedDataFromAssignment selects one.
            // The explicit history refresh covers weeks with no saved speaker, where the speaker
            // setter does not refresh it.
            LoadPublicSpeakerCongregations();
            LoadSelectedDataFromAssignment();
            RefreshPublicTalkHistory();

            // With a request on the week no editor opens. The notification for
            // ProcessOutgoingOpenRequest is the hand-off, and the flag's value is not changed
            // here.
            if (SelectedPublicSpeakerRequest != null)
            {
                RaisePropertyChanged(nameof(ProcessOutgoingOpenRequest));
            }
            else
            {
                // ShowDialog blocks until the window closes.
                // SelectPublicTalkPersonOKButton_Execute and InitiatePublicSpeakerSharing close it
                // through the stored field.
                updatePublicSpeakerTalkWindow = new UpdatePublicSpeakerTalkWindow { Owner = Application.Current.MainWindow, DataContext = this };
                updatePublicSpeakerTalkWindow.ShowDialog();
            }

            // Commits whether or not anything was saved, reselecting the week held in UpdatedDate.
            CommitChange(false);
        },
        () => SelectedDisplayWeekendSchedule != null && mainViewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit);

        public ICommand SelectPublicTalkPersonOKButton => new RelayCommand(SelectPublicTalkPersonOKButton_Execute);

        /// <summary>
        /// Writes the editor's fields to the week's local public talk assignment, creating one when
        /// none exists, and removes that assignment when every field ends up empty.
        /// </summary>
        private void SelectPublicTalkPersonOKButton_Execute()
        {
            // For another congregation that shares data, with a picked speaker but no request, the
            // user must confirm scheduling without a request. Declining returns before anything is
            // written and leaves the editor open.
            if (SelectedPublicSpeakerCongregation != null && SelectedPublicSpeakerCongregation.Shared && SelectedPublicSpeakerCongregation.ID != mainViewModel.Congregation.ID && SelectedPublicSpeaker != null && SelectedPublicSpeakerRequest == null)
            {
                var b = new MessageDialog5(mainViewModel.ProgramUI.CongregationSharedButRequestNotSent, mainViewModel.ProgramUI.AreYouSureScheduleWithoutRequest) { Owner = Application.Current.MainWindow, DataContext = this };
                if (!b.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }

            // The window is closed only after that check, so cancelling keeps it open.
            updatePublicSpeakerTalkWindow?.Close();

            if (SelectedWeekendMeetingSchedule != null)
            {
                // Online is stored as false whenever JWStream is on, and a streamed talk also
                // loses its confirmation and hospitality status.
                SelectedWeekendMeetingSchedule.PublicTalkJWStream = SelectedPublicTalkJWStream;
                SelectedWeekendMeetingSchedule.PublicTalkOnline = SelectedPublicTalkOnline && !SelectedPublicTalkJWStream;

                if (SelectedPublicTalkJWStream)
                {
                    SelectedWeekendMeetingSchedule.SpeakerConfirmed = false;
                    SelectedWeekendMeetingSchedule.HospitalityStatus = 0;
                }
            }

            Assignment publicTalkAssignment = null;
            // Existing local talk for this date and group. When one is found it is edited in place
            // and not saved again, because it already came from AssignmentsList.
            var s = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);

            if (s == null)
            {
                // A new assignment stores -2 as its group when no language group is selected.
                publicTalkAssignment = new Assignment() { ID = mainViewModel.GenerateUniqueAssignmentId(), Date = SelectedDisplayWeekendSchedule.Date, Type = AssignmentTypes.LocalPublicTalk, LanguageGroupID = (SelectedLanguageGroup?.ID ?? -2) };
            }
            else
            {
                publicTalkAssignment = s;
            }

            // let's update the assignment

            if (SelectedPublicSpeakerCongregation != null)
            {
                // change congregation
                publicTalkAssignment.PublicSpeakerCongregationID = SelectedPublicSpeakerCongregation.ID;
            }
            else
            {
                // With no congregation picked, the congregation ID is cleared rather than left
                // from an earlier save.
                publicTalkAssignment.PublicSpeakerCongregationID = string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(VisitingSpeakerCongregation))
            {
                publicTalkAssignment.OtherCongregationName = VisitingSpeakerCongregation;
            }
            else
            {
                publicTalkAssignment.OtherCongregationName = string.Empty;
            }

            if (SelectedPublicSpeaker != null)
            {
                // change person
                publicTalkAssignment.UserID = SelectedPublicSpeaker.ID;
                // A picked speaker's own congregation overrides the one set just above, so the
                // stored congregation always matches a picked speaker.
                publicTalkAssignment.PublicSpeakerCongregationID = SelectedPublicSpeaker.CongregationID;
            }
            else
            {
                publicTalkAssignment.UserID = 0;
            }

            if (!string.IsNullOrWhiteSpace(VisitingSpeakerName))
            {
                publicTalkAssignment.VisitingSpeakerName = VisitingSpeakerName;
            }
            else
            {
                publicTalkAssignment.VisitingSpeakerName = string.Empty;
            }

            if (SelectedOutline != null)
            {
                // selected outline
                publicTalkAssignment.OutlineNumber = SelectedOutline.Number;
            }
            else
            {
                publicTalkAssignment.OutlineNumber = 0;
            }

            // Example: a special theme with no numbered outline stores OutlineNumber 0 and the
            // theme text. A numbered outline with an empty theme stores the number and an empty
            // name.
            if (SpecialTalkTheme != string.Empty)
            {
                publicTalkAssignment.OutlineName = SpecialTalkTheme;
            }
            else
            {
                publicTalkAssignment.OutlineName = string.Empty;
            }

            // When congregation, other congregation, speaker, visiting name, outline number and
            // theme are all empty, the assignment is deleted by its ID, and a newly created one is
            // then never saved. Otherwise a new assignment is saved once, and an existing one was
            // already changed in place.
            if (string.IsNullOrWhiteSpace(publicTalkAssignment.PublicSpeakerCongregationID) &&
                string.IsNullOrWhiteSpace(publicTalkAssignment.OtherCongregationName) &&
                publicTalkAssignment.UserID == 0 &&
                string.IsNullOrWhiteSpace(publicTalkAssignment.VisitingSpeakerName) &&
                publicTalkAssignment.OutlineNumber == 0 && string.IsNullOrWhiteSpace(publicTalkAssignment.OutlineName))
            {
                mainViewModel.DeleteAssignmentById(publicTalkAssignment.ID);
            }
            else if (s == null)
            {
                mainViewModel.SaveAssignment(publicTalkAssignment, false);
            }

            // The editor fields are cleared after the commit; clearing the congregation also
            // empties PublicSpeakers through its setter.
            CommitChange(false);

            SelectedPublicSpeakerCongregation = null;
            SelectedPublicSpeaker = null;
            SelectedOutline = null;
            VisitingSpeakerName = VisitingSpeakerCongregation = SpecialTalkTheme = string.Empty;
        }

        public ICommand SelectWeekendChairman => new RelayCommand(SelectWeekendChairman_Execute, SelectAssignmentsCanExecute);

        public ICommand SelectWatchtowerReader => new RelayCommand(() => { OpenSelectUserWindow(AssignmentTypes.WatchtowerReader); }, SelectAssignmentsCanExecute);

        public ICommand SelectCustomWeekend1 => new RelayCommand(() => { OpenSelectUserWindow(AssignmentTypes.CustomWeekend1); }, SelectAssignmentsCanExecute);

        public ICommand SelectCustomWeekend2 => new RelayCommand(SelectCustomWeekend2_Execute, SelectAssignmentsCanExecute);

        public ICommand SelectHospitality => new RelayCommand(SelectHospitality_Execute, SelectAssignmentsCanExecute);

        /// <summary>
        /// Requires a selected week and edit access to public talk scheduling; all five duty
        /// commands share this check.
        /// </summary>
        private bool SelectAssignmentsCanExecute()
        {
            return SelectedDisplayWeekendSchedule != null && mainViewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Runs the select-user dialog for one duty type. It preselects the current assignee, shows
        /// the modal dialog, and then replaces the assignment only if the choice changed. A
        /// replacement is always a delete plus a new assignment with a fresh ID, never an in-place
        /// edit.
        /// </summary>
        private void OpenSelectUserWindow(AssignmentTypes assignmentType)
        {
            selectedAssignmentType = assignmentType;
            SetSelectUserViewTitle(selectedAssignmentType);
            // The search is cleared first so a previous dialog's text does not filter the new
            // list.
            SelectUserSearchText = string.Empty;

            var assignment = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && a.Type == selectedAssignmentType && a.LanguageGroupID == SelectedLanguageGroup?.ID);
            if (assignment != null)
            {
                // Setting the target type may rebuild the list through its setter. The explicit
                // call guarantees a rebuild for this duty even when the type is unchanged.
                SelectedAssignToType = assignment.AssignTo;
                PopulateSelectUserList();
                // A saved UserID can be a person ID, a legacy person ID or a group ID, so all
                // three are compared.
                SelectedUser = SelectUserList.FirstOrDefault(a => a.PersonID == assignment.UserID || a.LegacyPersonID == assignment.UserID || a.GroupID == assignment.UserID);
                CustomUserName = assignment.UserName ?? string.Empty;
            }
            else
            {
                PopulateSelectUserList();
                SelectedUser = null;
                CustomUserName = string.Empty;
            }

            var p = new SortableGridDialog() { Owner = Application.Current.MainWindow, DataContext = this };
            // Cancelling discards the choice and leaves the assignment as it was.
            if (!p.ShowDialog().GetValueOrDefault())
            {
                SelectedUser = null;
                return;
            }

            UpdatedDate = SelectedDisplayWeekendSchedule.Date;

            // 0 means nothing was picked. Person choices store PersonID and group choices store
            // GroupID. With FreeText, PopulateSelectUserList has cleared the selection, so only
            // the typed name counts.
            var updatedUserID = SelectedUser == null ? 0 : SelectedAssignToType == AssignToTypes.Person ? SelectedUser.PersonID : SelectedUser.GroupID;
            var updatedCustomName = CustomUserName;

            if (assignment != null)
            {
                // If user, target type and typed name are all unchanged, the method returns
                // without committing. Any difference removes the old assignment before the new one
                // is added.
                if (assignment.UserID != updatedUserID || assignment.AssignTo != SelectedAssignToType || updatedCustomName != assignment.UserName)
                {
                    mainViewModel.DeleteAssignmentById(assignment.ID);
                }
                else
                {
                    SelectedUser = null;
                    return;
                }
            }

            // If both the selection and the typed name were cleared, the old assignment is deleted
            // and nothing replaces it, which leaves the duty empty.
            if (updatedUserID != 0)
            {
                mainViewModel.SaveAssignment(new Assignment() { ID = mainViewModel.GenerateUniqueAssignmentId(), Date = SelectedDisplayWeekendSchedule.Date, Type = selectedAssignmentType, LanguageGroupID = (SelectedLanguageGroup?.ID ?? -2), AssignTo = SelectedAssignToType, UserID = updatedUserID }, false);
            }
            else if (!string.IsNullOrWhiteSpace(updatedCustomName))
            {
                mainViewModel.SaveAssignment(new Assignment() { ID = mainViewModel.GenerateUniqueAssignmentId(), Date = SelectedDisplayWeekendSchedule.Date, Type = selectedAssignmentType, LanguageGroupID = (SelectedLanguageGroup?.ID ?? -2), AssignTo = SelectedAssignToType, UserName = updatedCustomName }, false);
            }

            CommitChange(false);
            SelectedUser = null;
        }

        /// <summary>
        /// Titles for the reader and the two custom duties come from the congregation's own names
        /// for them; any other type leaves the title unchanged.
        /// </summary>
        private void SetSelectUserViewTitle(AssignmentTypes assignmentType)
        {
            if (assignmentType == AssignmentTypes.Chairman)
            {
                SelectUserViewTitle = mainViewModel.ProgramUI.Chairman;
            }
            else if (assignmentType == AssignmentTypes.WatchtowerReader)
            {
                SelectUserViewTitle = mainViewModel.CongregationSchedule.CustomWatchtowerReader;
            }
            else if (assignmentType == AssignmentTypes.CustomWeekend1)
            {
                SelectUserViewTitle = mainViewModel.CongregationSchedule.CustomWeekendAssignment1;
            }
            else if (assignmentType == AssignmentTypes.CustomWeekend2)
            {
                SelectUserViewTitle = mainViewModel.CongregationSchedule.CustomWeekendAssignment2;
            }
            else if (assignmentType == AssignmentTypes.Hospitality)
            {
                SelectUserViewTitle = mainViewModel.ProgramUI.Hospitality;
            }
        }

        private void SelectWeekendChairman_Execute()
        {
            OpenSelectUserWindow(AssignmentTypes.Chairman);
        }

        private void SelectCustomWeekend2_Execute()
        {
            OpenSelectUserWindow(AssignmentTypes.CustomWeekend2);
        }

        private void SelectHospitality_Execute()
        {
            OpenSelectUserWindow(AssignmentTypes.Hospitality);
        }

        /// <summary>
        /// Enabled as soon as a congregation is picked in the editor.
        /// </summary>
        public ICommand NewPublicSpeakerSharingRequest => new RelayCommand(InitiatePublicSpeakerSharing, () => SelectedPublicSpeakerCongregation != null);

        /// <summary>
        /// Prepares a new sharing request for the selected week. A local talk already scheduled for
        /// today or later must be removed first, with the user's consent, and past weeks are
        /// refused.
        /// </summary>
        private void InitiatePublicSpeakerSharing()
        {
            var g = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);
            // Only current or future weeks prompt. A past week's assignment is kept, and the date
            // check below then stops the request.
            if (g != null && SelectedDisplayWeekendSchedule.Date.Date >= DateTime.Now.Date)
            {
                var b = new MessageDialog4(mainViewModel.ProgramUI.PublicSpeakerSharingAlreadyScheduledPublicTalkWillRemove, mainViewModel.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                if (b.ShowDialog().GetValueOrDefault())
                {
                    mainViewModel.DeleteAssignmentById(g.ID);
                }
                else
                {
                    return;
                }
            }

            // The index is checked again here; an invalid index gives DateTime.MinValue, which the
            // past-date test rejects.
            SelectedPublicSpeakerRequestDate = SelectedDisplayWeekendScheduleIndex >= 0 && SelectedDisplayWeekendScheduleIndex < PublicTalkIncomingSchedule.Count() ? PublicTalkIncomingSchedule[SelectedDisplayWeekendScheduleIndex].Date : DateTime.MinValue;

            if (SelectedPublicSpeakerRequestDate.Date < DateTime.Now.Date)
            {
                var pix = new MessageDialog(mainViewModel.ProgramUI.PublicSpeakerSharingRequestInPast, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                pix.ShowDialog();
                return;
            }

            updatePublicSpeakerTalkWindow?.Close();

            // The editor is closed, and the notification for ProcessOutgoingNewRequest is the
            // hand-off. This class does not build the request, and the flag's value is left
            // untouched.
            RaisePropertyChanged(nameof(ProcessOutgoingNewRequest));
        }

        /// <summary>
        /// Clears only the speaker side; the outline has its own command. The command is disabled
        /// when nothing is set or when a request or JWStream locks the speaker.
        /// </summary>
        public ICommand ClearPerson => new RelayCommand(() =>
        {
            SelectedPublicSpeakerCongregation = null;
            SelectedPublicSpeaker = null;
            VisitingSpeakerName = string.Empty;
            VisitingSpeakerCongregation = string.Empty;
        },
        () => (SelectedPublicSpeakerCongregation != null || SelectedPublicSpeaker != null || VisitingSpeakerName != string.Empty || VisitingSpeakerCongregation != string.Empty) && CanEditSpeaker);

        public ICommand ClearOutline => new RelayCommand(ClearOutline_Execute, ClearOutlineCanExecute);

        /// <summary>
        /// The outline can be cleared only while no request locks it; JWStream does not lock the
        /// outline.
        /// </summary>
        private bool ClearOutlineCanExecute()
        {
            return (SelectedOutline != null || SpecialTalkTheme != string.Empty) && CanEditSpeakerAndOutline;
        }

        private void ClearOutline_Execute()
        {
            SelectedOutline = null;
            SpecialTalkTheme = string.Empty;
        }

        public ICommand ClearSelectedUser => new RelayCommand(ClearSelectedUser_Execute, ClearSelectedUserCanExecute);

        /// <summary>
        /// Only a picked entry enables clearing, and the typed name is cleared along with it.
        /// </summary>
        private bool ClearSelectedUserCanExecute()
        {
            return SelectedUser != null;
        }

        private void ClearSelectedUser_Execute()
        {
            CustomUserName = string.Empty;
            SelectedUser = null;
        }

        public ICommand AutoAssign => new RelayCommand(AutoAssign_Execute, AutoAssignCanExecute);

        private bool AutoAssignCanExecute()
        {
            // Unavailable in the free-trial program status; it also needs a selected week and edit
            // access.
            return SelectedDisplayWeekendSchedule != null && mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.FreeTrial && mainViewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Runs the auto-assign dialog. On OK the selected week becomes both the start date and
        /// UpdatedDate, so CommitChange comes back to it.
        /// </summary>
        private void AutoAssign_Execute()
        {
            var autoAssignDialog = new AutoAssignDialog() { Owner = Application.Current.MainWindow, DataContext = this };
            if (autoAssignDialog.ShowDialog().GetValueOrDefault())
            {
                // FreeText has no candidate list, so auto-assign does nothing for it.
                if (SelectedAssignToType == AssignToTypes.Person || SelectedAssignToType == AssignToTypes.FieldServiceGroup || SelectedAssignToType == AssignToTypes.OtherGroup)
                {
                    UpdatedDate = SelectedDisplayWeekendSchedule.Date;
                    AutoAssignWeekendAssignments(UpdatedDate.Value, AutoAssignWeeks, AutoAssignChairman, AutoAssignWatchtowerReader, AutoAssignCustom1, AutoAssignCustom2, AutoAssignHospitality);
                    CommitChange(false);
                }
            }
        }

        public ICommand Swap => new RelayCommand(Swap_Execute, () => SelectedDisplayWeekendSchedule != null && mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.FreeTrial && mainViewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit);

        /// <summary>
        /// Offers every Saturday from the first displayed week up to and including the last
        /// one. "From" defaults to the selected week and "To" to the week after it. If either week
        /// is outside that range, IndexOf returns -1.
        /// </summary>
        private void Swap_Execute()
        {
            // The range runs in 7-day steps from the first displayed row to the last, and it
            // includes weeks without a row. For example, rows for weeks W, W+1 and W+3 give four
            // dates, W to W+3.
            SwapDatesDisplay.Clear();
            var swapDatesTrue = new List<DateTime>();

            for (var date = PublicTalkIncomingSchedule.FirstOrDefault().Date; date <= PublicTalkIncomingSchedule.LastOrDefault().Date; date = date.AddDays(7))
            {
                // Labels use the main schedule's meeting date (no language group) in the short
                // date format.
                var text = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date, mainViewModel, null, null, 0, true).ToString(mainViewModel.Settings.ShortDateFormat);
                SwapDatesDisplay.Add(text);
                swapDatesTrue.Add(date);
            }

            // Example: if the list starts at week W and W+2 is selected, From is 2 and To is 3.
            // Selecting the last week leaves To at -1.
            SelectedSwapFromDateIndex = swapDatesTrue.IndexOf(SelectedDisplayWeekendSchedule.Date);
            SelectedSwapToDateIndex = swapDatesTrue.IndexOf(SelectedDisplayWeekendSchedule.Date.AddDays(7));

            var m = new ConfirmDialog5() { Owner = Application.Current.MainWindow, DataContext = this };
            if (m.ShowDialog().GetValueOrDefault())
            {
                var k = new NoticeDialog(mainViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                // Requires both dialogs to return true (ConfirmDialog5 to choose the weeks, then
                // NoticeDialog to confirm) and both indexes to be valid.
                if (k.ShowDialog().GetValueOrDefault() && SelectedSwapFromDateIndex >= 0 && SelectedSwapToDateIndex >= 0)
                {
                    var localAssignment = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == swapDatesTrue[SelectedSwapFromDateIndex].Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);
                    var outgoingAssignment = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == swapDatesTrue[SelectedSwapToDateIndex].Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);
                    // Talks linked to a sharing request (RequestID not 0) are never moved.
                    if ((localAssignment != null && localAssignment.RequestID != 0) || (outgoingAssignment != null && outgoingAssignment.RequestID != 0))
                    {
                        var cannotSwapWarning = new WinAcceptWarning(mainViewModel.ProgramUI.PublicSpeakerSharingCannotSwap) { Owner = Application.Current.MainWindow, DataContext = this };
                        cannotSwapWarning.ShowDialog();
                        return;
                    }

                    var d = SelectedLanguageGroup?.ID ?? -2;

                    var fromSchedule = mainViewModel.WeekendMeetingSchedules.FirstOrDefault(a => a.Date.Date == swapDatesTrue[SelectedSwapFromDateIndex].Date && a.LanguageGroupID == d);
                    var toSchedule = mainViewModel.WeekendMeetingSchedules.FirstOrDefault(a => a.Date.Date == swapDatesTrue[SelectedSwapToDateIndex].Date && a.LanguageGroupID == d);

                    // Both weeks need a schedule row in this group; otherwise nothing is changed,
                    // not even the assignment dates.
                    if (fromSchedule == null || toSchedule == null)
                    {
                        return;
                    }

                    // swap dates of the assignments
                    if (localAssignment != null)
                    {
                        // Only the local public talk assignments move; chairman and the other duty
                        // assignments stay on their dates.
                        localAssignment.Date = swapDatesTrue[SelectedSwapToDateIndex];
                    }

                    if (outgoingAssignment != null)
                    {
                        outgoingAssignment.Date = swapDatesTrue[SelectedSwapFromDateIndex];
                    }

                    // swap all of the details in the schedule
                    (fromSchedule.PublicTalkJWStream, toSchedule.PublicTalkJWStream) = (toSchedule.PublicTalkJWStream, fromSchedule.PublicTalkJWStream);

                    (fromSchedule.PublicTalkOnline, toSchedule.PublicTalkOnline) = (toSchedule.PublicTalkOnline, fromSchedule.PublicTalkOnline);

                    (fromSchedule.LocalNotes, toSchedule.LocalNotes) = (toSchedule.LocalNotes, fromSchedule.LocalNotes);

                    (fromSchedule.PublicNotes, toSchedule.PublicNotes) = (toSchedule.PublicNotes, fromSchedule.PublicNotes);

                    (fromSchedule.OpeningSong, toSchedule.OpeningSong) = (toSchedule.OpeningSong, fromSchedule.OpeningSong);

                    (fromSchedule.SpeakerConfirmed, toSchedule.SpeakerConfirmed) = (toSchedule.SpeakerConfirmed, fromSchedule.SpeakerConfirmed);

                    (fromSchedule.HospitalityStatus, toSchedule.HospitalityStatus) = (toSchedule.HospitalityStatus, fromSchedule.HospitalityStatus);

                    // The explicit reloads follow because CommitChange usually reselects the same
                    // index, and its setter then skips the detail refresh.
                    CommitChange(false);
                    LoadSelectedDataFromWeekendMeetingSchedule();
                    PopulateDisplayedAssignments();
                }
            }
        }

        public ICommand EditPastHistory => new RelayCommand(EditPastHistory_Execute, () => mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.FreeTrial && mainViewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit);

        /// <summary>
        /// Modal past-history editor. Clearing the selection afterwards does not reset the speaker
        /// fields, since LoadSelectedPastHistory ignores null.
        /// </summary>
        private void EditPastHistory_Execute()
        {
            var pastHistoryWindow = new DraggableWindow5() { Owner = Application.Current.MainWindow, DataContext = this };
            pastHistoryWindow.ShowDialog();
            SelectedPastHistory = null;
        }

        public ICommand UpdatePublicTalkHistory => new RelayCommand(UpdatePublicTalkHistory_Execute, () => SelectedPastHistory != null && SelectedPastHistoryOutline != null);

        /// <summary>
        /// Saves the past row's outline and speaker as that week's local talk. It reads the
        /// congregation and speaker fields that the talk editor also uses.
        /// </summary>
        private void UpdatePublicTalkHistory_Execute()
        {
            int outlineNumber = 0;
            var publicSpeakerCongregationID = string.Empty;
            var userID = 0;
            var visitingSpeakerName = string.Empty;

            if (SelectedPastHistoryOutline != null)
            {
                outlineNumber = SelectedPastHistoryOutline.Number;
            }

            if (!PastHistoryPublicSpeakerUnknown)
            {
                if (SelectedPublicSpeakerCongregation != null)
                {
                    publicSpeakerCongregationID = SelectedPublicSpeakerCongregation.ID;
                }

                if (SelectedPublicSpeaker != null)
                {
                    userID = SelectedPublicSpeaker.ID;
                }
            }

            // An unknown speaker, or no congregation, stores the language's Unknown text as the
            // visiting name. Example: a congregation with no picked speaker stores that
            // congregation, UserID 0 and an empty visiting name.
            if (PastHistoryPublicSpeakerUnknown || publicSpeakerCongregationID == string.Empty)
            {
                visitingSpeakerName = mainViewModel.CongregationLanguageUI.Unknown;
            }

            var localPublicTalk = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedPastHistory.Date.Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);

            // An existing talk is overwritten field by field in place; OtherCongregationName and
            // OutlineName keep their old values.
            if (localPublicTalk != null)
            {
                localPublicTalk.PublicSpeakerCongregationID = publicSpeakerCongregationID;
                localPublicTalk.UserID = userID;
                localPublicTalk.OutlineNumber = outlineNumber;
                localPublicTalk.VisitingSpeakerName = visitingSpeakerName;
            }
            else
            {
                var newAssignment = new Assignment() { ID = mainViewModel.GenerateUniqueAssignmentId(), Date = SelectedPastHistory.Date, Type = AssignmentTypes.LocalPublicTalk, PublicSpeakerCongregationID = publicSpeakerCongregationID, UserID = userID, LanguageGroupID = (SelectedLanguageGroup?.ID ?? -2), OutlineNumber = outlineNumber, VisitingSpeakerName = visitingSpeakerName };
                mainViewModel.SaveAssignment(newAssignment, false);
            }

            // The rows are rebuilt so the grid shows the saved values.
            LoadPublicTalkPastHistoryList();
        }

        public ICommand DeletePublicTalkHistory => new RelayCommand(
            () =>
            {
                // Every matching local talk on that date is deleted. The query is materialised
                // first so the loop does not enumerate the collection it deletes from.
                var assigmentsToDeleteList = mainViewModel.AssignmentsList.Where(a => a.Date.Date == SelectedPastHistory.Date.Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID).ToList();
                foreach (var assignment in assigmentsToDeleteList)
                {
                    mainViewModel.DeleteAssignmentById(assignment.ID);
                }

                LoadPublicTalkPastHistoryList();
            },
            () => SelectedPastHistory != null);

        #endregion Commands

        #region Methods

        /// <summary>
        /// Rebuilds the rows and reselects one. With false, the row in UpdatedDate is chosen; with
        /// true, the coming Saturday's row.
        /// </summary>
        public void CommitChange(bool selectCurrentWeek)
        {
            refreshPending = selectCurrentWeek;
            LoadDisplayWeekendScheduleList();
            SelectScheduleIndexByDate(selectCurrentWeek);
        }

        private void LoadDisplayedAssignments()
        {
            // All six slots are cleared first so a week without a given duty shows none. If a week
            // has two assignments of one type, the later one in AssignmentsList wins.
            PublicSpeakerAssignment = null;
            WeekendChairmanAssignment = null;
            WatchtowerReaderAssignment = null;
            CustomWeekendAssignment1 = null;
            CustomWeekendAssignment2 = null;
            HospitalityAssignment = null;

            if (SelectedDisplayWeekendSchedule == null)
            {
                return;
            }

            foreach (var assignment in mainViewModel.AssignmentsList.Where(a => a.LanguageGroupID == SelectedLanguageGroup?.ID && a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date))
            {
                if (assignment.Type == AssignmentTypes.LocalPublicTalk)
                {
                    PublicSpeakerAssignment = assignment;
                }
                else if (assignment.Type == AssignmentTypes.Chairman)
                {
                    WeekendChairmanAssignment = assignment;
                }
                else if (assignment.Type == AssignmentTypes.WatchtowerReader)
                {
                    WatchtowerReaderAssignment = assignment;
                }
                else if (assignment.Type == AssignmentTypes.CustomWeekend1)
                {
                    CustomWeekendAssignment1 = assignment;
                }
                else if (assignment.Type == AssignmentTypes.CustomWeekend2)
                {
                    CustomWeekendAssignment2 = assignment;
                }
                else if (assignment.Type == AssignmentTypes.Hospitality)
                {
                    HospitalityAssignment = assignment;
                }
            }
        }

        /// <summary>
        /// Builds the rows for the grid. Text comes first from a sharing request, is then
        /// overwritten by the local talk assignment, and finally by JWStream. Only weeks with a
        /// WeekendMeetingSchedule row for the group get a row.
        /// </summary>
        private void LoadDisplayWeekendScheduleList()
        {
            var loadedList = new ObservableCollection<DisplayWeekendSchedule>();

            // Deferred query: it is filtered again by date for each week in the loop below.
            var assignmentsForLanguageGroupList = mainViewModel.AssignmentsList.Where(a => a.LanguageGroupID == SelectedLanguageGroup?.ID);

            // The range starts at the Saturday GetNextWeekday gives for today minus
            // PreviousMonthsToShowOnSchedule and ends at today plus FutureMonthsToShowOnSchedule.
            var start = HelperMethods.GetNextWeekday(DateTime.Today.AddMonths(-mainViewModel.Settings.PreviousMonthsToShowOnSchedule), DayOfWeek.Saturday);
            for (var date = start; date <= DateTime.Today.AddMonths(mainViewModel.Settings.FutureMonthsToShowOnSchedule); date = date.AddDays(7))
            {
                Assignment publicTalkAssignment = null, chairmanAssignment = null, watchtowerReaderAssignment = null, customAssignment1 = null, customAssignment2 = null, hospitalityAssignment = null;

                foreach (var assignment in assignmentsForLanguageGroupList.Where(a => a.Date.Date == date.Date))
                {
                    switch (assignment.Type)
                    {
                        case AssignmentTypes.LocalPublicTalk:
                            publicTalkAssignment = assignment;
                            break;

                        case AssignmentTypes.Chairman:
                            chairmanAssignment = assignment; break;

                        case AssignmentTypes.WatchtowerReader:
                            watchtowerReaderAssignment = assignment; break;

                        case AssignmentTypes.CustomWeekend1:
                            customAssignment1 = assignment; break;

                        case AssignmentTypes.CustomWeekend2:
                            customAssignment2 = assignment; break;

                        case AssignmentTypes.Hospitality:
                            hospitalityAssignment = assignment; break;
                    }
                }

                var speakerContactDetails = string.Empty;
                var congregation = string.Empty;
                var publicTalk = string.Empty;
                var publicSpeaker = string.Empty;
                int? openingSong = null;
                var localNotes = string.Empty;
                var publicNotes = string.Empty;
                var notesDisplay = string.Empty;
                bool hasNotes = false;
                var requestStatus = PublicSpeakerRequestStatuses.NotRequested;

                // Requests are matched only for the main schedule. An open request, or a confirmed
                // one with a confirmed approval on this date, qualifies, and the first match is
                // used.
                if (!IsLanguageGroupSelected)
                {
                    var request = mainViewModel.PublicSpeakerRequestsList.FirstOrDefault(a => a.RequesterCongregationID == mainViewModel.Congregation.ID &&
                        a.RequestedDates.Any(d => d.Date == date.Date) &&
                        (a.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || a.RequestStatus == PublicSpeakerRequestStatuses.Edited || a.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals ||
                        ((a.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || a.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated) &&
                        a.PublicSpeakerRequestApprovals.Any(b => b.Date.Date == date.Date && b.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))));

                    if (request != null)
                    {
                        // For a confirmed request only the status is recorded; speaker and outline
                        // text come from the assignment below.
                        if ((request.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || request.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated) &&
                            request.PublicSpeakerRequestApprovals.Any(a => a.Date.Date == date.Date && a.Status == PublicSpeakerRequestApprovalStatuses.Confirmed))
                        {
                            // There was a speaker chosen from the request and confirmed
                            requestStatus = request.RequestStatus;
                        }
                        else if (request.RequestStatus == PublicSpeakerRequestStatuses.NewRequest || request.RequestStatus == PublicSpeakerRequestStatuses.Edited || request.RequestStatus == PublicSpeakerRequestStatuses.RepliedApprovals)
                        {
                            // There was a speaker or speakers requested, but no one chosen yet or not confirmed yet

                            congregation = mainViewModel.GetCongregationNameForAssignment(request.RequestedCongregationID, null);
                            requestStatus = request.RequestStatus;
                            publicTalk = HelperMethods.GetPublicSpeakerRequestStatusText(mainViewModel, request, false);

                            // With one approval, that speaker is shown and the approval's outline
                            // number prefixes the status text, for example "42. " then the status.
                            // With one requested speaker, their first outline is used the same
                            // way. Several requested speakers show the multiple-persons text.
                            if (request.PublicSpeakerRequestApprovals.Count() == 1)
                            {
                                // speaker and outline was chosen already, they just need to confirm

                                var req = request.PublicSpeakerRequestApprovals.FirstOrDefault();
                                if (req != null)
                                {
                                    publicSpeaker = mainViewModel.GetSpeakerDisplayName(req.SpeakerID, request.RequestedCongregationID, NameFormat.FirstnameThenLastnameAndMaturityGroup, null);
                                    publicTalk = req.Outline.ToString() + ". " + publicTalk;
                                }
                            }
                            else if (request.RequestedSpeakersAndOutlines.Count() == 1)
                            {
                                var requestedSpeaker = request.RequestedSpeakersAndOutlines.FirstOrDefault();
                                if (requestedSpeaker != null)
                                {
                                    publicSpeaker = mainViewModel.GetSpeakerDisplayName(requestedSpeaker.SpeakerID, request.RequestedCongregationID, NameFormat.FirstnameThenLastnameAndMaturityGroup, null);
                                    publicTalk = requestedSpeaker.Outlines.FirstOrDefault().ToString() + ". " + publicTalk;
                                }
                            }
                            else
                            {
                                publicSpeaker = mainViewModel.ProgramUI.MultiplePersons;
                            }
                        }
                    }
                }

                // A local talk assignment overrides any request text. Speakers of this
                // congregation use the person label and contact card; others use the speaker
                // records.
                if (publicTalkAssignment != null)
                {
                    if (publicTalkAssignment.PublicSpeakerCongregationID == mainViewModel.Congregation.ID)
                    {
                        publicSpeaker = mainViewModel.GetPersonLabel(publicTalkAssignment.UserID, NameFormat.FirstnameThenLastnameAndMaturityGroup, false);
                        speakerContactDetails = mainViewModel.GetPersonContactCard(publicTalkAssignment.UserID);
                    }
                    else
                    {
                        publicSpeaker = mainViewModel.GetSpeakerDisplayName(publicTalkAssignment.UserID, publicTalkAssignment.PublicSpeakerCongregationID, NameFormat.FirstnameThenLastnameAndMaturityGroup, publicTalkAssignment);
                        speakerContactDetails = mainViewModel.GetSpeakerContactDetails(publicTalkAssignment.UserID);
                    }

                    // A typed other-congregation name takes precedence over the congregation ID,
                    // and a special theme takes precedence over the numbered outline text.
                    if (!string.IsNullOrWhiteSpace(publicTalkAssignment.OtherCongregationName))
                    {
                        congregation = publicTalkAssignment.OtherCongregationName;
                    }
                    else
                    {
                        congregation = mainViewModel.GetCongregationNameForAssignment(publicTalkAssignment.PublicSpeakerCongregationID, publicTalkAssignment);
                    }

                    if (!string.IsNullOrWhiteSpace(publicTalkAssignment.OutlineName))
                    {
                        publicTalk = publicTalkAssignment.OutlineName;
                    }
                    else
                    {
                        publicTalk = mainViewModel.GetOutlineDisplayText(DateTime.MinValue, publicTalkAssignment, false, false);
                    }
                }

                var languageGroupId = SelectedLanguageGroup?.ID ?? -2;
                var ws = mainViewModel.WeekendMeetingSchedules.FirstOrDefault(a => a.Date.Date == date.Date && a.LanguageGroupID == languageGroupId);
                if (ws != null)
                {
                    openingSong = ws.OpeningSong;
                    localNotes = ws.LocalNotes;
                    publicNotes = ws.PublicNotes;
                    // Both labels are always present, so Trim only removes the outer spaces;
                    // HasNotes is the real test for whether either note has content.
                    notesDisplay = (mainViewModel.ProgramUI.LocalNotes + ": " + localNotes + Environment.NewLine + mainViewModel.ProgramUI.PublicNotes + ": " + publicNotes).Trim();
                    hasNotes = !string.IsNullOrWhiteSpace(localNotes) || !string.IsNullOrWhiteSpace(publicNotes);

                    // Streamed weeks show the stream text instead of any speaker and drop
                    // congregation and contact. PublicSpeakerAway and PublicTalkOnline are also
                    // forced to false for them.
                    if (ws.PublicTalkJWStream)
                    {
                        publicSpeaker = mainViewModel.ProgramUI.JWStream;
                        congregation = string.Empty;
                        speakerContactDetails = string.Empty;
                    }

                    var dsw = new DisplayWeekendSchedule()
                    {
                        Date = date, PublicSpeakerName = publicSpeaker, PublicSpeakerAway = !ws.PublicTalkJWStream && mainViewModel.IsAssignmentAway(null, publicTalkAssignment, null),
                        PublicSpeakerContactDetails = speakerContactDetails, PublicTalkOnline = ws.PublicTalkOnline && !ws.PublicTalkJWStream,
                        PublicTalkJWStream = ws.PublicTalkJWStream, Congregation = congregation, PublicTalk = publicTalk, OpeningSong = openingSong, LocalNotes = localNotes, PublicNotes = publicNotes, NotesDisplay = notesDisplay, HasNotes = hasNotes,
                        SpeakerConfirmed = ws.SpeakerConfirmed, HospitalityStatus = ws.HospitalityStatus,
                        ChairmanName = mainViewModel.GetAssignmentAssigneeName(chairmanAssignment), ChairmanAway = mainViewModel.IsAssignmentAway(null, chairmanAssignment, null),
                        WatchtowerReaderName = mainViewModel.GetAssignmentAssigneeName(watchtowerReaderAssignment), WatchtowerReaderAway = mainViewModel.IsAssignmentAway(null, watchtowerReaderAssignment, null),
                        Custom1Name = mainViewModel.GetAssignmentAssigneeName(customAssignment1), Custom1Away = mainViewModel.IsAssignmentAway(null, customAssignment1, null),
                        Custom2Name = mainViewModel.GetAssignmentAssigneeName(customAssignment2), Custom2Away = mainViewModel.IsAssignmentAway(null, customAssignment2, null),
                        HospitalityName = mainViewModel.GetAssignmentAssigneeName(hospitalityAssignment), HospitalityAway = mainViewModel.IsAssignmentAway(null, hospitalityAssignment, null),
                        HasEvent = HelperMethods.FindWeekendCongregationEvent(mainViewModel, date, SelectedLanguageGroup?.ID ?? -2, null) != null,
                        NoMeeting = ws.NoMeeting, PublicSpeakerSharingRequestStatus = requestStatus
                    };
                    loadedList.Add(dsw);
                }

                // Assigned on every pass with the same collection. After the first pass the setter
                // sees the same reference and does nothing, and later rows arrive through the
                // collection's own change events.
                PublicTalkIncomingSchedule = loadedList;
            }
        }

        /// <summary>
        /// Clears and refills the existing collection in place. The own congregation sorts first,
        /// then the rest by name.
        /// </summary>
        private void LoadPublicSpeakerCongregations()
        {
            PublicSpeakerCongregationList.Clear();

            foreach (var congregation in mainViewModel.PublicSpeakerCongregationsWithSelf.Where(a => a != null && (a.CircuitID == SelectedCircuitID || SelectedCircuitID == "All Circuits")).OrderByDescending(a => a.ID == mainViewModel.Congregation.ID).ThenBy(a => a.Name))
            {
                // Only under All Circuits are congregations of a disabled circuit hidden; a chosen
                // circuit shows all of its congregations.
                if (SelectedCircuitID == "All Circuits")
                {
                    var circuit = mainViewModel.CircuitsList.FirstOrDefault(a => a.ID == congregation.CircuitID);
                    if (circuit != null && circuit.Disabled)
                    {
                        continue;
                    }
                }

                // With outline filtering on, a congregation stays only if someone there can give
                // the selected outline. For this congregation, local public-talk people are
                // checked; for others, the shared speaker list.
                if (FilterBySelectedOutline && SelectedOutline != null)
                {
                    if (congregation.ID == mainViewModel.Congregation.ID)
                    {
                        if (!mainViewModel.PersonsList.Any(a => a.UseForPublicTalksLocal && a.PublicTalkNumbersCanGive.Contains(SelectedOutline.Number)))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!mainViewModel.PublicSpeakersList.Any(a => a.CongregationID == congregation.ID && a.PublicTalkNumbersCanGive.Contains(SelectedOutline.Number)))
                        {
                            continue;
                        }
                    }
                }

                // Search is case-insensitive: both sides are upper-cased and DisplayName or
                // FullName must contain the text. Congregations with no matching speaker are
                // dropped.
                if (!string.IsNullOrWhiteSpace(PublicSpeakerSearchText))
                {
                    if (congregation.ID == mainViewModel.Congregation.ID)
                    {
                        if (!mainViewModel.PersonsList.Any(a => a.UseForPublicTalksLocal && (a.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || a.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()))))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!mainViewModel.PublicSpeakersList.Any(a => a.CongregationID == congregation.ID && (a.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || a.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()))))
                        {
                            continue;
                        }
                    }
                }

                PublicSpeakerCongregationList.Add(congregation);
            }
        }

        /// <summary>
        /// Empty when no congregation is selected. For this congregation, people marked for local
        /// or away talks are offered; for another, its listed public speakers. The list is then
        /// narrowed by the outline filter and the search text.
        /// </summary>
        internal void LoadSpeakers(bool sortByRecent)
        {
            // The list stays empty when no congregation is picked.
            var speakers = new List<Person>();

            if (SelectedPublicSpeakerCongregation != null)
            {
                // People of this congregation qualify when they are marked for away or local
                // talks.
                speakers = SelectedPublicSpeakerCongregation.ID == mainViewModel.Congregation.ID ? mainViewModel.PersonsListHere.Where(a => a.UseForPublicTalksAway || a.UseForPublicTalksLocal).ToList() : mainViewModel.PublicSpeakersList.Where(a => a.CongregationID == SelectedPublicSpeakerCongregation.ID).ToList();

                if (FilterBySelectedOutline && SelectedOutline != null)
                {
                    speakers = speakers.Where(a => a.PublicTalkNumbersCanGive.Contains(SelectedOutline.Number)).ToList();
                }

                if (!string.IsNullOrWhiteSpace(PublicSpeakerSearchText))
                {
                    speakers = speakers.Where(a => a.DisplayName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper()) || a.FullName.ToUpper().Contains(PublicSpeakerSearchText.ToUpper())).ToList();
                }
            }

            // Sorted by the date of each speaker's last public talk, oldest first.
            PublicSpeakers = new ObservableCollection<Person>(sortByRecent ? speakers.OrderBy(a => mainViewModel.GetLastPublicTalkDate(a, null)) : speakers);
        }

        /// <summary>
        /// Recomputes LastGiven and LastGivenName on the outline objects, then picks the visible
        /// subset by SelectedPublicTalkOutlineFilter.
        /// </summary>
        public void RefreshPublicTalkHistory()
        {
            var outlines = mainViewModel.ProgramLanguageOutlines.ToList();

            // Outline is a reference type, so resetting these fields changes the shared outline
            // objects; the loop below then sets each outline to its latest local talk.
            foreach (var outline in outlines)
            {
                outline.LastGiven = null;
                outline.LastGivenName = string.Empty;
            }

            foreach (var assignment in mainViewModel.AssignmentsList.Where(a => a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID).ToList())
            {
                var outline = outlines.FirstOrDefault(a => a.Number == assignment.OutlineNumber);

                if (outline != null)
                {
                    // Keeps the latest date. For example, local talks on two dates for outline 10
                    // leave LastGiven at the later date and the name of that talk's speaker.
                    if (outline.LastGiven == null || outline.LastGiven.Value < assignment.Date)
                    {
                        outline.LastGiven = assignment.Date;

                        // The own congregation's speakers are named through the person records,
                        // and others through the speaker records.
                        if (!string.IsNullOrWhiteSpace(assignment.PublicSpeakerCongregationID) && assignment.PublicSpeakerCongregationID == mainViewModel.Congregation.ID)
                        {
                            outline.LastGivenName = mainViewModel.GetLastNameById(assignment.UserID);
                        }
                        else
                        {
                            outline.LastGivenName = mainViewModel.GetSpeakerLastName(assignment.UserID, assignment);
                        }
                    }
                }
            }

            // A filter n above 1 keeps outlines never given or last given at least n-1 years ago:
            // with 3 the cutoff is now.AddYears(-2). Future talks count too, so an outline already
            // scheduled drops out.
            if (SelectedPublicTalkOutlineFilter > 1)
            {
                CongregationPublicTalkHistory = outlines.Where(a =>
                a.LastGiven == null || a.LastGiven.Value <= DateTime.Now.AddYears(1 - SelectedPublicTalkOutlineFilter)).ToList();
            }
            else if (SelectedPublicTalkOutlineFilter == 1 && SelectedPublicSpeaker != null)
            {
                // Filter 1 with a speaker keeps only the outlines in that speaker's list; without
                // a speaker it falls through to all outlines.
                CongregationPublicTalkHistory = outlines.Where(a =>
                SelectedPublicSpeaker.PublicTalkNumbersCanGive.Any(b => b == a.Number)).ToList();
            }
            else
            {
                CongregationPublicTalkHistory = outlines;
            }
        }

        /// <summary>
        /// Builds the candidates for one duty on one date from this congregation's flagged members.
        /// For a group whose ID is -2, everyone not limited to language-group weekends qualifies;
        /// other groups admit only their members. The result is ordered by each entry's last
        /// assignment of the same type and target.
        /// </summary>
        private List<SelectUserAssignment> LoadSelectUserList(DateTime date, AssignmentTypes usersAssignmentType, AssignToTypes usersAssignToType, bool excludeUnavailable)
        {
            IEnumerable<Person> personList = null;
            if (usersAssignmentType == AssignmentTypes.Chairman)
            {
                personList = mainViewModel.PersonsListHere.Where(a => a.UseForWeekendChairman && ((SelectedLanguageGroup.ID == -2 && !a.UseForLanguageGroupOnlyWeekend) || SelectedLanguageGroup.PersonsInGroup.Contains(a.ID)));
            }
            else if (usersAssignmentType == AssignmentTypes.WatchtowerReader)
            {
                personList = mainViewModel.PersonsListHere.Where(a => a.UseForWatchtowerReader && ((SelectedLanguageGroup.ID == -2 && !a.UseForLanguageGroupOnlyWeekend) || SelectedLanguageGroup.PersonsInGroup.Contains(a.ID)));
            }
            else if (usersAssignmentType == AssignmentTypes.CustomWeekend1)
            {
                personList = mainViewModel.PersonsListHere.Where(a => a.UseForCustomWeekendAssignment1 && ((SelectedLanguageGroup.ID == -2 && !a.UseForLanguageGroupOnlyWeekend) || SelectedLanguageGroup.PersonsInGroup.Contains(a.ID)));
            }
            else if (usersAssignmentType == AssignmentTypes.CustomWeekend2)
            {
                personList = mainViewModel.PersonsListHere.Where(a => a.UseForCustomWeekendAssignment2 && ((SelectedLanguageGroup.ID == -2 && !a.UseForLanguageGroupOnlyWeekend) || SelectedLanguageGroup.PersonsInGroup.Contains(a.ID)));
            }
            else if (usersAssignmentType == AssignmentTypes.Hospitality)
            {
                personList = mainViewModel.PersonsListHere.Where(a => a.UseForHospitality && ((SelectedLanguageGroup.ID == -2 && !a.UseForLanguageGroupOnlyWeekend) || SelectedLanguageGroup.PersonsInGroup.Contains(a.ID)));
            }

            if (excludeUnavailable)
            {
                // Auto-assign excludes people already assigned that day, people with a duty
                // warning, and people away. The manual dialog keeps them and shows warnings
                // instead.
                personList = personList.Where(person => !CheckPersonExistsInAssignment(date, person, usersAssignmentType, usersAssignToType) &&
                                                                  !CheckPersonHasNotCompletedDuty(date, person) &&
                                                                  !mainViewModel.IsPersonAwayOn(person.ID, date)).ToList();
            }

            var selectUserAssignments = new List<SelectUserAssignment>();

            if (usersAssignToType == AssignToTypes.Person)
            {
                // load congregation members
                var d = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(date, mainViewModel, null, null, 0, true);

                foreach (var person in personList)
                {
                    var warningText = string.Empty;
                    var away = false;
                    var partAssigned = false;
                    var warningDuty = false;

                    // Only one warning is kept for each person, checked in the order away,
                    // existing part, duty.
                    var ss = HelperMethods.GetAwayWarningText(mainViewModel, person, d, default(DateTime));

                    if (!string.IsNullOrWhiteSpace(ss))
                    {
                        away = true;
                        warningText = ss;
                    }
                    else
                    {
                        var partText = HelperMethods.GetExistingPartWarningText(mainViewModel, person, date, default(DateTime), null);
                        if (!string.IsNullOrWhiteSpace(partText))
                        {
                            partAssigned = true;
                            warningText = partText;
                        }
                        else
                        {
                            var dutyText = HelperMethods.GetExistingDutyWarningText(mainViewModel, person, date, default(DateTime));
                            if (!string.IsNullOrWhiteSpace(dutyText))
                            {
                                warningDuty = true;
                                warningText = dutyText;
                            }
                        }
                    }

                    selectUserAssignments.Add(new SelectUserAssignment()
                    {
                        Away = away,
                        WarningPartThisMeeting = partAssigned,
                        WarningDuty = warningDuty,
                        WarningText = warningText,
                        PersonID = person.ID,
                        LegacyPersonID = person.LegacyPersonID,
                        FirstName = person.FirstName,
                        LastName = person.LastName,
                        Privilege = person.Privilege,
                        RecentThisAssignment = GetLastAssignedDate(person, usersAssignmentType, usersAssignToType),
                        PublicTalksCanGive = person.PublicTalksCanGive
                    });
                }
            }
            else if (usersAssignToType == AssignToTypes.FieldServiceGroup)
            {
                // load groups
                foreach (var group in mainViewModel.FieldServiceGroupsList)
                {
                    selectUserAssignments.Add(new SelectUserAssignment()
                    {
                        GroupID = group.ID,
                        Name = group.Name,
                        RecentThisAssignment = GetLastGroupAssignedDate(group.ID, usersAssignmentType, usersAssignToType)
                    });
                }
            }
            else if (usersAssignToType == AssignToTypes.OtherGroup)
            {
                // load other groups
                foreach (var group in mainViewModel.OtherGroupsList)
                {
                    selectUserAssignments.Add(new SelectUserAssignment()
                    {
                        GroupID = group.ID,
                        Name = group.Name,
                        RecentThisAssignment = GetLastGroupAssignedDate(group.ID, usersAssignmentType, usersAssignToType)
                    });
                }
            }

            // OrderBy on DateTime? puts nulls first and then the oldest dates, so never-assigned
            // entries lead. Auto-assign relies on this when it takes the first entry.
            return selectUserAssignments.OrderBy(a => a.RecentThisAssignment).ToList();
        }

        /// <summary>
        /// Builds one row for each Saturday the loop reaches before the next month's first day,
        /// whether or not a talk exists.
        /// </summary>
        private void LoadPublicTalkPastHistoryList()
        {
            PublicTalkPastHistoryList.Clear();

            // Starts from the Saturday GetNextWeekday gives for the first of the selected month.
            for (var date = HelperMethods.GetNextWeekday(new DateTime(SelectedPastHistoryYear, SelectedPastMonth, 1), DayOfWeek.Saturday).Date; date.Date < new DateTime(SelectedPastHistoryYear, SelectedPastMonth, 1).AddMonths(1).Date; date = date.AddDays(7))
            {
                string publicSpeaker = string.Empty;
                int userID = 0;
                string congregation = string.Empty;
                string congregationID = string.Empty;
                string publicTalk = string.Empty;
                int outlineNumber = 0;

                var x = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == date.Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);

                if (x != null)
                {
                    congregationID = x.PublicSpeakerCongregationID;

                    userID = x.UserID;

                    outlineNumber = x.OutlineNumber;

                    if (x.PublicSpeakerCongregationID == mainViewModel.Congregation.ID)
                    {
                        publicSpeaker = mainViewModel.GetPersonLabel(x.UserID, NameFormat.FirstnameThenLastname, false);
                    }
                    else
                    {
                        publicSpeaker = mainViewModel.GetSpeakerDisplayName(x.UserID, x.PublicSpeakerCongregationID, NameFormat.FirstnameThenLastname, x);
                    }

                    if (!string.IsNullOrWhiteSpace(x.OtherCongregationName))
                    {
                        congregation = x.OtherCongregationName;
                    }
                    else
                    {
                        congregation = mainViewModel.GetCongregationNameForAssignment(x.PublicSpeakerCongregationID, x);
                    }

                    // Past history shows only the outline number, "0" when none is set.
                    publicTalk = x.OutlineNumber.ToString();
                }

                var dsw = new DisplayWeekendSchedule() { Date = date, PublicSpeakerName = publicSpeaker, PublicSpeakerID = userID, Congregation = congregation, CongregationID = congregationID, OutlineNumber = outlineNumber, PublicTalk = publicTalk };
                PublicTalkPastHistoryList.Add(dsw);
            }
        }

        /// <summary>
        /// Order matters: setting the congregation reloads PublicSpeakers, so the speaker lookup
        /// that follows searches that congregation's speakers.
        /// </summary>
        private void LoadSelectedPastHistory()
        {
            if (SelectedPastHistory != null)
            {
                SelectedPastHistoryOutline = mainViewModel.ProgramLanguageOutlines.FirstOrDefault(a => a.Number == SelectedPastHistory.OutlineNumber);
                SelectedPublicSpeakerCongregation = mainViewModel.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == SelectedPastHistory.CongregationID);
                SelectedPublicSpeaker = PublicSpeakers.FirstOrDefault(a => a.MatchesPersonIDOrID(SelectedPastHistory.PublicSpeakerID));
            }
        }

        public DateTime? GetLastAssignedDate(Person person, AssignmentTypes assignmentType, AssignToTypes assignTo)
        {
            // Latest assignment of this type and target for the person, matching the person ID or
            // the legacy ID; null when the person was never assigned.
            var lastAssignment = mainViewModel.AssignmentsList.Where(a => person.MatchesPersonIDOrID(a.UserID) && a.Type == assignmentType && a.AssignTo == assignTo).OrderByDescending(a => a.Date).FirstOrDefault();

            return lastAssignment?.Date;
        }

        public DateTime? GetLastGroupAssignedDate(int groupID, AssignmentTypes assignmentType, AssignToTypes assignTo)
        {
            // The group version compares UserID with the group ID directly.
            var lastAssignment = mainViewModel.AssignmentsList.Where(a => a.UserID == groupID && a.Type == assignmentType && a.AssignTo == assignTo).OrderByDescending(a => a.Date).FirstOrDefault();

            return lastAssignment?.Date;
        }

        /// <summary>
        /// Always leaves a filtered view in place, which is an empty list when no week is selected.
        /// </summary>
        private void PopulateSelectUserList()
        {
            if (SelectedDisplayWeekendSchedule == null)
            {
                SelectUserList = new List<SelectUserAssignment>();
                SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
                SelectUserListView.Filter = SelectUserProcessFilter;
                SelectUserListView.Refresh();
                return;
            }

            // FreeText clears the picked entry and the other types clear the typed name, so only
            // one of them is carried into the save in OpenSelectUserWindow.
            if (SelectedAssignToType == AssignToTypes.FreeText)
            {
                SelectedUser = null;
            }
            else
            {
                CustomUserName = string.Empty;
            }

            SelectUserList = LoadSelectUserList(SelectedDisplayWeekendSchedule.Date, selectedAssignmentType, SelectedAssignToType, false);
            SelectUserListView = CollectionViewSource.GetDefaultView(SelectUserList);
            SelectUserListView.Filter = SelectUserProcessFilter;
            SelectUserListView.Refresh();
        }

        /// <summary>
        /// Non-entries are hidden and a blank search shows everything. Matching is a lower-case
        /// contains on "first last" and on Name, so person rows match by name and group rows by
        /// group name.
        /// </summary>
        private bool SelectUserProcessFilter(object item)
        {
            if (!(item is SelectUserAssignment c))
                return false;

            if (string.IsNullOrWhiteSpace(SelectUserSearchText))
                return true;

            var searchText = SelectUserSearchText.ToLower();

            var big = (c.FirstName + " " + c.LastName).ToLower();
            var name = (c.Name ?? string.Empty).ToLower();

            return (big.Contains(searchText) || name.Contains(searchText));
        }

        /// <summary>
        /// Clears the chosen duty types from startDate onward, then fills them for the weekends from
        /// startDate up to weeks weeks later, both ends included. Weekends with a congregation event
        /// are skipped. Each duty takes the first candidate of the select-user list, that is the one
        /// longest without that duty; with no candidate the duty stays empty.
        /// </summary>
        public void AutoAssignWeekendAssignments(DateTime startDate, int weeks, bool assignChairman, bool assignWatchtowerReader, bool assignCustom1, bool assignCustom2, bool assignHospitality)
        {
            // Clearing goes first and has no end date: every chosen-type assignment in this group
            // on or after startDate is removed, including dates past the weeks refilled below.
            ClearOldWeekendAssignments(startDate, assignChairman, assignWatchtowerReader, assignCustom1, assignCustom2, assignHospitality);

            // Pairs each enable flag with its duty type; only the enabled pairs are filled.
            var duties = new[] { (assignChairman, AssignmentTypes.Chairman), (assignWatchtowerReader, AssignmentTypes.WatchtowerReader), (assignCustom1, AssignmentTypes.CustomWeekend1), (assignCustom2, AssignmentTypes.CustomWeekend2), (assignHospitality, AssignmentTypes.Hospitality) };

            // Because of <=, weeks+1 weekends are filled; with weeks 3, these are the start and
            // +7, +14 and +21 days.
            for (DateTime date = startDate; date <= startDate.AddDays(7 * weeks); date = date.AddDays(7))
            {
                // Weeks with a congregation event get no duties, and because of the clearing above
                // they end up empty.
                if (HelperMethods.FindWeekendCongregationEvent(mainViewModel, date, SelectedLanguageGroup?.ID ?? -2, null) != null) continue;

                foreach (var (enabled, type) in duties.Where(a => a.Item1))
                {
                    // Unavailable people are excluded, and the first remaining entry is the one
                    // longest without this duty. With no candidate, the duty stays empty.
                    var user = LoadSelectUserList(date, type, SelectedAssignToType, true).FirstOrDefault();
                    if (user != null)
                    {
                        mainViewModel.SaveAssignment(new Assignment() { ID = mainViewModel.GenerateUniqueAssignmentId(), Date = date, Type = type, LanguageGroupID = (SelectedLanguageGroup?.ID ?? -2), AssignTo = SelectedAssignToType, UserID = SelectedAssignToType == AssignToTypes.Person ? user.PersonID : user.GroupID }, false);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the chosen duty types in the selected group from startDate onward.
        /// </summary>
        private void ClearOldWeekendAssignments(DateTime startDate, bool clearChairman, bool clearWatchtowerReader, bool clearCustom1, bool clearCustom2, bool clearHospitality)
        {
            if (clearChairman)
            {
                var existingWeekendChairmans = mainViewModel.AssignmentsList.Where(a => a.Date.Date >= startDate.Date && a.Type == AssignmentTypes.Chairman && a.LanguageGroupID == SelectedLanguageGroup?.ID).ToList();

                foreach (var existingWeekendChairman in existingWeekendChairmans)
                {
                    mainViewModel.DeleteAssignmentById(existingWeekendChairman.ID);
                }
            }

            if (clearWatchtowerReader)
            {
                var existingWatchtowerReaders = mainViewModel.AssignmentsList.Where(a => a.Date.Date >= startDate.Date && a.Type == AssignmentTypes.WatchtowerReader && a.LanguageGroupID == SelectedLanguageGroup?.ID).ToList();

                foreach (var existingWatchtowerReader in existingWatchtowerReaders)
                {
                    mainViewModel.DeleteAssignmentById(existingWatchtowerReader.ID);
                }
            }

            if (clearCustom1)
            {
                var existingCustoms1 = mainViewModel.AssignmentsList.Where(a => a.Date.Date >= startDate.Date && a.Type == AssignmentTypes.CustomWeekend1 && a.LanguageGroupID == SelectedLanguageGroup?.ID).ToList();

                foreach (var existingCustom1 in existingCustoms1)
                {
                    mainViewModel.DeleteAssignmentById(existingCustom1.ID);
                }
            }

            if (clearCustom2)
            {
                var existingCustoms2 = mainViewModel.AssignmentsList.Where(a => a.Date.Date >= startDate.Date && a.Type == AssignmentTypes.CustomWeekend2 && a.LanguageGroupID == SelectedLanguageGroup?.ID).ToList();

                foreach (var existingCustom2 in existingCustoms2)
                {
                    mainViewModel.DeleteAssignmentById(existingCustom2.ID);
                }
            }

            if (clearHospitality)
            {
                var existingHospitalitys = mainViewModel.AssignmentsList.Where(a => a.Date.Date >= startDate.Date && a.Type == AssignmentTypes.Hospitality && a.LanguageGroupID == SelectedLanguageGroup?.ID).ToList();

                foreach (var existingHospitality in existingHospitalitys)
                {
                    mainViewModel.DeleteAssignmentById(existingHospitality.ID);
                }
            }

            // Refreshes the displayed slots so the selected week no longer shows removed duties.
            PopulateDisplayedAssignments();
        }

        /// <summary>
        /// FindIndex returns -1 when the date has no row, which clears the selection. For example,
        /// an UpdatedDate beyond FutureMonthsToShowOnSchedule selects nothing.
        /// </summary>
        public void SelectScheduleIndexByDate(bool selectCurrentWeek)
        {
            // The coming Saturday is used when no week has been edited yet, or when the caller
            // asks for the current week.
            if (UpdatedDate.HasValue && !selectCurrentWeek)
            {
                var i = PublicTalkIncomingSchedule.ToList().FindIndex(a => a.Date.Date == UpdatedDate.Value.Date);
                SelectedDisplayWeekendScheduleIndex = i;
            }
            else
            {
                var i = PublicTalkIncomingSchedule.ToList().FindIndex(a => a.Date.Date == HelperMethods.GetNextWeekday(DateTime.Now.Date, DayOfWeek.Saturday).Date);
                SelectedDisplayWeekendScheduleIndex = i;
            }
        }

        private void LoadSelectedDataFromAssignment()
        {
            // Copied into the fields, not through the setters, so the stream setter does not clear
            // speaker fields that are about to be reset anyway.
            selectedPublicTalkJWStream = SelectedWeekendMeetingSchedule?.PublicTalkJWStream ?? false;
            selectedPublicTalkOnline = (SelectedWeekendMeetingSchedule?.PublicTalkOnline ?? false) && !selectedPublicTalkJWStream;
            RaisePropertyChanged("SelectedPublicTalkOnline");
            RaisePropertyChanged("SelectedPublicTalkJWStream");
            RaisePropertyChanged("CanEditSpeaker");

            // reset public speaker details
            SelectedPublicSpeakerCongregation = null;
            // Every editor field is reset before it is refilled, so nothing carries over from the
            // previous week.
            SelectedPublicSpeaker = null;
            SelectedOutline = null;
            VisitingSpeakerName = VisitingSpeakerCongregation = SpecialTalkTheme = string.Empty;
            OtherSpeakerSelected = false;
            SpecialOutlineSelected = false;

            // Local talk for this week and group; when there is none, the editor opens empty.
            var assignment2 = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);
            if (assignment2 != null)
            {
                // selected outline
                if (assignment2.OutlineNumber != 0)
                {
                    // OutlineNumber takes priority, and the special theme is used only when the
                    // number is 0. Setting the outline may open its notes dialog.
                    SelectedOutline = mainViewModel.ProgramLanguageOutlines.FirstOrDefault(a => a.Number == assignment2.OutlineNumber);
                }
                else if (assignment2.OutlineName != string.Empty)
                {
                    SpecialOutlineSelected = true;
                    SpecialTalkTheme = assignment2.OutlineName;
                }

                // Streamed weeks keep the speaker fields empty even when the assignment still
                // names someone.
                if (!SelectedPublicTalkJWStream)
                {
                    if (assignment2.PublicSpeakerCongregationID != string.Empty)
                    {
                        // selected public speaker congregation
                        SelectedPublicSpeakerCongregation = mainViewModel.PublicSpeakerCongregationsWithSelf.FirstOrDefault(a => a.ID == assignment2.PublicSpeakerCongregationID);
                        // The congregation setter has already reloaded PublicSpeakers. The speaker
                        // must match both the ID and the congregation; otherwise it stays null.
                        if (SelectedPublicSpeakerCongregation != null && assignment2.UserID != 0)
                        {
                            // select speaker
                            SelectedPublicSpeaker = PublicSpeakers.FirstOrDefault(a => a.MatchesPersonIDOrID(assignment2.UserID) && a.CongregationID == assignment2.PublicSpeakerCongregationID);
                        }
                    }

                    // Typed visiting speaker data switches the editor to typed mode. Since
                    // OtherSpeakerSelected clears the picked congregation and speaker, an
                    // assignment holding both loads as typed only.
                    if (!string.IsNullOrWhiteSpace(assignment2.OtherCongregationName) || !string.IsNullOrWhiteSpace(assignment2.VisitingSpeakerName))
                    {
                        OtherSpeakerSelected = true;
                        VisitingSpeakerCongregation = assignment2.OtherCongregationName;
                        VisitingSpeakerName = assignment2.VisitingSpeakerName;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the schedule object for the selected week and the speaker's contact and email.
        /// Both are reset first, so a week without a talk, or a streamed one, shows none.
        /// </summary>
        private void LoadSelectedDataFromWeekendMeetingSchedule()
        {
            SelectedPublicSpeakerContactDetails = selectedPublicSpeakerContactEmailAddress = string.Empty;

            if (SelectedDisplayWeekendSchedule != null)
            {
                var languageGroupId = SelectedLanguageGroup?.ID ?? -2;
                // Null when the week has no schedule row in this group; the schedule setters then
                // ignore writes.
                SelectedWeekendMeetingSchedule = mainViewModel.WeekendMeetingSchedules.FirstOrDefault(a => a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && a.LanguageGroupID == languageGroupId);

                var assignment2 = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDisplayWeekendSchedule.Date.Date && a.Type == AssignmentTypes.LocalPublicTalk && a.LanguageGroupID == SelectedLanguageGroup?.ID);

                if (assignment2 != null)
                {
                    // selected speaker
                    if (!(SelectedWeekendMeetingSchedule?.PublicTalkJWStream ?? false))
                    {
                        // Contact and email are looked up by UserID through the speaker records,
                        // even when the speaker belongs to this congregation.
                        SelectedPublicSpeakerContactDetails = mainViewModel.GetSpeakerContactDetails(assignment2.UserID);
                        selectedPublicSpeakerContactEmailAddress = mainViewModel.GetSpeakerEmail(assignment2.UserID);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the assignment slots, announces every detail property that reads the selected
        /// row or schedule, then clears refreshPending.
        /// </summary>
        private void PopulateDisplayedAssignments()
        {
            LoadDisplayedAssignments();

            RaisePropertyChanged("DisplayDate");
            RaisePropertyChanged("SpecialEvent");
            RaisePropertyChanged("SpecialEventName");
            RaisePropertyChanged("IsCOEvent");
            RaisePropertyChanged("SelectedWeekendMeetingScheduleLocalNotes");
            RaisePropertyChanged("SelectedWeekendMeetingSchedulePublicNotes");
            RaisePropertyChanged("CanSelectOpeningSong");
            RaisePropertyChanged("CanSendEmailReminderConfirmationOrInvitation");
            RaisePropertyChanged("SelectedOpeningSongIndex");
            RaisePropertyChanged("SelectedSpeakerConfirmed");
            RaisePropertyChanged("SelectedHospitalityStatus");
            RaisePropertyChanged("SelectedPublicTalkOnline");
            RaisePropertyChanged("SelectedPublicTalkJWStream");

            refreshPending = false;
        }

        #endregion Methods

        #region Local Functions

        /// <summary>
        /// True when the person is ruled out for the duty on that date. For any duty, an assignment
        /// that day with the same target type rules the person out.
        /// </summary>
        private bool CheckPersonExistsInAssignment(DateTime date, Person person, AssignmentTypes assignmentType, AssignToTypes assignTo)
        {
            if (assignmentType == AssignmentTypes.WatchtowerReader)
            {
                // The reader check is stricter: any assignment that day, of any target type, or
                // being the congregation's Watchtower study conductor, rules the person out.
                if (mainViewModel.AssignmentsList.Any(a => a.Date.Date == date.Date && person.MatchesPersonIDOrID(a.UserID)) || person.MatchesPersonIDOrID(mainViewModel.Congregation.WatchtowerStudyConductorPersonID))
                {
                    return true;
                }
            }

            if (mainViewModel.AssignmentsList.Any(a => a.Date.Date == date.Date && person.MatchesPersonIDOrID(a.UserID) && a.AssignTo == assignTo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the duty-warning text for that date is not blank; the same text is shown as a
        /// warning in the manual dialog.
        /// </summary>
        private bool CheckPersonHasNotCompletedDuty(DateTime date, Person person)
        {
            var result = HelperMethods.GetExistingDutyWarningText(mainViewModel, person, date, default(DateTime));

            return !string.IsNullOrWhiteSpace(result);
        }

        #endregion Local Functions
    }
}
