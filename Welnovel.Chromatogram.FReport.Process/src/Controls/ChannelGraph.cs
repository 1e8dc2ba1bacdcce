/*
 * Draws a chromatogram channel trace or a calibration picture inside a FastReport report, driven
 * by expression strings set in the designer. When the report runs, GetData calls GetGraphImage to
 * render a bitmap into _graphic, which Serialize saves, Deserialize restores and Draw prefers over
 * anything else. Without that bitmap, Draw renders on the spot and, failing that, shows a framed
 * placeholder icon. GetGraphImage turns the bound expressions into doubles, then takes the channel
 * or peak from its own expression or from the current row of the parent data band.
 */
using System;
using System.Drawing;
using FastReport;
using FastReport.TypeEditors;
using FastReport.Utils;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.FReport.Process.Properties;
using Welnovel.Chromatogram.FReport.Process.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.FReport.Process.Controls
{
    /// <summary>
    /// The string properties hold report expressions, not values; they are evaluated against the
    /// Report only when an image is rendered.
    /// </summary>
    public class ChannelGraph : ReportComponentBase
    {
        #region Private Constants

        /// <summary>
        /// Keys for the saved report layout; Deserialize must read with the same keys Serialize
        /// writes, so renaming any of these strings stops saved values from loading.
        /// </summary>
        private const string GRAPH_KEY = "Graph";
        private const string CHANNEL_KEY = "Channel";
        private const string PEAK_KEY = "Peak";
        private const string START_KEY = "StartTime";
        private const string STOP_KEY = "StopTime";
        private const string MAX_Y_KEY = "MaxX";
        private const string MIN_Y_KEY = "MinX";
        private const string IS_ANALYTIC_VIEW = "IsAnalyticView";
        private const string IS_CALIBRATION_KEY = "IsCalibration";

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Every property setter clears this, and Draw overwrites it each time it renders without a
        /// stored bitmap.
        /// </summary>
        private Bitmap _cachedGraph;
        private string _startTime;
        private string _stopTime;
        private string _channel;
        private string _minY;
        private string _maxY;
        /// <summary>
        /// Rendered image set by GetData or restored by Deserialize; once non-null, Draw shows it
        /// and evaluates no expressions.
        /// </summary>
        private Bitmap _graphic;
        private bool _isAnalyticView;
        private string _peak;
        private bool _isCalibration;

        #endregion Private Fields

        #region Public Properties

        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public bool IsAnalyticView
        {
            get { return _isAnalyticView; }
            // Clearing the cached image makes sure no picture built from the old setting is kept.
            set
            {
                _isAnalyticView = value;
                _cachedGraph = null;
            }
        }

        /// <summary>
        /// Evaluated to a double in GetGraphImage and used only when IsAnalyticView is false and
        /// IsCalibration is false.
        /// </summary>
        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public string StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                _cachedGraph = null;
            }
        }

        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public string StopTime
        {
            get { return _stopTime; }
            set
            {
                _stopTime = value;
                _cachedGraph = null;
            }
        }

        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public string MinY
        {
            get { return _minY; }
            set
            {
                _minY = value;
                _cachedGraph = null;
            }
        }

        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public string MaxY
        {
            get { return _maxY; }
            set
            {
                _maxY = value;
                _cachedGraph = null;
            }
        }

        /// <summary>
        /// Evaluated with Report.Calc; if that throws or yields no Channel, the parent data band's
        /// current row is tried instead.
        /// </summary>
        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public string Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                _cachedGraph = null;
            }
        }

        /// <summary>
        /// Used only when IsCalibration is true, and resolved the same way as Channel.
        /// </summary>
        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public string Peak
        {
            get { return _peak; }
            set
            {
                _peak = value;
                _cachedGraph = null;
            }
        }

        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            Category("Data"),
        ]
        public bool IsCalibration
        {
            get { return _isCalibration; }
            set
            {
                _isCalibration = value;
                _cachedGraph = null;
            }
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ChannelGraph()
        {
            // Empty strings make GetExpressions skip these values and make GetChannel and GetPeak
            // go straight to the data band fallback.
            string defaultString = string.Empty;
            Channel = defaultString;
            Peak = defaultString;

            StartTime = defaultString;
            StopTime = defaultString;
            MaxY = defaultString;
            MinY = defaultString;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Создает копию объекта
        /// </summary>
        /// <param name="source">Исходный объект.</param>
        public override void Assign(Base source)
        {
            // Only the base state is copied here.
            base.Assign(source);
        }

        /// <summary>
        /// Appends each non-empty expression after the base ones; for example, with only StartTime
        /// set to one expression, the result is the base list plus that single entry. The two bool
        /// properties are never added.
        /// </summary>
        public override string[] GetExpressions()
        {
            var list = new List<string>();

            list.AddRange(base.GetExpressions());

            if (!string.IsNullOrEmpty(StartTime))
            {
                list.Add(StartTime);
            }

            if (!string.IsNullOrEmpty(StopTime))
            {
                list.Add(StopTime);
            }

            if (!string.IsNullOrEmpty(MaxY))
            {
                list.Add(MaxY);
            }

            if (!string.IsNullOrEmpty(MinY))
            {
                list.Add(MinY);
            }

            if (!string.IsNullOrEmpty(Channel))
            {
                list.Add(Channel);
            }

            if (!string.IsNullOrEmpty(Peak))
            {
                list.Add(Peak);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Записывает объект в поток.
        /// </summary>
        /// <param name="writer">Объект.</param>
        public override void Serialize(FRWriter writer)
        {
            // Writes the bitmap produced by GetData, so a prepared report keeps the rendered
            // picture.
            writer.WriteValue(GRAPH_KEY, _graphic);
            writer.WriteStr(CHANNEL_KEY, Channel);
            writer.WriteStr(START_KEY, StartTime);
            writer.WriteStr(STOP_KEY, StopTime);
            writer.WriteStr(MAX_Y_KEY, MaxY);
            writer.WriteStr(MIN_Y_KEY, MinY);
            writer.WriteBool(IS_ANALYTIC_VIEW, IsAnalyticView);
            writer.WriteStr(PEAK_KEY, Peak);
            writer.WriteBool(IS_CALIBRATION_KEY, IsCalibration);

            // Base state is written after this component's own values, and Deserialize reads them
            // in the same order.
            base.Serialize(writer);
        }

        /// <summary>
        /// Читает объект из потока.
        /// </summary>
        /// <param name="reader">Объект.</param>
        public override void Deserialize(FRReader reader)
        {
            // Restoring the bitmap lets Draw show the stored picture. Setting the other values
            // through their properties also clears _cachedGraph.
            _graphic = (Bitmap)reader.ReadValue(GRAPH_KEY, typeof(Bitmap));
            Channel = reader.ReadStr(CHANNEL_KEY);
            StartTime = reader.ReadStr(START_KEY);
            StopTime = reader.ReadStr(STOP_KEY);
            MaxY = reader.ReadStr(MAX_Y_KEY);
            MinY = reader.ReadStr(MIN_Y_KEY);
            IsAnalyticView = reader.ReadBool(IS_ANALYTIC_VIEW);
            Peak = reader.ReadStr(PEAK_KEY);
            IsCalibration = reader.ReadBool(IS_CALIBRATION_KEY);

            base.Deserialize(reader);
        }

        /// <summary>
        /// Рисует объект.
        /// </summary>
        public override void Draw(FRPaintEventArgs e)
        {
            // Converts report units to output units; for example, ScaleX 2 and AbsLeft 10 give
            // left 20.
            float left = e.ScaleX * AbsLeft;
            float top = AbsTop * e.ScaleY;
            float width = e.ScaleX * Width;
            float height = e.ScaleY * Height;

            if(_graphic != null) //Отчет Executed
            {
                e.Graphics.DrawImage(_graphic, left, top, width, height);
            }
            else 
            {
                // Renders anew on every draw in this branch, so the expressions are evaluated each
                // time.
                _cachedGraph = GetGraphImage();
                if (_cachedGraph != null)
                {
                    e.Graphics.DrawImage(_cachedGraph, left, top, width, height);
                    // Returning here skips base.Draw below, which runs only for the stored image
                    // and the placeholder.
                    return;
                }
                else
                {
                    // Placeholder shown when neither a channel nor a peak could be resolved.
                    e.Graphics.DrawRectangle(new Pen(Color.LightSlateGray), left, top, width, height);

                    // The icon is clamped to the frame on each axis separately; for example, a
                    // 32-pixel-wide icon in a 20-wide frame is drawn 20 wide, which can change its
                    // aspect ratio.
                    float scaledLogoWidth = Resources.GraphIcon.Width > width ? width : Resources.GraphIcon.Width;
                    float scaledLogoHeight = Resources.GraphIcon.Height > height ? height : Resources.GraphIcon.Height;

                    e.Graphics.DrawImage(Resources.GraphIcon, left, top, scaledLogoWidth, scaledLogoHeight);
                }
            }
            base.Draw(e);
        }

        /// <summary>
        /// Наполняет объект данными.
        /// </summary>
        public override void GetData()
        {
            // Stores the rendered image, or null when no data was resolved, for Draw and Serialize
            // to use.
            _graphic = GetGraphImage();
            base.GetData();
        }

        #endregion Public Methods

        #region Private Methods

        private Bitmap GetGraphImage()
        {
            // All four bounds are evaluated even in the modes that ignore them.
            double minY = ValueGetterHelper.CalcDoubleValue(this.Report, MinY);
            double maxY = ValueGetterHelper.CalcDoubleValue(this.Report, MaxY);
            double startTime = ValueGetterHelper.CalcDoubleValue(this.Report, StartTime);
            double stopTime = ValueGetterHelper.CalcDoubleValue(this.Report, StopTime);

            // The channel is looked up before the mode check, but only the two channel branches
            // use it.
            var channel = GetChannel();

            // Calibration takes priority, so IsAnalyticView has no effect when IsCalibration is
            // true.
            if(IsCalibration)
            {
                var peak = GetPeak();
                if(peak == null)
                {
                    return null;
                }

                // Width and Height are truncated to whole pixels; for example, 150.7 becomes 150.
                return RenderHelper.RenderCalibration((int)this.Width, (int)this.Height, peak);
            }

            if(channel == null)
            {
                return null;
            }

            // The normal view draws the range given by the evaluated start, stop and Y bounds.
            if(!IsAnalyticView)
            {
               return RenderHelper.RenderChannelEx((int)this.Width, (int)this.Height, startTime, stopTime, minY, maxY, channel, false);
            }

            // The analytic view passes NaN for every bound and true as the last argument, so the
            // user-set range is not passed on.
            return RenderHelper.RenderChannelEx((int)this.Width, (int)this.Height, Double.NaN, Double.NaN, Double.NaN, Double.NaN, channel, true);
        }

        /// <summary>
        /// Resolves the channel in order: its own expression, the parent band's current row as a
        /// Channel, then a Channel property on that row; null if all fail.
        /// </summary>
        private Channel GetChannel()
        {
            Channel channel = null;
            if (!String.IsNullOrEmpty(this.Channel))
            {

                try
                {
                    // Any exception from evaluation is swallowed, and a result that is not a
                    // Channel becomes null through the as cast.
                    channel = this.Report.Calc(this.Channel) as Channel;
                }
                catch
                { }
            }

            if (channel != null)
            {
                return channel;
            }

            // Fallback works only when the component sits directly on a DataBand.
            DataBand dataSection = this.Parent as DataBand;
            if (dataSection == null)
            {
                return null;
            }

            if (dataSection.DataSource == null)
            {
                return null;
            }

            channel = dataSection.DataSource.CurrentRow as Channel;

            if (channel != null)
            {
                return channel;
            }

            object currentRow = dataSection.DataSource.CurrentRow;
            try
            {
                // Dynamic binding reads a member named Channel at run time; a null row, a missing
                // member or a value of another type throws, and the catch leaves channel null.
                channel = ((dynamic)currentRow).Channel;
            }
            catch
            { }

            return channel;
        }

        /// <summary>
        /// Follows the same lookup order as GetChannel, but for Peak.
        /// </summary>
        private Peak GetPeak()
        {
            Peak peak = null;
            if (!String.IsNullOrEmpty(this.Peak))
            {

                try
                {
                    // Failed evaluation or a non-Peak result leaves peak null.
                    peak = this.Report.Calc(this.Peak) as Peak;
                }
                catch
                { }
            }

            if (peak != null)
            {
                return peak;
            }

            DataBand dataSection = this.Parent as DataBand;
            if (dataSection == null)
            {
                return null;
            }

            if (dataSection.DataSource == null)
            {
                return null;
            }

            peak = dataSection.DataSource.CurrentRow as Peak;

            if (peak != null)
            {
                return peak;
            }

            object currentRow = dataSection.DataSource.CurrentRow;
            try
            {
                // A null row, a missing Peak member or a value of another type throws, and the
                // catch leaves peak null, which makes GetGraphImage return null.
                peak = ((dynamic)currentRow).Peak;
            }
            catch
            { }

            return peak;
        }

        #endregion Private Methods
    }
}
