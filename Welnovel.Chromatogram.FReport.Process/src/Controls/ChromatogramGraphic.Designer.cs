namespace Welnovel.Chromatogram.FReport.Process.Controls
{
    partial class ChromatogramGraphic
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
