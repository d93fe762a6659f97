/*
 * Copies the text of three password boxes into the data context, because PasswordBox.Password is
 * not a dependency property and cannot be bound. Each change handler reads one object from the
 * DataContext through a late-bound member get, then sets a member on that object to the box's
 * current password. The dynamic get and set call sites are built on first use and cached in three
 * nested static classes, one pair per box, so later edits reuse them. A regex filter also rejects
 * typed text that matches a pattern. Nothing is written until a DataContext exists, and edits made
 * before then are not replayed.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class CredentialsControl : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
    {

        /// <summary>
        /// Set before loading, so the resource is read only once per instance; Connect also sets
        /// it.
        /// </summary>
        private bool _contentLoaded;

        public CredentialsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs before typed text reaches the input box. Setting Handled to true stops the text, so
        /// any chunk the pattern matches is rejected and any unmatched chunk passes through.
        /// </summary>
        private void OnPreviewTextInput(object sender, global::System.Windows.Input.TextCompositionEventArgs e)
        {
            global::System.Text.RegularExpressions.Regex regex;
            // A new Regex is built from the resolver string on every keystroke.
            regex = new global::System.Text.RegularExpressions.Regex(StringResolver.GetString(-280735370));
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Copies the primary box's password onto the object read from the DataContext. The sender
        /// must be a PasswordBox, or the cast below throws InvalidCastException.
        /// </summary>
        private void OnPrimaryPasswordChanged(object sender, global::System.Windows.RoutedEventArgs e)
        {
            // With no DataContext there is nothing to write to, so the change is dropped.
            if (base.DataContext != null)
            {
                // The set site is built once and kept in a static cache, so every instance of this
                // control shares it. Its first argument is the dynamic target, and its second is
                // typed as string at compile time (UseCompileTimeType).
                if (PrimarySiteCache.PrimarySetSite == null)
                {
                    PrimarySiteCache.PrimarySetSite = global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>>.Create(global::Microsoft.CSharp.RuntimeBinder.Binder.SetMember(global::Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, StringResolver.GetString(-280732500), typeof(CredentialsControl), new global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[]
                    {
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null),
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.UseCompileTimeType, null)
                    }));
                }
                global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object> setter;
                // Invoking a site's Target requires passing the site itself as the first argument,
                // so both the delegate and the site are kept in locals.
                setter = PrimarySiteCache.PrimarySetSite.Target;
                global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>> setSite = PrimarySiteCache.PrimarySetSite;
                // The get site reads one member of the DataContext and takes a single dynamic
                // argument. All three handlers pass the same resolver key for this member's name.
                if (PrimarySiteCache.PrimaryGetSite == null)
                {
                    PrimarySiteCache.PrimaryGetSite = global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, object>>.Create(global::Microsoft.CSharp.RuntimeBinder.Binder.GetMember(global::Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, StringResolver.GetString(-280670518), typeof(CredentialsControl), new global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[]
                    {
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null)
                    }));
                }
                // The get runs first, and the value it reads from the DataContext becomes the
                // target of the set. If that value is null or lacks the member, the runtime binder
                // throws at this call.
                setter(setSite, PrimarySiteCache.PrimaryGetSite.Target(PrimarySiteCache.PrimaryGetSite, base.DataContext), ((global::System.Windows.Controls.PasswordBox)sender).Password);
            }
        }

        /// <summary>
        /// Follows the same steps as the primary handler, with its own cached sites and a different
        /// resolver key for the member that is set.
        /// </summary>
        private void OnSecondaryPasswordChanged(object sender, global::System.Windows.RoutedEventArgs e)
        {
            if (base.DataContext != null)
            {
                if (SecondarySiteCache.SecondarySetSite == null)
                {
                    SecondarySiteCache.SecondarySetSite = global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>>.Create(global::Microsoft.CSharp.RuntimeBinder.Binder.SetMember(global::Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, StringResolver.GetString(-280732488), typeof(CredentialsControl), new global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[]
                    {
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null),
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.UseCompileTimeType, null)
                    }));
                }
                global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object> setter;
                setter = SecondarySiteCache.SecondarySetSite.Target;
                global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>> setSite = SecondarySiteCache.SecondarySetSite;
                if (SecondarySiteCache.SecondaryGetSite == null)
                {
                    SecondarySiteCache.SecondaryGetSite = global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, object>>.Create(global::Microsoft.CSharp.RuntimeBinder.Binder.GetMember(global::Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, StringResolver.GetString(-280670518), typeof(CredentialsControl), new global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[]
                    {
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null)
                    }));
                }
                setter(setSite, SecondarySiteCache.SecondaryGetSite.Target(SecondarySiteCache.SecondaryGetSite, base.DataContext), ((global::System.Windows.Controls.PasswordBox)sender).Password);
            }
        }

        /// <summary>
        /// Follows the same steps again for the third box, with its own pair of cached sites and
        /// its own set-member key.
        /// </summary>
        private void OnTertiaryPasswordChanged(object sender, global::System.Windows.RoutedEventArgs e)
        {
            if (base.DataContext != null)
            {
                if (TertiarySiteCache.TertiarySetSite == null)
                {
                    TertiarySiteCache.TertiarySetSite = global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>>.Create(global::Microsoft.CSharp.RuntimeBinder.Binder.SetMember(global::Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, StringResolver.GetString(-280732525), typeof(CredentialsControl), new global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[]
                    {
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null),
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.UseCompileTimeType, null)
                    }));
                }
                global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object> setter;
                setter = TertiarySiteCache.TertiarySetSite.Target;
                global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>> setSite = TertiarySiteCache.TertiarySetSite;
                if (TertiarySiteCache.TertiaryGetSite == null)
                {
                    TertiarySiteCache.TertiaryGetSite = global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, object>>.Create(global::Microsoft.CSharp.RuntimeBinder.Binder.GetMember(global::Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None, StringResolver.GetString(-280670518), typeof(CredentialsControl), new global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[]
                    {
                        global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(global::Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null)
                    }));
                }
                setter(setSite, TertiarySiteCache.TertiaryGetSite.Target(TertiarySiteCache.TertiaryGetSite, base.DataContext), ((global::System.Windows.Controls.PasswordBox)sender).Password);
            }
        }

        /// <summary>
        /// Marks the control as loaded before loading, so repeat calls return early, then fills it
        /// from a relative resource URI taken from the string resolver.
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
            resourceLocater = new global::System.Uri(StringResolver.GetString(-280732431), global::System.UriKind.Relative);
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Returns a delegate of delegateType bound to this instance for the method named by
        /// handler; Delegate.CreateDelegate throws ArgumentException when no method matches.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal global::System.Delegate CreateHandlerDelegate(global::System.Type delegateType, string handler)
        {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>
        /// The connection id is not examined; any call only marks the content as loaded, so no
        /// fields or handlers are attached here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }

        /// <summary>
        /// Holds the get and set call sites for the third password box, each created on first use.
        /// Because the fields are static, the sites last for the application's lifetime and are
        /// shared by every instance.
        /// </summary>
        private static class TertiarySiteCache
        {
            public static global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, object>> TertiaryGetSite;

            public static global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>> TertiarySetSite;
        }

        /// <summary>
        /// Holds the primary box's pair of call sites, filled lazily by its handler.
        /// </summary>
        private static class PrimarySiteCache
        {
            public static global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, object>> PrimaryGetSite;

            public static global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>> PrimarySetSite;
        }

        /// <summary>
        /// Holds the secondary box's pair of call sites, filled lazily by its handler.
        /// </summary>
        private static class SecondarySiteCache
        {
            public static global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, object>> SecondaryGetSite;

            public static global::System.Runtime.CompilerServices.CallSite<global::System.Func<global::System.Runtime.CompilerServices.CallSite, object, string, object>> SecondarySetSite;
        }
    }
}
