/*
 * Code-behind for the scheduler page: one shared instance whose Scheduler property is bound to the
 * active profile's scheduler, plus Start, Stop and Pause command handlers and a slot for plugin
 * commands. When the bound scheduler changes, its PropertyChanged subscription moves from the old
 * scheduler to the new one, and each property change calls CommandInvalidator.Raise. Reset drops
 * the shared instance so the next Instance call builds a fresh page.
 */
namespace Welnovel.Panel.UI.Pages
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;

	using Welnovel.Converter.Logger;
	using Welnovel.Panel.Common.Helpers;
	using Welnovel.Panel.Common.Primitives.Helpers;
	using Welnovel.Panel.Peripheral.Common.UI;
	using Welnovel.Panel.Profile;
	using Welnovel.Panel.Scheduler.Model;
	using Welnovel.Panel.Scheduler.UI.UserControls;
	using Welnovel.Panel.UI.Common.Helpers;
	using Welnovel.Panel.UI.Properties;

	using Model = Welnovel.Panel.Scheduler.Model;

	/// <summary>
	/// Страница планировщика
	/// </summary>
	public partial class SchedulerPage : IPanelPage, ISchedulerControlHost
	{
		#region Свойства

		/// <summary>
		/// Планировщик хроматографа
		/// </summary>
		public static readonly DependencyProperty SchedulerProperty =
			DependencyProperty.Register(
				"Scheduler",
				typeof(Model.Scheduler),
				typeof(SchedulerPage),
				new FrameworkPropertyMetadata(
					null,
					SchedulerChanged));

		private static void SchedulerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is SchedulerPage))
				return;

			// Unsubscribing the old scheduler first stops a replaced scheduler from still reaching
			// the handler; a null side is just skipped.
			var oldScheduler = e.OldValue as Model.Scheduler;
			if (oldScheduler != null)
				oldScheduler.PropertyChanged -= SchedulerPropertyChanged;

			var newScheduler = e.NewValue as Model.Scheduler;
			if (newScheduler != null)
				newScheduler.PropertyChanged += SchedulerPropertyChanged;
		}

		/// <summary>
		/// The handler is static and keeps no page reference, so the subscription does not tie a
		/// scheduler to one page instance.
		/// </summary>
		private static void SchedulerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			CommandInvalidator.Raise();
		}

		/// <summary>
		/// Планировщик хроматографа
		/// </summary>
		public Model.Scheduler Scheduler
		{
			get { return (Model.Scheduler)GetValue(SchedulerProperty); }
			set { SetValue(SchedulerProperty, value); }
		}

		#endregion

		#region Конструкторы

		internal static SchedulerPage _instance;
		private SchedulerPage()
		{
			InitializeComponent();

			// The path from ProfileManager.Instance supplies the active profile's scheduler; a
			// null value arrives when any step of the path is null.
			SetBinding(SchedulerProperty, new Binding("ActiveProfile.SchedulerManager.Scheduler")
			{
				Source = ProfileManager.Instance
			});
		}

		#endregion

		#region IPanelPage members

		/// <summary>
		/// Контрол, который необходимо отображать на внешней вкладке.
		/// </summary>
		public FrameworkElement ExternalControl
		{
			// ExtControl is removed from its Panel parent, if it has one, since a WPF element can
			// have only one parent; the caller can then place it on the external tab.
			get
			{
				(ExtControl.Parent as Panel)?.Children.Remove(ExtControl);
				return ExtControl;
			}
		}

		/// <summary>
		/// Текущий ключ справки страницы
		/// </summary>
		public string CurrentHelpKey
		{
			get { return "Scheduler"; }
		}

		/// <summary>
		/// Сбросить состояние страницы
		/// </summary>
		public void Reset()
		{
			// DataContext is cleared through PanelThreadHelper.BeginInvoke, while the shared
			// instance is dropped immediately.
			PanelThreadHelper.BeginInvoke(() =>
			{
				DataContext = null;
			});

			_instance = null;
		}

		/// <summary>
		/// Экземпляр страницы
		/// </summary>
		public new static SchedulerPage Instance
		{
			get
			{
				// Created on first access and again after Reset.
				return _instance ?? (_instance = new SchedulerPage());
			}
		}

		#endregion

		#region Обработчики интерфейса

		private void CommandStartCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			var profile = ProfileManager.Instance.ActiveProfile;
            // Busy and paused gives true, busy and not paused gives false, and an idle scheduler
            // gives true.
            e.CanExecute = profile != null && (!profile.SchedulerManager.Scheduler.IsBusy || profile.SchedulerManager.Scheduler.IsPaused);
        }

		private void CommandStartExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			EventsLogger.Info(this, "Нажали кнопку СТАРТ ПЛАНИРОВЩИКА");

			var profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
                return;
		    
            var scheduler = profile.SchedulerManager.Scheduler;
		    
            // Peripheral storage raises its saving notice before the engine starts.
            profile.PeripheralStorage.RaiseSaving();
			scheduler.Engine.Start(true);
		}

		private void CommandStopCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ProfileManager.Instance.ActiveProfile != null && ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.IsBusy;
		}

		private void ComamndStopExecuted(object sender, ExecutedRoutedEventArgs e)
		{
            // Stop asks for confirmation first; the cancel action does nothing.
            Welnovel.Panel.Common.Helpers.MessageHelper.Confirm(
                    Properties.Resources.StopScheduler,
                    Ph.P(),
                    () =>
                    {
                        // On confirmation the stop runs in a work item queued by
                        // PanelThreadHelper, and the active profile is looked up again at that
                        // time.
                        PanelThreadHelper.QueueUserWorkItem(() =>
                        {
                            EventsLogger.Info(this, "Нажали кнопку СТОП ПЛАНИРОВЩИКА");
                            ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.Engine.Stop(false);
                        });
                    },
                    () =>
                    {
                    }
                );
        }

		private void CommandPauseCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Pause depends only on IsBusy, so it stays enabled while already paused;
			// SchedulerPauseButtonVisibilityConverter gives Collapsed for that state.
			e.CanExecute = ProfileManager.Instance.ActiveProfile != null && ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.IsBusy;
		}

		private void CommandPauseExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			EventsLogger.Info(this, "Нажали кнопку ПАУЗА ПЛАНИРОВЩИКА");
			ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.Engine.Pause();
		}

		/// <summary>
		/// Обновление плагин-команд
		/// </summary>
		/// <param name="commands">Команды</param>
		public void UpdateCommands(System.Collections.Generic.IEnumerable<object> commands)
		{
			PluginCommands.ItemsSource = commands;
		}

		#endregion
	}
}
