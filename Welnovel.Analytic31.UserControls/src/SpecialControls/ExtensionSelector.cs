/*
 * Builds a WPF grid of toggle buttons, one for each extension of the `IAnalytic31View` held in
 * `DataContext`, laid out either as a flat list or grouped into expanders. `Init` rebuilds
 * everything and runs at construction, on every `DataContext` change and whenever
 * `ExtensionViewType` changes. Each button binds its checked state, progress bar and flashing
 * border to the view and to the extension's calculation object. A right-click opens a context menu
 * for showing or hiding extensions, switching the layout and opening settings. The `Empty`
 * placeholder button is shown when no extension is visible. The two converters at the end decide
 * the visibility of the flashing border and of the divider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Controls.Common;
using Welnovel.DataGridHelper;
using Welnovel.A4MSD.UI.Classes;
using Common = Welnovel.Analytic31.CommonClasses.Common;
using Converters = Welnovel.Analytic31.UserControls.Classes.Converters;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
	[Localizable(false)]
	public class ExtensionSelector : Grid
	{
		/// <summary>
		/// Backing field for `ExtensionViewType`; its setter rebuilds the grid only when the value
		/// actually changes.
		/// </summary>
		private ExtensionViewType _extensionViewType;
		/// <summary>
		/// Index of the last row created by `AddRow`. `Init` resets it to -1, so the first `AddRow`
		/// produces row 0, and children read it to set their `Grid.Row`.
		/// </summary>
		private int _row;
		/// <summary>
		/// View cached by `Init` and set to null when `DataContext` is not a view. The
		/// property-change handler, `CheckEmptyExtensionList` and the border bindings read this
		/// field rather than `DataContext`.
		/// </summary>
		private IAnalytic31View _view;

		public ExtensionSelector()
		{
			DataContextChanged += (sender, args) => Init();
			PreviewMouseUp += ExtensionSelectorPreviewMouseUp;
			// Created once and reused across rebuilds. It has no `Grid.Row`, so it sits in row 0
			// when `CheckEmptyExtensionList` adds it; clicking it opens the menu with no extension
			// selected.
			Empty = new ToggleButton
			{
				Content = Properties.Resources.ExtensionSelector_ExtensionSelector_Настроить_расширения___.CreateTextBlock()
			};
			Empty.Click += (sender, args) => ShowContextMenu();

			Init();
		}

		public ExtensionViewType ExtensionViewType
		{
			get { return _extensionViewType; }
			set
			{
				if (_extensionViewType == value) return;
				_extensionViewType = value;
				Init();
			}
		}

		public string Id { get; private set; }

		/// <summary>
		/// Lets the storage read the current layout and write it back. A restored value goes
		/// through the setter, so it triggers `Init`.
		/// </summary>
		public void RegisterIn(UniversalStorage storage, string id)
		{
			Id = id;
			storage.Register(id, () => ExtensionViewType, a => ExtensionViewType = (ExtensionViewType) a);
		}

		public double ElementHeight
		{
			get { return (double) GetValue(ElementHeightProperty); }
			set { SetValue(ElementHeightProperty, value); }
		}

		public static readonly DependencyProperty ElementHeightProperty =
			DependencyProperty.Register("ElementHeight", typeof (double), typeof (ExtensionSelector), new PropertyMetadata(0.0));

		/// <summary>
		/// Clears all children and row and column definitions before rebuilding, so repeated calls
		/// never accumulate rows; this also removes `Empty`, which `CheckEmptyExtensionList`
		/// re-adds if needed.
		/// </summary>
		public void Init()
		{
			Children.Clear();
			RowDefinitions.Clear();
			ColumnDefinitions.Clear();
			_row = -1;

			var view = _view = DataContext as IAnalytic31View;
			// With no view the grid stays empty, and because `_view` is now null, the handlers
			// that use it do nothing.
			if (view == null) return;

			bool first = true;
			// Visibility of the divider in the Simple layout. `BorderVisible` shows it when any
			// bound value is true: `IsExtensionView` passed through `BoolToNot`, plus `IsVisible`
			// of every extension placed above the divider.
			var multiBinding = new MultiBinding {Converter = new BorderVisible()};
			multiBinding.Bindings.Add(new Binding("IsExtensionView") { Converter = Converters.BoolToNot });

			switch (ExtensionViewType)
			{
				case ExtensionViewType.Simple:
					ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1.0, GridUnitType.Star)});

					// True sorts before false under `OrderByDescending`, so extensions for which
					// `IsCalcInView` holds come first, each part sorted by name. Example: A(true),
					// C(false), B(true) gives A, B, C.
					foreach (ExtensionInfo extensionInfo in view.ExtensionInfos.OrderByDescending(a => Extensions.IsCalcInView(a.Id)).ThenBy(a => a.Name))
					{
						// The divider row is inserted just before the first extension for which
						// `IsCalcInView` is false. If every extension is true there is no divider;
						// if all are false, the divider lands in row 0.
						if (first && !Extensions.IsCalcInView(extensionInfo.Id))
						{
							first = false;
							AddRow();
							var border = new Border {BorderBrush = Brushes.LightBlue, BorderThickness = new Thickness(1), Margin = new Thickness(0, 10, 0, 10)};
							border.SetValue(Grid.RowProperty, _row);
							BindingOperations.SetBinding(border, VisibilityProperty, multiBinding);
							Children.Add(border);
						}
						// Only extensions above the divider add their `IsVisible` to the divider's
						// binding; after the divider, `first` stays false.
						if (first)
						{
							multiBinding.Bindings.Add(new Binding("IsVisible") {Source = extensionInfo});
						}
						AddRow();
						Children.Add(CreateToggleButton(extensionInfo, view));
						// Unsubscribing first keeps the handler attached once per `ExtensionInfo`,
						// even when `Init` rebuilds with the same objects.
						extensionInfo.PropertyChanged -= ExtensionInfoPropertyChanged;
						extensionInfo.PropertyChanged += ExtensionInfoPropertyChanged;
					}
					CheckEmptyExtensionList();
					break;
				case ExtensionViewType.Group:
					// Groups are sorted by key. A non-empty group gets one expander row holding a
					// stack panel, while extensions with an empty group become rows of their own.
					foreach (KeyValuePair<string, List<ExtensionInfo>> pair in CommonClasses.Utils.Group(view.ExtensionInfos, a => a.Group).OrderBy(a => a.Key))
					{
						List<ExtensionInfo> extensionInfos = pair.Value;
						string group = pair.Key;
						ExpanderEx expander = null;
						StackPanel panel = null;
						if (!string.IsNullOrEmpty(group))
						{
							panel = new StackPanel();
							expander = new ExpanderEx {Header = group.CreateTextBlock(), Content = panel};
							AddRow();
							SetRow(expander, _row);
							Children.Add(expander);
						}

						foreach (ExtensionInfo extensionInfo in extensionInfos.OrderBy(a => a.Name))
						{
							if (string.IsNullOrEmpty(group))
							{
								AddRow();
								Children.Add(CreateToggleButton(extensionInfo, view));
							}
							else
							{
								// Buttons inside the panel still get `Grid.Row` set by
								// `CreateToggleButton`, but a `StackPanel` ignores it.
								panel.Children.Add(CreateToggleButton(extensionInfo, view));
							}
							extensionInfo.PropertyChanged -= ExtensionInfoPropertyChanged;
							extensionInfo.PropertyChanged += ExtensionInfoPropertyChanged;
						}
						// Called after the panel is filled, so the expander sees all of the
						// group's buttons.
						if (expander != null) expander.ReloadButtons();
					}
					CheckEmptyExtensionList();
					break;
			}
		}

		/// <summary>
		/// Runs on any `IsVisible` change, whether the extension is shown or hidden. If the changed
		/// extension is the selected one, the view is switched back to Channels.
		/// </summary>
		private void ExtensionInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsVisible")
			{
				CheckEmptyExtensionList();
				IAnalytic31View view = _view;
				if (view != null && view.SelectedExtensionId == ((ExtensionInfo) sender).Id)
					view.ViewType = ViewType.Channels;
			}
		}

		private void AddRow()
		{
			var rowDefinition = new RowDefinition();
			RowDefinitions.Add(rowDefinition);
			_row++;
		}

		/// <summary>
		/// Created lazily and shared by every toggle button, so all of their heights follow this
		/// control's `ElementHeight`.
		/// </summary>
		private Binding _elementHeightBinding;
		public Binding ElementHeightBinding
		{
			get { return _elementHeightBinding ?? (_elementHeightBinding = new Binding("ElementHeight") {Source = this}); }
		}

		/// <summary>
		/// Read only while buttons and menus are built. In short mode buttons show icons and use a
		/// 25-wide border, the layout submenu is omitted, and an empty list collapses the control
		/// instead of showing `Empty`. Changing it has no effect until the next `Init`.
		/// </summary>
		public bool IsShort { get; set; }

		private ToggleButton CreateToggleButton(ExtensionInfo extensionInfo, IAnalytic31View view)
		{
			// `Tag` carries the `ExtensionInfo`, so the right-click handler can tell which
			// extension was clicked.
			var toggleButton = new ToggleButton {Tag = extensionInfo};
			var progressBar = new ProgressBar();
			// The progress bar's width and height follow the button's actual size, passed through
			// `DoubleToDouble` with parameter 0.8.
			Binding binding = new Binding("ActualWidth") {Source = toggleButton, Converter = DoubleToDouble.Instance, ConverterParameter = 0.8};
			BindingOperations.SetBinding(progressBar, WidthProperty, binding);
			binding = new Binding("ActualHeight") {Source = toggleButton, Converter = DoubleToDouble.Instance, ConverterParameter = 0.8};
			BindingOperations.SetBinding(progressBar, HeightProperty, binding);
			// The bar's visibility comes from `IsCalculated` of the calculation object returned
			// here, its value from `Progress`, and its indeterminate state from `Progress` through
			// `ProgressToBool`.
			var calculationBase = Common.GetExtension(extensionInfo.Id);
			binding = new Binding("IsCalculated") {Source = calculationBase, Converter = Converters.BoolToVisibility};
			BindingOperations.SetBinding(progressBar, VisibilityProperty, binding);
			binding = new Binding("Progress") {Source = calculationBase, Mode = BindingMode.OneWay};
			BindingOperations.SetBinding(progressBar, RangeBase.ValueProperty, binding);
			binding = new Binding("Progress") {Source = calculationBase, Converter = Converters.ProgressToBool, Mode = BindingMode.OneWay};
			BindingOperations.SetBinding(progressBar, ProgressBar.IsIndeterminateProperty, binding);

			binding = new Binding("IsVisible") {Source = extensionInfo, Converter = Converters.BoolToVisibility};
			BindingOperations.SetBinding(toggleButton, VisibilityProperty, binding);

			// Later children of a `Grid` draw on top, so the order is progress bar, then label or
			// icon, then the flashing border above both.
			var grid = new Grid();
			grid.Children.Add(progressBar);
			grid.Children.Add(CreateTextBlock(extensionInfo, IsShort));
			grid.Children.Add(CreateBorder(extensionInfo, IsShort));
			toggleButton.Content = grid;
			toggleButton.SetValue(Grid.RowProperty, _row);
			BindingOperations.SetBinding(toggleButton, HeightProperty, ElementHeightBinding);
			// Checked state is derived from the view's `SelectedExtensionId` through
			// `ExtensionConverter`, with this extension's Id as the parameter.
			BindingOperations.SetBinding(toggleButton, ToggleButton.IsCheckedProperty,
				new Binding("SelectedExtensionId")
				{
					Source = view,
					Converter = ExtensionConverter.Instance,
					ConverterParameter = extensionInfo.Id
				});
			return toggleButton;
		}

		private FrameworkElement CreateTextBlock(ExtensionInfo extensionInfo, bool isShort)
		{
			// Short mode shows the icon rectangle instead of the name; the tooltip carries the
			// name in both modes.
			var textBlock = isShort ? CreateRectangle(extensionInfo.Icon) : extensionInfo.Name.CreateTextBlock();
			textBlock.ToolTip = extensionInfo.Name.CreateTextBlock();
			return textBlock;
		}

		private FrameworkElement CreateBorder(ExtensionInfo extensionInfo, bool isShort)
		{
			// The -2 margin equals the 2-pixel thickness, so the border is pulled outward by its
			// own width.
			var border = new Border
			{
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				BorderThickness = new Thickness(2),
				BorderBrush = new SolidColorBrush(Colors.Red),
				Background = Brushes.Transparent,
				Margin = new Thickness(-2)
			};
			// The border is 25 wide in short mode and 140 otherwise, and 25 high in both.
			UserControlClasses.SetWidth(border, isShort ? 25 : 140);
			UserControlClasses.SetHeight(border, 25);
			// Values are passed in the order `IsAnalyticReturn`, `StoredExtensionId`, `ViewType`;
			// `ExtensionBorderVisible` reads them by that position.
			var multiBinding = new MultiBinding {Converter = ExtensionBorderVisible.Instance, ConverterParameter = extensionInfo.Id};
			multiBinding.Bindings.Add(new Binding("IsAnalyticReturn") {Source = _view});
			multiBinding.Bindings.Add(new Binding("StoredExtensionId") {Source = _view});
			multiBinding.Bindings.Add(new Binding("ViewType") {Source = _view});
			BindingOperations.SetBinding(border, VisibilityProperty, multiBinding);

			// Colour swings red to yellow in 0.1 s and back, repeating forever. It starts at once,
			// even while the border is collapsed.
			var colorAnimation = new ColorAnimation(Colors.Red, Colors.Yellow, new Duration(TimeSpan.FromSeconds(0.1))) {AutoReverse = true};
			var storyboard = new Storyboard {RepeatBehavior = RepeatBehavior.Forever};
			storyboard.Children.Add(colorAnimation);
			Storyboard.SetTarget(colorAnimation, border);
			Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Border.BorderBrush).(SolidColorBrush.Color)"));
			storyboard.Begin();
			return border;
		}

		private FrameworkElement CreateRectangle(string icon)
		{
			// The rectangle is built from the icon with size 16, then its width and height are
			// rebound to the shared left-icon size.
			var rect = GuiUtils.ConvertToRectangle(icon, 16);
			BindingOperations.SetBinding(rect, WidthProperty, UserControlClasses.ButtonLeftIconSizeBinding);
			BindingOperations.SetBinding(rect, HeightProperty, UserControlClasses.ButtonLeftIconSizeBinding);
			return rect;
		}

		/// <summary>
		/// Reacts to the right button only. The clicked button is either the source itself or its
		/// nearest visual `ToggleButton` parent. A source that is not a `UIElement` opens the menu
		/// with no extension. Marking the event handled stops further handling of this mouse-up.
		/// </summary>
		private void ExtensionSelectorPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Right) return;

			object originalSource = e.OriginalSource;
			if (originalSource is UIElement)
			{
				var toggleButton = originalSource as ToggleButton;
				if (toggleButton == null) toggleButton = VisualHelper.FindVisualParent<ToggleButton>((UIElement) originalSource);
				ShowContextMenu(toggleButton == null ? null : toggleButton.Tag as ExtensionInfo);
			}
			else
			{
				ShowContextMenu();
			}
			e.Handled = true;
		}

		private void ShowContextMenu(ExtensionInfo eInfo = null)
		{
			var view = DataContext as IAnalytic31View;
			if (view == null) return;
			IEnumerable<ExtensionInfo> extensions = view.ExtensionInfos;
			// Splits extensions by current visibility: hidden ones feed the menu that sets
			// `IsVisible` true, visible ones the menu that sets it false.
			var inVisibles = new List<ExtensionInfo>();
			var visibles = new List<ExtensionInfo>();
			foreach (ExtensionInfo extensionInfo in extensions)
			{
				if (extensionInfo.IsVisible)
					visibles.Add(extensionInfo);
				else
					inVisibles.Add(extensionInfo);
			}
			var extensionCtxMenu = UserControlClasses.CreateContextMenu(null, IsShort ? null : CreateExtensionViewTypeMenus(),
				CreateHideShowMenus(inVisibles, Properties.Resources.Graph_CreateChannelMenu_Показать, a => a.IsVisible = true),
				CreateHideShowMenus(visibles, Properties.Resources.Graph_CreateChannelMenu_Скрыть, a => a.IsVisible = false));
			// The extra item for the right-clicked extension sets its `IsVisible` to false.
			if (eInfo != null)
			{
				var menuItem = new MenuItem { Header = Properties.Resources.Graph_CreateChannelMenu_Скрыть + ": " + eInfo.Name };
				menuItem.Click += (sender, args) => eInfo.IsVisible = false;
				extensionCtxMenu.Items.Add(menuItem);
			}
			var settingsCommand = Analytic31Commands.GetCommand(Analytic31CommandType.Settings);
			if (settingsCommand != null)
			{
				extensionCtxMenu.Items.Add(new Separator());
				UserControlClasses.CreateContextMenu(extensionCtxMenu,
					new CommandWithParam(settingsCommand, SettingsIds.Extension, Properties.Resources.ExtensionSelector_ExtensionSelectorPreviewMouseUp_Настройка_расширений));
			}
			// A new menu is assigned and opened on each call, so it always reflects current
			// visibility.
			ContextMenu = extensionCtxMenu;
			extensionCtxMenu.IsOpen = true;
		}

		private MenuItem CreateExtensionViewTypeMenus()
		{
			var menuItem = new MenuItem { Header = Properties.Resources.ExtensionSelector_CreateExtensionViewTypeMenus_Вид };

			// One checkable item per enum value. The current layout is checked and has no handler;
			// the others set `ExtensionViewType`, which rebuilds the grid.
			foreach (ExtensionViewType extensionViewType in Enum.GetValues(typeof(ExtensionViewType)))
			{
				// Per-iteration copy captured by the click lambda.
				ExtensionViewType vType = extensionViewType;
				bool isChecked = vType == ExtensionViewType;
				var miViewType = new MenuItem { Header = Welnovel.Controls.Common.Enums.ConvertToString(vType), IsCheckable = true, IsChecked = isChecked };
				if (!isChecked) miViewType.Click += (sender, args) => ExtensionViewType = vType;
				menuItem.Items.Add(miViewType);
			}
			return menuItem;
		}

		private MenuItem CreateHideShowMenus(IEnumerable<ExtensionInfo> extensions, string text, Action<ExtensionInfo> action)
		{
			// Returns null when the list is empty.
			if (!extensions.Any()) return null;
			var menuItem = new MenuItem { Header = text };
			// The "all" item applies the action to the list captured when the menu was built.
			var miAll = new MenuItem { Header = Properties.Resources.Graph_CreateHideShowMenuItems_Все };
			miAll.Click += (sender, args) =>
			{
				foreach (ExtensionInfo eInfo in extensions)
				{
					action(eInfo);
				}
			};
			menuItem.Items.Add(miAll);
			Dictionary<string, List<ExtensionInfo>> dictionary = CommonClasses.Utils.Group(extensions, a => a.Group);
			foreach (KeyValuePair<string, List<ExtensionInfo>> smallDictionary in dictionary)
			{
				string chGroup = smallDictionary.Key;
				// Extensions with an empty group are covered by "all" but get no group-wide item.
				if (string.IsNullOrEmpty(chGroup)) continue;
				var miGroup = new MenuItem { Header = string.Format("{0}: {1}", Properties.Resources.Graph_CreateHideShowMenuItems_Все, chGroup) };
				List<ExtensionInfo> infos = smallDictionary.Value;
				miGroup.Click += (sender, args) =>
				{
					foreach (ExtensionInfo eInfo in infos)
					{
						action(eInfo);
					}
				};
				menuItem.Items.Add(miGroup);
			}
			menuItem.Items.Add(new Separator());
			// After the separator, each non-empty group gets a submenu, sorted by key. Ungrouped
			// extensions go straight into the top menu, each list sorted by name.
			foreach (KeyValuePair<string, List<ExtensionInfo>> keyValuePair in dictionary.OrderBy(a => a.Key))
			{
				List<ExtensionInfo> infos = keyValuePair.Value;
				string groupName = keyValuePair.Key;
				MenuItem parentMenu = null;
				if (string.IsNullOrEmpty(groupName))
				{
					parentMenu = menuItem;
				}
				else
				{
					parentMenu = new MenuItem { Header = groupName };
					menuItem.Items.Add(parentMenu);
				}
				foreach (ExtensionInfo extensionInfo in infos.OrderBy(a => a.Name))
				{
					// Copy captured so each item acts on its own extension.
					ExtensionInfo eInfo = extensionInfo;
					var chMenu = new MenuItem { Header = eInfo.Name, Icon = UserControlClasses.CreateMenuIcon(eInfo.Icon) };
					chMenu.Click += (sender, args) => action(eInfo);
					parentMenu.Items.Add(chMenu);
				}
			}
			return menuItem;
		}

		public ToggleButton Empty;

		/// <summary>
		/// If any extension is visible, the control is shown and the placeholder removed. Otherwise
		/// short mode collapses the whole control, and normal mode adds `Empty` once, guarded by
		/// `Contains`. The control is made visible again as soon as any extension becomes visible.
		/// </summary>
		private void CheckEmptyExtensionList()
		{
			var view = _view;
			if (view == null) return;

			if (view.ExtensionInfos.Any(a => a.IsVisible))
			{
				Visibility = Visibility.Visible;
				Children.Remove(Empty);
			}
			else
			{
				if (IsShort)
				{
					Visibility = Visibility.Collapsed;
				}
				else
				{
					if (!Children.Contains(Empty))
						Children.Add(Empty);
				}
			}
		}
	}

	/// <summary>
	/// Collapsed when the base check fails or the view type is `SelectedChannels`. Otherwise
	/// visible only when `IsAnalyticReturn` is false and the stored Id equals this border's
	/// extension Id. Example: false, "x", Channels with parameter "x" gives Visible.
	/// </summary>
	internal class ExtensionBorderVisible : MultiValueConverter
	{
		private static ExtensionBorderVisible _instance;
		public static ExtensionBorderVisible Instance
		{
			get { return _instance ?? new ExtensionBorderVisible(); }
		}

		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (MakeStandartCheck(values) == false) return Visibility.Collapsed;
			if ((ViewType)values[2] == ViewType.SelectedChannels) return Visibility.Collapsed;
			var isAnalyticReturn = (bool) values[0];
			var storedExtensionId = values[1] as string;
			var extensionId = parameter as string;
			return (!isAnalyticReturn && storedExtensionId == extensionId) ? Visibility.Visible : Visibility.Collapsed;
		}
	}

	/// <summary>
	/// Visible when any bound value is a boxed `true`: [false, false, true] gives Visible, and
	/// [false, false] gives Collapsed.
	/// </summary>
	internal class BorderVisible : MultiValueConverter
	{
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (MakeStandartCheck(values) == false) return Visibility.Collapsed;
			return values.Any(a => true.Equals(a)) ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
