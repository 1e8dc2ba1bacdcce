/*
 * Shows the mode configuration list of the current chromatogram in viewer. A non-null DataContext
 * is passed to the control's own ChromatogramBind, and the list is rebuilt only when that bind
 * reports a change named "Chromatogram" or "ChromatogramPackage.Chromatogram".
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	public partial class Mode : IAnalytic31ViewControl
	{
		public Mode()
		{
			InitializeComponent();

			ShowCaption = true;
			// The handler is attached once, here, to a bind object that lives as long as the
			// control.
			_chromatogramBind.Changed += ChromatogramBindChanged;
		}

		private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();

		public ChromatogramBind ChromatogramBind
		{
			get { return _chromatogramBind; }
		}


		void ChromatogramBindChanged(object obj, string name)
		{
			if (name == "Chromatogram" || name == "ChromatogramPackage.Chromatogram")
			{
				Update();
			}
		}

		public bool ShowCaption { get; set; }

		protected void Update()
		{
			var chromatogram = _chromatogramBind.Chromatogram;
			// A missing chromatogram or an empty Instrument clears the list instead of leaving
			// stale items.
			if (chromatogram == null || string.IsNullOrEmpty(chromatogram.Instrument))
			{
				viewer.Items = new List<string>();
				return;
			}

			viewer.Items = chromatogram.GetModeConfigList(false);
		}
		// ReSharper disable once UnusedParameter.Local
		private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (DataContext == null)
			{
				return;
			}

			// A null DataContext is ignored above, so the bind keeps its earlier state.
			_chromatogramBind.Bind(DataContext);
		}
	}
}
