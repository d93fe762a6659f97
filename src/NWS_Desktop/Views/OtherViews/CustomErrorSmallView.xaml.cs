/*
 * Shows an error with a main line and an optional second line in a window dragged with the left
 * mouse button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for CustomErrorSmallView.xaml
    /// </summary>
    public partial class CustomErrorSmallView : Window
    {
        public CustomErrorSmallView(string message1,string message2 = "")
        {
            InitializeComponent();
            Message1.Text = message1;
            // The empty default is assigned as is, and the visibility of Message2 is never changed
            // here.
            Message2.Text = message2;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
    }
}
