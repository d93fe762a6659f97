/*
 * Shows a title and a result text in a draggable window.
 */
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    public partial class CustomMapNotFoundView : Window
    {
        public CustomMapNotFoundView(string title, string result)
        {
            InitializeComponent();

            Message1.Text = title;
            Message2.Text = result;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Runs while the left button is still down, as DragMove requires, so the window
            // follows the mouse until the button is released.
            DragMove();
        }
    }
}
