// Stand-in for Xamarin.CommunityToolkit's AsyncCommand (Xamarin.CommunityToolkit.ObjectModel), the
// DelegateWeakEventManager it raises CanExecuteChanged through (.Helpers) and the SafeFireAndForget
// extension it runs the task with (.Extensions).
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>Holds event handlers weakly, so a long-lived source does not keep its subscribers alive.</summary>
    public class DelegateWeakEventManager
    {
        readonly WeakEventManager manager = new WeakEventManager();

        public void AddEventHandler(EventHandler handler, [CallerMemberName] string eventName = "") => manager.AddEventHandler(handler, eventName);

        public void RemoveEventHandler(EventHandler handler, [CallerMemberName] string eventName = "") => manager.RemoveEventHandler(handler, eventName);

        public void RaiseEvent(object sender, EventArgs eventArgs, string eventName) => manager.HandleEvent(sender, eventArgs, eventName);
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class SafeFireAndForgetExtensions
    {
        /// <summary>Runs a task without awaiting it; its exception, if any, goes to onException.</summary>
        public static async void SafeFireAndForget(this Task task, Action<Exception> onException = null)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception exception) when (onException != null)
            {
                onException(exception);
            }
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand : ICommand
    {
        readonly Func<Task> execute;
        readonly Func<object, bool> canExecute;
        readonly Action<Exception> onException;
        readonly DelegateWeakEventManager weakEventManager = new DelegateWeakEventManager();

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute ?? (_ => true);
            this.onException = onException;
        }

        public event EventHandler CanExecuteChanged
        {
            add => weakEventManager.AddEventHandler(value);
            remove => weakEventManager.RemoveEventHandler(value);
        }

        public bool CanExecute(object parameter) => canExecute(parameter);

        public Task ExecuteAsync() => execute();

        public void Execute(object parameter) => ExecuteAsync().SafeFireAndForget(onException);

        public void RaiseCanExecuteChanged() => weakEventManager.RaiseEvent(this, EventArgs.Empty, nameof(CanExecuteChanged));
    }
}
