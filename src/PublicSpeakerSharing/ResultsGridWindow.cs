/*
 * A draggable window around a results grid; the grid scrolls to keep the selected row in view, and
 * Close ends the dialog with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing;

public partial class ResultsGridWindow
{
	public ResultsGridWindow()
	{
		InitializeComponent();
	}

	private void BtnClose_Click(object sender, RoutedEventArgs e)
	{
		DialogResult = true;
	}

	private void ResultsGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// When the selection is cleared, the item is null and there is no row to scroll to.
		if (ResultsGrid.SelectedItem != null)
		{
			ResultsGrid.ScrollIntoView(ResultsGrid.SelectedItem);
		}
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		DragMove();
	}
}
