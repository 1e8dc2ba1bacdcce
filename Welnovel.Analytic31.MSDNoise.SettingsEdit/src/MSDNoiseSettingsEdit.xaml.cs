/*
 * Main editor of the noise calculation. It takes MSDNoiseSettings from the DataContext and offers
 * a Calculate command that runs MSDNoiseCalculation.ISQCalc on the MS data of the current View.
 * The outcome passed to SetResult is shown in the result panel, a signal graph and a spectrum
 * graph. Changes of View's MSDData property arrive through a weak listener and clear everything
 * shown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.MSDNoise.SettingsEdit.Properties;
using Welnovel.Controls.Common;
using GuiUtils = Welnovel.Analytic31.CommonClasses.UI.GuiUtils;
using ProjectSettings = Welnovel.Analytic31.CommonClasses.ProjectSettings;
using Analytic31Command = Welnovel.Analytic31.CommonClasses.UI.Analytic31Command;
using IAnalytic31Command = Welnovel.Analytic31.CommonClasses.UI.IAnalytic31Command;
using LogMessageType = Welnovel.Analytic31.CommonClasses.UI.Analytic31CommandType;
using StorageUI = Welnovel.Analytic31.CommonClasses.UI.StorageUI;

namespace Welnovel.Analytic31.MSDNoise.SettingsEdit
{
    /// <summary>
	/// Редактор параметров расчета шума МСД
	/// </summary>
	public partial class MSDNoiseSettingsEdit : UserControl, INotifyPropertyChanged, IWeakEventListener
    {
        private ISelectorChromatogram _source;

        /// <summary>
		/// .ctor
		/// </summary>
		public MSDNoiseSettingsEdit()
		{
			// The calculation assembly's resource manager is registered with the shared Enums
			// helper before the markup loads.
			Controls.Common.Enums.AddResourceManager(Welnovel.Analytic31.MSDNoise.Properties.Resources.ResourceManager);
			// Commands are created before InitializeComponent because Calculate raises no change
			// notification, so the markup must find it already set.
			CreateCommands();
			InitializeComponent();

			DataContextChanged += MSDNoiseSettingsEdit_DataContextChanged;
            graphSpectr.SpectrSettings = StorageUI.ProjectSettings.SpectrSettings;
		    // The signal graph gets its own ProjectSettings over a new empty storage, unlike the
		    // spectrum graph, which uses the shared project settings. With ManualRender set, it is
		    // drawn through the explicit Render calls in RenderGraphs and ResetData.
		    graphSignal.ProjectSettings = new ProjectSettings(new UniversalStorage());
		    graphSignal.ManualRender = true;
		}

		private void MSDNoiseSettingsEdit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var settings = this.DataContext as MSDNoiseSettings;

            Settings = settings;

            // Removing and then adding keeps a single MSDData subscription when the DataContext
            // changes repeatedly. If View is unset or lacks INotifyPropertyChanged, nothing is
            // subscribed.
            INotifyPropertyChanged inpc = View as INotifyPropertyChanged;
            if (inpc != null)
            {
                PropertyChangedEventManager.RemoveListener(inpc, this, "MSDData");
                PropertyChangedEventManager.AddListener(inpc, this, "MSDData");
            }
		}

	    /// <summary>
		/// Данные
		/// </summary>
        public MSDNoiseSettings Settings { get; private set; }

        /// <summary>
        /// Источник данных
        /// </summary>
        public ISelectorChromatogram Source
        {
            get { return _source ?? (_source = BuilderSelectorChromatogram.CreateSelectorChromatogram()); }
        }

        #region IExtensionSettingsEditor Members

		public void Refresh()
		{
		}

        public IAnalytic31View View { get; set; }

		public event Action<bool> DataValidChanged;

        /// <param name="storage"></param>
        public void RegisterIn(UniversalStorage storage)
		{
		}

		#endregion

        #region IExtensionSettingsEditorResult

        public ISQResult ISQResult
        {
            get { return resultControl.ISQResult; }
            set { resultControl.ISQResult = value; OnPropertyChanged("ISQResult"); }
        }

        /// <summary>
        /// Установить результат
        /// </summary>
        /// <param name="result"></param>        
        public void SetResult(object result)
        {
            // A string result is an error text shown in a message box. Any type other than
            // MSDNoiseCalculationResult, null included, clears the result.
            if (result is string)
            {
                GuiUtils.ShowErrorMessageBox((string)result, 5);
                ISQResult = null;
            }
            else
            {
                var calculationResult = result as MSDNoiseCalculationResult;
                ISQResult = calculationResult == null ? null : calculationResult.MainResult;
            }

	        // Runs on every call, so an error or empty result also clears both graphs.
	        RenderGraphs();
        }


	    /// <summary>
	    /// Рисует канал шума и спектр результата; без успешного результата графики очищаются
	    /// </summary>
	    private void RenderGraphs()
	    {
	        var result = ISQResult;
	        // The graphs are filled only for a non-null result with IsSuccesfull set; otherwise
	        // Render receives null.
	        var ok = result != null && result.IsSuccesfull;
	        Welnovel.Chromatogram.Model.Chromatogram chromatogram = null;
	        if (ok)
	        {
	            // A new chromatogram holding the single channel that ToChannel builds from the
	            // result.
	            chromatogram = new Welnovel.Chromatogram.Model.Chromatogram();
	            chromatogram.Channels.Add(MSDNoiseCalculation.ToChannel(result));
	        }
	        graphSignal.Render(chromatogram);
	        // The spectrum also needs a non-null Spectr, which is converted using the result's
	        // IsCentroid flag; otherwise it is cleared.
	        graphSpectr.SetSpectrum(ok && result.Spectr != null ? result.Spectr.ToSpectrResult(result.IsCentroid) : null);
	    }

	    private void ResetData()
        {
			// Clears the result and both graphs through InvokeInGui, because this is reached from
			// the MSDData change notification rather than from a GUI action.
			Welnovel.Analytic31.CommonClasses.UI.GuiUtils.InvokeInGui(() =>
			                                                      {
			                                                      	ISQResult = null;
                                                                    graphSignal.Render(null);
                                                                    graphSpectr.SetSpectrum(null);
			                                                      });
        }

	    #endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Only View's MSDData changes are registered here, so any delivered event clears the shown
        /// result while View is set. Returning true tells the weak event manager that the event was
        /// handled, in both branches.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (View == null)
                return true;

            ResetData();
            return true;
        }

        #endregion

		private void CreateCommands()
		{
			Calculate = Analytic31Command.CreateCommand(a => CalculteExecute(),
			                                    a => CalculateCanExecute(), "Расcчитать", LogMessageType.Undefined);
		}

		public IAnalytic31Command Calculate { get; set; }


	    private bool CalculateCanExecute()
	    {
            // Disabled until View is set and names a chromatogram; for example, a View with an
            // empty name keeps the command unavailable.
            return View != null && !string.IsNullOrEmpty(View.ChromatogramName);
	    }

	    private void CalculteExecute()
	    {
            // Does nothing unless MSDData is an IMSData. Exceptions from ISQCalc are only logged
            // through StaticLog, and the displayed result is left unchanged here.
            IMSData data = View.MSDData as IMSData;

            if (data == null)
                return;
	        
			try
			{
				MSDNoiseCalculation.ISQCalc(data, Settings);	
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
			}			
	    }
	}
}
