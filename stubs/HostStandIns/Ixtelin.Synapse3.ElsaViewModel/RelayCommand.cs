// Stand-in for the host program's command type: runs an action.
using System;
using System.Windows.Input;

namespace Ixtelin.Synapse3.ElsaViewModel
{
    /// <summary>
    /// Execute runs the given action; CanExecute always answers true.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
