/*
 * Code-behind for a dialog whose close button ends it with DialogResult true; unlike the other
 * dialogs here, it cannot be dragged.
 */
using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for TwoButtonDialog.xaml
    /// </summary>
    public sealed partial class TwoButtonDialog : Window
    {
        public TwoButtonDialog()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
