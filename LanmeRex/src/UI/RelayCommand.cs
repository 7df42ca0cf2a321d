/*
 * ICommand that forwards Execute and CanExecute to delegates given at construction, so view models
 * can bind actions to WPF controls.
 */
using System;
using System.Windows.Input;

namespace LanmeRex.UI
{
    internal class RelayCommand : ICommand
    {
        #region Fields  
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;
        #endregion

        #region Constructors  
        public RelayCommand(Action<object> execute) : this(execute, null)
        { }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A missing execute action fails at construction rather than on first use; a missing
            // predicate is allowed and makes the command always executable.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }
        #endregion

        #region Public methods  
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Change notification is routed to CommandManager.RequerySuggested, so WPF re-queries
        /// CanExecute on its own triggers and the command never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => System.Windows.Input.CommandManager.RequerySuggested += value;
            remove => System.Windows.Input.CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion
    }
}
