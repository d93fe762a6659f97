using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace PublicSpeakerSharing
{
	public sealed class ErrorDialog : Window, IComponentConnector
	{
		private bool contentLoaded;

		public ErrorDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The dialog with the given text as its title.
		/// </summary>
		public ErrorDialog(string message) : this()
		{
			Title = message;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DragMove();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = true;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Application.LoadComponent(this, new Uri(StringResolver.GetString(-280723814), UriKind.Relative));
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 1)
			{
				((Button)target).Click += OkButton_Click;
			}
			else
			{
				contentLoaded = true;
			}
		}
	}
}
