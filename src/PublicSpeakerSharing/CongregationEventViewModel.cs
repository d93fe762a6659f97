/*
 * Edits the congregation events held by the parent CongregationDataViewModel, listing those of the
 * selected language group in start-date order. Selecting an event copies its type, one-day flag
 * and time-visibility flags into view state, and changing those flags writes back to the event,
 * clearing its end date or times as needed. Date edits run through RunDateValidation, which keeps
 * a circuit overseer visit within six days, moves its visit activities by the same number of days,
 * refreshes the memorial schedule and checks other end dates. Commands create, validate and delete
 * events, gated on congregation ID, program status and edit access.
 */
#pragma warning disable 1591

using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    internal class CongregationEventViewModel : ObservableObject
    {
        /// <summary>
        /// Parent view model that owns the event and visit activity lists, congregation details, UI
        /// labels and the save and delete calls used here.
        /// </summary>
        private readonly CongregationDataViewModel MainWindowVM;
        /// <summary>
        /// Last start date seen for the selected event; ValidateStartDate compares against it to
        /// learn how many days a circuit overseer visit was moved.
        /// </summary>
        private DateTime? SelectedCongregationEventStartDateOld;
        /// <summary>
        /// Set while RunDateValidation runs, so a nested call returns at once instead of
        /// re-validating a half-updated event.
        /// </summary>
        private bool _validatingDates = false;
        private int _selectedLanguageGroupIndex;
        private CongregationEvent _selectedCongregationEvent;
        private int _selectedEventTypeIndex;
        private bool _fieldServiceGroupSelected;
        private bool _showStartTime;
        private bool _showEndTime;
        private bool _oneDayOnly;

        public CongregationEventViewModel(CongregationDataViewModel a_windowViewModel)
        {
            MainWindowVM = a_windowViewModel;
        }

        /// <summary>
        /// Circuit overseer visits span several days, so the one-day option is offered for every
        /// other type and also when nothing is selected.
        /// </summary>
        public bool CanSelectOneDayOnly
        {
            get
            {
                var selectedEvent = SelectedCongregationEvent;
                if (selectedEvent == null)
                {
                    return true;
                }
                return selectedEvent.Type != EventTypes.CircuitOverseer;
            }
        }

        /// <summary>
        /// True only for a circuit overseer event with both dates set whose span is not Tuesday to
        /// Sunday; for example, a Wednesday start with a Monday end shows the warning.
        /// </summary>
        public bool ShowCOVisitDateWarning
        {
            get
            {
                if (SelectedCongregationEvent?.Type == EventTypes.CircuitOverseer)
                {
                    if (SelectedCongregationEvent.StartDate.HasValue && SelectedCongregationEvent.EndDate.HasValue)
                    {
                        return SelectedCongregationEvent.StartDate.Value.DayOfWeek != DayOfWeek.Tuesday ||
                               SelectedCongregationEvent.EndDate.Value.DayOfWeek != DayOfWeek.Sunday;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Upper bound for start date pickers, 25 months from the current moment.
        /// </summary>
        public DateTime CongregationEventMaximumStartDate => DateTime.Now.AddMonths(25);

        public int SelectedLanguageGroupIndex
        {
            get => _selectedLanguageGroupIndex;
            set
            {
                // A new group changes which events are listed, so the selection is cleared rather
                // than left on an event from another group.
                if (_selectedLanguageGroupIndex != value)
                {
                    _selectedLanguageGroupIndex = value;
                    RaisePropertyChanged("SelectedLanguageGroupIndex");
                    RaisePropertyChanged("CongregationEventsOrdered");
                    RaisePropertyChanged("IsLanguageGroupSelected");
                    RaisePropertyChanged("SelectedLanguageGroup");
                    SelectedCongregationEvent = null;
                }
            }
        }

        /// <summary>
        /// ElementAtOrDefault yields null for an out-of-range index such as -1, which the filter
        /// and IsLanguageGroupSelected treat as no group.
        /// </summary>
        public OtherGroup SelectedLanguageGroup => MainWindowVM.LanguageGroupsAnyMeeting.ElementAtOrDefault(SelectedLanguageGroupIndex);
        
        /// <summary>
        /// A group with ID 0 or less counts as no selection.
        /// </summary>
        public bool IsLanguageGroupSelected => SelectedLanguageGroup?.ID > 0;

        /// <summary>
        /// With no group selected, events with LanguageGroupID -2 are listed; this is the same
        /// value CreateCongregationEvent stamps on events made without a group.
        /// </summary>
        public List<CongregationEvent> CongregationEventsOrdered => MainWindowVM.CongregationEventsList
            .Where(a => a.LanguageGroupID == (SelectedLanguageGroup?.ID ?? -2))
            .OrderBy(a => a.StartDate)
            .ToList();

        public CongregationEvent SelectedCongregationEvent
        {
            get => _selectedCongregationEvent;
            set
            {
                // Reference comparison, so re-selecting the same event object does nothing.
                if (_selectedCongregationEvent == value) return;

                // Seeds the old start date from the newly selected event, so the first validation
                // afterward measures moves from its stored date and not from the previous event's.
                SelectedCongregationEventStartDateOld = value?.StartDate;
                _selectedCongregationEvent = value;
                RaisePropertyChanged("CongregationEventsOrdered");
                RaisePropertyChanged("SelectedCongregationEvent");
                // Derives the group-kind flag from the event before the group ID is raised, so the
                // ID getter reads the matching field.
                FieldServiceGroupSelectedValidation();
                RaisePropertyChanged("SelectedCongregationEventGroupID");
                RaisePropertyChanged("IsCongregationEventSelected");
                RaisePropertyChanged("CanSelectOneDayOnly");
                // On null, the type index and flags keep their last values. Because the index
                // setter writes to the event, the index loaded here must map back to the event's
                // own type so that loading leaves the type unchanged.
                if (value != null)
                {
                    CongregationEventTypeIndex = HelperMethods.EventTypeToIndex(SelectedCongregationEvent.Type);
                    // A missing end date means a single-day event; for a circuit overseer visit
                    // the OneDayOnly setter refuses true.
                    OneDayOnly = SelectedCongregationEvent.EndDate == null;
                    ShowStartTime = SelectedCongregationEvent.StartTime != null;
                    ShowEndTime = SelectedCongregationEvent.EndTime != null;
                }
            }
        }

        public int CongregationEventTypeIndex
        {
            get => _selectedEventTypeIndex;
            set
            {
                if (_selectedEventTypeIndex != value)
                {
                    _selectedEventTypeIndex = value;
                    RaisePropertyChanged("CongregationEventTypeIndex");
                    RaisePropertyChanged("CanSelectGroup");
                    if (SelectedCongregationEvent != null)
                    {
                        var oldEventType = SelectedCongregationEvent.Type;
                        // The old type is kept so the prefill and name rules below can tell what
                        // the event was before this change.
                        SelectedCongregationEvent.Type = HelperMethods.IndexToEventType(CongregationEventTypeIndex);

                        //Prefill the COVisit event to be next Tuesday
                        if (oldEventType != EventTypes.CircuitOverseer && SelectedCongregationEvent.Type == EventTypes.CircuitOverseer)
                        {
                            // Records the pre-move start date, so RunDateValidation shifts this
                            // event's visit activities by the distance the start moved.
                            SelectedCongregationEventStartDateOld = SelectedCongregationEvent.StartDate;
                            // Falls back to today when the event has no start date.
                            SelectedCongregationEvent.StartDate = HelperMethods.GetNextWeekday(SelectedCongregationEvent.StartDate ?? DateTime.Today, DayOfWeek.Tuesday);
                            // Tuesday plus five days gives the Sunday end that
                            // ShowCOVisitDateWarning expects.
                            SelectedCongregationEvent.EndDate = SelectedCongregationEvent.StartDate.Value.AddDays(5);
                            // Keeps the one-day flag in line with the multi-day span just set.
                            OneDayOnly = false;
                            RunDateValidation();
                        }

                        RaisePropertyChanged("SelectedCongregationEvent");
                        RaisePropertyChanged("SelectedCongregationEventGroupID");
                        RaisePropertyChanged(nameof(CanSelectOneDayOnly));
                        // Meeting day changes carry only a start date, so any end date is dropped.
                        if (HelperMethods.IndexToEventType(CongregationEventTypeIndex) == EventTypes.MeetingDayChange)
                        {
                            SelectedCongregationEvent.EndDate = null;
                        }
                        // The name is replaced only when it is blank or still the default label of
                        // the old type, so a name typed by the user survives a type change.
                        if (string.IsNullOrWhiteSpace(SelectedCongregationEvent.Name) || SelectedCongregationEvent.Name == UiLabelResolver.GetEventTypeLabel(MainWindowVM.CongregationLanguageUI,oldEventType))
                        {
                            SelectedCongregationEvent.Name = UiLabelResolver.GetEventTypeLabel(MainWindowVM.CongregationLanguageUI,HelperMethods.IndexToEventType(CongregationEventTypeIndex));
                        }
                        // Only service overseer visits and Other events may target a group,
                        // matching CanSelectGroup; for every other type both group links reset to
                        // their none values, 0 and -1.
                        if (SelectedCongregationEvent.Type != EventTypes.ServiceOverseerVisit && SelectedCongregationEvent.Type != EventTypes.Other)
                        {
                            SelectedCongregationEvent.FieldServiceGroupID = 0;
                            SelectedCongregationEvent.OtherGroupID = -1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised from the type index setter so the group picker enables and disables with the
        /// type.
        /// </summary>
        public bool CanSelectGroup => HelperMethods.IndexToEventType(CongregationEventTypeIndex) == EventTypes.Other || HelperMethods.IndexToEventType(CongregationEventTypeIndex) == EventTypes.ServiceOverseerVisit;

        /// <summary>
        /// Chooses whether SelectedCongregationEventGroupID reads and writes FieldServiceGroupID
        /// (true) or OtherGroupID (false).
        /// </summary>
        public bool FieldServiceGroupSelected
        {
            get => _fieldServiceGroupSelected;
            set
            {
                if (_fieldServiceGroupSelected != value)
                {
                    _fieldServiceGroupSelected = value;
                    RaisePropertyChanged("FieldServiceGroupSelected");
                    // Switching kinds clears the link of the other kind, so the event does not
                    // reference both a field service group and another group.
                    FieldServiceGroupSelectedChanged();
                }
            }
        }

        public bool ShowStartTime
        {
            get => _showStartTime;
            set
            {
                if (_showStartTime != value)
                {
                    _showStartTime = value;
                    RaisePropertyChanged("ShowStartTime");
                    // Hiding the time clears the stored start time so the checkbox and the data
                    // agree; showing it leaves the time unset until one is entered.
                    if (!value && SelectedCongregationEvent != null)
                    {
                        SelectedCongregationEvent.StartTime = null;
                    }
                }
            }
        }

        public bool ShowEndTime
        {
            get => _showEndTime;
            set
            {
                if (_showEndTime != value)
                {
                    _showEndTime = value;
                    RaisePropertyChanged("ShowEndTime");
                    // Same rule as ShowStartTime, applied to the end time.
                    if (!value && SelectedCongregationEvent != null)
                    {
                        SelectedCongregationEvent.EndTime = null;
                    }
                }
            }
        }

        public bool OneDayOnly
        {
            get => _oneDayOnly;
            set
            {
                // Refused silently for circuit overseer visits, leaving the flag at its old value.
                if (value && !CanSelectOneDayOnly) return;

                if (_oneDayOnly != value)
                {
                    _oneDayOnly = value;
                    RaisePropertyChanged("OneDayOnly");
                    RaisePropertyChanged("NotOneDayOnly");
                    // Single-day events store no end date.
                    if (value && SelectedCongregationEvent != null && SelectedCongregationEvent.EndDate != null)
                    {
                        SelectedCongregationEvent.EndDate = null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Bindings get this flag's change notice from the OneDayOnly setter, because it has no
        /// setter of its own.
        /// </summary>
        public bool NotOneDayOnly => !OneDayOnly;

        /// <summary>
        /// Applies only to live circuit overseer visits with a start date: it carries start moves
        /// over to the end date and visit activities, then keeps the end within the start and five
        /// days after it.
        /// </summary>
        private void ValidateStartDate()
        {
            if (SelectedCongregationEvent == null || SelectedCongregationEvent.Deleted || SelectedCongregationEvent.Type != EventTypes.CircuitOverseer || SelectedCongregationEvent.StartDate == null) return;

            var newStartDate = SelectedCongregationEvent.StartDate.Value.Date;

            // Example: if the start moves from the 3rd to the 10th, the difference is 7 days, an
            // end date on the 8th becomes the 15th, and each visit activity for this event moves
            // seven days later.
            if (SelectedCongregationEventStartDateOld != null)
            {
                if (SelectedCongregationEventStartDateOld.Value.Date != newStartDate)
                {
                    var oldStartDate = SelectedCongregationEventStartDateOld.Value.Date;
                    // Updated before the shift so that any nested validation sees no further move.
                    SelectedCongregationEventStartDateOld = newStartDate;
                    if (SelectedCongregationEvent.EndDate != null)
                    {
                        SelectedCongregationEvent.EndDate = SelectedCongregationEvent.EndDate.Value.AddDays((newStartDate - oldStartDate).Days);
                    }
                    MoveWeeksByDays(oldStartDate, newStartDate);
                }
            }

            // Also sets the baseline on the first validation, when no old date was recorded and
            // nothing is shifted.
            SelectedCongregationEventStartDateOld = newStartDate;

            // Clamps the end date into the range from the start to five days later, and a missing
            // end gets the start plus five. Example: with a start on the 10th, an end on the 20th
            // becomes the 15th and an end on the 8th becomes the 10th.
            if (SelectedCongregationEvent.EndDate == null || SelectedCongregationEvent.EndDate.Value.Date > newStartDate.AddDays(5))
            {
                SelectedCongregationEvent.EndDate = newStartDate.AddDays(5);
            }
            else if (SelectedCongregationEvent.EndDate.Value.Date < newStartDate)
            {
                SelectedCongregationEvent.EndDate = newStartDate;
            }

            OneDayOnly = false;

            // Fills the visitor name from congregation settings only when it is blank, adding the
            // wife's name after " & " when one is set.
            if (string.IsNullOrWhiteSpace(SelectedCongregationEvent.COName))
            {
                SelectedCongregationEvent.COName = MainWindowVM.Congregation.CircuitOverseerWifeName.Trim() != string.Empty
                    ? MainWindowVM.Congregation.CircuitOverseerName.Trim() + " & " + MainWindowVM.Congregation.CircuitOverseerWifeName.Trim()
                    : MainWindowVM.Congregation.CircuitOverseerName.Trim();
            }
        }

        /// <summary>
        /// For a live memorial with a start date, each validation run rebuilds the memorial
        /// schedule through ExpiryRecordUpdater.
        /// </summary>
        private void ValidateMemorialDate()
        {
            if (SelectedCongregationEvent == null || SelectedCongregationEvent.Deleted || SelectedCongregationEvent.Type != EventTypes.Memorial || SelectedCongregationEvent.StartDate == null) return;

            ExpiryRecordUpdater.EnsureMemorialSchedule(MainWindowVM);
        }

        private void ValidateEndDate()
        {
            // Circuit overseer visits are skipped because ValidateStartDate already bounds their
            // end date.
            if (SelectedCongregationEvent == null || SelectedCongregationEvent.Deleted || SelectedCongregationEvent.Type == EventTypes.CircuitOverseer) return;
            // Passes when there is no end date, or when the end falls on or after the start and at
            // most 60 days later; an end date with no start date fails.
            if (SelectedCongregationEvent.EndDate == null || SelectedCongregationEvent.StartDate != null && SelectedCongregationEvent.EndDate.Value.Date >= SelectedCongregationEvent.StartDate.Value.Date &&
                SelectedCongregationEvent.EndDate.Value.Date <= SelectedCongregationEvent.StartDate.Value.Date.AddDays(60)) return;

            SelectedCongregationEvent.EndDate = null;
            // The dialog is modal and owned by the main window, so input is blocked until it is
            // dismissed.
            new MessageDialog2(MainWindowVM.ProgramUI.EventEndDateLaterTodayAndWithin60Days) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        public bool IsCongregationEventSelected => SelectedCongregationEvent != null;

        public int SelectedCongregationEventGroupID
        {
            get
            {
                // With no event selected, the getter returns 0; otherwise the group-kind flag
                // picks which ID is read.
                if (SelectedCongregationEvent != null)
                {
                    return FieldServiceGroupSelected ? SelectedCongregationEvent.FieldServiceGroupID : SelectedCongregationEvent.OtherGroupID;
                }
                return 0;
            }
            set
            {
                if (SelectedCongregationEvent != null)
                {
                    if (FieldServiceGroupSelected && SelectedCongregationEvent.FieldServiceGroupID != value)
                    {
                        SelectedCongregationEvent.FieldServiceGroupID = value;
                        RaisePropertyChanged("SelectedCongregationEvent");
                    }
                    else if (!FieldServiceGroupSelected && SelectedCongregationEvent.OtherGroupID != value)
                    {
                        SelectedCongregationEvent.OtherGroupID = value;
                        RaisePropertyChanged("SelectedCongregationEvent");
                    }
                    // The list is refreshed even when neither ID changed.
                    RaisePropertyChanged("CongregationEventsOrdered");
                }
            }
        }

        private void FieldServiceGroupSelectedValidation()
        {
            // A non-zero FieldServiceGroupID marks a field service group link; setting the flag
            // may then clear the other link through FieldServiceGroupSelectedChanged.
            FieldServiceGroupSelected = SelectedCongregationEvent != null && SelectedCongregationEvent.FieldServiceGroupID != 0;
        }

        private void FieldServiceGroupSelectedChanged()
        {
            if (SelectedCongregationEvent != null)
            {
                if (FieldServiceGroupSelected)
                {
                    SelectedCongregationEvent.OtherGroupID = -1;
                }
                else
                {
                    SelectedCongregationEvent.FieldServiceGroupID = 0;
                }
            }
        }

        private void MoveWeeksByDays(DateTime oldStartDate, DateTime newStartDate)
        {
            // Moves by whole days, so times of day are kept.
            var daysMoved = (newStartDate.Date - oldStartDate.Date).Days;
            // ToList takes a snapshot of the matching activities before they are changed;
            // SetExpiryDate then recomputes each activity's expiry for its new date.
            foreach (var visitActivity in MainWindowVM.COVisitActivitiesList.Where(by => by.EventID == SelectedCongregationEvent.ID).ToList())
            {
                visitActivity.DateAndTime = visitActivity.DateAndTime.AddDays(daysMoved);
                visitActivity.SetExpiryDate();
            }
        }

        /// <summary>
        /// A new RelayCommand is built on every read of this property.
        /// </summary>
        public ICommand ValidateDates => new RelayCommand(RunDateValidation);

        public void RunDateValidation()
        {
            if (_validatingDates) return;

            _validatingDates = true;

            try
            {
                // Order matters: the start check may set the circuit overseer end date first, and
                // the end check then skips those visits; the memorial check sees the final start
                // date.
                ValidateStartDate();
                ValidateMemorialDate();
                ValidateEndDate();
                // Raised once at the end so bindings pick up all the date changes together.
                RaisePropertyChanged(nameof(SelectedCongregationEvent));
            }
            finally
            {
                _validatingDates = false;
            }
        }

        /// <summary>
        /// Enabled only when a congregation is loaded (non-empty ID), the program is not expired
        /// and the user has edit access to events.
        /// </summary>
        public ICommand NewCongregationEvent => new RelayCommand(CreateCongregationEvent, () => MainWindowVM.Congregation.ID != string.Empty && MainWindowVM.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && MainWindowVM.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit);

        public void CreateCongregationEvent()
        {
            // Assigning the new event first loads the form state from it, as with any selection;
            // it then gets the type's label as its name, a noon start today, and is saved at once.
            SelectedCongregationEvent = new CongregationEvent
            {
                ID = MainWindowVM.GenerateEventId(),
                Type = EventTypes.Assembly,
                LanguageGroupID = SelectedLanguageGroup?.ID ?? -2
            };
            SelectedCongregationEvent.Name = UiLabelResolver.GetEventTypeLabel(MainWindowVM.CongregationLanguageUI, SelectedCongregationEvent.Type);
            SelectedCongregationEvent.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0);
            MainWindowVM.SaveEvent(SelectedCongregationEvent, false);
            RaisePropertyChanged("CongregationEventsOrdered");
        }

        /// <summary>
        /// After confirmation, deletes a circuit overseer visit's linked activities (only when the
        /// visit has a start date) and then the event itself.
        /// </summary>
        public ICommand DeleteCongregationEvent => new RelayCommand(delegate
        {
            var continueDelete = new MessageDialog5(MainWindowVM.ProgramUI.WarningPermanentlyDeleteData, MainWindowVM.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            if (continueDelete == true)
            {
                // The type is read before DeleteEvent runs, so the memorial check below does not
                // depend on the selection afterward.
                var selectedEventType = SelectedCongregationEvent.Type;
                if (SelectedCongregationEvent.Type == EventTypes.CircuitOverseer && SelectedCongregationEvent.StartDate != null)
                {
                    foreach (var visitActivity in MainWindowVM.COVisitActivitiesList.Where(a => a.EventID == SelectedCongregationEvent.ID).ToList())
                    {
                        MainWindowVM.DeleteVisitActivity(visitActivity.ID);
                    }
                }
                MainWindowVM.DeleteEvent(SelectedCongregationEvent.ID);
                RaisePropertyChanged("CongregationEventsOrdered");
                if (selectedEventType == EventTypes.Memorial)
                {
                    // Runs after the deletion so the rebuild sees the event list without the
                    // deleted memorial.
                    ExpiryRecordUpdater.EnsureMemorialSchedule(MainWindowVM);
                }
            }
        }, () => SelectedCongregationEvent != null && MainWindowVM.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && MainWindowVM.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit);
    }
}
#pragma warning restore 1591
