using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Plain view of the PublicSpeakerViewModel screen; all logic stands in the view model.
    /// </summary>
    public partial class PublicSpeakerView : UserControl
    {
        public PublicSpeakerView()
        {
            InitializeComponent();
        }
    }
}
