/*
 * Wraps a delegate as a WPF ICommand: Execute passes its parameter to the delegate, CanExecute
 * asks the optional predicate and is true without one, and the UI re-queries it only when
 * RasieCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace DALRETRO.Helpers
{
    public class DelegateCommand : ICommand
    {
        readonly CommandExecuteDelegate _Command;
        readonly Func<bool> _CanExecute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(CommandExecuteDelegate command, Func<bool> canExecute = null)
        {
            // A null action is rejected here so Execute can call it without checking.
            if (command == null)
                throw new ArgumentNullException();

            _CanExecute = canExecute;
            _Command = command;
        }

        public void Execute(object parameter) => _Command(parameter);

        public bool CanExecute(object parameter)
        {
            if (_CanExecute == null)
                return true;

            return _CanExecute();
        }

        public void RasieCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
