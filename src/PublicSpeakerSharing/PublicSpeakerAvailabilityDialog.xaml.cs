/*
 * Dialog that closes itself with a true result once its PublicSpeakerSharingViewModel2 reports a
 * successful send and is no longer busy. It subscribes to the view model's PropertyChanged on load
 * and refuses to close while the view model is busy. It unsubscribes only on a close that goes
 * ahead. Pressing the left button on the border drags the window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class PublicSpeakerAvailabilityDialog : Window
    {
        private PublicSpeakerSharingViewModel2 ContextVM;

        public PublicSpeakerAvailabilityDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Listens only when the DataContext is a PublicSpeakerSharingViewModel2. Otherwise the dialog
            // behaves as a plain window.
            ContextVM = DataContext as PublicSpeakerSharingViewModel2;

            if (ContextVM != null)
            {
                ContextVM.PropertyChanged += VM_PropertyChanged;
            }
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every property change, whichever property changed. Setting DialogResult
            // closes a dialog shown with ShowDialog, which then returns true.
            if (ContextVM.SendSuccess && !ContextVM.IsBusy)
            {
                this.DialogResult = true;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (ContextVM?.IsBusy == true)
            {
                // A cancelled close keeps the handler attached, so the check above keeps running
                // until the send finishes.
                e.Cancel = true;
            }
            else if (ContextVM != null)
            {
                ContextVM.PropertyChanged -= VM_PropertyChanged;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
