/*
 * A dialog window loaded from a relative resource. Connect wires four buttons to one click
 * handler, which closes the dialog with a true result. Pressing the left mouse button on the
 * window starts a drag move.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class OptionsMessageWindow : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector
    {

        /// <summary>
        /// Set before loading, so InitializeComponent reads the resource only once.
        /// </summary>
        private bool _contentLoaded;

        public OptionsMessageWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// DragMove must be called while the left button is down. It runs until the button is
        /// released and throws InvalidOperationException otherwise.
        /// </summary>
        protected override void OnMouseLeftButtonDown(global::System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            base.DragMove();
        }

        /// <summary>
        /// Every button shares this handler, so DialogResult alone cannot tell which button closed
        /// the dialog. Setting DialogResult closes a window shown with ShowDialog and throws
        /// InvalidOperationException for one shown with Show.
        /// </summary>
        private void OnButtonClick(object sender, global::System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = new global::System.Nullable<bool>(true);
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
            resourceLocater = new global::System.Uri(StringResolver.GetString(-280739837), global::System.UriKind.Relative);
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal global::System.Delegate CreateHandlerDelegate(global::System.Type delegateType, string handler)
        {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Ids 1 to 4 are the four buttons; each gets OnButtonClick and then returns. Any other
            // id only marks the content as loaded.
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
                case 4:
                    ((global::System.Windows.Controls.Button)target).Click += new global::System.Windows.RoutedEventHandler(this.OnButtonClick);
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
