/*
 * A DataGrid that exposes its multi-item selection through a bindable dependency property, since
 * DataGrid.SelectedItems is read-only. Every SelectionChanged event pushes the grid's selection
 * into SelectedItemsList.
 */
using System.Collections.Generic;
using System.Windows.Controls;

public sealed class SelectedItemsDataGrid : DataGrid
{
    public SelectedItemsDataGrid()
    {
        this.SelectionChanged += SelectedItemsDataGrid_SelectionChanged;
    }

    public static readonly System.Windows.DependencyProperty SelectedItemsListProperty =
        System.Windows.DependencyProperty.Register(
            "SelectedItemsList",
            typeof(System.Collections.IList),
            typeof(SelectedItemsDataGrid),
            new System.Windows.PropertyMetadata(null));

    private void SelectedItemsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // This assigns the grid's own SelectedItems collection by reference, not a copy, so bound
        // code sees the live selection.
        SelectedItemsList = SelectedItems;
    }

    public System.Collections.IList SelectedItemsList
    {
        get => (System.Collections.IList)GetValue(SelectedItemsListProperty);
        set => SetValue(SelectedItemsListProperty, value);
    }
}
