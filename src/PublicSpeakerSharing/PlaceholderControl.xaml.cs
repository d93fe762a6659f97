/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no behaviour of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Tools.Controls;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for PlaceholderControl.xaml
    /// </summary>
    public partial class PlaceholderControl : System.Windows.Controls.UserControl
    {
        public PlaceholderControl()
        {
            InitializeComponent();
        }
    }
}
