/*
 * Window that shows a caller-supplied message in its MessageText element, defined in the XAML;
 * holding the left mouse button on the window drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class VersionLogWindow
    {
        #region Ctor

        public VersionLogWindow(string message)
        {
            InitializeComponent();
            MessageText.Text = message;
        }
        #endregion

        #region Dragable

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
        #endregion
    }
}
