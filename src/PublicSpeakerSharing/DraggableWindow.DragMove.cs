/*
 * Lets the user move the window by pressing the left mouse button anywhere on it and dragging.
 */
using System.Windows;
using System.Windows.Input;


namespace PublicSpeakerSharing
{
  public sealed partial class DraggableWindow : Window
  {
    public DraggableWindow()
    {
      this.InitializeComponent();
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);
      DragMove();
    }
  }
}
