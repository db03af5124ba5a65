using System;
using System.Reflection;
using System.Threading;

namespace Obsavio.NetworkAccessClient.Common.UI
{
    /// <summary>
    /// Holds the machine-wide mutex named after the running program for as long as it is not
    /// disposed, so a second instance of the same program is refused with a TimeoutException.
    /// </summary>
    public class SingleGlobalInstanceMutex : IDisposable
    {
        private readonly Mutex mutex;
        private bool hasHandle;

        public SingleGlobalInstanceMutex()
        {
            mutex = new Mutex(false, @"Global\" + (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Name);
            try
            {
                hasHandle = mutex.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                // The former holder ended without releasing it; the mutex is now ours.
                hasHandle = true;
            }
            if (!hasHandle)
            {
                mutex.Dispose();
                throw new TimeoutException("Another instance holds the global instance mutex");
            }
        }

        public void Dispose()
        {
            if (hasHandle)
            {
                mutex.ReleaseMutex();
                hasHandle = false;
            }
            mutex.Dispose();
        }
    }
}
