/*
 * Shows the program's version and a given error message, lets the user copy that text or open a
 * link, and logs any failure of those actions instead of rethrowing it.
 */
using NWS_Desktop;
using NWS_Desktop.UI_Objects;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public partial class ErrorDetailsDialog : Window
    {
        public ErrorDetailsDialog(string message)
        {
            InitializeComponent();

            // The version line comes first and the message follows on its own line, so copied text
            // always carries the version.
            InfoTextBox.Text = ProgramConstants.MAJOR_VERSION + StringResolver.GetString(-280892894) + ProgramConstants.MINOR_VERSION + Environment.NewLine + message;
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text stays on the clipboard after the program exits, and a busy clipboard is
                // retried up to 5 times, 100 ms apart.
                System.Windows.Forms.Clipboard.SetDataObject(InfoTextBox.Text, true, 5, 100);
            }
            catch (ExternalException ex)
            {
                // When every retry fails, the error is logged and all the text is selected so the
                // user can copy it by hand.
                DiagnosticLogger.WriteErrorLog(ex.ToString(), null, StringResolver.GetString(-280727265), false);
                InfoTextBox.Focus();
                InfoTextBox.SelectAll();
            }
        }

        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(StringResolver.GetString(-280727177)) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(ex.ToString(), null, StringResolver.GetString(-280727379), false);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // DragMove needs the left button held down, and skipping handled events leaves clicks
            // on child controls alone.
            if (!e.Handled && e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
