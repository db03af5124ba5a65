using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    /// <summary>
    /// Polls the SHMVPNData block that the system service publishes in its named shared memory;
    /// while the block cannot be opened the service is unavailable.
    /// </summary>
    public class VPNServiceStatusProvider : IVPNServiceStatusProvider {
        private const int PollIntervalMs = 500;

        private readonly object statusLock = new object();
        private IVPNServiceStatus status = VPNServiceStatus.Unavailable;
        private Timer pollTimer;

        public event Action<IVPNServiceStatus> StatusChanged;

        public IVPNServiceStatus Status {
            get { lock (statusLock) return status; }
        }

        public void Start() {
            if (pollTimer == null)
                pollTimer = new Timer(_ => UpdateFromStatus(ReadStatus()), null, 0, PollIntervalMs);
        }

        public void Stop() {
            pollTimer?.Dispose();
            pollTimer = null;
        }

        /// <summary>
        /// A status that differs from the cached one replaces it and is raised as StatusChanged.
        /// </summary>
        public void UpdateFromStatus(IVPNServiceStatus newStatus) {
            lock (statusLock) {
                if (newStatus.Equals(status))
                    return;
                status = newStatus;
                StatusChanged?.Invoke(newStatus);
            }
        }

        private static IVPNServiceStatus ReadStatus() {
            int size = Marshal.SizeOf(typeof(SHMVPNData));
            byte[] block = new byte[size];
            try {
                using (MemoryMappedFile map = MemoryMappedFile.OpenExisting(SHMVPNData.SharedMemoryName, MemoryMappedFileRights.Read))
                using (MemoryMappedViewAccessor view = map.CreateViewAccessor(0, size, MemoryMappedFileAccess.Read))
                    view.ReadArray(0, block, 0, size);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                return VPNServiceStatus.Unavailable;
            }

            SHMVPNData data;
            GCHandle handle = GCHandle.Alloc(block, GCHandleType.Pinned);
            try {
                data = (SHMVPNData)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(SHMVPNData));
            }
            finally {
                handle.Free();
            }
            // The block does not hold the profile's authentication type: the profile store does.
            VPNProfile profile = data.ProfileId == 0 ? null : new VPNProfiles().GetProfileById((VPNProfileContext)data.ProfileContext, data.ProfileId);
            return new VPNServiceStatus(data, (VPNServiceStatusProfileAuthType)(profile?.AuthType ?? VPNAuthType.Obsavio));
        }
    }
}
