/*
 * Backs the congregation events editor by filtering the shared data object's events to the chosen
 * language group and exposing one selected event for editing. Choosing an event sets the group
 * mode, type index, one-day flag and time flags from it. Each of those setters writes straight
 * back onto the event, so choosing an event can itself reset group IDs, names or dates.
 * ValidateDates moves a circuit overseer visit to a Tuesday-to-Sunday span, shifts that visit's
 * activities to match and checks end dates, showing a modal message when it changes something. The
 * new and delete commands run only when the program is not expired and the user has edit access.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationViewModels;

internal class CongregationEventsViewModel (NWSDataObject nwsDataObject) : ObservableObject
{
    /// <summary>
    /// The data object holds every event, language group and visit activity that this view model
    /// reads and changes.
    /// </summary>
    private readonly NWSDataObject _nwsDataObject = nwsDataObject;

    /// <summary>
    /// Computed on each read as 18 months after the current moment, so the limit moves forward as
    /// time passes.
    /// </summary>
    public DateTime CongregationEventMaximumStartDate => DateTime.Now.AddMonths(18);

    #region Selected Language Group

    /// <summary>
    /// Index into LanguageGroupsAnyMeeting, not a group ID; SelectedLanguageGroup turns it into a
    /// group.
    /// </summary>
    private int _selectedLanguageGroupIndex;

    public int SelectedLanguageGroupIndex
    {
        get => _selectedLanguageGroupIndex;
        set
        {
            if (_selectedLanguageGroupIndex != value)
            {
                _selectedLanguageGroupIndex = value;
                RaisePropertyChanged(nameof(SelectedLanguageGroupIndex));
                RaisePropertyChanged(nameof(SelectedLanguageGroup));
                RaisePropertyChanged(nameof(IsLanguageGroupSelected));
                RaisePropertyChanged(nameof(CongregationEventsOrdered));

                // Clearing the selection also sets FieldServiceGroupSelected to false through
                // SetFieldServiceGroupSelected, and ClearGroupID does nothing because no event is
                // selected.
                SelectedCongregationEvent = null;
            }
        }
    }

    /// <summary>
    /// ElementAtOrDefault gives null for an index outside the sequence, for example -1, so
    /// dependent members must handle a null group.
    /// </summary>
    public OtherGroup SelectedLanguageGroup => _nwsDataObject.LanguageGroupsAnyMeeting.ElementAtOrDefault(SelectedLanguageGroupIndex);

    /// <summary>
    /// With no group the lifted comparison null &gt; 0 is false, so a missing group counts as not
    /// selected, and so does a group whose ID is 0 or negative.
    /// </summary>
    public bool IsLanguageGroupSelected => SelectedLanguageGroup?.ID > 0;

    #endregion

    #region CongregationEvents

    /// <summary>
    /// Rebuilt as a new list on every read, so callers raise a change on this property to refresh
    /// the view. With no group selected it matches events whose LanguageGroupID is -2, the same
    /// value that NewCongregationEventExecute assigns. Events without a StartDate sort first,
    /// because the default comparer for nullable values puts null below any date.
    /// </summary>
    public List<CongregationEvent> CongregationEventsOrdered => _nwsDataObject.CongregationEventsList.Where(x => x.LanguageGroupID == (SelectedLanguageGroup?.ID ?? -2)).OrderBy(x => x.StartDate).ToList();

    private CongregationEvent _selectedCongregationEvent;
    public CongregationEvent SelectedCongregationEvent
    {
        get => _selectedCongregationEvent;
        set
        {
            if (_selectedCongregationEvent != value)
            {
                _selectedCongregationEvent = value;
                RaisePropertyChanged(nameof(SelectedCongregationEvent));
                RaisePropertyChanged(nameof(IsCongregationEventSelected));
                // This runs before the group ID change is raised, so the view reads
                // SelectedCongregationEventGroupID from the field that matches the new event.
                // Setting the flag also runs ClearGroupID. For an event with a nonzero
                // FieldServiceGroupID, that resets its OtherGroupID to -1.
                SetFieldServiceGroupSelected();
                RaisePropertyChanged(nameof(SelectedCongregationEventGroupID));

                if (value != null)
                {
                    // These assignments go through the property setters, so they may change the
                    // event itself. If the event's type maps to the same index as the previous
                    // one, the type setter does nothing and the event keeps its name and group
                    // IDs.
                    CongregationEventTypeIndex = HelperMethods.EventTypeToIndex(SelectedCongregationEvent.Type);
                    OneDayOnly = !SelectedCongregationEvent.EndDate.HasValue;
                    ShowStartTime = SelectedCongregationEvent.StartTime.HasValue;
                    ShowEndTime = SelectedCongregationEvent.EndTime.HasValue;
                }
            }
        }
    }

    private int _congregationEventTypeIndex;
    public int CongregationEventTypeIndex
    {
        get => _congregationEventTypeIndex;
        set
        {
            if (_congregationEventTypeIndex != value)
            {
                _congregationEventTypeIndex = value;
                RaisePropertyChanged(nameof(CongregationEventTypeIndex));
                RaisePropertyChanged(nameof(CanSelectGroup));

                if (SelectedCongregationEvent is not null)
                {
                    // From here on, the change in the type list is written onto the selected
                    // event, so each of the following rules applies to the stored event.
                    SelectedCongregationEvent.Type = HelperMethods.IndexToEventType(CongregationEventTypeIndex);

                    if (HelperMethods.IndexToEventType(CongregationEventTypeIndex) is EventTypes.MeetingDayChange)
                    {
                        SelectedCongregationEvent.EndDate = null;
                    }

                    // A blank name is replaced by the default name for the newly chosen type,
                    // which is what NewCongregationEventExecute relies on.
                    if (string.IsNullOrWhiteSpace(SelectedCongregationEvent.Name) || SelectedCongregationEvent.Name == GetDefaultEventName(SelectedCongregationEvent.Type))
                    {
                        SelectedCongregationEvent.Name = GetDefaultEventName(HelperMethods.IndexToEventType(CongregationEventTypeIndex));
                    }

                    // Only circuit overseer visits and Other events may target a group, matching
                    // CanSelectGroup. Every other type gets both IDs set to their cleared values:
                    // 0 for the field service group and -1 for the other group.
                    if (SelectedCongregationEvent.Type is not EventTypes.ServiceOverseerVisit and not EventTypes.Other)
                    {
                        SelectedCongregationEvent.FieldServiceGroupID = 0;
                        SelectedCongregationEvent.OtherGroupID = -1;
                    }
                }
            }
        }
    }

    public bool CanSelectGroup => HelperMethods.IndexToEventType(CongregationEventTypeIndex) is EventTypes.Other or EventTypes.ServiceOverseerVisit;

    /// <summary>
    /// Picks which of the event's two group IDs SelectedCongregationEventGroupID reads and writes.
    /// It is true when FieldServiceGroupID is nonzero.
    /// </summary>
    private bool _fieldServiceGroupSelected;
    public bool FieldServiceGroupSelected
    {
        get => _fieldServiceGroupSelected;
        set
        {
            if (_fieldServiceGroupSelected != value)
            {
                _fieldServiceGroupSelected = value;
                RaisePropertyChanged(nameof(FieldServiceGroupSelected));
                // Switching mode clears the ID of the mode that is not in use, so an event never
                // keeps both a field service group and another group.
                ClearGroupID();
            }
        }
    }

    private bool _showStartTime;
    public bool ShowStartTime
    {
        get => _showStartTime;
        set
        {
            if (_showStartTime != value)
            {
                _showStartTime = value;
                RaisePropertyChanged(nameof(ShowStartTime));

                // Hiding the start time also erases the stored StartTime, so turning the switch
                // back on starts with no time.
                if (!value && SelectedCongregationEvent is not null)
                {
                    SelectedCongregationEvent.StartTime = null;
                }
            }
        }
    }

    private bool _showEndTime;
    public bool ShowEndTime
    {
        get => _showEndTime;
        set
        {
            if (_showEndTime != value)
            {
                _showEndTime = value;
                RaisePropertyChanged(nameof(ShowEndTime));

                // Hiding the end time also erases the stored EndTime, in the same way as the start
                // time.
                if (!value && SelectedCongregationEvent is not null)
                {
                    SelectedCongregationEvent.EndTime = null;
                }
            }
        }
    }

    private bool _oneDayOnly;
    public bool OneDayOnly
    {
        get => _oneDayOnly;
        set
        {
            if (_oneDayOnly != value)
            {
                _oneDayOnly = value;
                RaisePropertyChanged(nameof(OneDayOnly));
                RaisePropertyChanged(nameof(NotOneDayOnly));

                // Marking the event as one day removes any stored EndDate.
                // SelectedCongregationEvent uses the missing EndDate to set this flag back to true
                // when the event is reopened.
                if (value && SelectedCongregationEvent is not null)
                {
                    if (SelectedCongregationEvent.EndDate.HasValue)
                        SelectedCongregationEvent.EndDate = null;
                }
            }
        }
    }

    public bool NotOneDayOnly => !OneDayOnly;

    public ICommand ValidateDates => new RelayCommand(ValidateDatesExecute);
    public void ValidateDatesExecute()
    {
        // This order matters. CheckCODates first fixes a visit's start and end dates, so the
        // 60-day check in CheckEndDate then sees an end five days after the start, which it
        // accepts.
        CheckCODates();
        CheckMemorialScheduleDate();
        CheckEndDate();
    }

    private void CheckCODates()
    {
        if (SelectedCongregationEvent is not null && !SelectedCongregationEvent.Deleted && SelectedCongregationEvent.Type is EventTypes.ServiceOverseerVisit)
        {
            if (SelectedCongregationEvent.StartDate.HasValue)
            {
                bool updatedCircuitOverseerVisit = false;

                // Example: a visit entered on a Thursday is moved by GetNextWeekday to a Tuesday,
                // and the user is told why in a modal dialog.
                if (SelectedCongregationEvent.StartDate.Value.DayOfWeek != DayOfWeek.Tuesday)
                {
                    SelectedCongregationEvent.StartDate = SelectedCongregationEvent.StartDate.Value.GetNextWeekday(DayOfWeek.Tuesday);
                    updatedCircuitOverseerVisit = true;

                    CustomMessageInformationSmallView customMessageInformationSmallView = new(_nwsDataObject.ProgramUI.CircuitOverseerVisitStartOnTuesday)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    customMessageInformationSmallView.ShowDialog();
                }

                // The end is always start plus five days, so Tuesday to Sunday. A missing or
                // different end date is replaced, but without a message.
                if (!SelectedCongregationEvent.EndDate.HasValue || (SelectedCongregationEvent.StartDate.Value.AddDays(5).Date != SelectedCongregationEvent.EndDate.Value.Date))
                {
                    SelectedCongregationEvent.EndDate = SelectedCongregationEvent.StartDate.Value.AddDays(5).Date;
                    updatedCircuitOverseerVisit = true;
                }

                // Activities and the overseer name are updated only when one of the visit's dates
                // changed.
                if (updatedCircuitOverseerVisit)
                    ProcessCOVisit();
            }
        }
    }

    private void CheckMemorialScheduleDate()
    {
        if (SelectedCongregationEvent is not null && !SelectedCongregationEvent.Deleted && SelectedCongregationEvent.Type == EventTypes.Memorial)
        {
            if (SelectedCongregationEvent.StartDate.HasValue)
            {
            }
        }
    }

    private void CheckEndDate()
    {
        if (SelectedCongregationEvent is not null && !SelectedCongregationEvent.Deleted)
        {
            // Repeats the five-day rule for visits and returns after setting it, so a freshly set
            // visit end skips the range check below.
            if (SelectedCongregationEvent.Type == EventTypes.ServiceOverseerVisit && SelectedCongregationEvent.StartDate.HasValue)
            {
                if (!SelectedCongregationEvent.EndDate.HasValue || (SelectedCongregationEvent.StartDate.Value.AddDays(5).Date != SelectedCongregationEvent.EndDate.Value.Date))
                {
                    SelectedCongregationEvent.EndDate = SelectedCongregationEvent.StartDate.Value.AddDays(5).Date;
                    return;
                }
            }

            // Any end date is dropped if there is no start, if it falls before the start, or if it
            // falls more than 60 days after it. Example: start on day 0 with end on day 61 is
            // cleared, while end on day 60 is kept.
            if (SelectedCongregationEvent.EndDate.HasValue &&
                (!SelectedCongregationEvent.StartDate.HasValue ||
                 SelectedCongregationEvent.EndDate.Value.Date < SelectedCongregationEvent.StartDate.Value.Date ||
                 SelectedCongregationEvent.EndDate.Value.Date > (SelectedCongregationEvent.StartDate.Value.AddDays(60).Date)))
            {
                SelectedCongregationEvent.EndDate = null;

                CustomMessageInformationSmallView customMessageInformationSmallView = new(_nwsDataObject.ProgramUI.EventEndDateLaterTodayAndWithin60Days)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                customMessageInformationSmallView.ShowDialog();
            }
        }
    }

    public bool IsCongregationEventSelected => SelectedCongregationEvent is not null;

    /// <summary>
    /// Exposes whichever group ID FieldServiceGroupSelected points to, and returns 0 when no event
    /// is selected.
    /// </summary>
    public int SelectedCongregationEventGroupID
    {
        get 
        {
            if (SelectedCongregationEvent is not null)
            {
                if (!FieldServiceGroupSelected)
                {
                    return SelectedCongregationEvent.OtherGroupID;
                }

                return SelectedCongregationEvent.FieldServiceGroupID;
            }

            return 0;
        }
        set 
        {
            if (SelectedCongregationEvent is not null)
            {
                if (FieldServiceGroupSelected && SelectedCongregationEvent.FieldServiceGroupID != value)
                {
                    SelectedCongregationEvent.FieldServiceGroupID = value;
                    RaisePropertyChanged(nameof(SelectedCongregationEventGroupID));
                }
                else if (!FieldServiceGroupSelected && SelectedCongregationEvent.OtherGroupID != value)
                {
                    SelectedCongregationEvent.OtherGroupID = value;
                    RaisePropertyChanged(nameof(SelectedCongregationEventGroupID));
                }

                // Raised even when the value did not change, so the list refreshes after any group
                // choice.
                RaisePropertyChanged(nameof(CongregationEventsOrdered));
            }
        }
    }

    private void SetFieldServiceGroupSelected()
    {
        FieldServiceGroupSelected = SelectedCongregationEvent is not null && SelectedCongregationEvent.FieldServiceGroupID != 0;
    }

    private void ClearGroupID()
    {
        if (SelectedCongregationEvent is not null)
        {
            if (FieldServiceGroupSelected)
                SelectedCongregationEvent.OtherGroupID = -1;
            else
                SelectedCongregationEvent.FieldServiceGroupID = 0;
        }
    }

    private void ProcessCOVisit()
    {
        UpdateCOVisitAcitivies(SelectedCongregationEvent.StartDate.Value);

        // Built from the congregation's overseer names, trimmed. With a wife's name the result is
        // the two names joined by " & ", and with a blank wife's name it is the overseer's name
        // alone.
        SelectedCongregationEvent.COName = _nwsDataObject.Congregation.CircuitOverseerWifeName.Trim() != "" ?
            _nwsDataObject.Congregation.CircuitOverseerName.Trim() + " & " + _nwsDataObject.Congregation.CircuitOverseerWifeName.Trim() :
            _nwsDataObject.Congregation.CircuitOverseerName.Trim();
    }

    private void UpdateCOVisitAcitivies(DateTime startDate)
    {
        // Each weekday's activities for this visit are set to the matching day of the span:
        // Tuesday to the start, Wednesday to start + 1, and so on up to Sunday at start + 5.
        // Activities already on the right date are skipped. Activities on a Monday are not moved.
        foreach (COVisitActivity item in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == SelectedCongregationEvent.ID && x.DateAndTime.DayOfWeek == DayOfWeek.Tuesday && x.DateAndTime.Date != startDate.Date))
        {
            item.DateAndTime = startDate;
        }

        foreach (COVisitActivity item in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == SelectedCongregationEvent.ID && x.DateAndTime.DayOfWeek == DayOfWeek.Wednesday && x.DateAndTime.Date != startDate.AddDays(1).Date))
        {
            item.DateAndTime = startDate.AddDays(1);
        }

        foreach (COVisitActivity item in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == SelectedCongregationEvent.ID && x.DateAndTime.DayOfWeek == DayOfWeek.Thursday && x.DateAndTime.Date != startDate.AddDays(2).Date))
        {
            item.DateAndTime = startDate.AddDays(2);
        }

        foreach (COVisitActivity item in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == SelectedCongregationEvent.ID && x.DateAndTime.DayOfWeek == DayOfWeek.Friday && x.DateAndTime.Date != startDate.AddDays(3).Date))
        {
            item.DateAndTime = startDate.AddDays(3);
        }

        foreach (COVisitActivity item in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == SelectedCongregationEvent.ID && x.DateAndTime.DayOfWeek == DayOfWeek.Saturday && x.DateAndTime.Date != startDate.AddDays(4).Date))
        {
            item.DateAndTime = startDate.AddDays(4);
        }

        foreach (COVisitActivity item in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == SelectedCongregationEvent.ID && x.DateAndTime.DayOfWeek == DayOfWeek.Sunday && x.DateAndTime.Date != startDate.AddDays(5).Date))
        {
            item.DateAndTime = startDate.AddDays(5);
        }
    }

    private string GetDefaultEventName(EventTypes eventType)
    {
        // Names come from the congregation's language resources. Any type not listed here, such as
        // Other, gets the generic event name in angle brackets as a placeholder.
        return eventType switch
        {
            EventTypes.ServiceOverseerVisit => _nwsDataObject.CongregationLanguageUI.CircuitOverseerVisit,
            EventTypes.Assembly => _nwsDataObject.CongregationLanguageUI.CircuitAssembly,
            EventTypes.Convention => _nwsDataObject.CongregationLanguageUI.Convention,
            EventTypes.Memorial => _nwsDataObject.CongregationLanguageUI.Memorial,
            EventTypes.MeetingDayChange => _nwsDataObject.CongregationLanguageUI.MeetingDayChange,
            EventTypes.NoMeeting => _nwsDataObject.CongregationLanguageUI.NoMeeting,
            _ => "<" + _nwsDataObject.CongregationLanguageUI.EventName + ">",
        };
    }

    #endregion

    #region Events Commands

    public ICommand NewCongregationEvent => new RelayCommand(NewCongregationEventExecute, NewCongregationEventCanExecute);
    private bool NewCongregationEventCanExecute()
    {
        // Creating events needs a congregation ID other than the empty string, a program status
        // other than Expired, and edit access to congregation events.
        return _nwsDataObject.Congregation.ID != string.Empty
            && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
            && _nwsDataObject.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
    }
    public void NewCongregationEventExecute()
    {
        // Assigned through the property so the type, one-day and time flags follow the new event.
        // Its language group comes from the current group, or is -2 when there is none, so it
        // appears in the filtered list.
        SelectedCongregationEvent = new()
        {
            ID = _nwsDataObject.CongregationEventsNextID(),
            Type = EventTypes.Assembly,
            LanguageGroupID = SelectedLanguageGroup?.ID ?? -2,
        };
        SelectedCongregationEvent.Name = GetDefaultEventName(SelectedCongregationEvent.Type);
        // Starts at noon today; only the date part is taken from the current moment.
        SelectedCongregationEvent.StartDate = new(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 00, 00);

        _nwsDataObject.AddUpdateCongregationEvent(SelectedCongregationEvent, false);

        RaisePropertyChanged(nameof(CongregationEventsOrdered));
    }

    public ICommand DeleteCongregationEvent => new RelayCommand(DeleteCongregationEventExecute, DeleteCongregationEventCanExecute);
    private bool DeleteCongregationEventCanExecute()
    {
        return SelectedCongregationEvent is not null
            && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
            && _nwsDataObject.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
    }
    private void DeleteCongregationEventExecute()
    {
        CustomWarningSmallView customWarningSmallView = new(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
        {
            Owner = Application.Current.MainWindow,
            DataContext = this
        };

        // ShowDialog returns a nullable bool, and only an explicit true confirms the delete.
        // Closing the dialog any other way leaves the data unchanged.
        if (customWarningSmallView.ShowDialog() == true)
        {
            if (SelectedCongregationEvent.Type == EventTypes.ServiceOverseerVisit && SelectedCongregationEvent.StartDate.HasValue)
            {
                // ToList takes a snapshot of the matching activities, so deleting them does not
                // change the sequence being enumerated. Activities are removed only for visits
                // that have a start date.
                foreach (COVisitActivity coVisitActivity in _nwsDataObject.COVisitActivitiesList.Where(x => x.EventID == SelectedCongregationEvent.ID).ToList())
                {
                    _nwsDataObject.DeleteCOVisitActivity(coVisitActivity.ID);
                }
            }

            // The event stays selected after deletion; only the list is refreshed.
            _nwsDataObject.DeleteCongregationEvent(SelectedCongregationEvent.ID);

            RaisePropertyChanged(nameof(CongregationEventsOrdered));
        }
    }

    #endregion
}
