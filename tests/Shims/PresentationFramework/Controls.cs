// Test-only shim: the grid cell a screen's view model keeps (the away talks screen's selected cell),
// and the named controls a dialog's constructor reaches (the search dialog's box and grid, a message's texts).
namespace System.Windows.Controls
{
    public abstract class DataGridColumn
    {
        public int DisplayIndex { get; set; }
    }

    public struct DataGridCellInfo : IEquatable<DataGridCellInfo>
    {
        public DataGridCellInfo(object item, DataGridColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }

        public DataGridColumn Column { get; }

        public bool Equals(DataGridCellInfo other) => Equals(Item, other.Item) && Column == other.Column;

        public override bool Equals(object obj) => obj is DataGridCellInfo other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Item, Column);

        public static bool operator ==(DataGridCellInfo left, DataGridCellInfo right) => left.Equals(right);

        public static bool operator !=(DataGridCellInfo left, DataGridCellInfo right) => !left.Equals(right);
    }

    public class TextBox : Primitives.TextBoxBase
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox));

        public TextWrapping TextWrapping { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class DataGrid : FrameworkElement { }
}
