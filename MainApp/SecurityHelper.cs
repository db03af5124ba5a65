using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace MainApp
{
    /// <summary>
    /// Who runs the app, and the master password that the system service may protect it with.
    /// </summary>
    public class SecurityHelper
    {
        private const int ReplyTimeoutMs = 5000;

        private const int WTSUserName = 5;
        private const int WTSDomainName = 7;

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, int infoClass, out IntPtr buffer, out int bytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr memory);

        private readonly ServiceConnection connection;

        public SecurityHelper(ServiceConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// DOMAIN\user of the user logged on to this process's session, who may differ from the
        /// process's user when the app was started as another user.
        /// </summary>
        public static string GetWindowsLogonUserName()
        {
            int sessionId = Process.GetCurrentProcess().SessionId;
            return QuerySessionString(sessionId, WTSDomainName) + "\\" + QuerySessionString(sessionId, WTSUserName);
        }

        public static string GetCurrentProcessUserName()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                return identity.Name;
        }

        private static string QuerySessionString(int sessionId, int infoClass)
        {
            IntPtr buffer;
            int length;
            if (!WTSQuerySessionInformation(IntPtr.Zero, sessionId, infoClass, out buffer, out length))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                return Marshal.PtrToStringAuto(buffer);
            }
            finally
            {
                WTSFreeMemory(buffer);
            }
        }

        /// <summary>
        /// True when the service keeps a master password, or does not answer.
        /// </summary>
        public bool IsMasterPasswordConfigured()
        {
            VPNIPCMessage reply = connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdIsMasterPasswordConfigured }, ReplyTimeoutMs);
            return reply == null || reply.Int32Val != 0;
        }

        /// <summary>
        /// True only when the service answers that the password is its master password.
        /// </summary>
        public bool ValidateClientPassword(string password)
        {
            VPNIPCMessage reply = connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdValidateClientPassword, StringVal = password }, ReplyTimeoutMs);
            return reply != null && reply.Int32Val != 0;
        }
    }
}
