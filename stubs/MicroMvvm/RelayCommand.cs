// Stand-in for the MicroMvvm library: commands that run a delegate and report CanExecute.
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace MicroMvvm
{
    /// <summary>
    /// Runs an action; CanExecute asks the optional predicate. The action and predicate may take
    /// the command parameter or not. CanExecuteChanged is tied to CommandManager.RequerySuggested,
    /// which the callers trigger with InvalidateRequerySuggested.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        /// <summary>Chosen first where both constructors fit, as for an anonymous method without a parameter list.</summary>
        [OverloadResolutionPriority(1)]
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(parameter => execute(), canExecute == null ? null : parameter => canExecute())
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { if (canExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }

    /// <summary>The same with a typed command parameter; a null parameter is passed as default(T).</summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { if (canExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter == null ? default : (T)parameter);

        public void Execute(object parameter) => execute(parameter == null ? default : (T)parameter);
    }
}
