using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Датасурс для <see cref="PeakSuppressionView"/>
    /// </summary>
    internal class PeakSuppressionData : BasePropertyChanged
    {
        /// <summary>
        /// Спектр длины волны
        /// </summary>
        private List<LabeledPoint> _waveSpectrGraph;

        /// <summary>
        /// Спектр длины волны
        /// </summary>
        private List<Point> _waveSpectr;

        /// <summary>
        /// Спектр подавления длины волны
        /// </summary>
        private List<LabeledPoint> _waveSuppressionSpectrGraph;

        /// <summary>
        /// Спектр подавления длины волны
        /// </summary>
        private List<Point> _waveSuppressionSpectr;

        /// <summary>
        /// Спектр длины волны
        /// </summary>
        internal List<LabeledPoint> WaveSpectrGraph
        {
            // Built once from WaveSpectr and kept until ClearVariables resets it, so it follows a
            // change of WaveTime or Channel3D only through that reset.
            get { return _waveSpectrGraph ?? (_waveSpectrGraph = WaveSpectr.Select(a => new LabeledPoint(a.X, a.Y, null)).ToList()); }
        }

        /// <summary>
        /// Спектр длины волны
        /// </summary>
        internal List<Point> WaveSpectr
        {
            // With no Channel3D a fresh empty list is returned and not cached, so a channel set
            // later is picked up on the next read.
            get
            {
                if (_waveSpectr != null)
                    return _waveSpectr;

                if (Channel3D != null)
                    return _waveSpectr = Channel3D.GetSpectr(WaveTime);

                return new List<Point>();
            }
        }

        /// <summary>
        /// Длина волны
        /// </summary>
        public double WaveLength
        {
            get { return _waveLength; }
            set
            {
                // Setting an equal value does nothing, so derived caches survive repeated
                // assignment of the same wavelength.
                if (Utils.IsSame(_waveLength, value))
                    return;

                _waveLength = value;

                // A new wavelength only invalidates the intersection Y and the intersection
                // points; both spectra stay cached because they depend on scan times, not on the
                // wavelength.
                ClearVariables(ChangeVariable.WaveLength);
            }
        }

        /// <summary>
        /// Время сканирования
        /// </summary>
        public double WaveTime
        {
            get { return _waveTime; }
            set
            {
                if (Utils.IsSame(_waveTime, value))
                    return;

                _waveTime = value;

                // A new scan time drops the first spectrum, its graph copy and its Y range, and
                // leaves the intersection untouched because that is computed from the suppression
                // spectrum only.
                ClearVariables(ChangeVariable.WaveTime);
            }
        }

        /// <summary>
        /// Спектр подавления длины волны
        /// </summary>
        internal List<LabeledPoint> WaveSuppressionSpectrGraph
        {
            get { return _waveSuppressionSpectrGraph ?? (_waveSuppressionSpectrGraph = WaveSuppressionSpectr.Select(a => new LabeledPoint(a.X, a.Y, null)).ToList()); }
        }

        /// <summary>
        /// Спектр подавления длины волны
        /// </summary>
        internal List<Point> WaveSuppressionSpectr
        {
            get
            {
                if (_waveSuppressionSpectr != null)
                    return _waveSuppressionSpectr;

                if (Channel3D != null)
                    return _waveSuppressionSpectr = Channel3D.GetSpectr(WaveSuppressionTime);

                return new List<Point>();
            }
        }

        /// <summary>
        /// Длина подавления волны
        /// </summary>
        public double WaveSuppressionLength
        {
            get { return _waveSuppressionLength; }
            set
            {
                if (Utils.IsSame(_waveSuppressionLength, value))
                    return;

                _waveSuppressionLength = value;

                // ChangeVariable.WaveSuppressionLength has no case in ClearVariables, so this call
                // clears nothing; the value is also overwritten whenever IntersectPoints is
                // recomputed.
                ClearVariables(ChangeVariable.WaveSuppressionLength);

                OnPropertyChanged(WaveSuppressionLengthStr);
            }
        }
        internal const string WaveSuppressionLengthStr = "WaveSuppressionLength";

        /// <summary>
        /// Время сканирования
        /// </summary>
        public double WaveSuppressionTime
        {
            get { return _waveSuppressionTime; }
            set
            {
                if (Utils.IsSame(_waveSuppressionTime, value))
                    return;

                _waveSuppressionTime = value;

                // The intersection Y and points are read from the suppression spectrum, so they
                // are dropped together with it.
                ClearVariables(ChangeVariable.WaveSuppressionTime);

                OnPropertyChanged(WaveSuppressionTimeStr);
            }
        }
        internal const string WaveSuppressionTimeStr = "WaveSuppressionTime";

        /// <summary>
        /// Экстремальные значения по оси X
        /// </summary>
        public Extremum ExtremumX
        {
            get
            {
                if (_extremumX != null)
                    return _extremumX;

                // Empty is returned and not cached while there is no channel, so the range is
                // built once a channel arrives.
                return Channel3D != null ? _extremumX = new Extremum(Channel3D.StartScan, Channel3D.EndScan) : Extremum.Empty;
            }
        }

        /// <summary>
        /// Экстремальные значения на спектра длины волны
        /// </summary>
        internal Extremum WaveExtremumY
        {
            get { return _waveExtremumY ?? (_waveExtremumY = PeakSuppressionHelper.GetExtremum(WaveSpectr, a => a.Y)); }
        }

        /// <summary>
        /// Экстремальные значения на спектра подавления длины волны
        /// </summary>
        public Extremum WaveSuppressionExtremumY
        {
            get { return _waveSuppressionExtremumY ?? (_waveSuppressionExtremumY = PeakSuppressionHelper.GetExtremum(WaveSuppressionSpectr, a => a.Y)); }
        }

        /// <summary>
        /// Экстремальные значения по оси Y
        /// </summary>
        public Extremum ExtremumY
        {
            // Combines both spectra's Y ranges; it is reset whenever either scan time changes,
            // since either part may move.
            get { return _extremumY ?? (_extremumY = new Extremum(WaveExtremumY, WaveSuppressionExtremumY)); }
        }

        /// <summary>
        /// Массив хроматограмм
        /// </summary>
        public Channel3D Channel3D
        {
            get { return _channel3D; }
            set
            {
                // Reference comparison, so assigning the same channel object keeps every cache.
                if (value == Channel3D)
                    return;

                _channel3D = value;

                ClearVariables(ChangeVariable.Channel3D);
            }
        }

        /// <summary>
        /// Y на пересечении
        /// </summary>
        public double Y
        {
            // Cached as a nullable so that a computed value, even NaN, is not recomputed until
            // WaveLength, WaveSuppressionTime or Channel3D changes.
            get { return (_y ?? (_y = PeakSuppressionHelper.GetIntersectY(WaveSuppressionSpectr, WaveLength))).Value; }
        }

        /// <summary>
        /// Расчет пересечение как длина подавления волны
        /// </summary>
        public List<double> IntersectPoints
        {
            get
            {
                if (_intersectPoints != null)
                    return _intersectPoints;

                // Computing the points also sets the suppression length to the first intersection,
                // or NaN when there is none, and raises its change notification. Reading this
                // property therefore has a side effect, and it bypasses the WaveSuppressionLength
                // setter's equality check.
                _intersectPoints = PeakSuppressionHelper.GetIntersectX(WaveSuppressionSpectr, Y, WaveLength);
                _waveSuppressionLength = _intersectPoints.Any() ? _intersectPoints.First() : double.NaN;

                OnPropertyChanged(WaveSuppressionLengthStr);

                return _intersectPoints;
            }
        }

        /// <summary>
        /// Очищаем переменные с учетом измененного параметра
        /// </summary>
        private void ClearVariables(ChangeVariable variable)
        {
            switch (variable)
            {
                case ChangeVariable.Channel3D:
                    // A new channel invalidates everything derived: the X range from its scan
                    // limits, both spectra, their graph copies, the Y ranges and the intersection.
                    _extremumX = _extremumY = _waveExtremumY = _waveSuppressionExtremumY = null;
                    _waveSpectr = _waveSuppressionSpectr = null;
                    _waveSpectrGraph = _waveSuppressionSpectrGraph = null;
                    _intersectPoints = null;
                    _y = null;
                    break;

                case ChangeVariable.WaveLength:
                    _intersectPoints = null;
                    _y = null;
                    break;

                case ChangeVariable.WaveTime:
                {
                    // Only the first spectrum's side is reset; the suppression spectrum and its
                    // range stay cached.
                    _extremumY = _waveExtremumY = null;
                    _waveSpectr = null;
                    _waveSpectrGraph = null;
                }
                    break;

                case ChangeVariable.WaveSuppressionTime:
                    _extremumY = _waveSuppressionExtremumY = null;
                    _waveSuppressionSpectr = null;
                    _waveSuppressionSpectrGraph = null;
                    _intersectPoints = null;
                    _y = null;
                    break;
            }
        }

        /// <summary>
        /// Длина волны
        /// </summary>
        private double _waveLength = double.NaN;

        /// <summary>
        /// Время сканирования
        /// </summary>
        private double _waveTime = double.NaN;

        /// <summary>
        /// Время сканирования
        /// </summary>
        private double _waveSuppressionTime;

        /// <summary>
        /// Экстремальные значения по оси X
        /// </summary>
        private Extremum _extremumX;

        /// <summary>
        /// Экстремальные значения на спектра длины волны
        /// </summary>
        private Extremum _waveExtremumY;

        /// <summary>
        /// Экстремальные значения на спектра подавления длины волны
        /// </summary>
        private Extremum _waveSuppressionExtremumY;

        /// <summary>
        /// Экстремальные значения по оси Y
        /// </summary>
        private Extremum _extremumY;

        /// <summary>
        /// Массив хроматограмм
        /// </summary>
        private Channel3D _channel3D;

        /// <summary>
        /// Y на пересечении
        /// </summary>
        private double? _y;

        /// <summary>
        /// Точки пересечения
        /// </summary>
        private List<double> _intersectPoints;

        /// <summary>
        /// Длина подавления волны
        /// </summary>
        private double _waveSuppressionLength = double.NaN;

        /// <summary>
        /// Список переменных, которые можно сбрасывать при изменении
        /// </summary>
        internal enum ChangeVariable
        {
            /// <summary>
            /// Массив хроматограмм
            /// </summary>
            Channel3D,

            /// <summary>
            /// Длина волны
            /// </summary>
            WaveLength,

            /// <summary>
            /// Время сканирования
            /// </summary>
            WaveTime,

            /// <summary>
            /// Длина подавления волны
            /// </summary>
            WaveSuppressionLength,

            /// <summary>
            /// Время сканирования
            /// </summary>
            WaveSuppressionTime
        }
    }
}
