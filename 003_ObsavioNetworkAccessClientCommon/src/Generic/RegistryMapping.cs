using System;
using System.Runtime.CompilerServices;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Microsoft.Win32;

namespace Obsavio.NetworkAccessClient.Common.Config.Generic
{
    /// <summary>
    /// Describes where a member lives under HKLM: subkey, value name, value type, and the default
    /// to use when the value is absent.
    /// </summary>
    public class RegMapAttribute : Attribute
    {
        private RegKeyName m_KeyName;
        private string m_ValueName;
        private RegValueType m_RegValueType;
        private object m_DefaultValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegMapAttribute(RegKeyName keyName, string valueName, RegValueType valueType, object defaultValue)
        {
            this.m_KeyName = keyName;
            this.m_ValueName = valueName;
            this.m_RegValueType = valueType;
            this.m_DefaultValue = defaultValue;
        }

        public RegKeyName KeyName { get { return m_KeyName; } set { m_KeyName = value; } }
        public string ValueName { get { return m_ValueName; } set { m_ValueName = value; } }
        public RegValueType ValueType { get { return m_RegValueType; } set { m_RegValueType = value; } }
        public object DefaultValue { get { return m_DefaultValue; } set { m_DefaultValue = value; } }

        /// <summary>
        /// Every platform result other than x86, including Unknown, opens the 64-bit view. This
        /// lets a 32-bit process reach the same keys as a 64-bit one instead of Wow6432Node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegistryKey GetRegistryKey(bool writable)
        {
            RegistryKey regKey = null;

            var baseKey = Registry.LocalMachine;
            //only on Windows (x64 platforms) - native 64-bit applications (such as boot-time drivers) that want to access 64-bit registry - 
            //https://docs.microsoft.com/en-us/windows/win32/winprog64/registry-redirector
            if (!OSUtils.GetOSPlatform().Equals(OSPlatform.x86))
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            try
            {
                regKey = baseKey.OpenSubKey(KeyName.GetStrRepresentation(), writable);

                // Only a writable request creates a missing key. A read-only request for a missing
                // key returns null, and so does any exception while opening.
                if (regKey == null && writable)
                    regKey = baseKey.CreateSubKey(KeyName.GetStrRepresentation());
            }
            catch(Exception) { }

            return regKey;
        }
    }

    public class RegistryMapping
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Setup the initialized default values
        /// </summary>
        /// <param name="entity"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(object entity)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Load(object entity)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Load(object entity, RegistryKey dynamicKey)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(object entity)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(object entity, RegistryKey dynamicKey)
        {
        }
    }
}
