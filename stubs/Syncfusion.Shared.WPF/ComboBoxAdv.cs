// Stand-in for Syncfusion.Shared.WPF (not the vendor's library): the combo box the views use, a WPF
// ComboBox with the multi-select properties the XAML sets and binds.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public class ComboBoxAdv : ComboBox
    {
        public static readonly DependencyProperty AllowMultiSelectProperty =
            DependencyProperty.Register(nameof(AllowMultiSelect), typeof(bool), typeof(ComboBoxAdv), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IEnumerable), typeof(ComboBoxAdv), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool AllowMultiSelect
        {
            get => (bool)GetValue(AllowMultiSelectProperty);
            set => SetValue(AllowMultiSelectProperty, value);
        }

        public IEnumerable SelectedItems
        {
            get => (IEnumerable)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }
    }

    /// <summary>Event data for an item checked or unchecked in a check list.</summary>
    public class ItemCheckedEventArgs : EventArgs
    {
    }
}
