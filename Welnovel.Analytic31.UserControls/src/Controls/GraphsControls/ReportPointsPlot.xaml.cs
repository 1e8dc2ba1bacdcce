/*
 * Code-behind for a control that shows a caption and a picture; SetPicture turns a System.Drawing
 * bitmap into a WPF image source through GuiUtils.
 */
using System.Drawing;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;


namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
	/// <summary>
	/// Interaction logic for ReportPointsPlot.xaml
	/// </summary>
	public partial class ReportPointsPlot : UserControl
	{
		public ReportPointsPlot()
		{
			InitializeComponent();
		}

		public void SetCaption(string text)
		{
			txtInfo.Text = text;
		}

		public void SetPicture(Bitmap bitmap)
		{
			img.Source = GuiUtils.BitmapToImageSource(bitmap);
		}
	}
}
