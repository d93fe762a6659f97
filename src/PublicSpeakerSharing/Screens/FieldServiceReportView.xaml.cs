using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Plain view of the FieldServiceReportViewModel screen; all logic stands in the view model.
    /// </summary>
    public partial class FieldServiceReportView : UserControl
    {
        public FieldServiceReportView()
        {
            InitializeComponent();
        }
    }
}
