/*
 * Presents one file as a leaf node that shows its name and small system icon.
 */
using System;
using System.Windows.Media.Imaging;
using Welnovel.Converter.CommonTypes.Properties;
using System.IO;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class FilePresenter : Presenter
	{
		private readonly FileInfo _fileinfo;

		public FilePresenter(string path)
		{
			// The "*" path builds a placeholder with no file, so its Name and Path are empty and
			// its image is null.
			if (path == "*")
				return;
			_fileinfo = new FileInfo(path);
		}

		protected override void SetName(string value)
		{
			throw new NotImplementedException();
		}

		protected override string GetName()
		{
			if (_fileinfo != null)
				return _fileinfo.Name;
			else
				return "";
		}

		public override string Path
		{
			get
			{
				if (_fileinfo == null)
				{
					return "";
				}
				else
				{
					return _fileinfo.FullName;
				}
			}
			set
			{
				;
			}
		}

		protected override BitmapImage GetImage()
		{
			// Any failure to read the system icon yields no image instead of an exception.
			try
			{
				return _fileinfo == null ? null : IconToBitmapImage(SystemIcon.GetFileIcon(_fileinfo.FullName, SystemIcon.IconSize.Small, false));
			}
			catch
			{
				return null;
			}
		}
	}
}
