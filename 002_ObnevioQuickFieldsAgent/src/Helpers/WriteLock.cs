using System;
using System.Threading;


namespace Obnevio.QuickFields.Agent.Helpers
{
  /// <summary>
  /// A class for isolating write operations inside a using block.
  /// </summary>
  class WriteLock : IDisposable
  {
    private ReaderWriterLockSlim heldLock;
    /// <summary>
    /// Takes a reader writer lock and takes it for writing.
    /// </summary>
    public WriteLock(ReaderWriterLockSlim lockToEnter)
    {
      // A null lock makes this a no-op, so Dispose then has nothing to release.
      heldLock = lockToEnter;
      if (heldLock != null)
      {
        heldLock.EnterWriteLock();
      }
    }

    public void Dispose()
    {
      if (heldLock != null)
      {
        // Must run on the thread that entered, because ReaderWriterLockSlim has thread affinity.
        heldLock.ExitWriteLock();
      }
      GC.SuppressFinalize(this);
    }
  }
}
