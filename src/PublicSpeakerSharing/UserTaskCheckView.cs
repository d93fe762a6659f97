/*
 * Code-behind for a list of user tasks. Ticking a task's checkbox blocks clicks on its row and
 * waits one second. It then fades and collapses the row if system animations are on, and finally
 * asks the view model to complete the task.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing;

public sealed partial class UserTaskCheckView : UserControl
{
    public UserTaskCheckView()
    {
        InitializeComponent();
    }

    private async void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        // Only ticking acts, not unticking, and the checkbox's Tag must hold the row element that
        // gets animated.
        if (sender is CheckBox { IsChecked: true, Tag: FrameworkElement container, DataContext: UserTask userTask }
         && DataContext is MainViewModel { MeViewModel: { } vm })
        {
            container.IsHitTestVisible = false; // prevent the item from being able to be clicked while in this animation.

            await Task.Delay(TimeSpan.FromSeconds(1));

            // When the system's client-area animation setting is off, completion follows the
            // one-second pause directly.
            if (SystemParameters.ClientAreaAnimation)
            {
                var animationDuration = TimeSpan.FromMilliseconds(200);
                container.BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0, animationDuration));
                container.BeginAnimation(HeightProperty, new DoubleAnimation(container.ActualHeight, 0, animationDuration));

                // Waiting the animation's length lets the fade and collapse finish before the task
                // is completed.
                await Task.Delay(animationDuration);
            }

            vm.CompleteTask(userTask);
        }
    }
}
