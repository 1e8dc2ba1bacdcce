using System;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.TDS2.UI.Helpers
{
	public class PluginCommand : IPluginCommand
	{
		#region Implementation of ICommand

		public void Execute(object parameter)
		{
			RaiseOnExecute();
		}

		public bool CanExecute(object parameter)
		{
			return RaiseOnCanExecute();
		}

		/// <summary>
		/// Subscribers are forwarded to CommandManager.RequerySuggested, so CanExecute is
		/// re-queried when WPF senses input changes, not when this command changes.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		#endregion

		#region Implementation of IExecutableCommand

		public string Name { get; set; }

		public object Tooltip { get; set; }

		/// <summary>
		/// Gets the/sets the visual representation of this command.
		/// </summary>
		/// <value>The visual content.</value>
		public Brush Icon { get; set; }

		/// <summary>
		/// Gets the/sets the visual representation of this command.
		/// </summary>
		/// <value>The visual content.</value>
		public Brush DisabledIcon { get; set; }

		/// <summary>
		/// Gets the/sets the input gestures corresponding to this command
		/// </summary>
		public InputGesture Gesture { get; set; }

		/// <summary>
		/// Raised when <see cref="CanExecute"/> is called.
		/// </summary>
		public event Func<PluginCommand, bool> OnCanExecute;

		/// <summary>
		/// Raised when <see cref="Execute"/> is called.
		/// </summary>
		public event Action<PluginCommand> OnExecute;

		/// <summary>
		/// The delegate is copied first so a handler removed between the null test and the call
		/// cannot cause a null invocation. With no handler the command counts as executable.
		/// </summary>
		protected virtual bool RaiseOnCanExecute()
		{
			var temp = OnCanExecute;
			// With several handlers, only the last one's result is returned.
			return temp is null || temp(this);
		}

		protected virtual void RaiseOnExecute()
		{
			OnExecute?.Invoke(this);
		}

		#endregion
	}
}
