using System.Runtime.CompilerServices;

namespace Obsavio.NetworkAccessClient.Common.Config.Generic
{
    /// <summary>
    /// Subclasses supply the storage steps; Read and Write fix the order in which the hooks run
    /// around them and return what the storage step returned.
    /// </summary>
    public abstract class CustomConfigEntity
    {
        protected abstract bool OnRead();
        protected abstract bool OnWrite();
        protected abstract void OnPostRead();
        protected abstract void OnPreWrite();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Read()
        {
            bool success = true;

            // OnPostRead runs after a successful OnRead, so it sees the values just loaded.
            success = OnRead();

            if (success)
                OnPostRead();

            return success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Write()
        {
            // OnPreWrite runs before OnWrite, so its adjustments are what get stored.
            OnPreWrite();

            return OnWrite();
        }
    }
}
