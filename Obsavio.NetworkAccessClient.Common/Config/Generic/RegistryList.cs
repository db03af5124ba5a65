using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System.Security.Policy;

namespace Obsavio.NetworkAccessClient.Common.Config.Generic
{
    /// <summary>
    /// One entry of a numbered registry list. Its registry value name is IDPrefix followed by the
    /// decimal ID.
    /// </summary>
    public class RegistryListElement
    {
        private int m_ID;
        private string m_Value;
        private string m_IDPrefix;

        public int ID { get { return m_ID; } set { m_ID = value; } }
        public string Value { get { return m_Value; } set { m_Value = value; } }
        public string IDPrefix { get { return m_IDPrefix; } set { m_IDPrefix = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegistryListElement(int _ID, string _Value, string _IDPrefix)
        {
            m_ID = _ID;
            m_Value = _Value;
            m_IDPrefix = _IDPrefix;
        }

        /// <summary>
        /// Prefix "Rule" with ID 3 gives the value name "Rule3". A null prefix gives just "3".
        /// </summary>
        public string KeyName { get { return m_IDPrefix + m_ID.ToString(); } }
    }

    public class RegistryList
    {

        /// <summary>
        /// Returns null when the value is absent. It also returns null when the value is not a
        /// string, such as a DWORD, because the failed cast is caught.
        /// </summary>
        private static string GetElementValue(RegistryKey _fwKey, RegistryListElement _fwElement)
        {
            try
            {
                return (string)_fwKey.GetValue(_fwElement.KeyName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<RegistryListElement> GetElements(string _regPath, string _IDPrefix, RegistryValueKind _regType)
        {
            RegistryKey fwKey = null;
            List<RegistryListElement> l_elements = new List<RegistryListElement>();

            // Every exception is swallowed, so on failure the caller gets the elements collected
            // up to that point, possibly none.
            try
            {
                //only on Windows (x64 platforms) - native 64-bit applications (such as boot-time drivers) that want to access 64-bit registry - 
                //https://docs.microsoft.com/en-us/windows/win32/winprog64/registry-redirector
                fwKey = RegUtils.GetNativeLocalMachineBaseKey();
                // The key is opened for reading only. A missing key is created, so reading a list
                // that never existed leaves an empty key behind.
                fwKey = fwKey.OpenSubKey(_regPath, false);
                if (fwKey == null)
                    fwKey = RegUtils.GetNativeLocalMachineBaseKey().CreateSubKey(_regPath);

                // The ID follows the prefix in each value name. Names that do not end in a plain
                // integer become ID 0, which then looks up IDPrefix + "0".
                IEnumerable<int> IDs = fwKey.GetValueNames().Select(s => { int n; int.TryParse(_IDPrefix != null && s.StartsWith(_IDPrefix) ? s.Substring(_IDPrefix.Length) : s, out n); return n; });

                if (!IDs.Any())
                    return l_elements;

                // Elements whose value is missing or not a string are left out rather than
                // returned with a null Value.
                foreach (int ID in IDs)
                {
                    RegistryListElement fwElem = new RegistryListElement(ID, null, _IDPrefix);
                    string regEntry = GetElementValue(fwKey, fwElem);
                    if (regEntry != null)
                    {
                        fwElem.Value = regEntry;
                        l_elements.Add(fwElem);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if(fwKey != null)
                    fwKey.Close();
            }
            return l_elements;
        }

        /// <summary>
        /// The ID after the highest one stored, 0 for an empty list.
        /// </summary>
        public static int GetNextID(string _regPath, string _IDPrefix, RegistryValueKind _regType)
        {
            List<RegistryListElement> elements = GetElements(_regPath, _IDPrefix, _regType);
            return elements.Count == 0 ? 0 : elements.Max(e => e.ID) + 1;
        }

        /// <summary>
        /// Overwrites any existing value of the same name. A Value that does not fit _regType
        /// throws inside SetValue and is swallowed, so the caller cannot tell whether anything was
        /// stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddElement(string _regPath, RegistryListElement _element, RegistryValueKind _regType)
        {
            RegistryKey fwKey = null;

            try
            {
                //only on Windows (x64 platforms) - native 64-bit applications (such as boot-time drivers) that want to access 64-bit registry - 
                //https://docs.microsoft.com/en-us/windows/win32/winprog64/registry-redirector
                fwKey = RegUtils.GetNativeLocalMachineBaseKey();
                fwKey = fwKey.OpenSubKey(_regPath, true);
                if (fwKey == null)
                    fwKey = RegUtils.GetNativeLocalMachineBaseKey().CreateSubKey(_regPath);

                if(fwKey != null)
                    fwKey.SetValue(_element.KeyName, _element.Value, _regType);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (fwKey != null)
                    fwKey.Close();
            }
        }

        /// <summary>
        /// Deleting a value that does not exist throws and is swallowed, so removing an absent
        /// element has no effect apart from creating the key if it was missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveElement(string _regPath, RegistryListElement _element)
        {
            RegistryKey fwKey = null;

            try
            {
                //only on Windows (x64 platforms) - native 64-bit applications (such as boot-time drivers) that want to access 64-bit registry - 
                //https://docs.microsoft.com/en-us/windows/win32/winprog64/registry-redirector
                fwKey = RegUtils.GetNativeLocalMachineBaseKey();
                fwKey = fwKey.OpenSubKey(_regPath, true);
                if (fwKey == null)
                    fwKey = RegUtils.GetNativeLocalMachineBaseKey().CreateSubKey(_regPath);

                if (fwKey != null)
                    fwKey.DeleteValue(_element.KeyName);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (fwKey != null)
                    fwKey.Close();
            }
        }
    }
}
