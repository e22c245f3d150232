/*
 * Builds an awaitable mutex from a SemaphoreSlim with one slot. LockAsync waits for the slot and
 * returns a Releaser that frees it once. The lock is not reentrant: awaiting LockAsync again while
 * holding it never completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velromex
{
    /// <summary>
    /// await できる排他ロック。<c>using (await l.LockAsync())</c> の間だけ保持する。
    /// </summary>
    public class AsyncLock
    {
        readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task<IDisposable> LockAsync()
        {
            await _semaphore.WaitAsync();
            return new Releaser(_semaphore);
        }

        sealed class Releaser : IDisposable
        {
            SemaphoreSlim _semaphore;

            public Releaser(SemaphoreSlim semaphore) => _semaphore = semaphore;

            /// <summary>
            /// Exchange clears the field, so a second Dispose releases nothing and cannot push the
            /// count above one.
            /// </summary>
            public void Dispose() => Interlocked.Exchange(ref _semaphore, null)?.Release();
        }
    }
}
