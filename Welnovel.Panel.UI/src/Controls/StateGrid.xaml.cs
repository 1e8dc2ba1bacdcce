/*
 * Shows a device's parameters in a filtered grid and copies the descriptions of its synthetic
 * parameters to the clipboard as XML. GodMode both widens the filter to every parameter and
 * switches the grid's group expanders on.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.Behaviors;
using Welnovel.Panel.UI.Common.Helpers;
using Serializer = Welnovel.Panel.Common.Serializer;

namespace Welnovel.Panel.UI.Controls
{
	/// <summary>
	/// Логика взаимодействия для StateGrid.xaml
	/// </summary>
	public partial class StateGrid
	{
		public StateGrid()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Without god mode a parameter shows only when it has a Tag, an Info and the General
		/// category flag; one lacking a Tag is also logged.
		/// </summary>
		private bool StateFilter(object obj)
		{
			if (GlobalFlagsManager.Instance.GodMode)
				return true;
			var param = obj as Param;
			if (param != null && param.Tag == null)
			{
				EventsLogger.Info(this, param.ToString());
				return false;
			}
			return param != null && param.Info != null && param.Tag != null
				&& param.Info.Category.HasFlag(ParamCategory.General);
		}

		public static readonly DependencyProperty GodModeProperty =
			DependencyProperty.Register("GodMode", typeof(bool), typeof(StateGrid), new FrameworkPropertyMetadata(false, GodModeChanged));

		private static void GodModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as StateGrid;
			if (control == null) return;
			// Refresh re-applies the grouping after the expander behavior changes.
			control.GrdParams.GroupBehavior = (bool)e.NewValue ? ExpanderBehavior.On : ExpanderBehavior.Off;
			control.GrdParams.Refresh();
		}

		public bool GodMode
		{
			get { return (bool)GetValue(GodModeProperty); }
			set { SetValue(GodModeProperty, value); }
		}

		/// <summary>
		/// Missing Info.Type values are filled in before serializing so the XML carries a type.
		/// When every parameter is synthetic the whole Device element is copied; otherwise only its
		/// descendants are joined, without the Device wrapper.
		/// </summary>
		private void CopyUnknownsClick(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button == null) return;
			var device = button.DataContext as ChromatographDevice;
			if (device == null) return;
			var ps = device.Params.Where(p => p.Info.IsSyntetic).ToArray();
			var full = ps.Length == device.Params.Count();
			ps.ProcessAll(p => p.Info.Type = GetParamType(p));
			var infos = new ParamInfos();
			infos.AddRange(ps.Select(p => p.Info));
			var sb = new StringWriter();
			Serializer.Serialize(infos, new XmlTextWriter(sb), true);
			var root = XDocument.Load(new StringReader(sb.ToString())).Root;
			if (root == null) return;
			var d = root.Element("Device");
			if (d == null) return;
			Clipboard.SetText(full ? d.ToString() : string.Join("", d.Descendants()));
		}

		/// <summary>
		/// An existing Info.Type wins; otherwise the first non-null of Measured, Assigned and
		/// Controlled decides.
		/// </summary>
		private Type GetParamType(Param param)
		{
			return param.Info.Type ?? GetValueType(param.Measured ?? param.Assigned ?? param.Controlled);
		}

		/// <summary>
		/// A collection reports the type of its first non-null item, so a list holding 5 gives
		/// Int32; an empty collection gives its own type, a string or scalar its own type, and null
		/// gives object.
		/// </summary>
		private static Type GetValueType(object value)
		{
			if (value == null) return typeof(object);
			var enumerable = value as System.Collections.IEnumerable;
			if (enumerable == null || value is string) return value.GetType();
			var first = enumerable.OfType<object>().FirstOrDefault();
			return first == null ? enumerable.GetType() : first.GetType();
		}
	}

	class UnknownsVisibilityConverter : MultiConverterBase<UnknownsVisibilityConverter>
	{
		/// <summary>
		/// Visible only when both values are a boxed true; null, unset or false collapses.
		/// </summary>
		public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var unknowns = true.Equals(values[0]);
			var settings = true.Equals(values[1]);
			return unknowns && settings ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
