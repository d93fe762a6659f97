/*
 * Code-behind for a user control that only loads its XAML markup.
 */
namespace PublicSpeakerSharing
{
    public sealed partial class DetailUserControl
    {
        public DetailUserControl()
        {
            this.InitializeComponent();
        }
    }
}
