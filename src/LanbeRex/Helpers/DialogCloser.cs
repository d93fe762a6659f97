/*
 * Attached property that lets a view model close a window by binding: when DialogResult changes on
 * a Window, the new value is copied to Window.DialogResult, which closes a window opened with
 * ShowDialog.
 */
using System.Windows;

namespace LanbeRex.Helpers
{
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged));

        private static void DialogResultChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs args)
        {
            // Changes on objects that are not windows are ignored.
            if (target is Window window)
                window.DialogResult = args.NewValue as bool?;
        }

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
