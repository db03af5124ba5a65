using System;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public class RegistryChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Watches a registry key, its values and its sub-keys, for changes made by anyone: it reads
    /// the key again at each interval and raises Changed when what it holds differs.
    /// </summary>
    public class RegistryChangeMonitor : IDisposable
    {
        private readonly RegistryKey baseKey;
        private readonly string keyPath;
        private readonly int intervalMs;
        private Timer timer;
        private string lastContent;

        public event EventHandler<RegistryChangeEventArgs> Changed;

        public RegistryChangeMonitor(RegistryKey baseKey, string keyPath, int intervalMs = 1000)
        {
            this.baseKey = baseKey;
            this.keyPath = keyPath;
            this.intervalMs = intervalMs;
        }

        public void Start()
        {
            lock (this)
            {
                if (timer != null)
                    return;
                lastContent = ReadContent();
                timer = new Timer(Poll, null, intervalMs, intervalMs);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll(object state)
        {
            string content;
            lock (this)
            {
                if (timer == null)
                    return;
                content = ReadContent();
                if (content == lastContent)
                    return;
                lastContent = content;
            }
            Changed?.Invoke(this, new RegistryChangeEventArgs());
        }

        private string ReadContent()
        {
            var content = new StringBuilder();
            using (RegistryKey key = baseKey.OpenSubKey(keyPath))
                AppendKey(key, content);
            return content.ToString();
        }

        private static void AppendKey(RegistryKey key, StringBuilder content)
        {
            if (key == null)
                return;
            foreach (string name in key.GetValueNames())
            {
                object value = key.GetValue(name);
                content.Append(name).Append('=').Append(value is byte[] bytes ? Convert.ToBase64String(bytes) : value).Append('\n');
            }
            foreach (string name in key.GetSubKeyNames())
            {
                content.Append('[').Append(name).Append("]\n");
                using (RegistryKey subKey = key.OpenSubKey(name))
                    AppendKey(subKey, content);
            }
        }
    }
}
