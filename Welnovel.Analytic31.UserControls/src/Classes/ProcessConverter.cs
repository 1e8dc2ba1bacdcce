/*
 * Turns a process or a process id into something to display, chosen by a ProcessConverterParams
 * value: the process name, a visibility that hides report processes, or the process's editing
 * control. The binding entry point defaults a missing parameter to Name and forwards to the static
 * overload, which resolves the id once and branches on the parameter. For the control case, a
 * control the plugin provides is detached from any old parent and passed through
 * ProcessesUtilsGui.WrapWithUserRights. Otherwise a red error text or a DefaultProcessUI built
 * from the extras is returned.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Chromatogram.Model;
using ValueConverter = Welnovel.Controls.Common.ValueConverter;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Конвертер, Получает и формирует отображение данных. Т.е. Id процесса - возвращает процесс, процесс - возвращает его контрол на экран. И т.д..
	/// </summary>
	public class ProcessConverter : ValueConverter
	{
		/// <summary>
		/// Преобразовать.
		/// </summary>
		/// <param name="value">значение.</param>
		/// <param name="targetType">тип данных.</param>
		/// <param name="parameter">определяет, какие данные нужно получить - ProcessConverterParams.</param>
		/// <param name="culture">культура.</param>
		/// <returns>результат или null.</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ProcessConverterParams processConverterParams = parameter == null ? ProcessConverterParams.Name : (ProcessConverterParams) parameter;
			return Convert(value, processConverterParams, null);
		}

		/// <summary>
		/// Преобразовать.
		/// </summary>
		/// <param name="value">значение.</param>
		/// <param name="parameter">определяет, какие данные нужно получить - ProcessConverterParams.</param>
		/// <param name="extras">данные процесса.</param>
		/// <param name="pluginData">входные данные процесса.</param>
		/// <returns>результат или null.</returns>
		public static object Convert(object value, ProcessConverterParams parameter, Extras extras, PluginData pluginData = null)
		{
			Process process = value as Process;
			// A Process gives its Id; any other value is taken as an id string, and a value of
			// another type yields a null id.
			string processId = process == null ? value as string : process.Id;
			switch (parameter)
			{
				case ProcessConverterParams.ReportProcessVisibility:
					return ProcessesUtilsGui.IsReportProcess(processId) ? Visibility.Collapsed : Visibility.Visible;
				case ProcessConverterParams.ProcessUI:
					// Explicit extras win over the process's own; with neither there is nothing to
					// edit, and null is returned.
					Extras notNullExtras = extras ?? (process == null ? null : process.Extras);
					if (notNullExtras == null)
						return null;
					PluginData pluginDataFull = pluginData ?? ProcessesUtils.PluginData;
					// Without a pluginData argument, this writes the project settings onto the
					// shared ProcessesUtils.PluginData object.
					pluginDataFull.ProjectSettings = Storage.ProjectSettings;
					object result = ProcessesUtils.GetUserControl(processId, pluginDataFull, notNullExtras);
					UIElement element = result as UIElement;
					if (element != null)
					{
						// A WPF element can have only one visual parent, so before it is shown
						// again it is removed from a ContentControl or Panel that still holds it;
						// a parent of any other type is only logged.
						DependencyObject parent = VisualTreeHelper.GetParent(element);
						if (parent != null)
						{
							StaticLog.LogInfo("LogicalChild {0}", processId);
							ContentControl parentControl = parent as ContentControl;
							if (parentControl != null)
								parentControl.Content = null;
							Panel parentPanel = parent as Panel;
							if (parentPanel != null)
								parentPanel.Children.Remove(element);
						}
					}
					if (result != null)
						return ProcessesUtilsGui.WrapWithUserRights(result);
					IProcessPlugin processPlugin = ProcessesUtils.FindProcess(processId);
					if (processPlugin == null)
						return new TextBlock {Text = Resources.ProcessConverter_Convert_Процесс_не_найден, Foreground = Brushes.Red};
					CustomProcess customProcess = processPlugin as CustomProcess;
					if (customProcess != null && !customProcess.HavePlugin)
						return new TextBlock {Text = Resources.ProcessConverter_Convert_Ошибка_компиляции_пользовательского_процесса, Foreground = Brushes.Red};
					string description = processPlugin == null ? null : processPlugin.Description;
					return ProcessesUtilsGui.WrapWithUserRights(new DefaultProcessUI {Extras = notNullExtras, OriginalProcessDescription = description, Plugin = processPlugin as IPluginInitSettings});
			}
			// Name and any other parameter end here: for an unknown id the original value comes
			// back, so a bare id string shows itself.
			IProcessPlugin process2 = ProcessesUtils.FindProcess(processId);
			return process2 != null ? process2.Name : value;
		}
	}
}
