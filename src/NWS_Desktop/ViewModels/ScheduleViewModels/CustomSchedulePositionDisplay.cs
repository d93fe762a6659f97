/*
 * Holds one grid cell's data: the date, role and position it stands for, the name shown in it, and
 * the Duty chosen for it. Each property raises PropertyChanged under its own name, and only when
 * the stored value actually changes.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using System;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    // Represents the content of a single DataGrid cell - this allows for each cell to have its own Binding/Position chosen
    internal class CustomSchedulePositionDisplay : ObservableObject
    {
        #region Member Variables

        private DateTime _date;
        private int _roleID;
        private int _position;
        private string _displayName;
        private Duty _duty;

        #endregion

        #region Properties

        public DateTime Date
        {
            get => _date;
            set
            {
                // DateTime comparison uses ticks alone, so a value that differs only in Kind
                // counts as unchanged and is not stored.
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged("Date");
                }
            }
        }

        public int RoleID
        {
            get => _roleID;
            set
            {
                if (_roleID != value)
                {
                    _roleID = value;
                    RaisePropertyChanged("RoleID");
                }
            }
        }

        public int Position
        {
            get => _position;
            set
            {
                if (_position != value)
                {
                    _position = value;
                    RaisePropertyChanged("Position");
                }
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }

        public Duty Duty
        {
            get => _duty;
            set
            {
                // Casting both sides to object forces a reference comparison and bypasses any ==
                // overload on Duty, so assigning an equal but distinct Duty instance still
                // replaces it and raises the event.
                if ((object)_duty != (object)value)
                {
                    _duty = value;
                    RaisePropertyChanged("Duty");
                }
            }
        }
        #endregion
    }
}
