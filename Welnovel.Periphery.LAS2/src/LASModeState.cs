/*
 * Holds the selected mode id, a programmed-mode value and a programmed-mode flag, each set through
 * SetProperty so listeners hear changes; LASSettings watches Mode to look up the matching method.
 */
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;

namespace Welnovel.Periphery.LAS2
{
	public class LASModeState : NotifyPropertyChanged
	{
		#region Fields

		private string _mode;
		private string _progMode;
		private bool _isProgMode;

		#endregion

		#region Properties

		public string Mode
		{
			get { return _mode; }
			set { SetProperty(ref _mode, value); }
		}
		public string ProgMode
		{
			get { return _progMode; }
			set { SetProperty(ref _progMode, value); }
		}
		public bool IsProgMode
		{
			get { return _isProgMode; }
			set { SetProperty(ref _isProgMode, value); }
		}
		#endregion
	}

}
