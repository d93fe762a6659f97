/*
 * Window that loads its XAML layout and moves with the mouse while the left button is held down on
 * any part that does not handle the press itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public partial class DraggableWindow3 : Window
    {
        public DraggableWindow3()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

    }
}
