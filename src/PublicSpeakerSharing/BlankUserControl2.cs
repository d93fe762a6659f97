/*
 * A user control whose content comes entirely from a relative resource, loaded once from the
 * constructor; Connect handles no connection ids, so no named elements or handlers are attached in
 * code.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class BlankUserControl2 : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
    {

        /// <summary>
        /// Set before loading, so a second InitializeComponent call returns at once; Connect also
        /// sets it.
        /// </summary>
        private bool _contentLoaded;

        public BlankUserControl2()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Marks the control as loaded first, then passes itself and a relative URI from the string
        /// resolver to Application.LoadComponent, which fills the control from that resource.
        /// </summary>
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
            resourceLocater = new global::System.Uri(StringResolver.GetString(-280737980), global::System.UriKind.Relative);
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
            // The connection id is never examined; any call only marks the content as loaded.
            this._contentLoaded = true;
        }
    }
}
