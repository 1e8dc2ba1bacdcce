/*
 * Shows a progress line for a busy task manager, refreshed once per second while the control is
 * loaded. A thread-pool timer calls UpdateStatus, which runs GetStatus through the control's
 * dispatcher so the Status dependency property is set on the UI thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.TaskManager;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Controls
{
	/// <summary>
	/// Логика взаимодействия для TaskManagerStatusControl.xaml
	/// </summary>
	public partial class TaskManagerStatusControl
	{
		public TaskManager.TaskManager TaskManager
		{
			get { return (TaskManager.TaskManager)GetValue(TaskManagerProperty); }
			set { SetValue(TaskManagerProperty, value); }
		}

		public static readonly DependencyProperty TaskManagerProperty =
			DependencyProperty.Register("TaskManager", typeof(TaskManager.TaskManager), typeof(TaskManagerStatusControl), new PropertyMetadata(null));

		public TaskManagerStatusControl()
		{
			InitializeComponent();
		}

		public string Status
		{
			get { return (string)GetValue(StatusProperty); }
			set { SetValue(StatusProperty, value); }
		}

		public static readonly DependencyProperty StatusProperty =
			DependencyProperty.Register("Status", typeof(string), typeof(TaskManagerStatusControl), new PropertyMetadata(null));

		private const int UpdateInterval = 1000;
		private Timer _timer;

		private void UpdateStatus(object state)
		{
			Dispatcher.Invoke((Action)(() =>
			{
				Status = GetStatus();
			}));
		}

		/// <summary>
		/// Returns null when any piece is missing: no profile, an idle task manager, no current
		/// event, an instrument without periphery support, or a first plugin with no analyses.
		/// CurrentAnalysis is shown one-based, so 0 of 5 reads as 1 of 5.
		/// </summary>
		private string GetStatus()
		{
			var profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return null;
			var tm = TaskManager;
			if (tm == null || !tm.IsBusy)
				return null;
			if (tm.CurrentEvent == null)
				return null;
			var ps = profile.Instrument as IPeripherySupport;
			if (ps == null)
				return null;
			var p = ps.PeripheryProcessor.Plugins.ToArray().FirstOrDefault();
			if (p == null || p.AnalysesCount == 0)
				return null;
			return string.Format(Properties.Resources.TaskManagerStatusControl_GetStatus, tm.CurrentEvent.Name,
				p.CurrentAnalysis + 1, p.AnalysesCount);
		}

		private void StatusControlLoaded(object sender, RoutedEventArgs e)
		{
			// Stopping first keeps a repeated Loaded from leaving an older timer running.
			StopTimer();
			StartTimer();
		}

		private void StatusControlUnLoaded(object sender, RoutedEventArgs e)
		{
			StopTimer();
		}

		private void StartTimer()
		{
			_timer = new Timer(UpdateStatus);
			// Due time 0 gives an immediate first update, then one every UpdateInterval
			// milliseconds.
			_timer.Change(0, UpdateInterval);
		}

		private void StopTimer()
		{
			if (_timer == null)
				return;
			_timer.Dispose();
			_timer = null;
		}
	}
}
