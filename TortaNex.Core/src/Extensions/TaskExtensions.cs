using System;
using System.Threading;
using System.Threading.Tasks;

namespace TortaNex.Core.Extensions
{

    public static class TaskExtensions
    {
        /// <summary>
        /// Generates a task with timeout
        /// </summary>
        public static async Task WithTimeout(this Task task, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            // The linked source lets either the caller's token or the task's completion stop the
            // delay timer.
            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The timeout defaults to five seconds when none is given.
            timeout ??= TimeSpan.FromSeconds(5);

            var delayTask = Task.Delay((TimeSpan)timeout, cancellationTokenSource.Token);

            // Wait for either the <Task> or the <Delay> Tasks to complete first
            if (await Task.WhenAny(task, delayTask) == task)
            {
                // Stops the pending delay so its timer does not outlive the task. Awaiting the
                // task afterwards rethrows its own exception if it faulted.
                cancellationTokenSource.Cancel();
                // the task is what finished, so the wait was successful
                await task;
            }
            else
            {
                // The delay only ends early if the caller's token was cancelled. Otherwise the
                // full timeout elapsed. In both cases the wrapped task is not stopped and keeps
                // running.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    throw new TaskCanceledException("The task was cancelled");
                }
                else
                {
                    throw new TimeoutException("The operation has timed out");
                }
            }
        }


        /// <summary>
        /// Generates a task with timeout
        /// </summary>
        public static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            // Same rules as the non-generic overload. The result is returned only when the task
            // finishes before the timeout.
            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeout ??= TimeSpan.FromSeconds(5);

            var delayTask = Task.Delay((TimeSpan)timeout, cancellationTokenSource.Token);

            // Wait for either the <Task> or the <Delay> Tasks to complete first
            if (await Task.WhenAny(task, delayTask) == task)
            {
                cancellationTokenSource.Cancel();
                // the task is what finished, so the wait was successful, return its result
                return await task;
            }
            else
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    throw new TaskCanceledException("The task was cancelled");
                }
                else
                {
                    throw new TimeoutException("The operation has timed out");
                }
            }
        }
    }
}
