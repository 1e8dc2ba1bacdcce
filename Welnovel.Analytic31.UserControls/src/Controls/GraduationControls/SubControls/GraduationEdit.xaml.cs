/*
 * Adds the chromatograms selected in the graduation project viewer to the current view's
 * chromatogram package, loading them one at a time. The Add command runs
 * AddGraduationChromatograms, which builds a queue of chromatogram ids in a
 * GraduationDataProviderArgs, subscribes to the provider's Loaded event and starts the first
 * asynchronous load. Each DataProviderLoaded callback merges the loaded chromatogram into the
 * package captured in the args, then starts the next id with the same args. When the queue is
 * empty it unsubscribes, clears IsLoading and refreshes commands. _projectViewer follows
 * DataContext changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using IChromatogramInfo = Welnovel.Analytic31.CommonClasses.IChromatogramInfo;
using LoadOptions = Welnovel.Analytic31.CommonClasses.LoadOptions;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls
{
	/// <summary>
	/// Логика взаимодействия для GraduationEdit.xaml
	/// </summary>
	public partial class GraduationEdit : INotifyPropertyChanged
	{
		/// <summary>
		/// Graduation project viewer taken from the DataContext; it is null when the context is not
		/// an IAnalytic31ViewGui, and then Add cannot execute.
		/// </summary>
		private IAnalytic31ProjectViewer _projectViewer;
		/// <summary>
		/// Backing field for IsLoading.
		/// </summary>
		private bool _isLoading;
		public GraduationEdit()
		{
			InitializeComponent();
			CreateCommands();
		}

		public static readonly DependencyProperty SelectedChromatogramsProperty =
			DependencyProperty.Register("SelectedChromatograms", typeof(List<Chromatogram.Model.Chromatogram>),
				typeof(GraduationEdit), new PropertyMetadata(null));

		public List<Chromatogram.Model.Chromatogram> SelectedChromatograms
		{
			get { return (List<Chromatogram.Model.Chromatogram>)GetValue(SelectedChromatogramsProperty); }
			set { SetValue(SelectedChromatogramsProperty, value); }
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			//Если датаконтекст станет null, то приведеник вернёт null.
			IAnalytic31ViewGui viewGui = DataContext as IAnalytic31ViewGui;
			_projectViewer = viewGui == null
				? null
				: viewGui.GraduationProjectViewer;
		}

		#region INotifyPropertyChanged members
		public event PropertyChangedEventHandler PropertyChanged;

		[System.ComponentModel.Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region commands

		private void CreateCommands()
		{
			// Add is enabled by AddGraduationChromatogramsCanExecute; its tooltip and text come
			// from localized resources.
			Add = Analytic31Command.CreateCommand(a => AddGraduationChromatograms(), a => AddGraduationChromatogramsCanExecute(),
				"ElementDownIcon", "ElementDownDisabledIcon", Properties.Resources.GraduationEdit_CreateCommands_Добавить_хроматограммы_в_градуировку).SetText(Properties.Resources.GraduationEdit_CreateCommands_Добавить, false);
		}

		#endregion

		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				_isLoading = value;
				OnPropertyChanged("IsLoading");
			}
		}

		public IAnalytic31Command Add { get; private set; }


		private bool AddGraduationChromatogramsCanExecute()
		{
			// Blocks a second run while a load sequence is still working through its queue, and
			// requires a non-empty selection and a view context.
			return !IsLoading && _projectViewer != null && _projectViewer.SelectedItems.Any() &&
				   DataContext is IAnalytic31View;
		}

		private void AddGraduationChromatograms()
		{
			IAnalytic31View view = DataContext as IAnalytic31View;
			if (view == null)
				return;
			ChromatogramPackage package = view.ChromatogramPackage;
			if (package == null)
				return;

			// IsLoading is set before any load starts, so Add cannot execute again while the queue
			// is being worked off.
			IsLoading = true;

			//Перезагружаем данные
			List<IChromatogramInfo> selectedItems = _projectViewer.SelectedItems;
			// The handler stays attached until the queue drains, and DataProviderLoaded detaches
			// it then.
			var dataProvider = view.CreateDataProvider();
			dataProvider.Loaded += DataProviderLoaded;
			//Добавляем хроматограммы на вход
			var args = new GraduationDataProviderArgs(this, LoadOptions.Full, package);
			// Example: selected items with ids A, B, C give NeedToLoad [A, B, C]; GetNext below
			// passes A to the provider and leaves [B, C] for the Loaded callbacks.
			foreach (IChromatogramInfo item in selectedItems)
				args.NeedToLoad.Add(item.Id);
			if (args.NeedToLoad.Any())
			{
				// The same args instance is passed along, so each Loaded callback finds the
				// remaining queue and the target package in it.
				dataProvider.AsyncLoad(args.GetNext(), args);
			}
		}

		private void DataProviderLoaded(object sender, FinishedDataProviderArgs args)
		{
			//Делаем привйдение аргументов к аргументам ГУИ
			GraduationDataProviderArgs guiArgs = args.Args as GraduationDataProviderArgs;
			// Results whose arguments are not GraduationDataProviderArgs, or that were started by
			// another control, are ignored.
			if (guiArgs == null)
				return;
			//Проверяем, что источник дейтвительно этот гуи
			if (guiArgs.OriginalSource != this)
				return;

			IDataProvider dataProvider = (IDataProvider)sender;

			// A failed load is not retried; the chain still moves on to the next id.
			if (args.IsSuccessful)
			{
				//Получем загруженный пакет, в который нам надо перегрузить данные
				ChromatogramPackage originalPackage = guiArgs.ChromatogramPackage;
				// The target is the package captured when the command ran, not the one the view
				// holds now.
				ChromatogramPackage loadedPackage = args.ChromatogramPackage;
				GuiUtils.Invoke(() =>
								originalPackage.AddToCollection(loadedPackage.Chromatogram, true));
			}

			// Each finished load starts exactly one further load, so the ids are loaded one after
			// another.
			if (guiArgs.NeedToLoad.Any())
			{
				//Запускаем следующий сбор данных
				dataProvider.AsyncLoad(guiArgs.GetNext(), guiArgs);
				return;
			}

			//Если закончили загрузку
			dataProvider.Loaded -= DataProviderLoaded;
			IsLoading = false;
			// Refreshes command state so Add is re-evaluated now that IsLoading is false.
			GuiUtils.RefreshCommands();
		}


	}

	/// <summary>
	/// Load arguments that carry the target package and the queue of chromatogram ids still to
	/// load; one instance lasts for a whole load sequence.
	/// </summary>
	public class GraduationDataProviderArgs : DataProviderArgsEx
	{
		public GraduationDataProviderArgs(object originalSource, LoadOptions loadOptions, ChromatogramPackage chromatogramPackage)
			: base(originalSource, loadOptions)
		{
			ChromatogramPackage = chromatogramPackage;
			NeedToLoad = new List<string>();
		}

		public ChromatogramPackage ChromatogramPackage { get; private set; }

		public List<string> NeedToLoad { get; private set; }

		/// <summary>
		/// Takes the first queued id and removes it from the queue. For example, [B, C] returns B
		/// and leaves [C]. An empty queue returns null.
		/// </summary>
		public string GetNext()
		{
			string next = NeedToLoad.FirstOrDefault();
			if (!string.IsNullOrEmpty(next))
				NeedToLoad.Remove(next);
			return next;
		}
	}

}
