/*
 * Combines ICommand with property-change notification and an explicit RaiseCanExecuteChanged hook.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Welnovel.Chromatogram.Recognition.Process.UI
{
	public interface IProcessCommand : ICommand, INotifyPropertyChanged {
		void RaiseCanExecuteChanged();
	}
}
