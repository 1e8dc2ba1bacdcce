/*
 * ICommand built from delegates plus display data (text, hint, icons) for binding. CanExecute is
 * false when no predicate is set, and Execute runs the action without consulting CanExecute.
 * CanExecuteChanged forwards to CommandManager.RequerySuggested, so WPF re-evaluates the command
 * on its own requery cycle.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Chromatogram.Project.ProjectViewer
{
  public class ViewerCommand : ICommand
  {
    public ViewerCommand(string text, Action<object> executed, Predicate<object> canExecute, string hint = null)
    {
      Text = text;
      Hint = hint;
      ExecuteHandler = executed;
      CanExecuteHandler = canExecute;
    }

    public void Execute(object parameter)
    {
      if (ExecuteHandler != null)
        ExecuteHandler(parameter);
    }

    public bool CanExecute(object parameter)
    {
      return CanExecuteHandler != null && CanExecuteHandler(parameter);
    }

    public event EventHandler CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    public string Text { get; private set; }

    public string Hint { get; set; }

    public Brush Icon { get; set; }

    public Brush DisabledIcon { get; set; }

    public Predicate<object> CanExecuteHandler { private get; set; }

    public Action<object> ExecuteHandler { private get; set; }
  }
}
