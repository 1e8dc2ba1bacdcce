using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Данные, относящиеся к настройкам отображения спектра MS.
    /// </summary>
    public class SpectrSettings : BasePropertyChanged
    {
        #region fields

        private Orientation _orientation;

        private Color _spectrLineColor = Colors.Magenta;

        private Color _labelColor = Colors.Blue;

        private SpectrLabels _spectrLabels = SpectrLabels.Always;

        private double _percentValue = 50;

        private double _unitValue;

        private int _roundDigits = 2;

        private SpectrAxis _axisType;

        /// <summary>
        /// Показать профиль прибора.
        /// </summary>
        public const string ShowProfileStr = "ShowProfile";

        private bool _showProfile;

        private Color _profileColor = Colors.Black;

        /// <summary>
        /// Количество цифр для экспорта.
        /// </summary>
        const string ExportDigitsStr = "ExportDigits";

        private int _exportDigits = 2;

        #endregion

        #region properties

        /// <summary>
        /// Тип ориентации спектра.
        /// </summary>
        public Orientation Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                OnPropertyChanged(nameof(Orientation));
            }
        }

        /// <summary>
        /// Цвет линий спектра.
        /// </summary>
        public Color SpectrLineColor
        {
            get => _spectrLineColor;
            set
            {
                _spectrLineColor = value;
                OnPropertyChanged(nameof(SpectrLineColor));
            }
        }

        /// <summary>
        /// Цвет шрифта меток.
        /// </summary>
        public Color LabelColor
        {
            get => _labelColor;
            set
            {
                _labelColor = value;
                OnPropertyChanged(nameof(LabelColor));
            }
        }

        /// <summary>
        /// Тип отображения меток.
        /// </summary>
        public SpectrLabels SpectrLabels
        {
            get => _spectrLabels;
            set
            {
                _spectrLabels = value;
                OnPropertyChanged(nameof(SpectrLabels));
            }
        }

        /// <summary>
        /// Свойство для хранения настройки вывода процентных значений пиков у абсцисс спектра. От 0 до 100.
        /// </summary>
        public double PercentValue
        {
            get => _percentValue;
            set
            {
                _percentValue = value;
                OnPropertyChanged(nameof(PercentValue));
            }
        }

        /// <summary>
        /// Свойство для хранения настройки вывода значений пиков у абсцисс спектра. от 0 до 1000.
        /// </summary>
        public double UnitValue
        {
            get => _unitValue;
            set
            {
                _unitValue = value;
                OnPropertyChanged(nameof(UnitValue));
            }
        }

        /// <summary>
        /// Округлять до количества знаков. От -1 до 15.
        /// </summary>
        public int RoundDigits
        {
            get => _roundDigits;
            set
            {
                // Clamps any incoming value into -1..15, so a stored 20 loads as 15 and -5 loads
                // as -1; the other numeric settings here are not clamped.
                _roundDigits = Math.Min(15, Math.Max(-1, value));
                OnPropertyChanged(nameof(RoundDigits));
            }
        }

        /// <summary>
        /// Тип спектра.
        /// </summary>
        public SpectrAxis AxisType
        {
            get => _axisType;
            set
            {
                _axisType = value;
                OnPropertyChanged(nameof(AxisType));
            }
        }

        /// <summary>
        /// Показать профиль прибора в спектре масс.
        /// </summary>
        public bool ShowProfile
        {
            get => _showProfile;
            set
            {
                // Raises no notification when the value is unchanged, unlike the other setters in
                // this class, which notify on every assignment.
                if (_showProfile == value)
                    return;
                _showProfile = value;
                // Notifies under the public constant name, which equals the property name, so
                // bindings on ShowProfile still update.
                OnPropertyChanged(ShowProfileStr);
            }
        }

        /// <summary>
        /// Цвет профиля.
        /// </summary>
        public Color ProfileColor
        {
            get => _profileColor;
            set
            {
                _profileColor = value;
                OnPropertyChanged(nameof(ProfileColor));
            }
        }

        /// <summary>
        /// Количество цифр для экспорта.
        /// </summary>
        public int ExportDigits
        {
            get => _exportDigits;
            set
            {
                _exportDigits = value;
                // The notification name is the storage key constant, which matches the property
                // name.
                OnPropertyChanged(ExportDigitsStr);
            }
        }

        /// <summary>
        /// Полный путь txt-файла для экспорта.
        /// </summary>
        public string ExportTxtPath { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Регистрация.
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="prefix"></param>
        public virtual void Register(UniversalStorage storage, string prefix)
        {
            // Each key is prefix plus a property or constant name, so renaming a property or
            // constant changes its key and previously saved values no longer load.
            storage.Register(prefix + nameof(Orientation), () => Orientation, a => Orientation = (Orientation) a);
            // Colors are stored as int through ToInt and restored with ToColor, so the getter and
            // setter must stay a matching pair.
            storage.Register(prefix + nameof(SpectrLineColor),
                () => SpectrLineColor.ToInt(), a => SpectrLineColor = ((int) a).ToColor());
            storage.Register(prefix + nameof(LabelColor), () => LabelColor.ToInt(), a => LabelColor = ((int) a).ToColor());
            // Enums are stored as int and restored through a validating setter, so an unknown or
            // corrupt stored value falls back to a default instead of an undefined enum member.
            storage.Register(prefix + nameof(SpectrLabels), () => (int) SpectrLabels, SetSpectrLabels);
            storage.Register(prefix + nameof(AxisType), () => (int) AxisType, SetAxisType);
            // The setter casts straight to double, so the stored object must already be a boxed
            // double; an int would fail the unboxing cast.
            storage.Register(prefix + nameof(PercentValue), () => PercentValue, a => PercentValue = (double) a);
            storage.Register(prefix + nameof(UnitValue), () => UnitValue, a => UnitValue = (double) a);
            storage.Register(prefix + nameof(RoundDigits), () => RoundDigits, a => RoundDigits = (int) a);
            storage.Register(prefix + ExportDigitsStr, () => ExportDigits, a => ExportDigits = (int) a);
            storage.Register(prefix + ShowProfileStr, () => ShowProfile, a => ShowProfile = (bool) a);
            storage.Register(prefix + nameof(ProfileColor), () => ProfileColor.ToInt(), a => ProfileColor = ((int) a).ToColor());
            storage.Register(prefix + nameof(ExportTxtPath), () => ExportTxtPath, a => ExportTxtPath = a as string);
        }

        /// <summary>
        /// Accepts only a boxed int naming a defined member; anything else, including a failed
        /// cast, becomes Always.
        /// </summary>
        private void SetSpectrLabels(object a)
        {
            try
            {
                // Casting an int to an enum never fails by itself, so the Contains check below is
                // what rejects undefined numbers.
                var spectrLabels = (SpectrLabels) ((int)a);
                SpectrLabels = Enum.GetValues(typeof (SpectrLabels)).Cast<SpectrLabels>().Contains(spectrLabels)
                    ? spectrLabels
                    : SpectrLabels.Always;
            }
            catch (Exception)
            {
                SpectrLabels = SpectrLabels.Always;
            }
        }

        /// <summary>
        /// Same rule as SetSpectrLabels; an invalid or wrongly typed value becomes SpectrAxis.Units.
        /// </summary>
        private void SetAxisType(object a)
        {
            try
            {
                var spectrAxis = (SpectrAxis) ((int) a);
                AxisType = Enum.GetValues(typeof (SpectrAxis)).Cast<SpectrAxis>().Contains(spectrAxis)
                    ? spectrAxis
                    : SpectrAxis.Units;
            }
            catch (Exception)
            {
                AxisType = SpectrAxis.Units;
            }
        }
        #endregion
    }
}
