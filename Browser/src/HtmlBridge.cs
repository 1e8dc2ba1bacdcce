/*
 * COM-visible methods that drive the main window's frame: return to the start page, open a manual,
 * or start a path through Process.Start.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Browser
{
	[ComVisible( true )]
	public class HtmlBridge
	{
		public void Desktop()
		{
			if (MainWindow.FrameContentStatic.NavigationService != null)
			{
				MainWindow.FrameContentStatic.Navigate( NavigatorHelper.Start );
			}
		}

		public void Manual( string path )
		{
			// A "file#param" path is split: the first part is resolved through GetDocPath, and the
			// second is kept as StartParameter.
			if (path.Contains( "#" ))
			{
				string[] paths = path.Split( '#' );
				if (paths.Length < 2) return;
				string p = NavigatorHelper.GetDocPath( paths[0] );
				NavigatorHelper.StartParameter = paths[1];
				path = p;
			}

			// A missing file is ignored. The manuals page is created once and reused, and each
			// open adds a history point at page 1. A PDF is opened, but the frame does not
			// navigate to it.
			if (!File.Exists( path )) return;
			if (NavigatorHelper.Manuals == null)
				NavigatorHelper.Manuals = new PageManuals( path );
			NavigatorHelper.Manuals.OpenDocument( path );
			NavigatorHelper.Manuals.HistoryPointsList.Add( new HistoryPoint() { FileName = path, Page = 1 } );
			if (MainWindow.FrameContentStatic.NavigationService != null && !path.Contains(".pdf"))
			{
				MainWindow.FrameContentStatic.Navigate( NavigatorHelper.Manuals );
			}

		}

		public void Run( string path )
		{
			Process.Start( path );
		}
	}
}
