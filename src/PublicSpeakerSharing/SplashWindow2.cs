#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Splash window with no handlers or named elements; it only loads its markup and allows
    /// dragging.
    /// </summary>
    public sealed class SplashWindow2 : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector
    {

        private bool _contentLoaded;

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

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            global::System.Uri resourceLocater;
            resourceLocater = new global::System.Uri(StringResolver.GetString(-280733811), global::System.UriKind.Relative);
            global::System.Windows.Application.LoadComponent((object)this, resourceLocater);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // No element in this markup needs wiring, so every connection id just marks the
            // content loaded.
            this._contentLoaded = true;
        }
    }
}
