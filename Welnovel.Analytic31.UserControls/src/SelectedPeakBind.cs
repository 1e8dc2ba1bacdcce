/*
 * Two binders for peak selection read from an IAnalytic31View: one follows the single
 * SelectedPeak, the other the SelectedPeaks array. Each raises Changed with its path name whenever
 * WPF writes a new value. Bind either sets up a OneWay binding or, for any other source, clears
 * bindings and nulls the property.
 */
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls
{
    public class SelectedPeakBind : BaseBind
    {
        public const string SelectedPeakPath = "SelectedPeak";
        public static readonly DependencyProperty SelectedPeakProperty =
            DependencyProperty.Register("SelectedPeak", typeof (Peak), typeof (SelectedPeakBind),
                                        new PropertyMetadata(null, SelectedPeakChanged));

        private static void SelectedPeakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SelectedPeakBind) d;
            instance.CallChanged(e.NewValue, SelectedPeakPath);
        }

        public Peak SelectedPeak
        {
            get { return (Peak) GetValue(SelectedPeakProperty); }
            set { SetValue(SelectedPeakProperty, value); }
        }

        /// <summary>
        /// Unlike the package and search-result binders, this makes no PropertyChanged
        /// subscription, so BindPropertyChanged stays silent.
        /// </summary>
        public override void Bind(object source)
        {
            var _source = source;
            if ( _source is IAnalytic31View )
                BindingOperations.SetBinding(this, SelectedPeakProperty, new System.Windows.Data.Binding(SelectedPeakPath) { Source= _source, Mode = System.Windows.Data.BindingMode.OneWay } );
            else
            {
                System.Windows.Data.BindingOperations.ClearAllBindings( this );
                this.SelectedPeak = null;
            }
        }
    }

    public class SelectedPeaksBind : BaseBind
    {
        public const string SelectedPeaksPath = "SelectedPeaks";
        public static readonly DependencyProperty SelectedPeaksProperty =
            DependencyProperty.Register("SelectedPeaks", typeof (Peak[]), typeof (SelectedPeaksBind),
                                        new PropertyMetadata(new Peak[] {}, SelectedPeaksChanged));

        private static void SelectedPeaksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SelectedPeaksBind) d;
            // Assigning a different array triggers this; changing elements inside the same array
            // does not.
            instance.CallChanged(e.NewValue, SelectedPeaksPath);
        }

        public Peak[] SelectedPeaks
        {
            get { return (Peak[]) GetValue(SelectedPeaksProperty); }
            set { SetValue(SelectedPeaksProperty, value); }
        }

        public override void Bind(object source)
        {
            var _source = source;
            if ( _source is IAnalytic31View )
                BindingOperations.SetBinding(this, SelectedPeaksProperty, new System.Windows.Data.Binding(SelectedPeaksPath) { Source= _source, Mode = System.Windows.Data.BindingMode.OneWay } );
            else
            {
                System.Windows.Data.BindingOperations.ClearAllBindings( this );
                // Unbinding sets null rather than the empty-array default, so readers must handle
                // null after Bind with a non-view source.
                this.SelectedPeaks = null;
            }
        }
    }
}
