/*
 * User control that holds the calibration table model in a dependency property. EditorPlugin sets
 * that property next to the control's DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.CalibrCoeff
{
	public partial class Editor : UserControl
	{
        /// <summary>
        /// Defaults to null until a value is assigned. The registration is public, but the CLR
        /// wrapper is internal.
        /// </summary>
        public static readonly DependencyProperty CalibrCoeffsProperty = DependencyProperty.Register("CalibrCoeffs", typeof (CalibrCoeffs), typeof (Editor), new PropertyMetadata(null));

        internal CalibrCoeffs CalibrCoeffs
        {
            get { return (CalibrCoeffs) GetValue(CalibrCoeffsProperty); }
            set { SetValue(CalibrCoeffsProperty, value); }
        }

        public Editor()
		{
            this.InitializeComponent();
		}
	}
}
