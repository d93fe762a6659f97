// Test-only shim of WPF's dispatcher priorities and Dispatcher.Yield, which auto-assign awaits between
// batches of work (see the project file).
using System.Runtime.CompilerServices;

namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        Invalid = -1,
        Inactive = 0,
        SystemIdle = 1,
        ApplicationIdle = 2,
        ContextIdle = 3,
        Background = 4,
        Input = 5,
        Loaded = 6,
        Render = 7,
        DataBind = 8,
        Normal = 9,
        Send = 10
    }

    public partial class Dispatcher
    {
        public static DispatcherPriorityAwaitable Yield(DispatcherPriority priority) => new DispatcherPriorityAwaitable();
    }

    public struct DispatcherPriorityAwaitable
    {
        public DispatcherPriorityAwaiter GetAwaiter() => new DispatcherPriorityAwaiter();
    }

    /// <summary>As in WPF the awaiter never completes at once; the continuation is handed to the
    /// dispatcher, which here runs it at once.</summary>
    public struct DispatcherPriorityAwaiter : INotifyCompletion
    {
        public bool IsCompleted => false;

        public void GetResult() { }

        public void OnCompleted(Action continuation) => continuation();
    }
}
