// Stand-in for Syncfusion.Shared.WPF (not the vendor's library): the combo box the views use, a WPF
// ComboBox with the multi-select properties the XAML sets and binds, and the check list.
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

    /// <summary>
    /// A list whose items are checked by selecting them; each check or uncheck raises ItemChecked.
    /// </summary>
    public class CheckListBox : ListBox
    {
        public event EventHandler<ItemCheckedEventArgs> ItemChecked;

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(CheckListBox));

        public CheckListBox()
        {
            SelectionMode = SelectionMode.Multiple;
        }

        /// <summary>The list the view binds; the checked items are kept in it.</summary>
        public new IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItems is IList checkedItems)
            {
                foreach (object item in e.RemovedItems) checkedItems.Remove(item);
                foreach (object item in e.AddedItems) if (!checkedItems.Contains(item)) checkedItems.Add(item);
            }
            ItemChecked?.Invoke(this, new ItemCheckedEventArgs());
        }
    }

    /// <summary>Event data for an item checked or unchecked in a check list.</summary>
    public class ItemCheckedEventArgs : EventArgs
    {
    }
}
