/*
 * A window whose only code behaviour is dragging: pressing the left mouse button on it calls
 * DragMove, so the window follows the mouse.
 */
using NWS_Desktop.Models;
using System.Windows;
using System.Windows.Input;
using ThinkGeo.UI.Wpf;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for DraggableWindow5.xaml
    /// </summary>
    public sealed partial class DraggableWindow5 : Window
    {
        public DraggableWindow5()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
