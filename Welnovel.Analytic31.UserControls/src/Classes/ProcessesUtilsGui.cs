using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Класс расширений для ProcessesUtils.
	/// </summary>
	public static class ProcessesUtilsGui
	{
		/// <summary>
		/// Set at most once; the setter throws when a delegate is already registered, so a second
		/// registration fails rather than replacing the first.
		/// </summary>
		private static Func<string> _canChangeProcessDelegate;

		/// <summary>
		/// Обернуть элемент, используя зарегистрированный делегат.
		/// </summary>
		/// <param name="content">что обернуть.</param>
		/// <returns>обернутый элемент или null.</returns>
		public static object WrapWithUserRights(object content)
		{
			if (content == null)
				return null;
			object proxy = content;
			UIElement element = proxy as UIElement;
			if (element == null)
				return proxy;
			// A Grid parent here is taken to be the locking wrapper this method built on an
			// earlier call for the same element.
			Grid grid = VisualTreeHelper.GetParent(element) as Grid;
			string error = CallCanChangeProcessDelegate();
			// Changes are allowed, so any earlier locking wrapper is dropped and the bare element
			// returned, letting it be placed in a new parent.
			if (error == null)
			{
				if (grid != null)
					grid.Children.Remove(element);
				return element;
			}
			// Already wrapped and still locked: reuse the existing wrapper instead of nesting a
			// second one.
			if (grid != null)
				return grid;
			// The whole wrapper is disabled, so the editor below the error text takes no input
			// while changes are not allowed.
			grid = new Grid {IsEnabled = false};
			grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});
			grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Star)});
			TextBlock errorBlock = new TextBlock {Text = error, Foreground = Brushes.Red, HorizontalAlignment = HorizontalAlignment.Center};
			grid.Children.Add(errorBlock);
			// The element is added later on the dispatcher, so it should be free of its old parent
			// by the time this runs; a failure is logged instead of thrown.
			GuiUtils.BeginInvoke(() =>
			{
				try
				{
					grid.Children.Add(element);
					Grid.SetRow(element, 1);
					grid.InvalidateVisual();
					grid.UpdateLayout();
				}
				catch (Exception e)
				{
					StaticLog.Log(e, false);
				}
			});
			return grid;
		}

		/// <summary>
		/// Может ли сейчас пользователь внести изменения в процесс.
		/// </summary>
		/// <returns>нельзя вносить - true.</returns>
		public static bool CanChangeProcess()
		{
			// Despite the name, true means changes are blocked, because the delegate returned
			// error text.
			return CallCanChangeProcessDelegate() != null;
		}

		/// <summary>
		/// Вызвать делегат.
		/// </summary>
		/// <returns>результат.</returns>
		public static string CallCanChangeProcessDelegate()
		{
			// Read into a local once so the null check and the call use the same delegate.
			Func<string> canChangeProcessDelegate = CanChangeProcessDelegate;
			return canChangeProcessDelegate == null ? null : canChangeProcessDelegate();
		}

		/// <summary>
		/// Делегат проверки возможности изменения процесса, возвращает текст ошибки или null.
		/// </summary>
		public static Func<string> CanChangeProcessDelegate
		{
			get { return _canChangeProcessDelegate; }
			set
			{
				// A null value is accepted only while nothing is registered; once set, even
				// clearing it throws.
				if (_canChangeProcessDelegate != null)
					throw new Analytic31Exception("CanChangeProcessDelegate");
				_canChangeProcessDelegate = value;
			}
		}

		/// <summary>
		/// Заполняет кнопки отображения очереди процессов.
		/// </summary>
		/// <param name="list">кнопки</param>
		/// <param name="command">команда</param>
		public static void FillQueueProcess(System.Collections.IList list, ICommand command)
		{
			FillProcess(list, command, ProcessesUtils.GetQueueProcess());
		}

		/// <summary>
		/// Заполняет кнопки доступных процессов.
		/// </summary>
		/// <param name="list">кнопки</param>
		/// <param name="command">команда</param>
		/// <param name="processPlugins">плагины</param>
		public static void FillProcess(System.Collections.IList list, ICommand command, IEnumerable<IProcessPlugin> processPlugins)
		{
			Dictionary<string, MenuItem> dictionary = new Dictionary<string, MenuItem>();
			List<MenuItem> items = new List<MenuItem>();
			// Plugins are sorted by name first, so items inside each group come out in name order.
			IOrderedEnumerable<IProcessPlugin> orderedEnumerable = processPlugins.OrderBy(a => a.Name);
			foreach (IProcessPlugin plugin in orderedEnumerable)
			{
				MenuItem menuItem = new MenuItem
				{
					Header = plugin.Name,
					Command = command,
					CommandParameter = plugin.Id,
					Icon = UserControlClasses.CreateMenuIcon(plugin.Icon),
					Tag = plugin.Name,
				};
				string group = plugin.Group;
				// Plugins with no group go at the top level; plugins sharing a group name go under
				// one submenu created on first use.
				if (string.IsNullOrEmpty(group))
					items.Add(menuItem);
				else
				{
					MenuItem groupMenuItem;
					if (!dictionary.TryGetValue(group, out groupMenuItem))
					{
						groupMenuItem = new MenuItem {Header = group, Tag = group};
						items.Add(groupMenuItem);
						dictionary[group] = groupMenuItem;
					}
					groupMenuItem.Items.Add(menuItem);
				}
			}
			// Top-level items and group submenus are sorted together by Tag, which holds the
			// plugin name or the group name.
			foreach (MenuItem menuItem in items.OrderBy(a => a.Tag.ToString()))
				list.Add(menuItem);
		}

		/// <summary>
		/// Получить кисть процесса.
		/// </summary>
		/// <param name="processId">идентификатор процесса.</param>
		/// <returns>кисть процесса.</returns>
		public static System.Windows.Media.Brush GetBrush(string processId)
		{
			IProcessPlugin process = ProcessesUtils.FindProcess(processId);
			// An unknown id gives the default brush instead of null.
			return process != null ? GuiUtils.ConvertToBrush(process.Icon) : GuiUtils.DefaultProcessBrush;
		}

		/// <summary>
		/// Нужно ли показывать графические данные.
		/// </summary>
		/// <param name="processId">идентификатор процесса</param>
		/// <returns>нужно ли показывать графические данные - true.</returns>
		public static bool IsProcessNeedGraph(string processId)
		{
			IEditPlugin processPlugin = ProcessesUtils.FindEditProcess(processId);
			if (processPlugin == null)
				return false;
			try
			{
				// Read by property name; a missing or non-bool value is logged and treated as
				// false.
				object propertyValue = Welnovel.Analytic31.CommonClasses.Common.GetValue(processPlugin, "NeedChromatogramChart");
				return propertyValue != null && (bool) propertyValue;
			}
			catch (Exception e)
			{
				StaticLog.Log(e, false);
			}
			return false;
		}

		/// <summary>
		/// Это отчет.
		/// </summary>
		/// <param name="id">идентификатор процесса.</param>
		public static bool IsReportProcess(string id)
		{
			return ProcessesUtils.IsReportProcess(id);
		}
	}
}
