using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing;

public partial class TextInputFilterControl
{
	#region Variables

	private static readonly Regex NumbersOnlyRegex = new Regex("^[0-9]+$");

	#endregion

	#region Key Events

	private void PhoneTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
	{
		// Space arrives as a key rather than text input, so it is blocked here.
		e.Handled = e.Key == Key.Space;
	}

	private void PhoneTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		// The input is handled, and so dropped, when the typed text is not all digits.
		e.Handled = !NumbersOnlyRegex.IsMatch(e.Text);
	}

	private void Telephone_OnPreviewKeyUp(object sender, KeyEventArgs e)
	{
		// Move focus to next control
		if (e.Key == Key.Return)
		{
			// Focus moves from the element that raised the key, which may be a part nested inside
			// the control.
			if (e.OriginalSource is UIElement uiElement)
			{
				e.Handled = true;
				// Enter moves focus to the next control in tab order.
				uiElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}
	}

	#endregion

	#region Ctros

	public TextInputFilterControl()
	{
		InitializeComponent();
	}

	#endregion
}
