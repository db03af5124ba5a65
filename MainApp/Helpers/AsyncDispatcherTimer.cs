using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace MainApp.Helpers
{
    /// <summary>
    /// The timer that refreshes the Health tab: it runs an awaitable job on the UI thread at each
    /// interval, and skips a tick while the last job is still running.
    /// </summary>
    public class AsyncDispatcherTimer
    {
        private readonly DispatcherTimer timer;
        private readonly Func<Task> job;
        private bool running;

        public AsyncDispatcherTimer(TimeSpan interval, Func<Task> job)
        {
            this.job = job;
            timer = new DispatcherTimer { Interval = interval };
            timer.Tick += OnTick;
        }

        public void Start()
        {
            timer.Start();
        }

        private async void OnTick(object sender, EventArgs e)
        {
            if (running)
                return;
            running = true;
            try
            {
                await job();
            }
            finally
            {
                running = false;
            }
        }
    }
}
