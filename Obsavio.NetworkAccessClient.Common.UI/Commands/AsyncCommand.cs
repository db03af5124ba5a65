using System;
using System.Threading.Tasks;

namespace Obsavio.NetworkAccessClient.Common.UI.Commands
{
    /// <summary>
    /// Runs awaitable work as a command; it cannot run again until the work is done, so a bound
    /// button is disabled meanwhile and enabled again afterwards.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<Task> execute;
        private bool isExecuting;

        public AsyncCommand(Func<Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !isExecuting;
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(object parameter)
        {
            isExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await execute();
            }
            finally
            {
                isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
