/*
 * Shows a draggable modal message window with optional parts: a caption, bold text, a logger line
 * and a scrollable detailed text. Each part appears only when its argument holds non-blank text.
 * When no cancel choice is wanted, the Yes and No buttons give way to a single OK button. Pressing
 * Yes sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public partial class MessageDialog7 : Window
    {
        #region Public methods

        public MessageDialog7(string text, string caption = "", string boldText = "", string displayLogger = "", string detailedText = "", bool showCancel = true)
        {
            InitializeComponent();

            // Insert the texts
            txtMessage.Text = text;
            // A null, empty or whitespace-only argument leaves the matching element as the markup
            // defines it.
            if (!string.IsNullOrWhiteSpace(caption))
            {
                txtCaption.Text = caption;
                txtCaption.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrWhiteSpace(boldText))
            {
                txtBoldMessage.Text = boldText;
                txtBoldMessage.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrWhiteSpace(detailedText))
            {
                // make the scrollbars visible (only then the scrolling text is displayed at least partially!)
                svTextMessage.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svTextMessage.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                txtDetailedMessage.Text = detailedText;
                txtDetailedMessage.Visibility = Visibility.Visible;
            }

            // With showCancel false, Yes and No are collapsed and OK is shown, so the dialog
            // offers one answer.
            if (!showCancel)
            {
                btnYes.Visibility = Visibility.Collapsed;
                btnNo.Visibility = Visibility.Collapsed;
                btnOk.Visibility = Visibility.Visible;
            }

            if (!string.IsNullOrWhiteSpace(displayLogger))
            {
                this.label1.Text = displayLogger;
                this.label1.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Window handling

        /// <summary>
        /// Any left-button press that reaches the window, rather than being handled by a child,
        /// starts a drag of the whole window.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Begin dragging the window
            this.DragMove();
        }
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true.
            this.DialogResult = true;
        }

        #endregion
    }
}
