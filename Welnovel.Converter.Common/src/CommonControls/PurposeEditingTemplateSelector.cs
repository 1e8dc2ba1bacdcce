/*
 * Returns EditingTemplate for a chromatogram whose Passport runtime type has a public Purpose
 * property, and ByPassTemplate for other non-null items. A null item gets null.
 */
using System.Windows.Controls;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls
{
	public class PurposeEditingTemplateSelector : DataTemplateSelector
	{
		public System.Windows.DataTemplate EditingTemplate { get; set; }
		public System.Windows.DataTemplate ByPassTemplate { get; set; }

		public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
		{
			if (item == null)
				return null;

			var chromatogram = item as ChromatogramBase;
			if (chromatogram == null)
				return ByPassTemplate;

			// Reflection runs on the runtime type; a null Passport throws here.
			if (chromatogram.Passport.GetType().GetProperty("Purpose") != null)
			{
				return EditingTemplate;
			}
			return ByPassTemplate;
		}
	}
}
