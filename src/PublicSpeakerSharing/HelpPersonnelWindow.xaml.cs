/*
 * Code-behind for a window with three data grids whose DataContext is expected to be a
 * PublicTalkScheduleViewModel. Clicking the header of the column currently shown fifth asks that
 * view model to reload speakers. Changing the selection in any grid scrolls the new selection into
 * view. Pressing the left mouse button anywhere lets the user drag the window.
 */
using Grpc.Core;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing;

public sealed partial class HelpPersonnelWindow : Window
{
	public HelpPersonnelWindow()
	{
		InitializeComponent();
	}

	private void ColumnHeader_Click(object a, RoutedEventArgs d)
	{
		// DisplayIndex is the column's current visual position, so if the user reorders columns, a
		// different header triggers the reload; the cast throws if DataContext is another type.
		if (a is System.Windows.Controls.Primitives.DataGridColumnHeader { Column.DisplayIndex: var c } && c == 4)
		{
			((PublicTalkScheduleViewModel)base.DataContext).LoadSpeakers(true);
		}
	}

	private void ResultsGrid_SelectionChanged(object a, System.Windows.Controls.SelectionChangedEventArgs d)
	{
		if (ResultsGrid.SelectedItem != null)
		{
			ResultsGrid.ScrollIntoView(ResultsGrid.SelectedItem);
		}
	}

	private void OffersGrid_SelectionChanged(object a, System.Windows.Controls.SelectionChangedEventArgs d)
	{
		if (OffersGrid.SelectedItem != null)
		{
			OffersGrid.ScrollIntoView(OffersGrid.SelectedItem);
		}
	}

	private void ExpertsGrid_SelectionChanged(object a, System.Windows.Controls.SelectionChangedEventArgs d)
	{
		if (ExpertsGrid.SelectedItem != null)
		{
			ExpertsGrid.ScrollIntoView(ExpertsGrid.SelectedItem);
		}
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs a)
	{
		base.OnMouseLeftButtonDown(a);
		// DragMove needs the left button held down, which is true here because this runs from the
		// left-button-down handler.
		DragMove();
	}
}
