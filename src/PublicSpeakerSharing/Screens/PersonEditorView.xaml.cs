using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Plain view of the PersonEditorViewModel screen; all logic stands in the view model.
    /// </summary>
    public partial class PersonEditorView : UserControl
    {
        public PersonEditorView()
        {
            InitializeComponent();
        }
    }
}
