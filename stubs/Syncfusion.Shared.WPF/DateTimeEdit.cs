// Stand-in for Syncfusion.Shared.WPF (not the vendor's library): the date editor's base and the setting
// the program overrides at start.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared
{
    public class DateTimeBase : TextBox
    {
        /// <summary>Whether a cleared date stays empty instead of showing a value.</summary>
        public static readonly DependencyProperty IsEmptyDateEnabledProperty =
            DependencyProperty.Register("IsEmptyDateEnabled", typeof(bool), typeof(DateTimeBase), new FrameworkPropertyMetadata(false));
    }

    public class DateTimeEdit : DateTimeBase
    {
    }
}
