using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	public sealed partial class LicenseWindow : Window
	{
		public LicenseWindow()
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
