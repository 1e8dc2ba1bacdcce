/*
 * Builds the tree of settings pages for the settings window and handles the menu items and windows
 * tied to it. GetSettingsModelView sorts the elements of the project and universal storages into
 * per-section lists by key prefix. It then creates one page per section, each with a setup control
 * bound to the live settings object, and adds child pages for the registered data grids and menus.
 * The result is cached, so the grouping runs only once. Special menu items added at runtime are
 * passed to FillMenu through a collection-changed handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Resources;
using System.Windows.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.NIST.Classes;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.LeftControlControls;
using Welnovel.Analytic31.UserControls.Controls.PDA;
using Welnovel.Analytic31.UserControls.SetupControls;
using Welnovel.Analytic31.UserControls.SetupControls.MSDComponents;
using Welnovel.Analytic31.UserControls.SetupControls.Nist;
using Welnovel.Analytic31.UserControls.SetupControls.Table;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.SpecialControls.DataGrid;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;
using Welnovel.Analytic31.UserControls.Windows;
using Microsoft.Win32;

namespace Welnovel.Analytic31.ViewModel
{
	public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui
	{
		/// <summary>
		/// The first call builds the tree and stores it in _settingsModelView; later calls return
		/// that same instance, so storage elements added afterwards are not regrouped.
		/// </summary>
		public SettingsModelView GetSettingsModelView()
		{
			if (_settingsModelView != null)
				return _settingsModelView;

			InitAllLazy();

			UniversalStorage projectStorage = Storage.ProjectStorage;
			UniversalStorage universalStorage = Storage.UniversalStorage;
			var settingsStorage = Storage.GlobalSettings;

			// Maps a settings id to the storage elements of its page; GetList creates each list
			// the first time its id is asked for.
			var key2List = new Dictionary<string, List<IUniversalStorageElement>>();
			var kv = new SettingsModelView();

			// The prefix tests run in order and the first match wins, so a key that starts with
			// two prefixes goes to the earlier one. Keys that match no prefix are left out of
			// every page.
			foreach (var element in projectStorage.AllElements)
			{
				if (element.Key.StartsWith(Prefixs.Passport))
					GetList(SettingsIds.Passport, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.Info))
					GetList(SettingsIds.Info, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.Graph))
					GetList(SettingsIds.Graph, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.PDAGraph))
					GetList(SettingsIds.PDAGraph, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.Spectr))
					GetList(SettingsIds.Spectr, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.SynchroGraph))
					GetList(SettingsIds.SynchroGraph, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.QualityAnalyse))
					GetList(SettingsIds.QualityAnalyse, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.MSD))
					GetList(SettingsIds.ProjectMSD, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.Connection))
					GetList(SettingsIds.ProjectConnection, key2List).Add(element);
			}

			// Graph and PDAGraph elements can come from both storages and end up in the same list.
			// RecentFiles and GlobalSettings keys both go to the main settings page.
			foreach (var element in universalStorage.AllElements)
			{
				if (element.Key.StartsWith(Prefixs.Graph))
					GetList(SettingsIds.Graph, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.ProcessByPrev))
					GetList(SettingsIds.ProcessByPrev, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.ProcessByMethod))
					GetList(SettingsIds.ProcessByMethod, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.ProcessByPlanner))
					GetList(SettingsIds.ProcessByPlanner, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.RecentFiles) || element.Key.StartsWith(Prefixs.GlobalSettings))
					GetList(SettingsIds.MainSettings, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.PDAGraph))
					GetList(SettingsIds.PDAGraph, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.NIST))
					GetList(SettingsIds.NIST, key2List).Add(element);
				else if (element.Key.StartsWith(Prefixs.Extension))
					GetList(SettingsIds.Extension, key2List).Add(element);
			}

			// The third argument names the parent page, null for a top-level page; each parent is
			// created before any page that names it.
			kv.CreateSettings(SettingsIds.MainSettings, Properties.Resources.Analytic31View_GetSettingsModelView_Общие_настройки, null,
				GetList(SettingsIds.MainSettings, key2List), new MainSetup());

			// The project settings page receives the Info list rather than a list keyed by its own
			// id.
			kv.CreateSettings(SettingsIds.ProjectSettings, Properties.Resources.Analytic31View_GetSettingsModelView_Настройки_проекта, null,
				GetList(SettingsIds.Info, key2List), new ProjectSettingsSetup());

			kv.CreateSettings(SettingsIds.ProjectMSD, Properties.Resources.Analytic31View_GetSettingsModelView_МСД, SettingsIds.ProjectSettings,
				GetList(SettingsIds.ProjectMSD, key2List), new ProjectSettingsMSD());

			var passportSetup = new PassportSetup { ProjectSettings = Storage.ProjectSettings };
			kv.CreateSettings(SettingsIds.Passport, Properties.Resources.Analytic31View_GetSettingsModelView_Паспорт, SettingsIds.ProjectSettings,
				GetList(SettingsIds.Passport, key2List), passportSetup);

			var graphSetup = new GraphSetup { ProjectSettings = StorageUI.ProjectSettings, GlobalStorage = universalStorage };
			kv.CreateSettings(SettingsIds.Graph, Properties.Resources.Analytic31View_GetSettingsModelView_График, SettingsIds.ProjectSettings,
				GetList(SettingsIds.Graph, key2List), graphSetup);

			var graph3DSetup = new Graph3DSetup { Graph3DSettings = _graph3D.Value.Graph3DSettings };
			kv.CreateSettings(SettingsIds.PDAGraph, Properties.Resources.Analytic31View_GetSettingsModelView_График_ДМД, SettingsIds.ProjectSettings,
				GetList(SettingsIds.PDAGraph, key2List), graph3DSetup);

			var spectrSetup = new SpectrSetup { Settings = StorageUI.ProjectSettings.SpectrSettings };
			kv.CreateSettings(SettingsIds.Spectr, Properties.Resources.Analytic31View_GetSettingsModelView_Спектр, SettingsIds.ProjectMSD,
				GetList(SettingsIds.Spectr, key2List), spectrSetup);

			var synchroGraphSetup = new SynchroGraphSetup { Settings = StorageUI.ProjectSettings.SynchroGraphSettings };
			kv.CreateSettings(SettingsIds.SynchroGraph, Properties.Resources.Analytic31View_GetSettingsModelView_Синхронный_график, SettingsIds.ProjectMSD,
				GetList(SettingsIds.SynchroGraph, key2List), synchroGraphSetup);

			var qualitySetup = new QualityAnalyseSetup { Settings = Storage.ProjectSettings.QualityAnalyseSettings };
			kv.CreateSettings(SettingsIds.QualityAnalyse, Properties.Resources.Analytic31View_GetSettingsModelView_Качественный_анализ, SettingsIds.ProjectMSD,
				GetList(SettingsIds.QualityAnalyse, key2List), qualitySetup);

			var msdComponentsSetup = new MSDComponentsSetup { OnlinePeakFindSettings = Storage.ProjectSettings.OnlinePeakFindSettings };
			// Neither storage loop fills MsdComponents or GlobalGraph, so GetList hands these
			// pages new empty lists.
			kv.CreateSettings(SettingsIds.MsdComponents, Properties.Resources.Analytic31View_GetSettingsModelView_МСД_компоненты, SettingsIds.ProjectMSD,
				GetList(SettingsIds.MsdComponents, key2List), msdComponentsSetup);

			// The table and menu groups are both placed under the project settings page and are
			// created only when something is registered.
			CreateTablesSettings(kv);
			CreateMenuSettings(kv);

			var graphGlobalSetup = new GlobalGraphSetup();
			kv.CreateSettings(SettingsIds.GlobalGraph, Properties.Resources.Analytic31View_GetSettingsModelView_График__общие_, SettingsIds.MainSettings,
				GetList(SettingsIds.GlobalGraph, key2List), graphGlobalSetup);

			var nistSetup = new NistSearchSetup
			{
				DataContext = this,
				Settings = NistLibrarySettings
			};
			// The NIST library is set up only when its page is loaded; if SafeGetNist returns
			// null, nothing is done.
			nistSetup.Loaded += (sender, args) =>
			{
				var nist = SafeGetNist();
				nist?.InitEx();
			};
			kv.CreateSettings(SettingsIds.NIST, Properties.Resources.Analytic31View_GetSettingsModelView_НИСТ, SettingsIds.MainSettings,
				GetList(SettingsIds.NIST, key2List), nistSetup);

			// The getter and setter delegates read and write the extension selector of the left
			// control directly, so a change made on this page applies there at once.
			var extensionSetup = new ExtensionSetup
				{
					ExtensionInfos = _extensionInfos
				}
				.SetupExtensionViewType(() => _mediumLeftControl.eSelector.ExtensionViewType,
					a => _mediumLeftControl.eSelector.ExtensionViewType = a);

			kv.CreateSettings(SettingsIds.Extension, Properties.Resources.Analytic31View_GetSettingsModelView_Расширения, SettingsIds.MainSettings,
				GetList(SettingsIds.Extension, key2List), extensionSetup);

			// All three processing pages use ProcessBySampleSetup and differ only in TypeCombine
			// and in which parameter set of ProcessBySampleSettings they edit.
			var processBySample = Storage.ProcessBySampleSettings;

			kv.CreateSettings(SettingsIds.ProcessByPrev, Properties.Resources.Analytic31View_GetSettingsModelView_Обработка_по_предыдущей, SettingsIds.MainSettings,
				GetList(SettingsIds.ProcessByPrev, key2List), new ProcessBySampleSetup
				{
					TypeCombine = TypeCombine.Prev,
					Params = processBySample.ProcessByPrev
				});

			kv.CreateSettings(SettingsIds.ProcessByMethod, Properties.Resources.Analytic31View_GetSettingsModelView_Обработка_по_методу_образцу, SettingsIds.MainSettings,
				GetList(SettingsIds.ProcessByMethod, key2List), new ProcessBySampleSetup
				{
					TypeCombine = TypeCombine.ProcessBySample,
					Params = processBySample.ProcessByMethod
				});

			kv.CreateSettings(SettingsIds.ProcessByPlanner, Properties.Resources.Analytic31View_GetSettingsModelView_Обработка_по_методу_планировщика, SettingsIds.MainSettings,
				GetList(SettingsIds.ProcessByPlanner, key2List), new ProcessBySampleSetup
				{
					TypeCombine = TypeCombine.Planner,
					Params = processBySample.ProcessByPlanner
				});

			// Cached only after every page has been created.
			_settingsModelView = kv;
			return kv;
		}

		/// <summary>
		/// Adds a Tables group, then one child page per registered grid that has a name, with the
		/// grid id as the page id.
		/// </summary>
		private void CreateTablesSettings(SettingsModelView settings)
		{
			var registeredGrids = DataGridExtension.RegisteredDataGrid;

			if (!registeredGrids.Any())
				return;

			UniversalStorage projectStorage = Storage.ProjectStorage;
			UniversalStorage universalStorage = Storage.UniversalStorage;

			settings.CreateSettings(SettingsIds.Tables, Properties.Resources.Analytic31View_CreateTablesSettings_Таблицы,
			                        SettingsIds.ProjectSettings, null, null);

			// Profile elements come from both storages; the project storage also adds keys that
			// start with the MSD master grid prefix.
			var elements = universalStorage.GetElements(a => a.Key == Prefixs.DataGridProfiles);
			elements.AddRange(projectStorage.GetElements(a => a.Key == Prefixs.DataGridProfiles || a.Key.StartsWith(Prefixs.DataGridMSDMaster)));

			foreach (var registeredGrid in registeredGrids)
			{
				var name = DataGridExtension.GetName(registeredGrid);
				// A grid without a name gets no page and does not use up the collected elements.
				if (String.IsNullOrEmpty(name))
					continue;

				var id = DataGridExtension.GetId(registeredGrid);
				var setup = new TableSetup { DataGrid = registeredGrid };

				// Only the MSD master grid gets an extra control, bound to its settings in the
				// project settings.
				if (id == Prefixs.DataGridMSDMaster)
				{
					setup.AdditionControl = new DataGridMSDMasterSettingsUI { Settings = Storage.ProjectSettings.DataGridMSDMasterSettings };
				}

				settings.CreateSettings(id, name, SettingsIds.Tables, elements, setup);
				// Only the first page created receives the collected elements; every later grid
				// page gets null. For example, with grids A and B, A gets the list and B gets
				// null.
				elements = null;
			}

		}
		/// <summary>
		/// Adds a Menus group under the project settings page, then one child page per registered
		/// menu, using the id and name taken from MenuAttr.
		/// </summary>
		private void CreateMenuSettings(SettingsModelView settings)
		{
			var registeredMenus = MenuAttr.RegisteredMenus;

			if (!registeredMenus.Any())
				return;

			UniversalStorage projectStorage = Storage.ProjectStorage;
			UniversalStorage universalStorage = Storage.UniversalStorage;

			settings.CreateSettings(SettingsIds.Menus, Properties.Resources.Analytic31View_CreateMenuSettings_Меню,
									SettingsIds.ProjectSettings, null, null);

			var elements = universalStorage.GetElements(a => a.Key.StartsWith(Prefixs.Menu));
			elements.AddRange(projectStorage.GetElements(a => a.Key.StartsWith(Prefixs.Menu)));

			foreach (var registeredMenu in registeredMenus)
			{
				// The DataContext is set before CreateSetupControl is called, so the setup control
				// is built against this view.
				registeredMenu.DataContext = this;

				var id = MenuAttr.GetMenuId(registeredMenu);

				settings.CreateSettings(id, MenuAttr.GetMenuName(registeredMenu),
										SettingsIds.Menus, elements, registeredMenu.CreateSetupControl());
				// As with tables, only the first menu page receives the menu elements from both
				// storages.
				elements = null;
			}
		}

		/// <summary>
		/// Returns the list stored under the key, creating and storing an empty one if the key is
		/// absent. Repeated calls give the same instance, so the two storage loops fill one list
		/// and CreateSettings gets it already filled. For example, the first call for Graph creates
		/// the list, and both loops then append to it.
		/// </summary>
		private List<IUniversalStorageElement> GetList(string key, Dictionary<string, List<IUniversalStorageElement>> dic)
		{
			List<IUniversalStorageElement> list;
			if (!dic.TryGetValue(key, out list))
			{
				list = new List<IUniversalStorageElement>();
				dic[key] = list;
			}
			return list;
		}
		public IAnalytic31Command ShowZoneControlWindow { get; private set; }
		/// <summary>
		/// Opens a 400 by 600 tool window centred on the screen, titled with the command's text.
		/// </summary>
		public void ShowZoneControlWindowExecuted()
		{
			GuiUtils.ShowDialog(new ContentToolWindow
			{
				Content = new ZoneControl(),
				Width = 400,
				Height = 600,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Title = ShowZoneControlWindow.Text
			}, false);
		}


		/// <summary>
		/// Each call adds the handler again, so calling it twice would make FillMenu run twice for
		/// each added item.
		/// </summary>
		protected void InitSpecialMenuItems()
		{
			MenuAttr.SpecialMenuItems.CollectionChanged += SpecialMenuItemsCollectionChanged;
		}

		/// <summary>
		/// Handles only additions. Events with no NewItems, such as a reset, return at once.
		/// </summary>
		private void SpecialMenuItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				var items = e.NewItems;
				if (items == null)
					return;

				FillMenu(items.Cast<UIElement>().ToArray());
			}
			catch (Exception exception)
			{
				StaticLog.Log(exception, false);
			}
		}
		/// <summary>
		/// Runs on the GUI thread, picks the registered special menu elements whose SpecialMenuItem
		/// is among the given items, and fills the menu with them; with no items given, FillMenu
		/// gets an empty array.
		/// </summary>
		private void FillTheseMenu(params SpecialMenuItem[] items)
		{
			GuiUtils.InvokeInGui(() =>
			{
				FillMenu(
					MenuAttr.SpecialMenuItems.Where(a => items.Contains(MenuAttr.GetSpecialMenuItem(a))).ToArray());
			});
		}
	}
}
