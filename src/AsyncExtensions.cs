/*
 * Lets a caller stop waiting on a task when a token is cancelled, while the task itself keeps
 * running. The token becomes a task that completes on cancellation, and the two tasks race.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public static class AsyncExtensions
{
    public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken, Action<Exception> onFault)
    {
        if (onFault == null)
        {
            throw new ArgumentNullException(nameof(onFault));
        }
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Whichever task finishes first ends this wait, and the first task's outcome is not
            // observed here.
            await Task.WhenAny(task, cancellationToken.ToTask());
            // If the token won the race, this throws instead of awaiting the unfinished task.
            cancellationToken.ThrowIfCancellationRequested();
            return await task;
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Attached only on the cancel path, so a later fault of the abandoned task is still
            // logged and handed to onFault.
            task.ContinueWith(delegate (Task<T> faulted)
            {
                AggregateException ex = faulted.Exception.Flatten();
                DiagnosticLogger.WriteErrorLog("afterSuccessfulSignIn exception flattened, early exit: " + ex, null, "SignOutIncompleteExceptionWhenSigningOut", false);
                onFault(ex);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            throw;
        }
    }

    public static Task ToTask(this CancellationToken cancellationToken)
    {
        TaskCompletionSource<bool> completionSource = new TaskCompletionSource<bool>();
        // If the token is already cancelled, Register runs this callback at once; a token that can
        // never be cancelled leaves the task pending forever.
        cancellationToken.Register(delegate (object state)
        {
            ((TaskCompletionSource<bool>)state).SetResult(result: true);
        }, completionSource);
        return completionSource.Task;
    }
}
