/*
 * Closes the program as a WPF command. Execute first disables the command and tells listeners,
 * then either plays a close animation whose completion handler finishes the job, or finishes at
 * once when the command-line flag for skipping the fade-in animation is set. Finishing raises the
 * close-program request through EventAggregator and then re-enables the command.
 */
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using System;
using System.Windows.Input;
using DuplicateFinder.WPF.IoC;

namespace DuplicateFinder.WPF.Commands
{
    /*# Command #*/

    /// <summary>
    /// A command to perform when the ... menus are clicked by the user.
    /// </summary>
    public class CloseApplicationCommand : ICommand
    {
        #region Private Fields

        private bool _canExecute = true;

        #endregion Private Fields



        #region Constructors

        /*# CTORS for CloseApplicationCommand #*/

        public CloseApplicationCommand() { }

        #endregion Constructors



        #region Public Events

        public event EventHandler CanExecuteChanged;

        #endregion Public Events



        #region Public Methods

        /*# METHODS for CloseApplicationCommand #*/

        public bool CanExecute(object parameter) => _canExecute;

        public void Execute(object parameter)
        {
            // Disabling before anything else stops a second click from starting another close
            // while the animation is still running.
            _canExecute = false;
            // Raising CanExecuteChanged makes bound controls ask CanExecute again, so they grey
            // out now; `default` passes null as the EventArgs.
            this.CanExecuteChanged?.Invoke(this, default);

            if (!GlobalsCore.CommandLineArgs.NoFadeInAnimation)
            {
                // CloseProgram runs from the animation's completion callback, not right after this
                // call.
                new WPFMainWindow().RunCloseAnimation(CloseAnimation_Completed);
            }
            else
            {
                CloseProgram();
            }
        }

        private void CloseAnimation_Completed(object sender, EventArgs e)
        {
            CloseProgram();
        }

        private void CloseProgram()
        {
            EventAggregator.Invoke_RequestCloseProgram(null, 0);

            // Re-enabling only after the request is raised keeps the command blocked for the whole
            // close sequence.
            _canExecute = true;
            this.CanExecuteChanged?.Invoke(this, default);
        }

        #endregion Public Methods
    }
}
