/*
 * Resolves a project from a selected presenter. A ProjectPresenter returns its Project. For a
 * FoldersPresenter, each IFolderPlugin is asked in plugin order, and the first project that is not
 * null wins. For a FilePresenter, the plugin is looked up by extension. Anything else, or no
 * match, gives null. The converter is one-way.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using Welnovel.Converter.CommonTypes;
using System.IO;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Visual;

namespace Welnovel.Converter.Common.CommonControls
{
	class ProjectConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var p = value as ProjectPresenter;

			if (p != null)
			{
				return p.Project;
			}

			var f = value as FoldersPresenter;

			if (f != null)
			{
				var folderPlugins = 
					from converterPlugin in PluginsManager.Instance.Plugins
					where converterPlugin is IFolderPlugin
					select converterPlugin as IFolderPlugin;

				foreach (var folderPlugin in folderPlugins)
				{
					var project = folderPlugin.GetFolderProject(f.Path);

					if (project != null)
					{
						return project;
					}
				}
			}

			var file = value as FilePresenter;

			if (file != null)
			{
				var fullName = file.Path;
				// Example: "data.abc" gives "*.abc". A file with no extension gives "*".
				var fileExt = "*" + new FileInfo(fullName).Extension;
				var converterPlugin = PluginsManager.Instance.GetPluginByExtension(fileExt);

				if (converterPlugin != null)
				{
					return converterPlugin.GetProjectByPath(fullName);
				}
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
