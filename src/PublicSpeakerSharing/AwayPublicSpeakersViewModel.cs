/*
 * Shows a WPF grid with one row per week and one column per home-congregation speaker on the
 * current page, and lets the user assign, edit, delete or move the talks those speakers give
 * elsewhere. RefreshAwaySchedule rebuilds the rows and column headings from the main view model's
 * assignments, speakers and settings. Selecting a row sets SelectedDate and selecting a cell sets
 * SelectedPublicSpeaker; either change runs RefreshSelectionProperties, which looks up the
 * matching assignment and raises the derived display properties. The commands open modal dialogs
 * bound to this instance, write changes through SaveAssignment and DeleteAssignmentById, then
 * rebuild the grid. Paging is kept in AwaySpeakerStartIndex, a 1-based position into the away
 * speaker list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using MicroMvvm;
using System.ComponentModel.Design;
using Syncfusion.Windows.Controls.Input;
using System.Diagnostics;
using System.Windows.Media;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
	/// <summary>
	/// All assignment, speaker, congregation and settings data is read from the
	/// CongregationDataViewModel passed in; this class keeps only selection, paging and dialog
	/// state.
	/// </summary>
	internal class AwayPublicSpeakersViewModel : ObservableObject
	{
		public AwayPublicSpeakersViewModel(CongregationDataViewModel mainWindow)
		{
			mainViewModel = mainWindow;			
		}

        #region Variables

        private CongregationDataViewModel mainViewModel;// Main Window ViewModel.		

        private bool processIncomingOpenRequest;
        private DisplayAwayPublicTalkSchedule selectedDisplayAwayPublicTalks;
        /// <summary>
        /// MinValue means no week is selected, and several properties test for it before using the
        /// date.
        /// </summary>
        private DateTime selectedDate = DateTime.MinValue;
        private DataGridCellInfo selectedCell;
        private Person selectedPublicSpeaker; // Currently selected public speaker on the away speakers schedule.
        /// <summary>
        /// Full away speaker list captured by the last RefreshAwaySchedule; cell selection indexes
        /// into it, so it has to match the list the columns were built from.
        /// </summary>
        private List<Person> awayPublicSpeakers = new List<Person>();
        private Assignment selectedAssignment;
        private bool otherCongregationSelected;
        private PublicSpeakerCongregation selectedPublicSpeakerCongregation;
        /// <summary>
        /// Rows bound to the grid; RefreshAwaySchedule clears and refills this same collection
        /// instead of replacing it.
        /// </summary>
        private ObservableCollection<DisplayAwayPublicTalkSchedule> publicTalkAwaySchedule = new ObservableCollection<DisplayAwayPublicTalkSchedule>();
        private SpeakerList displayAwaySpeakers = new SpeakerList();
        /// <summary>
        /// "0" selects every circuit in PublicSpeakerCongregations.
        /// </summary>
        private string selectedCircuitID = "0";

        private Outline selectedOutline;
        private string otherCongregationName = string.Empty;
        private string notes = string.Empty;
        private bool showAllOutlines = false;

        private List<string> swapDatesDisplay = new List<string>();
        /// <summary>
        /// Index into SwapDatesDisplay and into the parallel DateTime list that SwapAssignment
        /// builds alongside it.
        /// </summary>
        private int selectedSwapToDateIndex = 0;
        private Person selectedSwapToSpeaker;

        private NWS_Desktop.UI_Objects.Enums.SharingRequestStates sharingStatus;
        private string errorMessage = string.Empty;

        private PublicSpeakerRequest selectedPublicSpeakerRequest;
        private string selectedRequestHeading;
        private string selectedRequestSummary;
        private string selectedRequestMessage = string.Empty;

        /// <summary>
        /// 1-based list position of the first speaker column on the current page.
        /// </summary>
        private int awaySpeakerStartIndex = 1;

        #endregion // Variables

        #region Properties		
        public bool ProcessIncomingOpenRequest { get => processIncomingOpenRequest; set => processIncomingOpenRequest = value; }
		/// <summary>
		/// A non-null row copies its week date into SelectedDate, which refreshes the selected
		/// assignment; a null row leaves the previous date in place.
		/// </summary>
		public DisplayAwayPublicTalkSchedule SelectedDisplayAwayPublicTalks
		{
			get => selectedDisplayAwayPublicTalks;
			set
			{
				if (selectedDisplayAwayPublicTalks != value)
				{
					selectedDisplayAwayPublicTalks = value;
					RaisePropertyChanged(nameof(SelectedDisplayAwayPublicTalks));
					if (value != null)
					{
						// Update Selected Date.
						SelectedDate = value.Date;
					}
				}
			}
		}
		/// <summary>
		/// A changed date runs RefreshSelectionProperties, which looks up the assignment for the
		/// new week and raises the date-based display properties.
		/// </summary>
		public DateTime SelectedDate
		{
			get => selectedDate;
			set
			{
				if (selectedDate != value)
				{
					selectedDate = value;
					RaisePropertyChanged(nameof(SelectedDate));
					RefreshSelectionProperties();
				}
			}
		}
		/// <summary>
		/// The clicked column is turned into a speaker by SelectPublicSpeakerFromCell.
		/// </summary>
		public DataGridCellInfo SelectedCell
		{
			get => selectedCell;
			set
			{
				if (selectedCell != value)
				{
					selectedCell = value;
					RaisePropertyChanged(nameof(SelectedCell));
					SelectPublicSpeakerFromCell();
				}
			}
		}
		/// <summary>
		/// An assignment is identified by speaker and date together, so a new speaker reruns the
		/// same lookup as a new date.
		/// </summary>
		public Person SelectedPublicSpeaker
		{
			get => selectedPublicSpeaker;
			set
			{
				if (selectedPublicSpeaker != value)
				{
					selectedPublicSpeaker = value;
					RaisePropertyChanged(nameof(SelectedPublicSpeaker));
					RefreshSelectionProperties();
				}
			}
		}
		/// <summary>
		/// Raises every property computed from the assignment so the detail panel and button
		/// caption follow the selection.
		/// </summary>
		public Assignment SelectedAssignment
		{
			get => selectedAssignment;
			set
			{
				if (selectedAssignment != value)
				{
					selectedAssignment = value;
					RaisePropertyChanged(nameof(SelectedAssignment));
					RaisePropertyChanged(nameof(IsLocalTalk));
					RaisePropertyChanged(nameof(AssignmentHasNotes));
					RaisePropertyChanged(nameof(SelectedAssignmentNotesDisplay));
					RaisePropertyChanged(nameof(CanSendEmailReminder));
					RaisePropertyChanged(nameof(AssignTalkButtonText));
				}
			}
		}
		/// <summary>
		/// Finds the home congregation's away or local talk for the selected speaker on the
		/// selected date, comparing calendar dates only and matching the assignment's UserID
		/// through the Person's MatchesPersonIDOrID; with no date or no speaker the selection is
		/// cleared. If several match, the first in AssignmentsList wins.
		/// </summary>
		private void UpdateSelectedAssignment()
		{
			if (SelectedDate != DateTime.MinValue && SelectedPublicSpeaker != null)
			{
				SelectedAssignment = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDate.Date && SelectedPublicSpeaker.MatchesPersonIDOrID(a.UserID) && a.PublicSpeakerCongregationID == mainViewModel.Congregation.ID &&
					(a.Type == AssignmentTypes.AwayPublicTalk || a.Type == AssignmentTypes.LocalPublicTalk));
			}
			else
			{
				SelectedAssignment = null;
			}
		}
		public bool IsLocalTalk => SelectedAssignment != null && SelectedAssignment.Type == AssignmentTypes.LocalPublicTalk;
		public bool AssignmentHasNotes => SelectedAssignment != null && !string.IsNullOrWhiteSpace(SelectedAssignment.Notes);
		public string SelectedAssignmentNotesDisplay => SelectedAssignment?.Notes ?? string.Empty;
		/// <summary>
		/// True only for an away talk dated later than now; local talks and past weeks never
		/// qualify.
		/// </summary>
		public bool CanSendEmailReminder => SelectedAssignment != null && SelectedAssignment.Type == AssignmentTypes.AwayPublicTalk && SelectedAssignment.Date > DateTime.Now;
		public ObservableCollection<DisplayAwayPublicTalkSchedule> PublicTalkAwaySchedule
		{
			get => publicTalkAwaySchedule;
			set
			{
				if (publicTalkAwaySchedule != value)
				{
					publicTalkAwaySchedule = value;
					RaisePropertyChanged(nameof(PublicTalkAwaySchedule));
				}
			}
		}
		public SpeakerList DisplayAwaySpeakers
		{
			get => displayAwaySpeakers;
			set
			{
				if (displayAwaySpeakers != value)
				{
					displayAwaySpeakers = value;
					RaisePropertyChanged(nameof(DisplayAwaySpeakers));
				}
			}
		}
		public bool OtherCongregationSelected
		{
			get => otherCongregationSelected;
			set
			{
				if (otherCongregationSelected != value)
				{
					otherCongregationSelected = value;
					RaisePropertyChanged(nameof(OtherCongregationSelected));
					if (value)
					{
						SelectedPublicSpeakerCongregation = null;
					}
					else
					{
						OtherCongregationName = string.Empty;
					}
				}
			}
		}
		/// <summary>
		/// With circuit "0" every congregation whose CircuitID appears in CircuitsListWithAll is
		/// listed, otherwise only that circuit's congregations; both lists are sorted by name and
		/// rebuilt on every get.
		/// </summary>
		public List<PublicSpeakerCongregation> PublicSpeakerCongregations
		{
			get
			{
				if (SelectedCircuitID == "0")
				{
					return mainViewModel.PublicSpeakerCongregationsList.Where(a => mainViewModel.CircuitsListWithAll.Any(c => c.ID == a.CircuitID)).OrderBy(a => a.Name).ToList();
				}
				else
				{					
					return mainViewModel.PublicSpeakerCongregationsList.Where(a => a.CircuitID == SelectedCircuitID).OrderBy(a => a.Name).ToList();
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
					RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
					RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationMeetingText));
				}
			}
		}
		/// <summary>
		/// Prefers the congregation picked in the dialog and falls back to the selected
		/// assignment's outgoing congregation. A SelectedDate in the current year uses the
		/// WeekendMeetingDay and time fields, any other year uses the NextYear fields. The day name
		/// comes from the congregation language culture and the time uses Settings.TimeFormat;
		/// empty when neither source gives a congregation.
		/// </summary>
		public string SelectedPublicSpeakerCongregationMeetingText
		{
			get
			{
				if (SelectedPublicSpeakerCongregation != null)
				{
					if (SelectedDate.Year == DateTime.Now.Year)
					{
						return mainViewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(SelectedPublicSpeakerCongregation.WeekendMeetingDay) + " " + SelectedPublicSpeakerCongregation.WeekendMeetingTime.ToString(mainViewModel.Settings.TimeFormat);
					}
					else
					{
						return mainViewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(SelectedPublicSpeakerCongregation.WeekendMeetingDayNextYear) + " " + SelectedPublicSpeakerCongregation.WeekendMeetingTimeNextYear.ToString(mainViewModel.Settings.TimeFormat);
					}
				}
				else if (SelectedAssignment != null)
				{
					var congregation = mainViewModel.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == SelectedAssignment.OutgoingTalkCongregationID);
					if (congregation != null)
					{
						if (SelectedDate.Year == DateTime.Now.Year)
						{
							return mainViewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(congregation.WeekendMeetingDay) + " " + congregation.WeekendMeetingTime.ToString(mainViewModel.Settings.TimeFormat);
						}
						else
						{
							return mainViewModel.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(congregation.WeekendMeetingDayNextYear) + " " + congregation.WeekendMeetingTimeNextYear.ToString(mainViewModel.Settings.TimeFormat);
						}
					}
				}
				return string.Empty;
			}
		}
		public Outline SelectedOutline
		{
			get => selectedOutline;
			set
			{
				if (selectedOutline != value)
				{
					selectedOutline = value;
					RaisePropertyChanged("SelectedOutline");
				}
			}
		}
		/// <summary>
		/// Switching between all outlines and the speaker's own outlines changes PersonPublicTalks
		/// and IsNoOutlines, so both are raised.
		/// </summary>
		public bool ShowAllOutlines
		{
			get => showAllOutlines;
			set
			{
				if (showAllOutlines != value)
				{
					showAllOutlines = value;
					RaisePropertyChanged(nameof(ShowAllOutlines));
					RaisePropertyChanged(nameof(PersonPublicTalks));
					RaisePropertyChanged(nameof(IsNoOutlines));
				}
			}
		}
		public bool IsNoOutlines => PersonPublicTalks.Count() <= 0;
		public string SelectedCircuitID
		{
			get => selectedCircuitID;
			set
			{
				if (selectedCircuitID != value)
				{
					selectedCircuitID = value;
					RaisePropertyChanged(nameof(SelectedCircuitID));
					RaisePropertyChanged(nameof(PublicSpeakerCongregations));
				}
			}
		}
		public string OtherCongregationName
		{
			get => otherCongregationName;
			set
			{
				if (otherCongregationName != value)
				{
					otherCongregationName = value;
					RaisePropertyChanged(nameof(OtherCongregationName));
				}
			}
		}
		/// <summary>
		/// With ShowAllOutlines the whole program language outline list is returned; otherwise only
		/// outlines whose Number is in the speaker's PublicTalkNumbersCanGive, and an empty list
		/// when no speaker is selected.
		/// </summary>
		public List<Outline> PersonPublicTalks
		{
			get
			{
				if (ShowAllOutlines == true)
				{
					return mainViewModel.ProgramLanguageOutlines;
				}
				else if (SelectedPublicSpeaker != null)
				{
					return mainViewModel.ProgramLanguageOutlines.Where(a => SelectedPublicSpeaker.PublicTalkNumbersCanGive.Any(e => e == a.Number)).ToList();
				}
				return new List<Outline>();				
			}
		}
		public string Notes
		{
			get => notes;
			set => notes = value;
		}
		public List<string> SwapDatesDisplay
		{
			get => swapDatesDisplay;
			set
			{
				if (swapDatesDisplay != value)
				{
					swapDatesDisplay = value;
					RaisePropertyChanged(nameof(SwapDatesDisplay));
				}
			}
		}
		public int SelectedSwapToDateIndex
		{
			get => selectedSwapToDateIndex;
			set
			{
				if (selectedSwapToDateIndex != value)
				{
					selectedSwapToDateIndex = value;
					RaisePropertyChanged(nameof(SelectedSwapToDateIndex));
				}
			}
		}
		public Person SelectedSwapToSpeaker
		{
			get => selectedSwapToSpeaker;
			set
			{
				if (selectedSwapToSpeaker != value)
				{
					selectedSwapToSpeaker = value;
					RaisePropertyChanged(nameof(SelectedSwapToSpeaker));
				}
			}
		}
		/// <summary>
		/// The event type is turned into an index into ProgramUI.EventTypes to get the display
		/// name.
		/// </summary>
		public string SpecialEventName
		{
			get
			{
				if (SpecialEvent == null)
				{
					return string.Empty;
				}
				return mainViewModel.ProgramUI.EventTypes[HelperMethods.EventTypeToIndex(SpecialEvent.Type)];
			}
		}
		/// <summary>
		/// Null when no week is selected; otherwise asks FindWeekendCongregationEvent with the same
		/// -2 and null arguments that RefreshAwaySchedule uses for each row's HasEvent flag.
		/// </summary>
		public CongregationEvent SpecialEvent
		{
			get
			{
                if (SelectedDate == DateTime.MinValue)
                {
					return null;
                }
				return HelperMethods.FindWeekendCongregationEvent(mainViewModel, SelectedDate.Date, -2, null);
            }
		}
		/// <summary>
		/// Shows the weekend as a two-day range starting at SelectedDate. Example: 30 March gives
		/// "March 30 - 31", while 31 January crosses into the next month and gives "January 31 -
		/// February 01", month names in the program language culture.
		/// </summary>
		public string DisplayDate
		{
			get
			{
				if (SelectedDate != DateTime.MinValue)
				{
					if (SelectedDate.Date.Month == SelectedDate.Date.AddDays(1).Month)
					{
						return SelectedDate.Date.ToString("MMMM dd", mainViewModel.ProgramLanguageCultureInfo) + " - " +
							SelectedDate.Date.AddDays(1).ToString("dd");
                    }
					return SelectedDate.Date.ToString("MMMM dd", mainViewModel.ProgramLanguageCultureInfo) + " - " +
						SelectedDate.Date.AddDays(1).ToString("MMMM dd", mainViewModel.ProgramLanguageCultureInfo);
				}
				return string.Empty;
			}
		}
		/// <summary>
		/// Counts every AwayPublicTalk assignment in AssignmentsList on the selected date, with no
		/// congregation filter.
		/// </summary>
		public int SpeakersAwayThisWeekCount => mainViewModel.AssignmentsList.Count(a => a.Date.Date == SelectedDate.Date && a.Type == AssignmentTypes.AwayPublicTalk);
		/// <summary>
		/// Red only when a positive maximum is exceeded. Example: maximum 2 with 3 speakers away is
		/// red, 2 away is black, and a maximum of 0 or less never turns red.
		/// </summary>
		public Brush MaximumAwaySpeakersPerWeekColor
		{
			get
			{
				if (mainViewModel.Settings.MaximumAwaySpeakersPerWeek <= 0 || mainViewModel.Settings.MaximumAwaySpeakersPerWeek >= SpeakersAwayThisWeekCount)
				{
					return Brushes.Black;
				}
				return Brushes.Red;
			}
		}
		public NWS_Desktop.UI_Objects.Enums.SharingRequestStates SharingStatus
		{
			get => sharingStatus;
			set
			{
				if (sharingStatus != value)
				{
					sharingStatus = value;
					RaisePropertyChanged(nameof(SharingStatus));
				}
			}
		}
		public string ErrorMessage
		{
			get => errorMessage;
			set
			{
				if (errorMessage != value)
				{
					errorMessage = value;
					RaisePropertyChanged(nameof(ErrorMessage));
				}
			}
		}
		public PublicSpeakerRequest SelectedPublicSpeakerRequest
		{
			get => selectedPublicSpeakerRequest;
			set
			{
				if (selectedPublicSpeakerRequest != value)
				{
					selectedPublicSpeakerRequest = value;
					RaisePropertyChanged(nameof(SelectedPublicSpeakerRequest));
				}
			}
		}
		public string SelectedRequestHeading
		{
			get => selectedRequestHeading;
			set => selectedRequestHeading = value;
		}
		public string SelectedRequestSummary
		{
			get => selectedRequestSummary;
			set => selectedRequestSummary = value;
		}
		public string SelectedRequestMessage
		{
			get => selectedRequestMessage;
			set
			{
				if (selectedRequestMessage != value)
				{
					selectedRequestMessage = value;
					RaisePropertyChanged(nameof(SelectedRequestMessage));
				}
			}
		}
		/// <summary>
		/// Last 1-based speaker position on the page. Example: start 5 with 6 speakers per page
		/// gives 10.
		/// </summary>
		public int AwaySpeakerEndIndex => AwaySpeakerStartIndex + mainViewModel.Settings.AwaySpeakersPerPage - 1;
		public int AwaySpeakerStartIndex
		{
			get => awaySpeakerStartIndex;
			set
			{
				if (awaySpeakerStartIndex != value)
				{
					awaySpeakerStartIndex = value;
					RaisePropertyChanged(nameof(AwaySpeakerStartIndex));
					RaisePropertyChanged(nameof(AwaySpeakerEndIndex));
				}
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Rebuilds the grid from scratch: clears the rows, takes the current page of away
		/// speakers, then adds one row per week and fills one column per speaker with availability,
		/// request status and assignment text, and finally rewrites the column headings.
		/// </summary>
		public void RefreshAwaySchedule()
		{
			var t = new Stopwatch();
			t.Restart();
			PublicTalkAwaySchedule.Clear();

			string loggedInUserCongregationID = mainViewModel.Congregation.ID;

			Settings s = mainViewModel.Settings;
			int publicTalkCount = 0;

			var allAssignments = mainViewModel.AssignmentsList;
			
			// Only this congregation's PublicTalk and AwayPublicTalk assignments; grouping them by
			// calendar date lets each week find its assignments without scanning the whole list.
			var congregationAssignments = allAssignments
					.Where(a => a.PublicSpeakerCongregationID == loggedInUserCongregationID && (a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.PublicTalk ||
						 a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.AwayPublicTalk))
					.ToList();

			var congregationAssignmentsByDate = congregationAssignments
				.GroupBy(a => a.Date.Date)
				.ToDictionary(a => a.Key, a => a.ToList());
			
			// Stored in the field so SelectPublicSpeakerFromCell indexes the same list the columns
			// come from.
			awayPublicSpeakers = mainViewModel.AwayPublicSpeakersListWithPending;
			
			var srcAwaySpeakerList = awayPublicSpeakers.ToList();
			int awaySpeakersPerPage = s.AwaySpeakersPerPage;
			// Turns the 1-based start into a skip count that is never negative. Example: start 7
			// with 6 per page skips 6 and takes speakers 7 to 12.
			int startSkip = Math.Max(AwaySpeakerStartIndex - 1, 0);
			var awaySpeakers = srcAwaySpeakerList
				.Skip(startSkip)
				.Take(awaySpeakersPerPage)
				.ToList();
			
			// An empty page leaves the schedule empty, since it was cleared above, and blanks all
			// headings.
			if (awaySpeakers.Count == 0)
			{
				ClearAwaySpeakers();
				return;
			}
			DateTime todaysDate = DateTime.Now.Date;
			// startDate is the later bound, FutureMonthsToShowOnSchedule ahead; endDate is the
			// earlier bound, PreviousMonthsToShowOnSchedule back and moved to a Saturday by
			// GetNextWeekday. The loop walks from endDate up to startDate in 7-day steps, so every
			// row falls on the same weekday as endDate.
			DateTime startDate = todaysDate.AddMonths(s.FutureMonthsToShowOnSchedule);
			DateTime endDate = HelperMethods.GetNextWeekday(todaysDate.AddMonths(-s.PreviousMonthsToShowOnSchedule), DayOfWeek.Saturday);

			for (DateTime date = endDate; date <= startDate; date = date.AddDays(7))
			{
				var searchDate = date.Date;				
				// Reset for each week so a week with no assignments counts zero instead of keeping
				// the previous week's count.
				publicTalkCount = 0;
				if (congregationAssignmentsByDate.TryGetValue(searchDate, out var assignmentsThisWeek))
				{
					publicTalkCount = assignmentsThisWeek.Count(a => a.Type == AssignmentTypes.AwayPublicTalk);
				}
				bool specialEventPresent = (HelperMethods.FindWeekendCongregationEvent(mainViewModel, date, -2, null) != null);
				// Set once a positive maximum has been reached: maximum 2 with 2 away already
				// flags the week.
				bool exceedsMaxAwaySpeakers = s.MaximumAwaySpeakersPerWeek > 0 && publicTalkCount >= s.MaximumAwaySpeakersPerWeek;
				var rowData = new DisplayAwayPublicTalkSchedule
				{
					Date = date,
					Month = date.ToString("MMM", CultureInfo.InvariantCulture),
					HasEvent = specialEventPresent,
					TooManySpeakersAway = exceedsMaxAwaySpeakers,					
				};
				
				for (int i = 0; i < awaySpeakers.Count; i++)
				{
					var awaySpeaker = awaySpeakers[i];
					// The helper decides, per speaker and date, the availability, any sharing
					// request status and the assignment shown in the cell.
					var (availability, notes, assignment, requestStatus) = HelperMethods.GetPublicTalkOutlineAvailability(mainViewModel, date, awaySpeaker, true);
					string talkAssignmentText = string.Empty;
					if (assignment != null)
					{
						// The congregation name comes from GetCongregationNameForAssignment, and
						// the cell reads as that name, a dash and the outline number.
						string outgoingTalkSpeakerCongregationName = mainViewModel.GetCongregationNameForAssignment(assignment.OutgoingTalkCongregationID, assignment);

						// Get availability/assignment and set it
						talkAssignmentText = $"{outgoingTalkSpeakerCongregationName} - {assignment.OutlineNumber}";
					}

					// The speaker's position on the page picks which SpeakerN column of the row is
					// filled.
					UpdateSpeaker1(rowData, i, talkAssignmentText, availability, requestStatus);
				}				
				PublicTalkAwaySchedule.Add(rowData);				
			}
			
			// Headings are blanked before being rewritten so a page with fewer speakers does not
			// keep names from the previous page in its trailing columns.
			ClearAwaySpeakers();

			for (int i = 0; i < awaySpeakers.Count; i++)
			{
				var awaySpeaker = awaySpeakers[i];
				UpdateSpeakerName1(DisplayAwaySpeakers, i, awaySpeaker.DisplayName);
			}			
			t.Stop();
		}
		/// <summary>
		/// Maps a clicked cell to a speaker. Display index 0 is skipped; column k on a page
		/// starting at position s refers to list position s - 1 + k. Example: start 5 and column 2
		/// give 6, and ElementAtOrDefault(5) picks the sixth speaker. Positions past the end of the
		/// list leave the selection unchanged.
		/// </summary>
		private void SelectPublicSpeakerFromCell()
		{
			_ = SelectedCell;
			if (SelectedCell.Column != null)
			{
				if (SelectedCell.Column.DisplayIndex > 0)
				{
					var offset = AwaySpeakerStartIndex - 1 + SelectedCell.Column.DisplayIndex;
					if (offset <= awayPublicSpeakers.Count())
					{
						SelectedPublicSpeaker = awayPublicSpeakers.ElementAtOrDefault(offset - 1);
					}
				}
			}
		}
		/// <summary>
		/// Fills the dialog fields from the selected assignment: any non-cancelled request linked
		/// by RequestID, the congregation, the outline found by number, and the notes. With no
		/// assignment only Notes is reset, so the congregation and outline keep whatever values
		/// they already had.
		/// </summary>
		private void LoadSelectedAssignmentDetails()
		{
			UpdateSelectedAssignment();
			// Get assignment if any.
			SelectedPublicSpeakerRequest = null;
			
			if (SelectedAssignment != null)
			{
				// Cancelled requests are ignored here, so an assignment whose request was
				// cancelled goes through the edit dialog in AssignTalkToSpeaker again.
				SelectedPublicSpeakerRequest = mainViewModel.PublicSpeakerRequestsList.FirstOrDefault(a => a.ID == SelectedAssignment.RequestID && a.RequestStatus != NWS_Desktop.UI_Objects.Enums.PublicSpeakerRequestStatuses.Cancelled);

				// An empty OutgoingTalkCongregationID marks a congregation entered by name.
				// Setting OtherCongregationSelected first clears the opposite field through its
				// setter before the kept field is filled.
				if (!string.IsNullOrWhiteSpace(SelectedAssignment.OutgoingTalkCongregationID))
				{
					OtherCongregationSelected = false;
					SelectedPublicSpeakerCongregation = mainViewModel.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == SelectedAssignment.OutgoingTalkCongregationID);
				}
				else
				{
					OtherCongregationSelected = true;
					OtherCongregationName = SelectedAssignment.OtherCongregationName;
				}
				SelectedOutline = mainViewModel.ProgramLanguageOutlines.FirstOrDefault(a => a.Number == SelectedAssignment.OutlineNumber);
				Notes = SelectedAssignment.Notes;
			}
			else
			{
				Notes = string.Empty;
			}
		}
		/// <summary>
		/// Writes the dialog values into this speaker's away talk for the selected date, or into a
		/// new Assignment when none exists. A picked congregation takes precedence over the
		/// free-text name, and an ID is generated only while the ID is 0. An existing assignment is
		/// changed in place and not passed to SaveAssignment; a new one is saved with the false
		/// flag. Clearing SelectedPublicSpeaker afterwards also clears the selected assignment.
		/// </summary>
		private void SaveAwayAssignment()
		{
			// 0 is stored when no outline is picked.
			int outlineNumber = 0;
			if (SelectedOutline != null)
			{
				outlineNumber = SelectedOutline.Number;
			}

			// If there is an assignment then update
			Assignment assignment = new Assignment();
			Assignment existingAssignment = mainViewModel.AssignmentsList.FirstOrDefault(a =>
				   a.Date.Date == SelectedDate.Date && SelectedPublicSpeaker.MatchesPersonIDOrID(a.UserID) && a.PublicSpeakerCongregationID == mainViewModel.Congregation.ID &&
				   a.Type == AssignmentTypes.AwayPublicTalk);
			if (existingAssignment != null)
			{
				assignment = existingAssignment;
			}

			if (SelectedPublicSpeakerCongregation != null)
			{
				if (assignment.ID == 0)
				{
					assignment.ID = mainViewModel.GenerateUniqueAssignmentId();
				}
				assignment.Date = SelectedDate.Date;
				assignment.Type = AssignmentTypes.AwayPublicTalk;
				assignment.UserID = SelectedPublicSpeaker.ID;
				assignment.OutgoingTalkCongregationID = SelectedPublicSpeakerCongregation.ID;
				assignment.PublicSpeakerCongregationID = mainViewModel.Congregation.ID;
				assignment.OutlineNumber = outlineNumber;
			}
			else if (OtherCongregationName != string.Empty)
			{
				if (assignment.ID == 0)
				{
					assignment.ID = mainViewModel.GenerateUniqueAssignmentId();
				}
				assignment.Date = SelectedDate.Date;
				assignment.Type = AssignmentTypes.AwayPublicTalk;
				assignment.UserID = SelectedPublicSpeaker.ID;
				assignment.PublicSpeakerCongregationID = mainViewModel.Congregation.ID;
				assignment.OutlineNumber = outlineNumber;
				assignment.OutgoingTalkCongregationID = string.Empty;
				assignment.OtherCongregationName = OtherCongregationName;
			}
			assignment.Notes = Notes;

			if (existingAssignment == null)
			{
				mainViewModel.SaveAssignment(assignment, false);
			}
			// Clear Selection
			SelectedPublicSpeaker = null;
		}
		#endregion // Methods

		#region Commands
		/// <summary>
		/// Runs no action; selection is handled by the SelectedCell and
		/// SelectedDisplayAwayPublicTalks setters. Each command property builds a new RelayCommand
		/// on every get.
		/// </summary>
		public ICommand DataGridSelectionChanged => new RelayCommand(() =>
		{
			// Do Nothing
		});
		/// <summary>
		/// Moves the window one speaker left while the start is above 1. Each paging command
		/// rebuilds the grid and clears the speaker, because the same column now shows someone
		/// else.
		/// </summary>
		public ICommand PreviousPage => new RelayCommand(
		() =>
		{
			AwaySpeakerStartIndex--;
			RefreshAwaySchedule();
			SelectedPublicSpeaker = null;
		},
		() => AwaySpeakerStartIndex > 1);
		/// <summary>
		/// Moves a full page left, clamped at 1: start 4 with 6 per page goes to 1.
		/// </summary>
		public ICommand PreviousPageMultiple => new RelayCommand(
		() =>
		{
			AwaySpeakerStartIndex -= mainViewModel.Settings.AwaySpeakersPerPage;
			if (AwaySpeakerStartIndex < 1)
			{
				AwaySpeakerStartIndex = 1;
			}
			RefreshAwaySchedule();
			SelectedPublicSpeaker = null;
		},
		() => AwaySpeakerStartIndex > 1);
		/// <summary>
		/// Enabled while a speaker lies beyond the current page. Example: with 10 speakers and 6
		/// per page, starts 1 to 4 can advance, reaching at most 5, which shows speakers 5 to 10.
		/// </summary>
		public ICommand NextPage => new RelayCommand(
		() =>
		{
			AwaySpeakerStartIndex++;
			RefreshAwaySchedule();
			SelectedPublicSpeaker = null;
		},
		() => AwaySpeakerStartIndex <= mainViewModel.AwayPublicSpeakersListWithPending.Count() - mainViewModel.Settings.AwaySpeakersPerPage);
		/// <summary>
		/// Moves a full page right, clamped so the last page stays full. Example: 10 speakers, 6
		/// per page, start 1 goes to 7 and is clamped to 5.
		/// </summary>
		public ICommand NextPageMultiple => new RelayCommand(
		() =>
		{
			AwaySpeakerStartIndex += mainViewModel.Settings.AwaySpeakersPerPage;
			if (AwaySpeakerStartIndex > mainViewModel.AwayPublicSpeakersListWithPending.Count() - mainViewModel.Settings.AwaySpeakersPerPage + 1)
			{
				AwaySpeakerStartIndex = mainViewModel.AwayPublicSpeakersListWithPending.Count() - mainViewModel.Settings.AwaySpeakersPerPage + 1;
			}
			RefreshAwaySchedule();
			SelectedPublicSpeaker = null;
		},
		() => AwaySpeakerStartIndex <= mainViewModel.AwayPublicSpeakersListWithPending.Count() - mainViewModel.Settings.AwaySpeakersPerPage);
		/// <summary>
		/// Re-raises AwaySpeakerEndIndex, which depends on Settings.AwaySpeakersPerPage, then
		/// rebuilds the grid for the current page size.
		/// </summary>
		public ICommand UpdateAwaySpeakersPerPage => new RelayCommand(
		() =>
		{
			RaisePropertyChanged(nameof(AwaySpeakerEndIndex));
			RefreshAwaySchedule();
			SelectedPublicSpeaker = null;
		});
		/// <summary>
		/// Needs edit access to public talk scheduling, a selected week and speaker, and a selected
		/// assignment that, when present, is not a plain PublicTalk.
		/// </summary>
		public ICommand AssignTalk => new RelayCommand(() =>
		{
			AssignTalkToSpeaker();
		},			
		() => mainViewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit &&
				SelectedDate != DateTime.MinValue &&
				SelectedPublicSpeaker != null &&
				(SelectedAssignment == null || (SelectedAssignment != null && SelectedAssignment.Type != AssignmentTypes.PublicTalk)));
		/// <summary>
		/// Same name, dash and outline number format as the grid cells; empty with no assignment.
		/// </summary>
		public string AssignTalkButtonText
		{
			get
			{
				if (SelectedAssignment == null)
				{
					return string.Empty;
				}
				else
				{					
					return mainViewModel.GetCongregationNameForAssignment(SelectedAssignment.OutgoingTalkCongregationID, SelectedAssignment) + " - " + SelectedAssignment.OutlineNumber.ToString();
				}
				
			}
		}		
		/// <summary>
		/// Warns, without blocking, when the speaker already has a different public or weekend
		/// assignment that weekend, then loads and snapshots the current values. A linked request
		/// skips the edit dialog and only re-raises SelectedPublicSpeakerRequest. Otherwise an
		/// accepted dialog saves when a congregation or name is set and any of the four values
		/// changed, or deletes the away talk when both congregation fields are empty. The grid is
		/// rebuilt and the dialog fields cleared in every case.
		/// </summary>
		public void AssignTalkToSpeaker()
		{
			// Check if that person already has assignment that week.
			Assignment assignment = GetWeekendAssignmentForPerson(SelectedDate.Date, SelectedPublicSpeaker);
			if (assignment != null && assignment.Type != AssignmentTypes.AwayPublicTalk)
			{
				// show warning but allow assignment.
				AssignmentWarningDialog assignmentDialog = new AssignmentWarningDialog(mainViewModel.ProgramUI.WarningPersonAlreadyHasAssignmentThisWeekend + Environment.NewLine + mainViewModel.GetAssignmentTypeName(assignment.Type))
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				};
				assignmentDialog.ShowDialog();
			}
			LoadSelectedAssignmentDetails();
			// Values before the dialog, compared afterwards so an unchanged dialog does not
			// trigger a save.
			PublicSpeakerCongregation selectedPublicSpeakerCongregation = SelectedPublicSpeakerCongregation;
			string otherCongregationName = OtherCongregationName;
			Outline selectedOutline = SelectedOutline;
			string notes = Notes;
			if (SelectedPublicSpeakerRequest != null)
			{
				RaisePropertyChanged(nameof(SelectedPublicSpeakerRequest));
			}
			else
			{
				SelectionDialog sendDialog = new SelectionDialog
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				};
				var dialogResult = sendDialog.ShowDialog();
				if (dialogResult == true)
				{
					// Save or delete the assignment
					if (SelectedPublicSpeakerCongregation != null || !string.IsNullOrWhiteSpace(OtherCongregationName))
					{
						// Add or edit assignment
						if (selectedPublicSpeakerCongregation != SelectedPublicSpeakerCongregation ||
							otherCongregationName != OtherCongregationName ||
							selectedOutline != SelectedOutline ||
							notes != Notes)
						{
							SaveAwayAssignment();
						}
					}
					else
					{
						// Delete assignment
						if (SelectedAssignment != null)
						{
							mainViewModel.DeleteAssignmentById(SelectedAssignment.ID);
						}
						else
						{
							// With no selected assignment, looks again for this speaker's away
							// talk on the date and deletes it if found.
							var assignmentOnDate = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDate.Date && SelectedPublicSpeaker.MatchesPersonIDOrID(a.UserID) &&
								a.PublicSpeakerCongregationID == mainViewModel.Congregation.ID && a.Type == AssignmentTypes.AwayPublicTalk);
							if (assignmentOnDate != null)
							{
								mainViewModel.DeleteAssignmentById(assignmentOnDate.ID);
							}
						}
					}
				}
			}
			RefreshAwaySchedule();
			SelectedPublicSpeakerCongregation = null;
			OtherCongregationName = string.Empty;
			SelectedOutline = null;
		}		
		/// <summary>
		/// Clears both congregation fields; always enabled.
		/// </summary>
		public ICommand ClearCongregation => new RelayCommand(() =>
		{
			SelectedPublicSpeakerCongregation = null;
			OtherCongregationName = string.Empty;
		},
		() => true);
		public ICommand ClearOutline => new RelayCommand(() =>
		{
			SelectedOutline = null;
		},
		() => SelectedOutline != null);				
		/// <summary>
		/// Enabled only for an away talk with no linked request (RequestID 0), while the program
		/// status is not Expired and the user has edit access.
		/// </summary>
		public ICommand Swap => new RelayCommand(() =>
		{		
			SwapAssignment();

		},
		() => { return SelectedDate != null &&
				SelectedPublicSpeaker != null &&
				SelectedAssignment != null &&
				SelectedAssignment.RequestID == 0 &&
				SelectedAssignment.Type == AssignmentTypes.AwayPublicTalk &&
				mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && 
				mainViewModel.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit; });

		/// <summary>
		/// Moves the selected away talk to another week, another speaker or both. The weeks offered
		/// run from the first to the last row of the current schedule in 7-day steps, kept as
		/// display strings and as a parallel DateTime list indexed by SelectedSwapToDateIndex; the
		/// current date and speaker are preselected.
		/// </summary>
		private void SwapAssignment()
		{
			// Setup Dates Display
			SwapDatesDisplay.Clear();
			List<DateTime> swapDates = new List<DateTime>();
			var minDate = PublicTalkAwaySchedule.FirstOrDefault().Date;
			var maxDate = PublicTalkAwaySchedule.LastOrDefault().Date;
			for (var date = minDate; date <= maxDate; date = date.AddDays(7))
			{
				SwapDatesDisplay.Add(date.ToString(mainViewModel.Settings.ShortDateFormat));
				swapDates.Add(date);
			}
			SelectedSwapToDateIndex = swapDates.IndexOf(SelectedDate);
			SelectedSwapToSpeaker = mainViewModel.AwayPublicSpeakersListWithPending.FirstOrDefault(a => a.ID == SelectedPublicSpeaker.ID);


			// Show Swap Dialog
			MessageDialog8 swapDialog = new MessageDialog8
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			};			
			var result = swapDialog.ShowDialog();
			if (result == true)
			{
				// Choosing the same week and the same speaker changes nothing.
				if (swapDates[SelectedSwapToDateIndex].Date == SelectedDate.Date && SelectedPublicSpeaker.ID == SelectedSwapToSpeaker.ID)
				{
					// Do Nothing
				}
				else
				{
					// Confirm the swap
					var swapConfirmationDialog = new NoticeDialog(mainViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty)
					{
						Owner = Application.Current.MainWindow,
						DataContext = this
					};
					var swapConfirmationResult = swapConfirmationDialog.ShowDialog();
					if (swapConfirmationResult == true)
					{
						// Check if Swap Speaker already has an assignment. This means it is a co-swap and not just an overwrite.
						if (mainViewModel.AssignmentsList.Any(a => a.Date.Date == (swapDates[SelectedSwapToDateIndex]).Date && SelectedSwapToSpeaker.MatchesPersonIDOrID(a.UserID) &&
							(a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.AwayPublicTalk || a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.LocalPublicTalk)))
						{
							// Co-Swap
							MessageDialog2 cannotSwapDialog = new MessageDialog2(mainViewModel.ProgramUI.PublicSpeakerSharingCannotSwap)
							{
								Owner = Application.Current.MainWindow,
								DataContext = this
							};
							cannotSwapDialog.ShowDialog();
						}
						else
						{
							// Get Assignment
							Assignment selectedAssignment = mainViewModel.AssignmentsList.FirstOrDefault(a => a.Date.Date == SelectedDate.Date && SelectedPublicSpeaker.MatchesPersonIDOrID(a.UserID) && a.Type == AssignmentTypes.AwayPublicTalk);
							if (selectedAssignment != null)
							{
								// The move is a new assignment with a fresh ID; the original is
								// deleted before the copy is saved.
								Assignment assignmentCopy = new Assignment()
								{
									ID = mainViewModel.GenerateUniqueAssignmentId(),
									Date = swapDates[SelectedSwapToDateIndex],
									Type = AssignmentTypes.AwayPublicTalk,
									UserID = SelectedSwapToSpeaker.ID,
									OutgoingTalkCongregationID = selectedAssignment.OutgoingTalkCongregationID,
									PublicSpeakerCongregationID = selectedAssignment.PublicSpeakerCongregationID,
									OtherCongregationName = selectedAssignment.OtherCongregationName,
									Notes = selectedAssignment.Notes,									
								};

								// The outline is carried over only when the speaker stays the
								// same; a different speaker is left with the default
								// OutlineNumber.
								if (SelectedPublicSpeaker.ID == SelectedSwapToSpeaker.ID)
								{
									assignmentCopy.OutlineNumber = selectedAssignment.OutlineNumber;
								}
								mainViewModel.DeleteAssignmentById(selectedAssignment.ID);
								mainViewModel.SaveAssignment(assignmentCopy, false);

							}
							else
							{
								// Do Nothing.
							}
							RefreshAwaySchedule();
						}
					}
					else
					{
						// Do Nothing.
					}
				}
			}
			else
			{
				// Do Nothing.
			}
		}
		#endregion // Commands

		/// <summary>
		/// Copies one speaker's cell values into the matching Speaker1 to Speaker12 properties of a
		/// row; indexes outside 0 to 11 are ignored, so a page shows at most twelve speaker
		/// columns.
		/// </summary>
		private static void UpdateSpeaker1(DisplayAwayPublicTalkSchedule result, int i, string talkAssignmentText, PublicTalkOutlineAvailabilityTypes availability, PublicSpeakerRequestStatuses request)
		{
			switch (i)
			{
				case 0:
					result.Speaker1AssignmentText = talkAssignmentText;
					result.Speaker1Availability = availability;
					result.Speaker1SharingRequestStatus = request;
					break;
				case 1:
					result.Speaker2AssignmentText = talkAssignmentText;
					result.Speaker2Availability = availability;
					result.Speaker2SharingRequestStatus = request;
					break;
				case 2:
					result.Speaker3AssignmentText = talkAssignmentText;
					result.Speaker3Availability = availability;
					result.Speaker3SharingRequestStatus = request;
					break;
				case 3:
					result.Speaker4AssignmentText = talkAssignmentText;
					result.Speaker4Availability = availability;
					result.Speaker4SharingRequestStatus = request;
					break;
				case 4:
					result.Speaker5AssignmentText = talkAssignmentText;
					result.Speaker5Availability = availability;
					result.Speaker5SharingRequestStatus = request;
					break;
				case 5:
					result.Speaker6AssignmentText = talkAssignmentText;
					result.Speaker6Availability = availability;
					result.Speaker6SharingRequestStatus = request;
					break;
				case 6:
					result.Speaker7AssignmentText = talkAssignmentText;
					result.Speaker7Availability = availability;
					result.Speaker7SharingRequestStatus = request;
					break;
				case 7:
					result.Speaker8AssignmentText = talkAssignmentText;
					result.Speaker8Availability = availability;
					result.Speaker8SharingRequestStatus = request;
					break;
				case 8:
					result.Speaker9AssignmentText = talkAssignmentText;
					result.Speaker9Availability = availability;
					result.Speaker9SharingRequestStatus = request;
					break;
				case 9:
					result.Speaker10AssignmentText = talkAssignmentText;
					result.Speaker10Availability = availability;
					result.Speaker10SharingRequestStatus = request;
					break;
				case 10:
					result.Speaker11AssignmentText = talkAssignmentText;
					result.Speaker11Availability = availability;
					result.Speaker11SharingRequestStatus = request;
					break;
				case 11:
					result.Speaker12AssignmentText = talkAssignmentText;
					result.Speaker12Availability = availability;
					result.Speaker12SharingRequestStatus = request;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Blanks all twelve column headings.
		/// </summary>
		private void ClearAwaySpeakers()
		{
			DisplayAwaySpeakers.Speaker1 = string.Empty;
			DisplayAwaySpeakers.Speaker2 = string.Empty;
			DisplayAwaySpeakers.Speaker3 = string.Empty;
			DisplayAwaySpeakers.Speaker4 = string.Empty;
			DisplayAwaySpeakers.Speaker5 = string.Empty;
			DisplayAwaySpeakers.Speaker6 = string.Empty;
			DisplayAwaySpeakers.Speaker7 = string.Empty;
			DisplayAwaySpeakers.Speaker8 = string.Empty;
			DisplayAwaySpeakers.Speaker9 = string.Empty;
			DisplayAwaySpeakers.Speaker10 = string.Empty;
			DisplayAwaySpeakers.Speaker11 = string.Empty;
			DisplayAwaySpeakers.Speaker12 = string.Empty;
		}

		/// <summary>
		/// Sets the heading of the column at page position i; here the string passed is the
		/// speaker's display name, and indexes past 11 are ignored.
		/// </summary>
		private static void UpdateSpeakerName1(SpeakerList result, int i, string talkAssignmentText)
		{
			switch (i)
			{
				case 0:
					result.Speaker1 = talkAssignmentText;
					break;
				case 1:
					result.Speaker2 = talkAssignmentText;
					break;
				case 2:
					result.Speaker3 = talkAssignmentText;
					break;
				case 3:
					result.Speaker4 = talkAssignmentText;
					break;
				case 4:
					result.Speaker5 = talkAssignmentText;
					break;
				case 5:
					result.Speaker6 = talkAssignmentText;
					break;
				case 6:
					result.Speaker7 = talkAssignmentText;
					break;
				case 7:
					result.Speaker8 = talkAssignmentText;
					break;
				case 8:
					result.Speaker9 = talkAssignmentText;
					break;
				case 9:
					result.Speaker10 = talkAssignmentText;
					break;
				case 10:
					result.Speaker11 = talkAssignmentText;
					break;
				case 11:
					result.Speaker12 = talkAssignmentText;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Shared by the date and speaker setters: reloads the selected assignment first, then
		/// raises every property that depends on date, speaker or assignment.
		/// </summary>
		private void RefreshSelectionProperties()
		{
			UpdateSelectedAssignment();
			RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregationMeetingText));
			RaisePropertyChanged(nameof(DisplayDate));
			RaisePropertyChanged(nameof(SpecialEventName));
			RaisePropertyChanged(nameof(SpecialEvent));
			RaisePropertyChanged(nameof(AssignTalkButtonText));
			RaisePropertyChanged(nameof(SpeakersAwayThisWeekCount));
			RaisePropertyChanged(nameof(MaximumAwaySpeakersPerWeekColor));
		}

		/// <summary>
		/// Returns the person's first assignment on that calendar date whose type
		/// HelperMethods.IsPublicOrWeekendAssignment accepts, from any congregation; a null person
		/// gives null.
		/// </summary>
		private Assignment GetWeekendAssignmentForPerson(DateTime date, Person person)
		{
			if (person == null)
			{
				return null;
			}
			// Check if that person already has assignment that week.
			return mainViewModel.AssignmentsList.FirstOrDefault(a => HelperMethods.IsPublicOrWeekendAssignment(a.Type) && a.Date.Date == date.Date && person.MatchesPersonIDOrID(a.UserID));
		}
	}
}
