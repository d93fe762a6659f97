/*
 * Has no result logic; a left mouse press that no child control handles drags the window across
 * the screen.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class ReadOnlyWindow : Window
    {
        public ReadOnlyWindow()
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
