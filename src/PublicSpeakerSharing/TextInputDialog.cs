/*
 * Input window the user can drag by pressing the left mouse button anywhere on it.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	public sealed partial class TextInputDialog : Window
	{
		public TextInputDialog()
		{
			InitializeComponent();
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DragMove();
		}
	}
}
