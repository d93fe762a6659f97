/*
 * A message window that shows the given text and, when help text is supplied, also reveals a
 * detail line; pressing the left mouse button anywhere on it drags it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing;

public partial class MessageWindow3
{
	#region Constructors

	public MessageWindow3(string contents, string helpText = "")
	{
		InitializeComponent();
		TextBlock.Text = contents;

		// Help text that is null, empty or only whitespace leaves the detail line as the markup
		// defines it.
		if (!string.IsNullOrWhiteSpace(helpText))
		{
			DetailText.Text = helpText;
			DetailText.Visibility = Visibility.Visible;
		}
	}

	#endregion

	#region Methods

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		DragMove();
	}

	#endregion
}
