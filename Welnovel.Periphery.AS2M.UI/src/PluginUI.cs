using System.Collections.Generic;
using System.Linq;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common.UI;

namespace Welnovel.Periphery.AS2M.UI
{
	/// <summary>
	/// Описывает класс плагина.
	/// </summary>
	public class PluginUI : IPeripheralPluginUI, IPluginMetadata
	{
		/// <summary>
		/// Идентификатор плагина.
		/// </summary>
		public string Id { get { return "Welnovel.Periphery.AS2M"; } }

		/// <summary>
		/// Получает вкладки плагина.
		/// </summary>
		/// <returns>Список вкладок.</returns>
		public IEnumerable<ITabControl> GetTabControls() { return new List<ITabControl>(ASControls.GetDefaultTabControls(true)) { new ServiceUI(DagType.AS2M) }.ToArray(); }

		/// <summary>
		/// Получает набор колонок.
		/// </summary>
		/// <returns>Набор колонок.</returns>
		public IEnumerable<IColumnControl> GetColumnsControl() { return ASControls.GetDefaultColumnControls(Id); }

		/// <summary>
		/// Устанавливает режим редактора выбранного устройства.
		/// </summary>
		/// <param name="settings">Выбранные настройки устройства.</param>
		/// <param name="controls">Список элементов управления плагина.</param>
		public void ShowEditor(
			IPeripheralSettings settings,
			IEnumerable<ITabControl> controls)
		{
			// Nothing is selected when the host passes no controls; settings are not even cast in
			// that case.
			if (controls == null) return;
			// A direct cast, so settings of any other type throw InvalidCastException here rather
			// than being skipped.
			var asSett = (AS2Settings)settings;

			// Only the first MethodEdit among the tabs is used; if there is none, the selection is
			// left unchanged.
			var mEdit = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
			if (mEdit != null) mEdit.Select(asSett.Method);
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		public PluginUI()
		{
			// Resource managers are registered when the plug-in is constructed, so enum display
			// names from these assemblies can be resolved once the tabs and columns are built.
			Enums.AddResourceManager(AS2M.Properties.Resources.ResourceManager);
			Enums.AddResourceManager(Periphery.ASCommon.Properties.Resources.ResourceManager);
			Enums.AddResourceManager(PeripheryPlugin.Common.Properties.Resources.ResourceManager);
			// SamplePreparationStage is mapped to a factory rather than an instance, so every
			// viewer gets its own editor.
			MethodViewer.RegisterUIControl(typeof(SamplePreparationStage), () => new SamplePreparation());
		}
	}
}
