/*
 * Returns the same Template for every item, null included, whatever the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Converter.Common.CommonControls
{
	public class PurposeViewTemplateSelector : DataTemplateSelector
	{
		public DataTemplate Template { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			return Template;
		}
	}
}
