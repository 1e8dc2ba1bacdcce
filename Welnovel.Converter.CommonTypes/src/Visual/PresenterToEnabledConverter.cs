using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Welnovel.Converter.CommonTypes.Visual
{
	internal class PresenterToEnabledConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is Presenter))
			{
				return false;
			}
			var presenter = (Presenter)value;
			// "MyComputer" is the fixed Path of the drives root, which has no directory behind it,
			// so it is always expandable.
			if (presenter.Path == "MyComputer")
			{
				return true;
			}
			// Enabled only when the folder has at least one subfolder; an unreadable or missing
			// path is treated as not expandable.
			try
			{
				return new DirectoryInfo(presenter.Path).GetDirectories().Length > 0;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
			catch (IOException)
			{
				return false;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
