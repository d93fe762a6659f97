using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class InformationBoardView : UserControl
    {
        public InformationBoardView()
        {
            InitializeComponent();
        }
    }
}
