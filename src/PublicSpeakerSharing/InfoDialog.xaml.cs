/*
 * Modal info window with a required header and optional detail and note lines. A detail or note
 * that is null, empty or whitespace is collapsed, so it leaves no blank row. Pressing the left
 * mouse button on the window lets the user drag it.
 */
using System.Windows;

namespace PublicSpeakerSharing
{
    public sealed partial class InfoDialog : Window
    {
        public InfoDialog(string header, string detail = "", string note = "")
        {
            InitializeComponent();
            this.HeaderBlock.Text = header;
            if (!string.IsNullOrWhiteSpace(detail)) { this.DetailBlock.Text = detail; this.DetailBlock.Visibility = Visibility.Visible; }
            else { this.DetailBlock.Visibility = Visibility.Collapsed; }
            if (!string.IsNullOrWhiteSpace(note)) { this.NoteBlock.Text = note; this.NoteBlock.Visibility = Visibility.Visible; }
            else { this.NoteBlock.Visibility = Visibility.Collapsed; }
        }
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
