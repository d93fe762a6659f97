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
		// Cancel still reports a true DialogResult, so callers cannot tell it apart from
		// confirmation by the result alone.
		DialogResult = true;
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		// DragMove requires the left button to be down, so it is called only from this handler.
		DragMove();
	}
}
