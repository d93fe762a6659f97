/*
 * Confirmation window whose OK button closes it with a true dialog result; pressing the left mouse
 * button anywhere on it drags the window.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	public sealed partial class ConfirmDialog : Window
	{
		public ConfirmDialog()
		{
			InitializeComponent();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = true;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DragMove();
		}
	}
}
