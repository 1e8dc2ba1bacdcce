/*
 * Lets each grouping rule supply its own data template; items that are not rules get no template.
 */
using System.Windows;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal class GroupItemTemplateSelector : TemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var rule = item as IGroupingRule;
			return rule == null ? null : rule.Template;
		}
	}
}
