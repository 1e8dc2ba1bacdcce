/*
 * WPF command that wraps an execute delegate and an optional can-execute predicate, plus a text
 * and description for display that raise PropertyChanged. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, so WPF decides when to query the predicate again.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class Command : ICommand, INotifyPropertyChanged
	{
		#region fields

		private string _text;
		private string _description;

		public event PropertyChangedEventHandler PropertyChanged;

		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;

		public Command(Action<object> execute, string text, string description)
			: this(execute, null, text, description)
		{
		}

		public Command(Action<object> execute, Predicate<object> canExecute, string text, string description)
		{
			// Text and Description are assigned before the null check, so their change
			// notifications fire even when the constructor then throws.
			Text = text;
			Description = description;

			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			_execute = execute;
			_canExecute = canExecute;
		}

		public bool CanExecute(object parameter)
		{
			// With no predicate, the command can always run.
			return _canExecute == null || _canExecute(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}

		#endregion



		public string Text
		{
			get { return _text; }
			set
			{
				_text = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Text"));
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Description"));
			}
		}
	}
}
