/*
 * Auto-reset event that callers can await with a timeout. Set either releases the oldest pending
 * waiter or, when none is queued, stores one signal that the next WaitAsync consumes at once. Both
 * methods share the waiter list and the flag under a lock on the list, and a waiter that times out
 * removes itself so a later Set is not spent on it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SEFAUtilServer
{
    public class AsyncAutoResetEventWithTimeout
    {
        private readonly LinkedList<TaskCompletionSource<bool>> waiters = new LinkedList<TaskCompletionSource<bool>>();
        private bool isSignaled;

        public AsyncAutoResetEventWithTimeout(bool signaled)
        {
            isSignaled = signaled;
        }

        public Task<bool> WaitAsync(System.TimeSpan timeout)
        {
            return WaitAsync(timeout, CancellationToken.None);
        }

        public async Task<bool> WaitAsync(System.TimeSpan timeout, CancellationToken cancellationToken)
        {
            TaskCompletionSource<bool> tcs;
            lock (waiters)
            {
                if (isSignaled)
                {
                    isSignaled = false;
                    return true;
                }
                // Reached only when no signal is stored, so a zero timeout returns false without
                // queuing a waiter.
                if (timeout == System.TimeSpan.Zero)
                {
                    return isSignaled;
                }

                tcs = new TaskCompletionSource<bool>();
                waiters.AddLast(tcs);
            }

            // A cancelled token completes the delay task instead of throwing here, so cancellation
            // is handled like a timeout.
            if (await Task.WhenAny(tcs.Task, Task.Delay(timeout, cancellationToken)) == tcs.Task)
            {
                return true;
            }

            lock (waiters)
            {
                // When Set has already taken this waiter from the list, the signal is its own.
                return !waiters.Remove(tcs);
            }
        }

        public void Set()
        {
            TaskCompletionSource<bool> toRelease = null;

            lock (waiters)
            {
                if (waiters.Count > 0)
                {
                    toRelease = waiters.First.Value;
                    waiters.RemoveFirst();
                }
                else if (!isSignaled)
                {
                    isSignaled = true;
                }
            }

            // Completed outside the lock so the released waiter's continuation does not run while
            // the lock is held.
            if (toRelease != null)
                toRelease.SetResult(true);
        }
    }
}
