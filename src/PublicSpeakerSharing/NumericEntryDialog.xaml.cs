/*
 * Dialog for entering a number: save closes it with a true result, typed text is filtered to
 * digits, commas and periods, and the window drags on a left button press.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public partial class NumericEntryDialog : Window
    {
        public NumericEntryDialog()
        {
            InitializeComponent();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        //Deny entry of characters other than digits, commas and periods
        private void DigitsOnlyBox(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any character outside the allowed set; marking the event handled
            // drops the text, so "a" is rejected while "7" or "," get through.
            Regex regex = new Regex("[^0-9,\\.]");
            e.Handled = regex.IsMatch(e.Text);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

    }
}
