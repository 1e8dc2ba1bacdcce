/*
 * Three WPF value converters for chromatogram lists. SelectedChromatogramConverter maps a
 * chromatogram to the PeakTuple that wraps it, and back again, using a PeakTuples array that a
 * host assigns. ChromatogramTo paints the row of the chromatogram currently open in
 * AnalyticOpenPackage light gray and leaves other rows transparent. ChromatogramToBrush picks a
 * connection icon brush from a chromatogram's provider state. The first two converters hold state
 * that an owning control must set, and they return Binding.DoNothing until it is set.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.SubControls
{
    public class SelectedChromatogramConverter : ValueConverter
    {
        public PeakTuple[] PeakTuples { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var peakTuples = PeakTuples;
            if (null == peakTuples) return System.Windows.Data.Binding.DoNothing;
            // Matches by reference, since value is typed object. If no tuple matches, the result
            // is null.
            return peakTuples.FirstOrDefault(a => value == a.Chromatogram);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var peakTuple = value as PeakTuple;
            // Any value that is not a PeakTuple, including null, leaves the source unchanged.
            if (null == peakTuple) return System.Windows.Data.Binding.DoNothing;
            return peakTuple.Chromatogram;
        }
    }

    public class ChromatogramTo: ValueConverter
    {
        private readonly SolidColorBrush _white = Brushes.Transparent;
        private readonly SolidColorBrush _gray = new SolidColorBrush(Color.FromRgb(0xdf, 0xdf, 0xdf));
        private readonly SolidColorBrush _ghost = Brushes.AliceBlue;
        private readonly SolidColorBrush _notFound = Brushes.DarkSalmon;
        private readonly SolidColorBrush _yellow = Brushes.Yellow;

        public ChromatogramPackage AnalyticOpenPackage { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var peakTuple = value as PeakTuple;
            if(null == peakTuple || AnalyticOpenPackage == null) return System.Windows.Data.Binding.DoNothing;

            var chromatogram = peakTuple.Chromatogram;
            // Compares by GetId rather than by reference, so a different instance with the same id
            // also gets the gray brush. Both chromatograms are assumed to be non-null.
            if (chromatogram.GetId() == AnalyticOpenPackage.Chromatogram.GetId()) return _gray;
            return _white;
        }
    }

    public class ChromatogramToBrush: ValueConverter
    {
        private static ChromatogramToBrush _instance;
        /// <summary>
        /// Lazily created shared instance. The brushes are static too, so every instance returns
        /// the same brush objects.
        /// </summary>
        public static ChromatogramToBrush Instance
        {
            get { return _instance ?? (_instance = new ChromatogramToBrush()); }
        }

        private static Brush NoConnections
        {
            get { return Brushes.Transparent; }
        }

        private static Brush _connected;

        internal static Brush Connected
        {
            get { return _connected ?? (_connected = GuiUtils.GetBrush("ChainLockIcon", true)); }
        }

        private static Brush _disconnected;

        internal static Brush Disconnected
        {
            get { return _disconnected ?? (_disconnected = GuiUtils.GetBrush("ChainUnlockIcon", true)); }
        }
        
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var chromatogram = value as Chromatogram.Model.Chromatogram;
            if (null == chromatogram) return NoConnections;
            // A chromatogram with no live provider still shows as disconnected when a saved
            // provider string exists. With neither, it shows no icon.
            if (string.IsNullOrEmpty(chromatogram.Provider))
            {
                return string.IsNullOrEmpty(chromatogram.GetSavedProviderString()) ? NoConnections : Disconnected;
            }
            return Connected;
        }
    }
}
