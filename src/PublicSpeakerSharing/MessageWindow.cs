#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Borderless dialog that closes with a true result from any of its buttons and can be dragged
    /// by clicking anywhere on its surface.
    /// </summary>
    public sealed partial class MessageWindow : global::System.Windows.Window
    {

        public MessageWindow()
        {
            this.InitializeComponent();
        }

        private void OnButtonClick(object sender, global::System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it; every button
            // wired in the XAML lands here, so no button can report false.
            base.DialogResult = new global::System.Nullable<bool>(true);
        }

        protected override void OnMouseLeftButtonDown(global::System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove only works while the left button is down, which this override guarantees;
            // the base call first keeps normal mouse handling intact.
            base.DragMove();
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal global::System.Delegate CreateHandlerDelegate(global::System.Type delegateType, string handler)
        {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }

    }
}
