/*
 * Maps a PanelStage to one of six brushes used as backgrounds. The constructor builds the brushes
 * once per instance and exposes them read-only. Convert picks one brush per stage. Instance shares
 * one lazily created converter, which ConnectionControl calls directly.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.ConnectionControls
{
    public class StageToColor : ValueConverter
    {
        /// <summary>
        /// Public colour values. RedColor and UnknownColor carry the same ARGB components as the
        /// red and unknown brushes built in the constructor.
        /// </summary>
        public static Color RedColor = Color.FromArgb(255, 255, 174, 154);
        public static Color LightRedColor = Color.FromArgb(255, 255, 190, 161);
        public static Color UnknownColor = Color.FromArgb(255, 255, 000, 000);

        private static StageToColor _instance;

        public static StageToColor Instance
        {
            get
            {
                return _instance ?? (_instance = new StageToColor());
            }
        }

        private readonly Brush _blue;
        private readonly Brush _darkblue;
        private readonly Brush _red;
        private readonly Brush _yellow;
        private readonly Brush _green;
        private readonly Brush _unknown;

        public Brush Blue
        {
            get { return _blue; }
        }

        public Brush DarkBlue
        {
            get { return _darkblue; }
        }

        public Brush Red
        {
            get { return _red; }
        }

        public Brush Yellow
        {
            get { return _yellow; }
        }

        public Brush Green
        {
            get { return _green; }
        }

        public Brush Unknown
        {
            get { return _unknown; }
        }

        /// <summary>
        /// Every brush is fully opaque, with alpha 255.
        /// </summary>
        public StageToColor()
        {
            _blue = new SolidColorBrush(Color.FromArgb(255, 201, 236, 255));
            _darkblue = new SolidColorBrush(Color.FromArgb(255, 145, 204, 235));
            _red = new SolidColorBrush(Color.FromArgb(255, 255, 174, 154));
            // The yellow brush keeps preparation and diagnostic stages apart from fault stages.
            _yellow = new SolidColorBrush(Colors.Yellow);
            _green = new SolidColorBrush(Color.FromArgb(255, 103, 226, 140));
            _unknown = new SolidColorBrush(Color.FromArgb(255, 255, 000, 000));
        }

        /// <summary>
        /// Null leaves the target unchanged. Any other value is unboxed as PanelStage.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }
            switch ((PanelStage)value)
            {
                // UnknownNull is drawn the same as InternalStandby; only stages not listed here fall
                // to the bright unknown brush.
                case PanelStage.UnknownNull:
                case PanelStage.InternalStandby:
                    return _blue;
                // Standby with diagnostics gets the darker blue instead of the light blue used for
                // plain standby.
                case PanelStage.InternalStandbyDiagnostics:
                    return _darkblue;
                case PanelStage.Ready:
                    return _green;
                case PanelStage.Diagnostics:
                case PanelStage.Preparation:
                case PanelStage.WaitAnalysPreparation:
                    return _yellow;
                // FatalError and NotAvailable share one red brush, whose components match
                // RedColor.
                case PanelStage.FatalError:
                case PanelStage.NotAvailable:
                    return _red;
                // Any stage value not listed above gets the fully red unknown brush.
                default:
                    return _unknown;
            }
        }
    }
}
