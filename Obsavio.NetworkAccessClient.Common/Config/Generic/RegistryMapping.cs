/*
 * Copies the values of an object's members marked with RegMapAttribute to and from registry values
 * under HKEY_LOCAL_MACHINE. Load first resets every mapped member to its attribute's default
 * through Init, then overwrites it with the stored value when one is present and convertible.
 * Write stores each member with the value kind named by its attribute. The overloads without a key
 * open one key per member from the attribute's RegKeyName and dispose it; the overloads taking a
 * dynamicKey use that one key for all members and leave it open for the caller. ConvertTo turns
 * both declared defaults and stored values into the member's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Microsoft.Win32;

namespace Obsavio.NetworkAccessClient.Common.Config.Generic
{
    /// <summary>
    /// Ties a property or field to one registry value: the key it lives under, the value name, the
    /// kind it is stored as, and the value the member gets before loading.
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
        /// On any platform but x86 the 64-bit view is opened, so the same key is reached whatever
        /// the process bitness. A missing key is created only when writable is true. A read of a
        /// missing key, or any failure to open, returns null, which LoadMember treats as no stored
        /// value.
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

                if (regKey == null && writable)
                    regKey = baseKey.CreateSubKey(KeyName.GetStrRepresentation());
            }
            catch(Exception) { }

            // The caller owns the returned key; Load and Write dispose it after the single member
            // it was opened for.
            return regKey;
        }
    }

    public class RegistryMapping
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Non-public members are included, so private fields and properties can carry the
        /// attribute too.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The [RegMap] properties and fields of the entity, public and non-public.
        /// </summary>
        private static IEnumerable<Tuple<MemberInfo, RegMapAttribute>> GetMappedMembers(object entity)
        {
            Type type = entity.GetType();
            // Properties come before fields, and members without the attribute are dropped.
            return type.GetProperties(MemberFlags).Cast<MemberInfo>().Concat(type.GetFields(MemberFlags))
                .Select(m => Tuple.Create(m, m.GetCustomAttribute<RegMapAttribute>()))
                .Where(t => t.Item2 != null);
        }

        private static Type GetMemberType(MemberInfo member)
        {
            // Any member that is not a property is taken to be a field, which holds because
            // GetMappedMembers returns only properties and fields.
            return member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static void SetMember(object entity, MemberInfo member, object value)
        {
            // The conversion runs before the assignment, so a value that can't be converted throws
            // and leaves the member untouched.
            object converted = ConvertTo(value, GetMemberType(member));
            if (member is PropertyInfo property)
                property.SetValue(entity, converted);
            else
                ((FieldInfo)member).SetValue(entity, converted);
        }

        private static object GetMember(object entity, MemberInfo member)
        {
            return member is PropertyInfo property ? property.GetValue(entity) : ((FieldInfo)member).GetValue(entity);
        }

        /// <summary>
        /// A stored or declared value as the member's type: DWORD to bool, int, uint or enum.
        /// </summary>
        private static object ConvertTo(object value, Type type)
        {
            // A null default gives a value-type member its zero value, e.g. false for bool or 0
            // for int, and a reference-type member null.
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            // A stored DWORD arrives as int, so any nonzero number is true: 1 gives true, 0 gives
            // false.
            if (type == typeof(bool))
                return value is bool ? value : Convert.ToInt64(value) != 0;
            // Enum.ToObject also accepts numbers without a named member, so a stored 7 becomes the
            // enum value 7.
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            // The registry returns a DWORD as a signed int; reinterpreting the bits keeps large
            // values, so a stored -1 becomes 4294967295 instead of ChangeType throwing
            // OverflowException.
            if (type == typeof(uint) && value is int)
                return unchecked((uint)(int)value);
            // A value that is not a byte array throws InvalidCastException here.
            if (type == typeof(byte[]))
                return (byte[])value;
            // Strings and the remaining numeric types go through ChangeType, which throws
            // FormatException, InvalidCastException or OverflowException on values it can't
            // convert.
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        ///     Setup the initialized default values
        /// </summary>
        /// <param name="entity"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(object entity)
        {
            // A default that can't be converted to its member's type throws out of Init, as
            // nothing here catches it.
            foreach (var mapped in GetMappedMembers(entity))
                SetMember(entity, mapped.Item1, mapped.Item2.DefaultValue);
        }

        /// <summary>
        /// Members whose value is absent, or can't be read as the member's type, keep the default.
        /// </summary>
        private static void LoadMember(object entity, MemberInfo member, RegMapAttribute map, RegistryKey key)
        {
            // A null key, from a key that could not be opened, counts the same as an absent value.
            object value = key?.GetValue(map.ValueName);
            if (value == null)
                return;
            try
            {
                SetMember(entity, member, value);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                // Only conversion failures are caught; the member keeps the default that Init gave
                // it.
                logger.Warn("Registry value {0} has an unexpected type, the default is used", map.ValueName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Load(object entity)
        {
            // Defaults come first, so members without a stored value don't keep whatever they held
            // before the call.
            Init(entity);
            // Each member opens and disposes its own key, so members of one entity may live under
            // different keys.
            foreach (var mapped in GetMappedMembers(entity))
                using (RegistryKey key = mapped.Item2.GetRegistryKey(false))
                    LoadMember(entity, mapped.Item1, mapped.Item2, key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Load(object entity, RegistryKey dynamicKey)
        {
            // The caller's key is used for every member and is not disposed here.
            Init(entity);
            foreach (var mapped in GetMappedMembers(entity))
                LoadMember(entity, mapped.Item1, mapped.Item2, dynamicKey);
        }

        /// <summary>
        /// Stores the member with the value kind of its attribute, a bool as 1 or 0.
        /// </summary>
        private static void WriteMember(object entity, MemberInfo member, RegMapAttribute map, RegistryKey key)
        {
            object value = GetMember(entity, member);
            switch (map.ValueType)
            {
                case RegValueType.DWORD:
                    // A bool becomes 1 or 0; any other value is widened to long and cut to its low
                    // 32 bits, so the uint 4294967295 is stored as -1, which ConvertTo turns back
                    // into the same uint.
                    int dword = value is bool ? ((bool)value ? 1 : 0) : unchecked((int)Convert.ToInt64(value));
                    key.SetValue(map.ValueName, dword, RegistryValueKind.DWord);
                    break;
                case RegValueType.Binary:
                    // A null array is stored as an empty binary value.
                    key.SetValue(map.ValueName, (byte[])value ?? new byte[0], RegistryValueKind.Binary);
                    break;
                default:
                    // Every other kind is stored as text through ToString, with null written as an
                    // empty string.
                    key.SetValue(map.ValueName, value?.ToString() ?? string.Empty, RegistryValueKind.String);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(object entity)
        {
            // Each member opens its key for writing, creating it when missing, and closes it after
            // its one value is set.
            foreach (var mapped in GetMappedMembers(entity))
                using (RegistryKey key = mapped.Item2.GetRegistryKey(true))
                    WriteMember(entity, mapped.Item1, mapped.Item2, key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(object entity, RegistryKey dynamicKey)
        {
            // The caller's key must be writable; it serves all members and is left open.
            foreach (var mapped in GetMappedMembers(entity))
                WriteMember(entity, mapped.Item1, mapped.Item2, dynamicKey);
        }
    }
}
