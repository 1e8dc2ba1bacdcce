/*
 * Shows a drive as a folder node, differing from FoldersPresenter only by its small system drive
 * icon.
 */
using System.Windows.Media.Imaging;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class DrivePresenter : FoldersPresenter
	{
		public DrivePresenter(string path) : base(path)
		{
		}

		protected override BitmapImage GetImage()
		{
			return IconToBitmapImage(SystemIcon.GetDriveIcon(Name, SystemIcon.IconSize.Small));
		}
	}
}
