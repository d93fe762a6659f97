// Test-only shim of the WPF types the program's data classes load (see the project file).
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherObject
    {
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    /// <summary>
    /// The tests have no UI thread: work handed over runs at once on the caller's thread, one piece at a time, and what it
    /// awaits goes on in the dispatcher's context, as on WPF's UI thread.
    /// </summary>
    public partial class Dispatcher
    {
        public void Invoke(Action callback) => Invoke(() => { callback(); return true; });

        /// <summary>Every thread counts as the dispatcher's own here.</summary>
        public bool CheckAccess() => true;

        public TResult Invoke<TResult>(Func<TResult> callback)
        {
            lock (Gate)
            {
                var outer = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
                try { return callback(); }
                finally { SynchronizationContext.SetSynchronizationContext(outer); }
            }
        }

        public bool HasShutdownStarted => false;

        public bool HasShutdownFinished => false;
    }

    /// <summary>No dispatcher loop runs in the tests, so a timer is started and stopped but never ticks.</summary>
    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; set; }

        public event EventHandler Tick;

        public void Start() => IsEnabled = true;

        public void Stop() => IsEnabled = false;
    }
}
