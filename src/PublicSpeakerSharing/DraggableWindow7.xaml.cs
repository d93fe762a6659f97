/*
 * Loads its XAML layout and lets the user move the window by pressing the left mouse button
 * anywhere on it.
 */
namespace PublicSpeakerSharing {
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DraggableWindow7.xaml
    /// </summary>
    public partial class DraggableWindow7 : Window {
        public DraggableWindow7() {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
