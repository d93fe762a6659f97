using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace PublicSpeakerSharing
{
	public sealed class NoticeDialog : Window, IComponentConnector
	{
		private bool contentLoaded;

		public NoticeDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The dialog with the given text as its title.
		/// </summary>
		public NoticeDialog(string message, string detail, string note) : this()
		{
			Title = string.Join(Environment.NewLine, new[] { message, detail, note }.Where(a => !string.IsNullOrEmpty(a)));
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = true;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			DragMove();
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Application.LoadComponent(this, new Uri(StringResolver.GetString(-280727085), UriKind.Relative));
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
