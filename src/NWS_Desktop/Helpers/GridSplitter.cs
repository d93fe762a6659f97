using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// A column splitter that reads and sets the width of the column before it relative to the
    /// column after it (2 means the left column is twice as wide).
    /// </summary>
    public class GridSplitter : System.Windows.Controls.GridSplitter
    {
        /// <summary>
        /// The proportion kept by the view between resizes.
        /// </summary>
        public double CalendarEditPanelColumnProportion { get; set; }

        /// <summary>
        /// 0 while the grid is not laid out. Setting it makes the left column that many stars
        /// against one star for the right column.
        /// </summary>
        public double ColumnProportion
        {
            get
            {
                var (left, right) = Columns();
                return left == null || right == null || right.ActualWidth <= 0 ? 0 : left.ActualWidth / right.ActualWidth;
            }
            set
            {
                var (left, right) = Columns();
                if (left == null || right == null || value <= 0)
                    return;
                left.Width = new GridLength(value, GridUnitType.Star);
                right.Width = new GridLength(1, GridUnitType.Star);
            }
        }

        private (ColumnDefinition left, ColumnDefinition right) Columns()
        {
            int column = Grid.GetColumn(this);
            if (Parent is not Grid grid || column < 1 || column + 1 >= grid.ColumnDefinitions.Count)
                return (null, null);
            return (grid.ColumnDefinitions[column - 1], grid.ColumnDefinitions[column + 1]);
        }
    }
}
