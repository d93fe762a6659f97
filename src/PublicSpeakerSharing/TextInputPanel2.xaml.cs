/*
 * Code-behind for a text input panel that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;


namespace PublicSpeakerSharing
{
  public sealed partial class TextInputPanel2 : UserControl 
  {
    public TextInputPanel2()
    {
      this.InitializeComponent();
    }
  }
}
