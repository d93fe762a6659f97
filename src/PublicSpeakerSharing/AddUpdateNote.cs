/*
 * A draggable dialog: pressing the left mouse button anywhere on the window starts a drag, and OK
 * closes it with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing;

public partial class AddUpdateNote
{
	public AddUpdateNote()
	{
		InitializeComponent();
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		DragMove();
	}

	private void BtnOk_Click(object sender, RoutedEventArgs e)
	{
		DialogResult = true;
	}
}
