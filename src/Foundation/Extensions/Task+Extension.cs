/*
 * Wraps a task so its result can be awaited with a time limit or a cancellation token.
 */
namespace ValroBex.Foundation.Extensions
{
    using System;
    using System.Threading.Tasks;

    public static class TaskExtension
    {
        public static async Task<T> WithTimeout<T>(this Task<T> task, int duration)
        {
            return await Task.Factory.StartNew(() =>
            {
                // Blocks the started task's thread for up to duration milliseconds. On timeout the
                // result is default for T rather than an error, and the original task keeps
                // running.
                var taskCompleted = task.Wait(duration);
                return taskCompleted 
                    ? task.Result 
                    : default;
            });
        }
    
        public static async Task<T> WithCancellation<T>(this Task<T> task, System.Threading.CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            using var registration = cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), tcs);              
            // If the token fires first, this throws OperationCanceledException, but the wrapped
            // task is not stopped.
            if (task != await Task.WhenAny(task, tcs.Task)) throw new OperationCanceledException(cancellationToken);         
            return await task;
        }

    }
}
