/*
 * Two ICommand implementations that wrap delegates. RelayCommand runs a synchronous action and
 * relies on CommandManager.RequerySuggested to re-evaluate CanExecute. AsyncRelayCommand awaits a
 * task, reports itself disabled while it runs, and raises its own CanExecuteChanged at start and
 * end.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DALRETRO
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        /// <summary>
        /// Without a predicate, the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public event EventHandler CanExecuteChanged
        {
            // Handlers go straight to the WPF requery event, so CanExecute is rechecked whenever
            // WPF suggests a requery; this class cannot raise the event itself.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }

    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private bool _isExecuting;

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Blocks a second run until the first task has finished. The parameter is ignored.
        /// </summary>
        public bool CanExecute(object parameter) => !_isExecuting && (_canExecute?.Invoke() ?? true);

        /// <summary>
        /// Because this is async void, an exception from the task surfaces on the calling context
        /// after finally has reset _isExecuting and re-enabled the command.
        /// </summary>
        public async void Execute(object parameter)
        {
            _isExecuting = true;
            RaiseCanExecuteChanged();
            try { await _execute(); }
            finally
            {
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        public event EventHandler CanExecuteChanged;
        protected virtual void RaiseCanExecuteChanged()
            => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
