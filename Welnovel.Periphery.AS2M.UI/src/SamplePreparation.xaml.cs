using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.PeripheryPlugin.Common.UI;
using PluginCommand = Welnovel.PeripheryPlugin.Common.UI.PluginCommand;

namespace Welnovel.Periphery.AS2M.UI
{
	/// <summary>
	/// Панель настроек этапа подготовки образца.
	/// </summary>
	public partial class SamplePreparation : UserControl, INotifyPropertyChanged, IStageControl
	{
		private SamplePreparationStage _samplePreparationStage;

		/// <summary>
		/// Stage подготовки образца.
		/// </summary>
		public SamplePreparationStage SamplePreparationStage
		{
			get { return _samplePreparationStage; }
			set
			{
				_samplePreparationStage = value;
				// With a null stage the old ItemsSource stays on both columns; only the stage
				// reference is cleared. Both columns share one Vials collection, so "from" and
				// "to" offer the same choices.
				if (value != null)
					from.ItemsSource = to.ItemsSource = value.Vials;
				OnPropertyChanged("SamplePreparationStage");
			}
		}

		/// <summary>
		/// Событие изменения свойства.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Уведомить клиента об изменении свойства.
		/// </summary>
		/// <param name="propertyName">Имя измененного свойства.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		public SamplePreparation()
		{
			InitializeComponent();
			CreateCommands();
		}

		/// <summary>
		/// Установить источник данных.
		/// </summary>
		/// <param name="stage">Новый источник данных.</param>
		public void SetStage(object stage) { SamplePreparationStage = stage as SamplePreparationStage; }

		private void CreateCommands()
		{
			// Both commands are enabled only while a stage is set, which keeps the handlers from
			// dereferencing a null stage.
			Add = PluginCommand.CreatePluginCommand(AddExecuted, a => SamplePreparationStage != null,
					"AddInstrSmallIcon", "AddInstrSmallDisabledIcon", "Добавить", Analytic31CommandType.Tool);
			Remove = PluginCommand.CreatePluginCommand(RemoveExecuted, a => SamplePreparationStage != null,
					"DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon", "Удалить", Analytic31CommandType.Tool);
		}

		/// <summary>
		/// Команда создания нового раздела.
		/// </summary>
		public IPluginCommand Add { get; private set; }

		private void AddExecuted(object obj) { SamplePreparationStage.AddNewPart(); }

		/// <summary>
		/// Команда удаления раздела.
		/// </summary>
		public IPluginCommand Remove { get; private set; }

		private void RemoveExecuted(object obj)
		{
			// The selection is copied to an array first, because removing parts changes
			// SelectedItems while the loop runs.
			var indexes = dGrid.SelectedItems.Cast<SamplePreparationPart>().ToArray();
			// With no rows selected, RemovePart receives null, so what happens then depends on the
			// stage.
			if (!indexes.Any()) SamplePreparationStage.RemovePart(null);
			foreach (var index in indexes) { SamplePreparationStage.RemovePart(index); }
		}
	}
}
