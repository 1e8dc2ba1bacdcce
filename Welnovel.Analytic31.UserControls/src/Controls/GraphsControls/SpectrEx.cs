/*
 * A UserControl that fulfils the spectrum control interface by forwarding its settings property
 * and each method to the inner _spectr element declared in its markup. It keeps no state of its
 * own, so behaviour and threading rules are those of the inner control.
 */
using System;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    public partial class SpectrEx : UserControl, IAnalytic31SpectrControl
    {
        public SpectrEx()
        {
            InitializeComponent();
        }

        public SpectrSettings SpectrSettings
        {
            get { return _spectr.SpectrSettings; }
            set { _spectr.SpectrSettings = value; }
        }

        public void SetSpectrum( SpectrResult spectr )
        {
            _spectr.SetSpectrum( spectr );
        }

        public void SetProgressText( string value )
        {
            _spectr.SetProgressText( value );
        }

        public void SetPeakCalc( Func<SpectrResult, SpectrPeak[]> func )
        {
            _spectr.SetPeakCalc( func );
        }
    }
}
