/*
 * Wraps one inner MSD component graph and passes its channel lookup, peak search and save
 * delegates, plus Refresh, straight through, so a host can configure the view without reaching
 * into the XAML element.
 */
using System;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    /// <summary>
    /// Interaction logic for MSDComponentGraphEx.xaml
    /// </summary>
    public partial class MSDComponentGraphEx : UserControl, IAnalytic31ViewControl
    {
        public MSDComponentGraphEx()
        {
            InitializeComponent();
        }

        public Func<Peak, Channel[]> GetAddChannels
        {
            get
            {
                return graph.GetAddChannels;
            }
            set
            {
                graph.GetAddChannels = value;
            }
        }

        public FindPeakDelegate FindPeak
        {
            get { return graph.FindPeak; }
            set { graph.FindPeak = value; }
        }

        public SaveUserCorrectedPeaks SavePeaks
        {
            get { return graph.SavePeaks; }
            set { graph.SavePeaks = value; }
        }

        public void Refresh()
        {
            // Re-renders the inner graph from its currently selected peak.
            graph.Refresh();
        }
    }
}
