/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
#region USINGS

using System.Windows.Controls;

#endregion

namespace PublicSpeakerSharing;

public sealed partial class TextInputControl
{
    public TextInputControl()
    {
        InitializeComponent();
    }
}
