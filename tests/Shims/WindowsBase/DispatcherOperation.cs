// Test-only shim of the WPF types the program's data classes load (see the project file): work handed to the
// dispatcher to run later runs at once here too, one piece at a time as on WPF's one UI thread, and the operation
// given back holds its finished task.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System.Windows.Threading
{
    public partial class Dispatcher
    {
        public DispatcherOperation InvokeAsync(Action callback) => new DispatcherOperation(Run(() => { callback(); return true; }));

        public DispatcherOperation<TResult> InvokeAsync<TResult>(Func<TResult> callback) => new DispatcherOperation<TResult>(Run(callback));

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args) => new DispatcherOperation(Run(() => method.DynamicInvoke(args)));

        private static readonly object Gate = new object();

        private static Task<TResult> Run<TResult>(Func<TResult> callback)
        {
            try { lock (Gate) return Task.FromResult(callback()); }
            catch (Exception exception) { return Task.FromException<TResult>(exception); }
        }
    }

    public class DispatcherOperation
    {
        internal DispatcherOperation(Task task) => Task = task;

        public Task Task { get; }

        public TaskAwaiter GetAwaiter() => Task.GetAwaiter();
    }

    public class DispatcherOperation<TResult> : DispatcherOperation
    {
        internal DispatcherOperation(Task<TResult> task) : base(task) => Task = task;

        public new Task<TResult> Task { get; }

        public new TaskAwaiter<TResult> GetAwaiter() => Task.GetAwaiter();
    }
}
