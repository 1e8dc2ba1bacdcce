/*
 * View model for editing one process with an optional report process, switching the editor shown
 * between the two. SetProcess builds a fresh PluginData and process list for a package, lets the
 * injected _init callback fill them, and adds a report process when report templates exist.
 * Selecting a process looks up or creates its editor UI, which is cached per process id. If that
 * process needs a graph, the editor is wrapped in the shared ProcessWithGraph. ChangeView toggles
 * between the process view and the report view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls
{
	public class SingleProcessViewModel : BasePropertyChanged, IRegisterable
	{
		public SingleProcessViewModel(Action<Process, PluginData> init, IAnalytic31View view)
		{
			_init = init;
			View = view;
			CreateCommands();
		}

		public IAnalytic31View View { get; private set; }

		internal ProcessWithGraph ProcessWithGraph
		{
			// Created on first access and starts as non-main; Register and SetMain also force it
			// to be created.
			get { return _processWithGraph ?? (_processWithGraph = CreateProcessWithGraph()); }
		}

		private ProcessWithGraph CreateProcessWithGraph()
		{
			var ui = new ProcessWithGraph();
			ui.SetMain(false);
			return ui;
		}

		public SingleProcessViewType ViewType
		{
			get { return _viewType; }
			set
			{
				_viewType = value;
				OnPropertyChanged("ViewType");
			}
		}

		public PluginData PluginData
		{
			get { return _pluginData; }
			set
			{
				_pluginData = value;
				OnPropertyChanged("PluginData");
			}
		}

		public Process SelectedProcess
		{
			get { return _selectedProcess; }
			set
			{
				_selectedProcess = value;
				// The editor is switched before PropertyChanged fires, so listeners of
				// SelectedProcess already see the new ProcessEditControl.
				OnSelectedProcessChanged();
				OnPropertyChanged("SelectedProcess");
			}
		}

		public Process ReportProcess
		{
			get { return _reportProcess; }
			set
			{
				_reportProcess = value;
				OnPropertyChanged("ReportProcess");
			}
		}

		public Process SingleProcess
		{
			get { return _singleProcess; }
			set
			{
				_singleProcess = value;
				OnPropertyChanged("SingleProcess");
			}
		}

		public object ProcessEditControl
		{
			get { return _processEditControl; }
			private set
			{
				_processEditControl = value;
				OnPropertyChanged("ProcessEditControl");
			}
		}

		#region Fields

		private ProcessWithGraph _processWithGraph;

		private readonly Dictionary<string, object> _dicUi = new Dictionary<string, object>();

		private SingleProcessViewType _viewType;
		private Action<Process, PluginData> _init;

		private PluginData _pluginData;
		private object _processEditControl;

		private Process _selectedProcess;
		private Process _reportProcess;
		private Process _singleProcess;

		#endregion
		
		#region Methods

		/// <summary>
		/// Each editor is built once per id from the selected process's Extras and from PluginData.
		/// SelectedProcess must be non-null and PluginData set before the first request for an id,
		/// and SetProcess empties the cache.
		/// </summary>
		private object GetUI(string id)
		{
			object ui;
			if (!_dicUi.TryGetValue(id, out ui))
			{
				ui = ProcessConverter.Convert(id, ProcessConverterParams.ProcessUI, SelectedProcess.Extras, PluginData);
				_dicUi[id] = ui;
			}
			return ui;
		}

		private void OnSelectedProcessChanged()
		{
			var sp = SelectedProcess;
			if (sp == null) return;

			var id = sp.Id;
			var ui = GetUI(id);

			if (ProcessesUtilsGui.IsProcessNeedGraph(id))
			{
				ProcessWithGraph.PluginUI = ui;
				ProcessWithGraph.SetMain(true);
				ProcessEditControl = ProcessWithGraph;
			}
			else
			{
				ProcessEditControl = ui;
			}

			if (ProcessEditControl == ProcessWithGraph)
			{
				ProcessWithGraph.SetMain(true);
			}
		}

		public void Register(UniversalStorage storage, string id)
		{
			ProcessWithGraph.Register(storage, id);
		}
		public void SetProcess(string id, ChromatogramPackage chromatogramPackage)
		{
			// Clearing the cache stops editors built for the previous package from being reused.
			_dicUi.Clear();

			ViewType = SingleProcessViewType.Process;

			var p = new Processes();
			var pluginData = new PluginData {Package = chromatogramPackage, Processes = p};

			var ps = Storage.ProjectSettings.ProcessSettings;

			SingleProcess = new Process { Id = id, Extras = ps[id] };

			// _init runs before the report decision, so whatever it puts into ReportTemplates
			// decides whether a report process is added.
			_init(SingleProcess, pluginData);
			p.Add(SingleProcess);

			NeedReportProcess = pluginData.ReportTemplates.Count > 0;
			if (NeedReportProcess)
			{
				// Report settings are kept under "Report_" followed by the process id, for example
				// "Report_X" for a process with id "X".
				ReportProcess = new Process { Id = "Rennodex.Chromatogram.SmartReport.Process", Extras = ps["Report_" + id] };

				p.Add(ReportProcess);
			}
			else
			{
				ReportProcess = null;
			}

			// PluginData is assigned before SelectedProcess because selecting a process builds its
			// editor from PluginData.
			PluginData = pluginData;
			SelectedProcess = SingleProcess;
		}

		private bool _needReportProcess;
		public bool NeedReportProcess
		{
			get { return _needReportProcess; }
			set
			{
				_needReportProcess = value;
				OnPropertyChanged("NeedReportProcess");
			}
		}

		public void SetMain(bool value)
		{
			ProcessWithGraph.SetMain(value);
		}
		/// <summary>
		/// Does nothing when no report process was added.
		/// </summary>
		public void EnableReportProcess(bool value)
		{
			var rp = ReportProcess;
			if (rp == null) return;
			rp.IsEnabled = value;
		}

		#endregion

		#region Commands

		private void CreateCommands()
		{
			ChangeView = Analytic31Command.CreateCommand(a => ChangeViewExecute());
		}

		private void ChangeViewExecute()
		{
			// Each branch flips ViewType and selects the matching process; any other view type
			// leaves everything unchanged.
			switch (ViewType)
			{
				case SingleProcessViewType.Process:
					ViewType = SingleProcessViewType.Report;
					SelectedProcess = _reportProcess;
					break;
				case SingleProcessViewType.Report:
					ViewType = SingleProcessViewType.Process;
					SelectedProcess = _singleProcess;
					break;
			}
		}

		public IAnalytic31Command ChangeView { get; set; }

		#endregion

	}
}
