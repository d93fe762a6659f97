/*
 * Holds one date's row in the schedule grid: the date, the text shown for it, and the role
 * displays that fill that row's columns. Every setter stores the value and raises PropertyChanged
 * only when the new value differs, so assigning the same value again stays silent.
 */
using MicroMvvm;
using System;
using System.Collections.Generic;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    // Represents a single row for a given Date in the DataGrid display of roles/positions
    internal class CustomScheduleDisplayRow : ObservableObject
    {
        #region Member Variables

        private DateTime _date;
        private string _displayDate;
        /// <summary>
        /// Starts as an empty list rather than null; adding or removing items in place raises no
        /// notification, since only assigning a different list instance does.
        /// </summary>
        private List<CustomScheduleRoleDisplay> _roleDisplays = new List<CustomScheduleRoleDisplay>();

        #endregion

        #region Properties

        public DateTime Date
        {
            get => _date;
            set
            {
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged("Date");
                }
            }
        }

        public string DisplayDate
        {
            get => _displayDate;
            set
            {
                if (_displayDate != value)
                {
                    _displayDate = value;
                    RaisePropertyChanged("DisplayDate");
                }
            }
        }

        public List<CustomScheduleRoleDisplay> RoleDisplays
        {
            get => _roleDisplays;
            set
            {
                if (_roleDisplays != value)
                {
                    _roleDisplays = value;
                    RaisePropertyChanged("RoleDisplays");
                }
            }
        }
        #endregion
    }
}
