/*
 * A named, observable list of menu entries, each pairing a WPF command with the parameter passed
 * to it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Welnovel.Converter.CommonTypes
{
	public class ExternalMenu:ObservableCollection<ExternalMenuItem>
	{
		public ExternalMenu(string name)
		{
			Name = name;
		}
		public string Name { get; private set; }
		
	}

	public class ExternalMenuItem
	{
		public ICommand Command
		{
			get;
			set;
		}

		public object CommandParameter
		{
			get;
			set;
		}
	}
}
