/*
 * Code-behind for a user control that only builds its markup-defined content.
 */
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for SimplePanel2.xaml
    /// </summary>
    public sealed partial class SimplePanel2 : UserControl
    {
        #region ctor

        public SimplePanel2()
        {
            // Loads the XAML and connects its named elements to this class.
            InitializeComponent();
        }

        #endregion ctor
    }
}
