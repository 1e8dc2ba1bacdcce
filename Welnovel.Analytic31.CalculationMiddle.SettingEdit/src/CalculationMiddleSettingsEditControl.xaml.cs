/*
 * WPF user control that holds the host view and hands the same view to its defEditor element each
 * time View is set.
 */
using System;
using System.Windows.Controls;
using Welnovel.Analytic31.Calculation.UI.ExtensionControls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.CalculationMiddle.SettingEdit
{
	/// <summary>
	/// Interaction logic for CalculationMiddleSettingsEditControl.xaml
	/// </summary>
	public partial class CalculationMiddleSettingsEditControl : UserControl
	{
		public CalculationMiddleSettingsEditControl()
		{
			InitializeComponent();
		}
		
		public event Action<bool> DataValidChanged;

		private IAnalytic31View _view;

		public IAnalytic31View View
		{
			get { return _view; }
			set 
			{ 
				_view = value;
				defEditor.View = value;
			}
		}

		public void RegisterIn(UniversalStorage storage)
		{
			
		}
	}
}
