using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for InfoDialog2.xaml
    /// </summary>
    public sealed partial class InfoDialog2 : Window
    {
        public InfoDialog2()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e); // Allow base behavior like button clicks

            // Enable window dragging
            DragMove();
            //Use "DragMove" since this is a window
        }
    }
}
