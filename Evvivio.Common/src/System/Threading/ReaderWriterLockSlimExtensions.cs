/*
 * Extension methods enter a read, write or upgradeable read lock at once and return a Releaser
 * holding the matching exit. A using block therefore exits exactly the lock it entered.
 */
namespace System.Threading;

/// <summary>
/// Enters a lock for a using block: disposing the result exits it.
/// </summary>
public static class ReaderWriterLockSlimExtensions
{
    public static IDisposable GetReadLock(this ReaderWriterLockSlim locker)
    {
        locker.EnterReadLock();
        return new Releaser(locker.ExitReadLock);
    }

    public static IDisposable GetWriteLock(this ReaderWriterLockSlim locker)
    {
        locker.EnterWriteLock();
        return new Releaser(locker.ExitWriteLock);
    }

    public static IDisposable GetUpgradeableReadLock(this ReaderWriterLockSlim locker)
    {
        locker.EnterUpgradeableReadLock();
        return new Releaser(locker.ExitUpgradeableReadLock);
    }

    private sealed class Releaser(Action exit) : IDisposable
    {
        private Action _exit = exit;

        /// <summary>
        /// Exchange hands the exit to one caller only, so disposing twice still exits the lock
        /// once.
        /// </summary>
        public void Dispose() => Interlocked.Exchange(ref _exit, null)?.Invoke();
    }
}
