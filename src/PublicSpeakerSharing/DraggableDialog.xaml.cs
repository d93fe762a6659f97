/*
 * Code-behind for a window the user moves by dragging it with the left mouse button; DragMove runs
 * after the base handler.
 */
namespace PublicSpeakerSharing
{
	using System.Windows;
	using System.Windows.Input;

	public sealed partial class DraggableDialog : Window
	{
		public DraggableDialog ( )
		{
			InitializeComponent ( );
		}

		protected override void OnMouseLeftButtonDown ( MouseButtonEventArgs e )
		{
			base.OnMouseLeftButtonDown ( e );

			DragMove ( );
		}
	}
}
