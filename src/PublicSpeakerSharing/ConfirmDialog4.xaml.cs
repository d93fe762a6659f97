/*
 * Code-behind for a modal window whose confirm handler sets DialogResult to true, which closes it
 * and makes ShowDialog return true.
 */
namespace PublicSpeakerSharing
{
	using System.Windows;

	public sealed partial class ConfirmDialog4 : Window
	{
		public ConfirmDialog4 ( )
		{
			InitializeComponent ( );
		}

		private void OnConfirmClick ( object sender, RoutedEventArgs e )
		{
			DialogResult = true;
		}
	}
}
