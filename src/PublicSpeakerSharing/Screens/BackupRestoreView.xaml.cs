using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class BackupRestoreView : UserControl
    {
        public BackupRestoreView()
        {
            InitializeComponent();
        }
    }
}
