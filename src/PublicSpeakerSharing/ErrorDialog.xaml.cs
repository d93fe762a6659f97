using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	public sealed partial class ErrorDialog : Window
	{
		public ErrorDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The dialog with the given text as its title.
		/// </summary>
		public ErrorDialog(string message) : this()
		{
			Title = message;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DragMove();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = true;
		}
	}
}
