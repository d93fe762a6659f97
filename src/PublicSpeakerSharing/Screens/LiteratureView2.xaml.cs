using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Plain view of the LiteratureViewModel2 screen; all logic stands in the view model.
    /// </summary>
    public partial class LiteratureView2 : UserControl
    {
        public LiteratureView2()
        {
            InitializeComponent();
        }
    }
}
