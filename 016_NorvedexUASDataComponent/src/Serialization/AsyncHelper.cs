/*
 * Runs an async delegate to completion from synchronous code by starting it on the default
 * thread-pool scheduler and blocking until it finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Norvedex.UAS.DataComponent.Serialization
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory TaskFactory = new TaskFactory(CancellationToken.None,
            TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // Because the delegate starts on TaskScheduler.Default, its continuations do not need
            // the caller's synchronization context. GetResult rethrows the task's own exception
            // rather than an AggregateException.
            return TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
    }
}
