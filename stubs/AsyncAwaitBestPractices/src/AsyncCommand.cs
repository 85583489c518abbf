// Stand-in for AsyncAwaitBestPractices.MVVM: ICommand over a Task-returning delegate, exceptions go to onException.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AsyncAwaitBestPractices.MVVM
{
    public interface IAsyncCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand<in T> : ICommand
    {
        void RaiseCanExecuteChanged();
    }

    public abstract class BaseAsyncCommand : ICommand
    {
        readonly Func<object, bool> canExecute;
        readonly Action<Exception> onException;
        readonly bool continueOnCapturedContext;

        protected BaseAsyncCommand(Func<object, bool> canExecute, Action<Exception> onException, bool continueOnCapturedContext)
        {
            this.canExecute = canExecute ?? (_ => true);
            this.onException = onException;
            this.continueOnCapturedContext = continueOnCapturedContext;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        public abstract void Execute(object parameter);

        protected void Run(Task task) => task.SafeFireAndForget(onException, continueOnCapturedContext);
    }

    public class AsyncCommand : BaseAsyncCommand, IAsyncCommand
    {
        readonly Func<Task> execute;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false)
            : base(canExecute, onException, continueOnCapturedContext)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public override void Execute(object parameter) => Run(execute());
    }

    public class AsyncCommand<T> : BaseAsyncCommand, IAsyncCommand<T>
    {
        readonly Func<T, Task> execute;

        public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false)
            : base(canExecute, onException, continueOnCapturedContext)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Task ExecuteAsync(T parameter) => execute(parameter);

        public override void Execute(object parameter)
        {
            // XAML hands command parameters over as strings; they are converted to T.
            var value = parameter is T t ? t
                : parameter == null ? default
                : (T)Convert.ChangeType(parameter, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            Run(execute(value));
        }
    }
}
