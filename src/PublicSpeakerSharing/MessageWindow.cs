#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Borderless dialog that closes with a true result from any of its buttons and can be dragged
    /// by clicking anywhere on its surface.
    /// </summary>
    public sealed partial class MessageWindow : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector
    {

        private bool _contentLoaded;

        public MessageWindow()
        {
            this.InitializeComponent();
        }

        private void OnButtonClick(object sender, global::System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it; every button
            // wired in Connect lands here, so no button can report false.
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
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            global::System.Uri resourceLocater;
            resourceLocater = new global::System.Uri(StringResolver.GetString(-280724662), global::System.UriKind.Relative);
            global::System.Windows.Application.LoadComponent((object)this, resourceLocater);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal global::System.Delegate CreateHandlerDelegate(global::System.Type delegateType, string handler)
        {
            return global::System.Delegate.CreateDelegate(delegateType, (object)this, handler);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Ids 1 to 3 each bind a button to the same handler; any other id falls through and
            // only sets the loaded flag.
            switch (connectionId)
            {
                case 1:
                    ((global::System.Windows.Controls.Button)target).Click += new global::System.Windows.RoutedEventHandler(this.OnButtonClick);
                    return;
                case 2:
                    ((global::System.Windows.Controls.Button)target).Click += new global::System.Windows.RoutedEventHandler(this.OnButtonClick);
                    return;
                case 3:
                    ((global::System.Windows.Controls.Button)target).Click += new global::System.Windows.RoutedEventHandler(this.OnButtonClick);
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
