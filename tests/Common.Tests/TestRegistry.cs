using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Tests that write HKLM run one at a time and afterwards remove each key they made.
    /// </summary>
    [CollectionDefinition("Registry", DisableParallelization = true)]
    public class RegistryCollection { }

    public abstract class RegistryTest : IDisposable
    {
        private readonly List<Tuple<RegistryKey, string>> made = new List<Tuple<RegistryKey, string>>();

        protected RegistryTest()
        {
            Track(@"Software\Obsavio");
            Track(Registry.CurrentUser, @"Software\Obsavio");
        }

        protected void Track(string path)
        {
            Track(RegUtils.GetNativeLocalMachineBaseKey(), path);
        }

        /// <summary>
        /// Notes the outermost key of the path that does not exist yet.
        /// </summary>
        protected void Track(RegistryKey hive, string path)
        {
            string[] parts = path.Split('\\');
            for (int i = 1; i <= parts.Length; i++)
            {
                string prefix = string.Join("\\", parts, 0, i);
                using (RegistryKey key = hive.OpenSubKey(prefix))
                    if (key == null)
                    {
                        made.Add(Tuple.Create(hive, prefix));
                        return;
                    }
            }
        }

        protected static void SetValue(string subKey, string name, object value)
        {
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().CreateSubKey(subKey))
                key.SetValue(name, value);
        }

        protected static object GetValue(string subKey, string name)
        {
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().OpenSubKey(subKey))
                return key?.GetValue(name);
        }

        public virtual void Dispose()
        {
            foreach (var path in made)
                path.Item1.DeleteSubKeyTree(path.Item2, false);
        }
    }
}
