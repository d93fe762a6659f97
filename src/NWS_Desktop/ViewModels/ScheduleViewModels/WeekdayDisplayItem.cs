/*
 * Pairs a DayOfWeek with the label shown for it, and both properties notify on change.
 */
using MicroMvvm;
using System;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    internal class WeekdayDisplayItem : ObservableObject
    {
        #region Member Variables

        private DayOfWeek _dayOfWeek;
        private string _displayName;

        #endregion

        #region Constructor

        /// <summary>
        /// Assigns through the setters, and _dayOfWeek starts at its default, Sunday, so passing
        /// Sunday raises no event for it; a null displayName raises none either, because
        /// _displayName starts null.
        /// </summary>
        public WeekdayDisplayItem(DayOfWeek dayOfWeek, string displayName)
        {
            DayOfWeek = dayOfWeek;
            DisplayName = displayName;
        }

        #endregion

        #region Properties

        public DayOfWeek DayOfWeek
        {
            get => _dayOfWeek;
            set
            {
                if (_dayOfWeek != value)
                {
                    _dayOfWeek = value;
                    RaisePropertyChanged("DayOfWeek");
                }
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                // Uses ordinal string equality, so a change of case alone counts as a change.
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }
        }
        #endregion
    }
}
