/*
 * A user control loaded from a relative resource. Its single named element, a text box, is handed
 * to Connect under id 1 and stored in SearchTextBox.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class InputTextControl : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
    {

        /// <summary>
        /// Null until Connect runs with id 1 during loading, so code that reads it must run after
        /// InitializeComponent.
        /// </summary>
        internal global::System.Windows.Controls.TextBox SearchTextBox;

        private bool _contentLoaded;

        public InputTextControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the loaded flag before loading, so the resource is read only once per instance.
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
            resourceLocater = new global::System.Uri(StringResolver.GetString(-280730170), global::System.UriKind.Relative);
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
            // Id 1 stores the text box and returns early, so only other ids reach the flag
            // assignment below. Any other id marks the content as loaded without storing anything.
            if (connectionId == 1)
            {
                this.SearchTextBox = (global::System.Windows.Controls.TextBox)target;
                return;
            }
            this._contentLoaded = true;
        }
    }
}
