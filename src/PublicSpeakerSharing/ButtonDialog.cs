using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing;

public partial class ButtonDialog
{
	public ButtonDialog()
	{
		InitializeComponent();
	}

	private void BtnSettingsCancel(object sender, RoutedEventArgs e)
	{
		// Cancel reports a false DialogResult, so callers can tell it apart from
		// confirmation by the result alone.
		DialogResult = false;
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		// DragMove requires the left button to be down, so it is called only from this handler.
		DragMove();
	}
}
