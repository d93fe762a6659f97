/*
 * A draggable dialog whose cancel handler ends it with a true DialogResult, so ShowDialog returns
 * true after cancel.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing;

public partial class ThreeButtonDialog
{
	public ThreeButtonDialog()
	{
		InitializeComponent();
	}

	private void BtnSettingsCancel(object sender, RoutedEventArgs e)
	{
		DialogResult = true;
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		DragMove();
	}
}
