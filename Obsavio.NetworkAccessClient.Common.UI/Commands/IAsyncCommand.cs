/*
 * Extends ICommand with an awaitable ExecuteAsync and an on-demand way to raise CanExecuteChanged.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obsavio.NetworkAccessClient.Common.UI.Commands
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);
        void RaiseCanExecuteChanged();
    }
}
