/*
 * Discovers grouping plugins by reflecting over its own assembly and creating one instance of each
 * concrete type that implements IGroupPlugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
	internal class GroupingPluginManager
	{
		private readonly List< IGroupPlugin > _plugins = new List< IGroupPlugin >();

		internal GroupingPluginManager()
		{
			foreach (var type in from type in Assembly.GetAssembly(GetType()).GetTypes()
								 where !type.IsInterface && !type.IsAbstract && typeof(IGroupPlugin).IsAssignableFrom(type)
								 select type)
			{
				try
				{
					// Creation needs a public parameterless constructor; a type that throws during
					// creation is skipped.
					_plugins.Add((IGroupPlugin)Activator.CreateInstance(type));
				}
				catch
				{
				}
			}
		}

		public IEnumerable< IGroupPlugin > Plugins
		{
			get { return _plugins; }
		}
	}
}
