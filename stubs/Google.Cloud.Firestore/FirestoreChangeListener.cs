// Stand-in for Google.Cloud.Firestore (not served here): a listener told of every change to a document or query result in the local store.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Cloud.Firestore
{
    public sealed class FirestoreChangeListener
    {
        private readonly CancellationTokenSource stop;

        private FirestoreChangeListener(CancellationTokenSource stop, Task listenerTask)
        {
            this.stop = stop;
            ListenerTask = listenerTask;
        }

        /// <summary>
        /// Reads at once and after each write in this process (and, with a store folder, every 250 ms for writes by other
        /// processes); the callback gets each result that differs from the last one it got, one call at a time. A callback
        /// that throws ends the listener with that fault; StopAsync ends it as completed.
        /// </summary>
        internal static FirestoreChangeListener Start<T>(Func<T> read, Func<T, string> version, Func<T, CancellationToken, Task> callback, CancellationToken cancellationToken)
        {
            var stop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            CancellationToken token = stop.Token;
            return new FirestoreChangeListener(stop, Task.Run(async () =>
            {
                string last = null;
                while (!token.IsCancellationRequested)
                {
                    Task changed = LocalStore.Changed;
                    T snapshot = read();
                    string current = version(snapshot);
                    if (current != last)
                    {
                        await callback(snapshot, token).ConfigureAwait(false);
                        last = current;
                    }
                    await Task.WhenAny(changed, Task.Delay(LocalStore.PollMilliseconds, token)).ConfigureAwait(false);
                }
            }));
        }

        public Task ListenerTask { get; }

        public Task StopAsync(CancellationToken cancellationToken = default)
        {
            stop.Cancel();
            return ListenerTask;
        }
    }
}
