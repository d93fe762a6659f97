// Test-only shim of the WPF types the program's data classes load (see the project file): work handed to the
// dispatcher to run later runs at once here too, one piece at a time as on WPF's one UI thread, and the operation
// given back holds its finished task. What that work awaits goes on in the dispatcher's context, which hands it back
// to the dispatcher as WPF's does, so it too runs one piece at a time.
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace System.Windows.Threading
{
    public partial class Dispatcher
    {
        public DispatcherOperation InvokeAsync(Action callback) => new DispatcherOperation(Run(() => { callback(); return true; }));

        public DispatcherOperation<TResult> InvokeAsync<TResult>(Func<TResult> callback) => new DispatcherOperation<TResult>(Run(callback));

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args) => new DispatcherOperation(Run(() => method.DynamicInvoke(args)));

        private static readonly object Gate = new object();

        private Task<TResult> Run<TResult>(Func<TResult> callback)
        {
            try { return Task.FromResult(Invoke(callback)); }
            catch (Exception exception) { return Task.FromException<TResult>(exception); }
        }
    }

    /// <summary>The context of the work a dispatcher runs: what is posted to it runs later on that dispatcher.</summary>
    public sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher) => this.dispatcher = dispatcher;

        public override void Send(SendOrPostCallback d, object state) => dispatcher.Invoke(() => d(state));

        public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ => dispatcher.Invoke(() => d(state)));

        public override SynchronizationContext CreateCopy() => new DispatcherSynchronizationContext(dispatcher);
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
