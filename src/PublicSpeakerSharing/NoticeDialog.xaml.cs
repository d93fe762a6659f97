using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	public sealed partial class NoticeDialog : Window
	{
		public NoticeDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The dialog with the given text as its title.
		/// </summary>
		public NoticeDialog(string message, string detail, string note) : this()
		{
			Title = string.Join(Environment.NewLine, new[] { message, detail, note }.Where(a => !string.IsNullOrEmpty(a)));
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
