/*
 * User control whose code only loads its XAML layout; its behaviour lives in the markup and
 * bindings.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class DateRangeEditor : UserControl
    {
        public DateRangeEditor()
        {
            InitializeComponent();
        }
    }
}
