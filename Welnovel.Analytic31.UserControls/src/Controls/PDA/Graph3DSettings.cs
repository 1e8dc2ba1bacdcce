using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.CommonClasses.UI.Properties;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Настройки Graph3D
    /// </summary>
    public class Graph3DSettings : BasePropertyChanged, IRegisterable
    {
        /// <summary>
        /// Цвет графика для точек пересечения линий волны и наложения волны
        /// </summary>
        public const string IntersectPointsColorStr = "IntersectPointsColor";

        /// <summary>
        /// Конструктор
        /// </summary>
        public Graph3DSettings()
        {
            // Builds one format entry per FormatValue, then gives both wavelength formats zero
            // decimal places before the defaults are captured. StoreDefaultValues must come last,
            // or the defaults would lose those decimal places.
            Formats = Formats.FromEnum(typeof(FormatValue));

            Formats[FormatValue.WaveLength].SetDecimalPlaces(0);
            Formats[FormatValue.SuppressionWaveLength].SetDecimalPlaces(0);

            Formats.StoreDefaultValues();
        }

        /// <summary>
        /// Словарь форматов
        /// </summary>
        public Formats Formats { get; private set; }

        /// <summary>
        /// Цвет графика для точек пересечения линий волны и наложения волны
        /// </summary>
        public Color IntersectPointsColor
        {
            get { return _intersectPointsColor; }
            set
            {
                // Unlike the other colours, this one is stored without MakeContrastColor, and it
                // always raises a change even when the value is equal.
                _intersectPointsColor = value;
                OnPropertyChanged(IntersectPointsColorStr);
            }
        }
        private Color _intersectPointsColor = Colors.Wheat;

        /// <summary>
        /// Цвет графика для линии Подавление волны
        /// </summary>
        public const string WaveSuppressionLineColorStr = "WaveSuppressionLineColor";

        /// <summary>
        /// Цвет графика для линии Подавление волны
        /// </summary>
        public Color WaveSuppressionLineColor
        {
            get { return _waveSuppressionLineColor; }
            set
            {
                // The stored colour may differ from the assigned one because it is passed through
                // MakeContrastColor first; reading it back does not return the input unchanged.
                _waveSuppressionLineColor = GuiUtils.MakeContrastColor(value);
                OnPropertyChanged(WaveSuppressionLineColorStr);
            }
        }
        private Color _waveSuppressionLineColor = Colors.Lime;

        /// <summary>
        /// Цвет графика для линии Длина волны подавления
        /// </summary>
        public const string WaveSuppressionColorStr = "WaveSuppressionColor";

        /// <summary>
        /// Цвет графика для линии Длина волны подавления
        /// </summary>
        public Color WaveSuppressionColor
        {
            get { return _waveSuppressionColor; }
            set
            {
                _waveSuppressionColor = GuiUtils.MakeContrastColor(value);
                OnPropertyChanged(WaveSuppressionColorStr);
            }
        }
        private Color _waveSuppressionColor = Colors.Blue;

        /// <summary>
        /// Цвет графика для линии горизонтали
        /// </summary>
        public const string HorizontalLineColorStr = "HorizontalLineColor";

        /// <summary>
        /// Цвет графика для линии горизонтали
        /// </summary>
        public Color HorizontalLineColor
        {
            get { return _horizontalLineColor; }
            set
            {
                _horizontalLineColor = GuiUtils.MakeContrastColor(value);
                OnPropertyChanged(HorizontalLineColorStr);
            }
        }
        private Color _horizontalLineColor = Colors.Green;

        /// <summary>
        /// Цвет графика для линии Длина волны (спектр)
        /// </summary>
        public const string WaveSpectrColorStr = "WaveSpectrColor";

        /// <summary>
        /// Цвет графика для линии Длина волны (спектр)
        /// </summary>
        public Color WaveSpectrColor
        {
            get { return _waveSpectrColor; }
            set
            {
                _waveSpectrColor = GuiUtils.MakeContrastColor(value);
                OnPropertyChanged(WaveSpectrColorStr);
            }
        }
        private Color _waveSpectrColor = Colors.Black;

        /// <summary>
        /// Регистрация элемента
        /// </summary>
        public void Register(UniversalStorage storage, string id)
        {
            // The storage keys are the id followed by the property name, so two settings objects
            // need different ids or they share stored values.
            Formats.Key = id+"Formats";
            storage.Register(Formats);
            
            // Colours are saved as an int and restored through the setters, so restored line
            // colours go through MakeContrastColor again.
            storage.Register(id + IntersectPointsColorStr, () => IntersectPointsColor.ToInt(), 
                a => IntersectPointsColor = ((int)a).ToColor());

            storage.Register(id + WaveSuppressionLineColorStr, () => WaveSuppressionLineColor.ToInt(),
                a => WaveSuppressionLineColor = ((int)a).ToColor());

            storage.Register(id + WaveSuppressionColorStr, () => WaveSuppressionColor.ToInt(),
                a => WaveSuppressionColor = ((int)a) .ToColor());

            storage.Register(id + WaveSpectrColorStr, () => WaveSpectrColor.ToInt(),
                a => WaveSpectrColor = ((int)a).ToColor());

            storage.Register(id + HorizontalLineColorStr, () => HorizontalLineColor.ToInt(),
                a => HorizontalLineColor = ((int)a).ToColor());
        }
    }
}
