/*
 * Provides two XAML converters. ProjectViewerTemplateConverter maps a ProjectViewerTemplate value
 * to a visibility or a grid selection mode, chosen by the converter parameter.
 * ChromatogramsBaseConverter turns a ChromatogramBase sequence into a list of ChromatogramInfo
 * objects keyed by provider strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Controls.Common;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Analytic31.OutDatedUserControls
{
	public  class ProjectViewerTemplateConverter : ValueConverter {
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Unboxing cast: null or a value of another type throws.
			var pVT = (ProjectViewerTemplate)value;
			var param = parameter == null ? string.Empty : parameter.ToString();
			// Under Graduation, the four listed parameter names collapse their element and any
			// other name yields DoNothing. Every other template falls through to DoNothing as
			// well.
			if (targetType == typeof(Visibility)) {
				if (pVT == ProjectViewerTemplate.Graduation) {
					if (param == "ProjectTypeVisibility" ||
						param == "ColumnFileVisibility" ||
						param == "ProjectVisibility" || param == "ColumnPurposeVisibility") return Visibility.Collapsed;
					return Binding.DoNothing;
				}
			} else if (targetType == typeof(DataGridSelectionMode)) {
				// Graduation forces Extended selection; for other templates the grid keeps its own
				// mode.
				if (pVT == ProjectViewerTemplate.Graduation) {
					return DataGridSelectionMode.Extended;
				}
				return Binding.DoNothing;
			}
			return Binding.DoNothing;
		}
	}

	public class ChromatogramsBaseConverter: ValueConverter
	{
		/// <summary>
		/// Always returns a list, empty for null or non-matching input. If an item fails, the
		/// exception is logged and the entries built before the failure are still returned.
		/// </summary>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			var result = new List<IChromatogramInfo>();
			try {
				var chromatograms = value as IEnumerable<ChromatogramBase>;
				if (chromatograms != null)
					foreach (var chromatogram in chromatograms) {
						result.Add(new ChromatogramInfo(FileDataUtils.GetProviderString(chromatogram.Path)));
					}
			}
			catch (Exception ex) {
				StaticLog.Log(ex, false);
			}
			return result;
		}
	}
}
