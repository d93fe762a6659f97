/*
 * Code-behind for a draggable dialog window with rounded corners. It also has a text box whose
 * typed input is limited to digits, dots and minus signs.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    public sealed partial class RoundedInputDialogWindow
    {
        public RoundedInputDialogWindow()
        {
            this.InitializeComponent();
        }

        private void OnRoundCornersContentControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = (Grid)sender;
            // The clip is rebuilt on every size change so the 10-unit corner radius follows the
            // grid's new size; the sender must be a Grid or the cast throws.
            grid.Clip = new RectangleGeometry(new Rect(e.NewSize), 10, 10) { };
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (true)
            {
                DragMove();
            }
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnNumbersOnlyTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text containing any character other than 0-9, '.' or '-' is rejected by
            // marking the event as handled; for example, "7" passes while "a" is blocked. The
            // order and count of dots and minus signs are not checked.
            e.Handled = NonNumericRegex.IsMatch(e.Text);
        }

        private static readonly Regex NonNumericRegex = new Regex("[^0-9.-]+");
    }
}
