/*
 * Adapts the settings control to IExtensionSettingsEditor for one calculation id. The control is
 * created on first access, and View, GetSettingsEditControl and RegisterIn all go through it.
 * Validity changes from the control are raised again as this editor's own DataValidChanged event.
 */
using System;
using System.Windows.Controls;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.CalculationMiddle.SettingEdit
{
	public class CalculationMiddleSettingsEditor : IExtensionSettingsEditor
	{
		private CalculationMiddleSettingsEditControl _settingsEditControl;
		public CalculationMiddleSettingsEditControl SettingsEditControl
		{
			// Built once and then reused, so every member works on the same control instance.
			get { return _settingsEditControl ?? (_settingsEditControl = CreateSettingsEditControl()); }
		}

		private CalculationMiddleSettingsEditControl CreateSettingsEditControl()
		{
			var editControl = new CalculationMiddleSettingsEditControl();
			// The editor's subscribers are looked up when the control raises the event, so
			// handlers added after the control was created still receive it.
			editControl.DataValidChanged += (b => { if (DataValidChanged != null) DataValidChanged(b); });
			return editControl;
		}

		public void Refresh()
		{
		}

		public string IdCalculation
		{
			get { return "Welnovel.Analytic31.Calculation.CalculationMiddle"; }
		}

		public IAnalytic31View View
		{
			get { return SettingsEditControl.View; }
			set { SettingsEditControl.View = value; }
		}

		public object GetSettingsEditControl()
		{
			return SettingsEditControl;
		}
		
		public event Action<bool> DataValidChanged;
		public void RegisterIn(UniversalStorage storage)
		{
			SettingsEditControl.RegisterIn(storage);
		}
	}
}
