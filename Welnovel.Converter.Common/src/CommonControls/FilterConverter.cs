/*
 * Turns a ProjectBase into the distinct values of one column, for a filter list. The converter
 * parameter must be a header string; it is compared with the resource headers to choose a function
 * that maps a ChromatogramBase to that column's text. The result is a DupIgnoreEnumerable over
 * ChromatogramsExt, with the "All" resource string as its first item. A null parameter, a value
 * that is not a ProjectBase, or an unknown header gives null. ConvertBack returns
 * Binding.DoNothing, so the binding is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Common.Properties;

using System.Globalization;

namespace Welnovel.Converter.Common.CommonControls
{
	internal class FilterConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter == null)
				return null;

			// The cast throws InvalidCastException if the parameter is not a string.
			var str = (string)parameter;
			var tableModel = value as ProjectBase;

			if (tableModel == null)
				return null;


			// These are separate ifs, not else-ifs, so if two header resources hold the same text,
			// the last match wins.
			DupIgnoreDelegate dupIgnoreDelegate = null;
			if (str == Resources.ColumnSample_Header)
			{
				dupIgnoreDelegate = DupIgnoreConvertTypeSample;
			}
			if (str == Resources.ColumnAnalyst_Header)
			{
				dupIgnoreDelegate = DupIgnoreConvertTypeAnalyst;
			}
			if (str == Resources.ColumnPurpose_Header)
			{
				dupIgnoreDelegate = DupIgnoreConvertTypePurpose;
			}
			if (str == Resources.ColumnComments_Header)
			{
				dupIgnoreDelegate = DupIgnoreConvertTypeComment;
			}
			if (str == Resources.ColumnIsReject_Header)
			{
				dupIgnoreDelegate = DupIgnoreConvertTypeIsReject;
			}

			return dupIgnoreDelegate != null ? new DupIgnoreEnumerable(tableModel.ChromatogramsExt, dupIgnoreDelegate, GetInitialItem) : null;
		}

		private static string DupIgnoreConvertTypePurpose(object currentvalue)
		{
			// The cast throws if ChromatogramsExt yields anything that is not a ChromatogramBase.
			var tableRecord = ((ChromatogramBase)currentvalue);

			return tableRecord.Purpose;
		}

		private static string DupIgnoreConvertTypeAnalyst(object currentvalue)
		{
			var tableRecord = ((ChromatogramBase)currentvalue);

			return tableRecord.Analyst;
		}

		private static string GetInitialItem()
		{
			return Resources.DialogWindow_CollectionViewSourceFilter_All;
		}

		private static string DupIgnoreConvertTypeSample(object currentvalue)
		{
			var tableRecord = ((ChromatogramBase)currentvalue);

			return tableRecord.Sample;
		}

		private static string DupIgnoreConvertTypeComment(object currentvalue)
		{
			var tableRecord = ((ChromatogramBase)currentvalue);

			return tableRecord.Comments;
		}

		private static string DupIgnoreConvertTypeIsReject(object currentvalue)
		{
			var tableRecord = ((ChromatogramBase)currentvalue);

			// Every record that is not rejected maps to "", so all of them collapse into a single
			// empty entry in the list.
			return tableRecord.IsReject ? Resources.Chromatogram_IsReject : "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
