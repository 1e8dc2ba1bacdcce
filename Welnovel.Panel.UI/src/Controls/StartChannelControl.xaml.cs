/*
 * Shows one numbered start channel of the active instrument and lets the user start, stop or
 * launch analytics on it. Setting ChannelIndex rebuilds the control's bindings in code against
 * ProfileManager.Instance: the grid's data context, its visibility through
 * ControlVisibilityConverter and the time text through StageTimeConverter. Command handlers read
 * ChannelIndex on the UI thread and queue the profile work through
 * PanelThreadHelper.QueueUserWorkItem. The remaining converters turn an InstrumentStage or binding
 * values into visibilities and brushes for the XAML.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Properties;
using Welnovel.CommonSettingsLibrary;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI.Controls
{
	/// <summary>
	/// Логика взаимодействия для StartChannelControl.xaml
	/// </summary>
	public partial class StartChannelControl
	{
		/// <summary>
		/// One-based channel number; the bindings subtract one to index the zero-based Stage and
		/// Time lists, so ChannelIndex 3 reads Stage[2] and Time[2].
		/// </summary>
		public int ChannelIndex
		{
			get { return (int)GetValue(ChannelIndexProperty); }
			set { SetValue(ChannelIndexProperty, value); }
		}

		/// <summary>
		/// Builds new bindings rather than updating old ones, so the data context, visibility and
		/// time text always change together; the index comes from the control, not the event args,
		/// which is what lets the constructor call this with empty args.
		/// </summary>
		private static void ChannelIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as StartChannelControl;
			if (control == null)
				return;

			// обновляем бинд данных
			BindingBase binding = new Binding(String.Format("ActiveProfile.Instrument.Stage[{0}]", control.ChannelIndex - 1))
			{
				Source = ProfileManager.Instance
			};
			control.Grid.SetBinding(DataContextProperty, binding);

			// обновляем бинд видимости
			var multiBinding = new MultiBinding
			{
				Converter = new ControlVisibilityConverter { ChannelIndex = control.ChannelIndex }
			};
			// Order matters: ControlVisibilityConverter reads the channel count as values[0] and
			// the connection flag as values[1].
			multiBinding.Bindings.Add(new Binding("ActiveProfile.Instrument.StartChannelsCount")
			{
				Source = ProfileManager.Instance
			});
			multiBinding.Bindings.Add(new Binding("ActiveProfile.Instrument.IsConnected")
			{
				Source = ProfileManager.Instance
			});
			control.Grid.SetBinding(VisibilityProperty, multiBinding);

			// обновляем бинд для оставшегося времени
			binding = new MultiBinding
			{
				Converter = new StageTimeConverter()
			};
			((MultiBinding)binding).Bindings.Add(new Binding(String.Format("ActiveProfile.Instrument.Time[{0}]", control.ChannelIndex - 1))
			{
				Source = ProfileManager.Instance
			});
			((MultiBinding)binding).Bindings.Add(new Binding(String.Format("ActiveProfile.Instrument.Time[{0}].TotalMinutes", control.ChannelIndex - 1))
			{
				Source = ProfileManager.Instance
			});
			((MultiBinding)binding).Bindings.Add(new Binding("ShowFullTime")
			{
				Source = CSLStorage.Settings
			});
			// StageTimeConverter receives the time as values[0], its total minutes as values[1]
			// and the ShowFullTime setting as values[2].
			control.TbxTime.SetBinding(TextBlock.TextProperty, binding);
		}

		/// <summary>
		/// A change callback runs only when the value differs from the current one, so leaving the
		/// default of 1 never triggers it; the constructor calls it for that case.
		/// </summary>
		public static readonly DependencyProperty ChannelIndexProperty =
			DependencyProperty.Register("ChannelIndex", typeof(int),
			typeof(StartChannelControl), new FrameworkPropertyMetadata(1, ChannelIndexChanged));

		public Visibility ButtonsVisibility
		{
			get { return (Visibility)GetValue(ButtonsVisibilityProperty); }
			set { SetValue(ButtonsVisibilityProperty, value); }
		}

		public static readonly DependencyProperty ButtonsVisibilityProperty =
			DependencyProperty.Register("ButtonsVisibility", typeof(Visibility),
			typeof(StartChannelControl), new PropertyMetadata(Visibility.Visible));

		public Visibility TextVisibility
		{
			get { return (Visibility)GetValue(TextVisibilityProperty); }
			set { SetValue(TextVisibilityProperty, value); }
		}

		public static readonly DependencyProperty TextVisibilityProperty =
			DependencyProperty.Register("TextVisibility", typeof(Visibility),
			typeof(StartChannelControl), new PropertyMetadata(Visibility.Visible));

		public StartChannelControl()
		{
			// Must run first: ChannelIndexChanged sets bindings on the Grid and TbxTime elements
			// created here.
			InitializeComponent();

			// заодно обновим и видимость контрола, по умолчанию ноль каналов, контрол скрывается
			ChannelIndexChanged(this, new DependencyPropertyChangedEventArgs());
		}

		/// <summary>
		/// Start is disabled without an active profile and instrument, and while any task manager
		/// or the scheduler reports busy.
		/// </summary>
		private void StartCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ProfileManager.Instance.ActiveProfile != null
				&& ProfileManager.Instance.ActiveProfile.Instrument != null
				&& !ProfileManager.Instance.ActiveProfile.TaskManagers.Any(tm => tm.IsBusy)
				&& !ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.IsBusy;
		}

		private void StartCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// сообщили первое: это клик на кнопку старт
			EventsLogger.Info(this, "Нажали на кнопку СТАРТ Анализа");
			if (ProfileManager.Instance.ActiveProfile == null) return;

			// Copied on the UI thread because the queued lambda runs on another thread, where
			// reading a dependency property is not allowed.
			var channelIndex = ChannelIndex;
			PanelThreadHelper.QueueUserWorkItem(() => ProfileManager.Instance.ActiveProfile.StartAnalysis(channelIndex));
		}

		private void StopCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void StopCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			EventsLogger.Info(this, String.Format("Нажали на кнопку СТОП Анализа по каналу {0}", ChannelIndex));
            // Nothing stops until the user confirms; the first action runs on confirm and queues
            // StopAnalysis, the second runs on cancel and only logs.
            MessageHelper.Confirm(String.Format(Properties.Resources.StartChannelControl_StopCommandConfirmation, ChannelIndex), Ph.P(), () =>
			{
				EventsLogger.Info(this, "Подтверждена остановка анализа на канале {0}", ChannelIndex);
				if (ProfileManager.Instance.ActiveProfile == null) return;
				var channelIndex = ChannelIndex;
				PanelThreadHelper.QueueUserWorkItem(() => ProfileManager.Instance.ActiveProfile.StopAnalysis(channelIndex));
			},
			() => EventsLogger.Info(this, "Отменена остановка анализа на канале {0}", ChannelIndex));
		}

		/// <summary>
		/// Acts only on a double click, queuing one work item per session whose zero-based
		/// StartChannel matches this channel; StartAnalyticCommandExecuted runs the same loop
		/// without the click check.
		/// </summary>
		private void MouseClick(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount != 2)
				return;

			var profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;

			foreach (var session in profile.Sessions.Items.Where(s => s.StartChannel == ChannelIndex - 1))
			{
				// Per-iteration copy so each queued lambda holds its own session.
				var s = session;
				PanelThreadHelper.QueueUserWorkItem(() =>
				{
					MessageHelper.PopupMessage(String.Format(Properties.Resources.LaunchingAnalytic, s.Analytic), Ph.P(), 0xFF91CCEB);
					ProfileManager.Instance.ActiveProfile.StartSession(s);
					MessageHelper.PopupMessage(String.Empty, Ph.P(), 0xFFFF0000);
				});
			}
		}

		private void StartAnalyticCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;

			foreach (var session in profile.Sessions.Items.Where(s => s.StartChannel == ChannelIndex - 1))
			{
				var s = session;
				PanelThreadHelper.QueueUserWorkItem(() =>
				{
					MessageHelper.PopupMessage(String.Format(Properties.Resources.LaunchingAnalytic, s.Analytic), Ph.P(), 0xFF91CCEB);
					ProfileManager.Instance.ActiveProfile.StartSession(s);
					MessageHelper.PopupMessage(String.Empty, Ph.P(), 0xFFFF0000);
				});
			}
		}
	}

	/// <summary>
	/// Visible only for the UnloadBlock stage; a null or non-stage value collapses.
	/// </summary>
	class StopVisibilityConverter : ConverterBase<StopVisibilityConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!(value is InstrumentStage)) return Visibility.Collapsed;
			try
			{
				return (InstrumentStage)value == InstrumentStage.UnloadBlock ? Visibility.Visible : Visibility.Collapsed;
			}
			catch
			{
				return Visibility.Visible;
			}
		}

		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}

	/// <summary>
	/// ReadyBrush for the Null and Ready stages, NotReadyBrush for any other stage, and null for a
	/// value that is not a stage.
	/// </summary>
	class ButtonBrushConverter : IValueConverter
	{
		public System.Windows.Media.Brush ReadyBrush { get; set; }
		public System.Windows.Media.Brush NotReadyBrush { get; set; }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				if (!(value is InstrumentStage))
					return null;

				return (InstrumentStage)value == InstrumentStage.Null || (InstrumentStage)value == InstrumentStage.Ready
					? ReadyBrush
					: NotReadyBrush;
			}
			catch { }
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}

		#endregion
	}

	class StopButtonVisibilityConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		/// <summary>
		/// Requires two values but reads only values[0]; a non-stage value counts as stage 0, and
		/// only UnloadBlock shows the button.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values.Length < 2)
				return Visibility.Collapsed;
			var state = (InstrumentStage)(values[0] is InstrumentStage ? (int)(InstrumentStage)values[0] : 0);
			return state == InstrumentStage.UnloadBlock
				? Visibility.Visible
				: Visibility.Collapsed;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return new object[0];
		}

		#endregion
	}

	/// <summary>
	/// Visible only when the channel count reaches ChannelIndex and the instrument is connected:
	/// with StartChannelsCount 2, channel 2 shows (2 &gt;= 2) and channel 3 collapses.
	/// </summary>
	class ControlVisibilityConverter : MultiConverterBase<ControlVisibilityConverter>
	{
		public int ChannelIndex { get; set; }

		public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Fewer than two values leaves the target unchanged, while any unresolved source value
			// hides the control.
			if (values.Length < 2)
				return Binding.DoNothing;
			if (values.Any(v => v == DependencyProperty.UnsetValue))
				return Visibility.Collapsed;
			return (System.Convert.ToInt32(values[0]) >= ChannelIndex) && values[1] is bool && (bool)values[1]
				? Visibility.Visible
				: Visibility.Collapsed;
		}
	}

	class StageTimeConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values.Any(v => v == DependencyProperty.UnsetValue))
				return Binding.DoNothing;
			// With ShowFullTime true the time is shown by its hh, mm and ss parts; otherwise the
			// total minutes fill the StartChannelControl_StageTime resource format.
			return values[2] is bool && (bool)values[2]
				? String.Format("{0:hh} : {0:mm} : {0:ss}", values[0])
				: String.Format(Resources.StartChannelControl_StageTime, values[1]);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
