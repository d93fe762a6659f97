/*
 * Describes one role column of the grid, the position cells under it, and the text shown for the
 * column. PositionToSelect is worked out from PositionDisplays each time it is read, while the
 * other properties are stored and notify on change.
 */
using MicroMvvm;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.ViewModels.ScheduleViewModels
{
    // Represents a column for a duty in the DataGrid, but it can represent any given row/column when the Position ComboBox's are added
    internal class CustomScheduleRoleDisplay : ObservableObject
    {
        #region Member Variables

        private int _roleID;
        private string _roleName;
        /// <summary>
        /// Positions is stored separately from PositionDisplays.Count, and nothing here keeps the
        /// two equal.
        /// </summary>
        private int _positions;
        private List<CustomSchedulePositionDisplay> _positionDisplays = new List<CustomSchedulePositionDisplay>();
        private string _gridDisplayText;

        #endregion

        #region Properties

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

        public string RoleName
        {
            get => _roleName;
            set
            {
                if (_roleName != value)
                {
                    _roleName = value;
                    RaisePropertyChanged("RoleName");
                }
            }
        }

        public int Positions
        {
            get => _positions;
            set
            {
                if (_positions != value)
                {
                    _positions = value;
                    RaisePropertyChanged("Positions");
                }
            }
        }

        public List<CustomSchedulePositionDisplay> PositionDisplays
        {
            get => _positionDisplays;
            set
            {
                if (_positionDisplays != value)
                {
                    _positionDisplays = value;
                    RaisePropertyChanged("PositionDisplays");
                }
            }
        }

        /// <summary>
        /// Has no setter and raises no notification of its own, so bindings see a new result only
        /// when they read it again.
        /// </summary>
        public CustomSchedulePositionDisplay PositionToSelect
        {
            get
            {
                // A null or empty list gives null instead of throwing.
                if (PositionDisplays == null || PositionDisplays.Count == 0)
                    return null;

                // Prefers the first cell whose DisplayName is null, empty or whitespace, and
                // otherwise takes the first cell: names "A", " ", "B" give the second cell, while
                // "A", "B" give the first.
                return PositionDisplays
                    .FirstOrDefault(x => string.IsNullOrWhiteSpace(x.DisplayName))
                    ?? PositionDisplays.FirstOrDefault();
            }
        }

        public string GridDisplayText
        {
            get => _gridDisplayText;
            set
            {
                if (_gridDisplayText != value)
                {
                    _gridDisplayText = value;
                    // Uses nameof, unlike the string literals elsewhere, so renaming the property
                    // keeps the event name in step.
                    RaisePropertyChanged(nameof(GridDisplayText));
                }
            }
        }
        #endregion
    }
}
