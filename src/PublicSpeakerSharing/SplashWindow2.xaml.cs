#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    /// <summary>
    /// The phone app's PIN message (SplashWindow2.xaml), with no handlers or named elements; it
    /// can be dragged.
    /// </summary>
    public sealed partial class SplashWindow2 : global::System.Windows.Window
    {
        public SplashWindow2()
        {
            this.InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(global::System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Called from the left-button-down override, so DragMove's requirement that the
            // primary button is pressed always holds.
            base.DragMove();
        }
    }
}
