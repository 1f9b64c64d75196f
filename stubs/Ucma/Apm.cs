// Part of the UCMA 5.0 stand-in: the Begin/End pairs complete at once, since the server is in memory.
using System;
using System.Threading.Tasks;

namespace Microsoft.Rtc.Collaboration
{
    internal static class Apm
    {
        /// <summary>
        /// Work runs at once on the caller's thread and the callback fires before this returns,
        /// whereas UCMA completes its operations asynchronously.
        /// </summary>
        internal static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object state)
        {
            var completion = new TaskCompletionSource<T>(state);
            try
            {
                completion.SetResult(work());
            }
            catch(Exception ex)
            {
                completion.SetException(ex);
            }
            callback?.Invoke(completion.Task);
            return completion.Task;
        }

        internal static IAsyncResult Begin(Action work, AsyncCallback callback, object state)
        {
            return Begin<object>(() => { work(); return null; }, callback, state);
        }

        internal static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }

        internal static void End(IAsyncResult result)
        {
            End<object>(result);
        }
    }
}
