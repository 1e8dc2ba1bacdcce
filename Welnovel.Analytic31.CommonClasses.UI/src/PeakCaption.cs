using System.Globalization;
using System.Text;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Данные, относящиеся к настройкам отображения подписей пиков.
    /// </summary>
    public class PeakCaption : BasePropertyChanged
    {
        #region fields

        private bool _showNumber = true;

        private bool _showPeakTopTime = true;

        private bool _showCalculationIndex;

        private bool _showComponentName = true;

        private bool _showComponentGroup;

        private bool _showConcentration;

        private bool _showArea;

        private bool _showHeight;

        private bool _showGroup;

        private Orientation _orientation = Orientation.Vertical;
        public const string ShowTriangleCaptionStr = "ShowTriangleCaption";
        private bool _showTriangleCaption;

        /// <summary>
        /// Символ-разделитель полей подписи.
        /// </summary>
        public const string Delimiter = "\0";

        #endregion

        #region properties

        /// <summary>
        /// Флаг отображения подписей, содержащих номер пика.
        /// </summary>
        public bool ShowNumber
        {
            get => _showNumber;
            set
            {
                _showNumber = value;
                OnPropertyChanged(nameof(ShowNumber));
            }
        }

        /// <summary>
        /// Флаг отображения подписей, содержащих время на вершине пика.
        /// </summary>
        public bool ShowPeakTopTime
        {
            get => _showPeakTopTime;
            set
            {
                _showPeakTopTime = value;
                OnPropertyChanged(nameof(ShowPeakTopTime));
            }
        }

        /// <summary>
        /// Флаг отображения подписей, содержащих номер калибровки.
        /// </summary>
        public bool ShowCalculationIndex
        {
            get => _showCalculationIndex;
            set
            {
                _showCalculationIndex = value;
                OnPropertyChanged(nameof(ShowCalculationIndex));
            }
        }

        /// <summary>
        /// Флаг отображения подписей, содержащих имя компонента.
        /// </summary>
        public bool ShowComponentName
        {
            get => _showComponentName;
            set
            {
                _showComponentName = value;
                OnPropertyChanged(nameof(ShowComponentName));
            }
        }
        /// <summary>
        /// Флаг отображения подписей, содержащих имя группы компонента.
        /// </summary>
        public bool ShowComponentGroup
        {
            get => _showComponentGroup;
            set
            {
                _showComponentGroup = value;
                OnPropertyChanged(nameof(ShowComponentGroup));
            }
        }
        /// <summary>
        /// Флаг отображения подписей, содержащих информацию о концентрации.
        /// </summary>
        public bool ShowConcentration
        {
            get => _showConcentration;
            set
            {
                _showConcentration = value;
                OnPropertyChanged(nameof(ShowConcentration));
            }
        }

        /// <summary>
        /// Флаг отображения подписей, содержащих информацию о площади пика.
        /// </summary>
        public bool ShowArea
        {
            get => _showArea;
            set
            {
                _showArea = value;
                OnPropertyChanged(nameof(ShowArea));
            }
        }

        /// <summary>
        /// Флаг отображения подписей, содержащих информацию о высоте пика.
        /// </summary>
        public bool ShowHeight
        {
            get => _showHeight;
            set
            {
                _showHeight = value;
                OnPropertyChanged(nameof(ShowHeight));
            }
        }
        /// <summary>
        /// Флаг отображения подписей, содержащих информацию о группе компонента.
        /// </summary>
        public bool ShowGroup
        {
            get => _showGroup;
            set
            {
                _showGroup = value;
                OnPropertyChanged(nameof(ShowGroup));
            }
        }
        /// <summary>
        /// Отображать подпись над треугольником пика в хроматограмме как одна строка, состоящая из полей.
        /// </summary>
        public bool ShowTriangleCaption
        {
            get => _showTriangleCaption;
            set
            {
                _showTriangleCaption = value;
                OnPropertyChanged(ShowTriangleCaptionStr);
            }
        }

        /// <summary>
        /// Тип ориентации подписи пика.
        /// </summary>
        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                OnPropertyChanged("Orientation");
            }
        }

        #endregion



        #region methods

        /// <summary>
        /// Создание строки подписи пика.
        /// </summary>
        /// <param name="peak">Пик.</param>
        /// <param name="number">Порядковый номер пика с 1.</param>
        /// <returns>Строка подписи.</returns>
        public string BuildPeakCaption(Peak peak, int number)
        {
            // Fields are appended in a fixed order: number, top time, index, name, group,
            // concentration, area, height; each one ends with Delimiter.
            var captionBuilder = new StringBuilder();
            if (_showNumber)
                captionBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1}", number, Delimiter));
            // The top time is skipped when Points is null, so the caption then has no field in
            // that position.
            if (_showPeakTopTime)
                if (peak.Points != null)
                    captionBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0:F3}{1}", peak.Points.Top.Time, Delimiter));
            // Calculation is dereferenced without a null check here and for concentration, area
            // and height.
            if (_showCalculationIndex)
                captionBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0:F3}{1}",  peak.Calculation.Index, Delimiter));
            if (_showComponentName)
                captionBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1}", peak.Name, Delimiter));
            // The group gets a leading '#' and is omitted when it is null or empty.
            if (_showComponentGroup && !string.IsNullOrEmpty(peak.Group))
                captionBuilder.Append(string.Format(CultureInfo.InvariantCulture, "#{0}{1}", peak.Group, Delimiter));
            if (_showConcentration)
                captionBuilder.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0:F3}{1}", peak.Calculation.Concentration.Value, Delimiter));
            if (_showArea)
                captionBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0:F3}{1}", peak.Calculation.Area, Delimiter));
            if (_showHeight)
                captionBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0:F3}{1}", peak.Calculation.Height, Delimiter));
            // Only spaces are trimmed, so the trailing Delimiter stays in the result; with every
            // flag off the result is an empty string.
            return captionBuilder.ToString().TrimEnd(' ');
        }

        #endregion
    }
}
