using System;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Tests that write HKLM\Software\Obsavio run one at a time and remove that key afterwards,
    /// unless it was there before them.
    /// </summary>
    [CollectionDefinition("Registry", DisableParallelization = true)]
    public class RegistryCollection { }

    public abstract class RegistryTest : IDisposable
    {
        protected const string ProductKey = @"Software\Obsavio";
        private readonly bool existed;

        protected RegistryTest()
        {
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().OpenSubKey(ProductKey))
                existed = key != null;
        }

        protected static void SetValue(string subKey, string name, object value)
        {
            using (RegistryKey key = RegUtils.GetNativeLocalMachineBaseKey().CreateSubKey(subKey))
                key.SetValue(name, value);
        }

        public void Dispose()
        {
            if (!existed)
                RegUtils.GetNativeLocalMachineBaseKey().DeleteSubKeyTree(ProductKey, false);
        }
    }
}
