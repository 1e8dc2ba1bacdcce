/*
 * Code-behind for the service operations page, one shared instance like the scheduler page, whose
 * handlers drive the ServiceOperations singleton: adding, removing, selecting, saving, starting
 * and stopping operations and adding events to the active one. Operations get the instrument from
 * the page's DataContext, both when added and all together whenever the DataContext changes. Start
 * and stop are also written to the instrument audit.
 */
namespace Welnovel.Panel.UI.Pages
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using Welnovel.Panel.Common.Helpers;
	using Welnovel.Panel.Common.Primitives.Helpers;
	using Welnovel.Panel.ServiceOperations;

	/// <summary>
	/// Страница сервисных операций
	/// </summary>
	public partial class ServiceOperationsPage : IPanelPage
    {
	    #region Конструкторы

		internal static ServiceOperationsPage _instance;
		private ServiceOperationsPage()
		{
			InitializeComponent();
		}

		#endregion

		#region IPanelPage members

		/// <summary>
		/// Контрол, который необходимо отображать на внешней вкладке.
		/// </summary>
		public FrameworkElement ExternalControl
		{
			get
			{
				// Detaches ExtControl from GrdMain so it can be hosted on the external tab.
				GrdMain.Children.Remove(ExtControl);

				return ExtControl;
			}
		}

		/// <summary>
		/// Текущий ключ справки страницы
		/// </summary>
		public string CurrentHelpKey
		{
			get { return "ServiceOperations"; }
		}

		/// <summary>
		/// Сбросить состояние страницы
		/// </summary>
		public void Reset()
		{
			// As on the scheduler page, DataContext is cleared through BeginInvoke while the
			// shared instance is dropped at once.
			PanelThreadHelper.BeginInvoke(() =>
			{
				DataContext = null;
			});

			_instance = null;
		}

		/// <summary>
		/// Экземпляр страницы
		/// </summary>
		public new static ServiceOperationsPage Instance
		{
			get
			{
				return _instance ?? (_instance = new ServiceOperationsPage());
			}
		}

		#endregion

		#region Обработчики интерфейса

		private void AddOperationCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void AddOperationExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var operation = ServiceOperations.Instance.AddNewOperation();

			// A new operation gets the current instrument right away; without a chromatograph
			// state as DataContext it stays uninitialized.
			InitOperation(operation);
		}

		private void RemoveOperationCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ServiceOperations.Instance.ActiveOperation != null;
		}

		private void RemoveOperationExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ServiceOperations.Instance.RemoveOperation(ServiceOperations.Instance.ActiveOperation);
		}

		private void PageDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Re-initializes every operation with the new instrument; when DataContext becomes
			// null, as after Reset, InitOperation returns early for each.
			ServiceOperations.Instance.Operations.ProcessAll(InitOperation);
		}

		private void InitOperation(ServiceOperation operation)
		{
			var state = DataContext as Analysing.ChromatographState<Profile.Profile>;
			if (state == null)
				return;

			operation.Init(state.Instrument);
		}

		private void CommandSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void CommandSaveExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ServiceOperations.Instance.Save();
		}

		private void AddEventClick(object sender, RoutedEventArgs e)
		{
			var operation = ServiceOperations.Instance.ActiveOperation;
			if (operation == null)
				return;

			var element = sender as FrameworkElement;
			if (element == null)
				return;

			var serviceOperationEvent = element.DataContext as ServiceOperationEvent;
			if (serviceOperationEvent == null)
				return;

			// The clicked element's DataContext is the event template; the result of
			// CreateInstance is appended, not the template itself, and nothing happens without an
			// active operation.
			operation.Events.Add(serviceOperationEvent.CreateInstance());
		}

		private void CommandStartCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ServiceOperations.Instance.ActiveOperation != null;
		}

		private void CommandStartExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var activeOperation = ServiceOperations.Instance.ActiveOperation;
			if (activeOperation == null)
				return;

			activeOperation.Start();
			Auditing.InstrumentAudit.Start(Properties.Resources.ServiceOperationStartLog, activeOperation.Name);
		}

		private void CommandStopCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stop needs an active operation that is busy, while Start and Remove need only an
            // active one.
            e.CanExecute = ServiceOperations.Instance.ActiveOperation != null && ServiceOperations.Instance.ActiveOperation.IsBusy;
		}

		private void CommandStopExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var activeOperation = ServiceOperations.Instance.ActiveOperation;
			if (activeOperation == null)
				return;

			activeOperation.Stop();
			// The audit entry uses the stop log text with the operation name.
			Auditing.InstrumentAudit.Start(Properties.Resources.StopOfTheServiceOperationLog, activeOperation.Name);
		}

		private void CommandSelectOperationExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var element = e.OriginalSource as FrameworkElement;
			if (element == null)
				return;

			var operation = element.DataContext as ServiceOperation;
			if (operation == null)
				return;
			
			// The operation comes from the DataContext of the element that raised the command;
			// this handler sets only IsSelected and does not touch ActiveOperation directly.
			operation.IsSelected = true;
		}

		#endregion
	}
}
