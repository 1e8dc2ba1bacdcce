/*
 * Draws a zoomable, pannable WPF timeline of vials, one horizontal row per incubator, with each
 * vial shown as consecutive coloured stage blocks, plus a time axis, a legend and an optional
 * blinking current-time marker. SetVials stores the vials and, on its first call, fixes the
 * default visible range. StartTime and EndTime are render-affecting dependency properties, so
 * wheel zoom, left-drag panning and double-click reset all work by setting them and letting
 * OnRender redraw. OnRender recomputes the layout rectangles and the pixels-per-time scale first;
 * every drawing helper then reads those fields and the stored DrawingContext, so the helpers are
 * only meaningful during a render pass. When a vial starts before the previously drawn vial in its
 * row has ended, the overlapping stages are split by a sloped line fitted with CalcLinear.
 */
namespace Welnovel.Periphery.ASHS.TimeLine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Linq;


    public class ASHSTimeLine : Control
    {
        /// <summary>
        /// Vials drawn by RenderVials; SetVials replaces the reference only on the UI thread, and
        /// RenderVials reads it through a local copy.
        /// </summary>
        private ITimeLineVial[] _vials;


        /// <summary>
        /// _startTime and _endTime hold the default visible range chosen by the first SetVials
        /// call; double-click restores it, and wheel zoom never widens the span beyond ten times
        /// it.
        /// </summary>
        double _startTime = 0;

        public ASHSTimeLine()
        {
            InitMath();
        }

        double _endTime = 100;
        /// <summary>
        /// Narrowest span wheel zoom allows; SetVials sets it to twice the stage duration it
        /// derives.
        /// </summary>
        double _minLength = 1;
        /// <summary>
        /// One slot per incubator row, holding the end time of the last vial drawn in that row
        /// during the current render; used to detect overlaps.
        /// </summary>
        double[] _thermoLine;
        /// <summary>
        /// When true, OnRender shifts the visible range to bring CurTime back into view whenever it
        /// lies outside.
        /// </summary>
        public bool FolowCursor { get; set; }

        void InitMath()
        {
            // The typeface is built once from the font properties at construction, so later font
            // changes are not picked up by GetText.
            TypeFace = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
            MouseWheel += AshsTimeLineMouseWheel;
            MouseMove += ASHSTimeLine_MouseMove;
            MouseDown += ASHSTimeLine_MouseDown;
            MouseUp += ASHSTimeLine_MouseUp;
        }

        public void SetVials(ITimeLineVial[] vials)
        {
            // Calls from other threads are re-queued onto the dispatcher asynchronously, so the
            // update happens later and this call returns at once.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => this.SetVials(vials)));
                return;
            }
            // Only the first call (no vials yet) resets the visible range; later calls keep the
            // user's current zoom and pan.
            bool inited = this._vials == null;
            this._vials = vials;
            double min = double.MaxValue;
            double startTime = double.MaxValue;
            double endTime = double.MinValue;
            // An empty array leaves startTime above endTime and min at MaxValue, so the range
            // falls back to 0..100 and _minLength keeps its value.
            foreach (var vial in this._vials)
            {
                if (vial.StartTime < startTime)
                    startTime = vial.StartTime;
                if (vial.EndTime > endTime)
                    endTime = vial.EndTime;

                // When one of the two durations is zero or less, min is set straight to the other
                // one rather than compared.
                if (vial.AnalysisTime <= 0)
                {
                    min = vial.IncubationTime;
                }
                else if (vial.IncubationTime <= 0)
                {
                    min = vial.AnalysisTime;
                }
                else
                {
                    min = Math.Min(min, Math.Min(vial.IncubationTime, vial.AnalysisTime));
                }
            }
            if (min < double.MaxValue)
            {
                // Example: a derived stage duration of 3 gives a minimum zoom span of 6 time
                // units.
                _minLength = min*2;
            }
            if (inited)
            {
                if (endTime > startTime)
                {
                    _startTime = startTime;
                    _endTime = endTime;
                }
                else
                {
                    _startTime = 0;
                    _endTime = 100;
                }
                ResetToDefault();
            }
            // Redraw even when the range is kept, since the vial set changed.
            InvalidateVisual();
        }

        void ASHSTimeLine_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag once the left button is up; following resumes only if the current time
            // is visible at that moment.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _moveInfo = null;
                FolowCursor = InRange(CurTime, this.StartTime, this.EndTime);
            }
        }

        void ASHSTimeLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double-click returns to the default range and stops following.
            if (e.ClickCount == 2)
            {
                ResetToDefault();
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                FolowCursor = false;
                // Snapshot the press position, current range and scale so MouseMove computes each
                // pan relative to the press instead of accumulating per-move deltas.
                _moveInfo = new MoveInfo(e.GetPosition(this), this.StartTime, this.EndTime, _multX);
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                // The right button turns following on; OnRender then scrolls to CurTime if it is
                // outside the view.
                FolowCursor = true;
            }
        }

        void ResetToDefault()
        {
            StartTime = _startTime;
            EndTime = _endTime;
            FolowCursor = false;
        }

        void ASHSTimeLine_MouseMove(object sender, MouseEventArgs e)
        {
            var info = _moveInfo;
            if (e.LeftButton == MouseButtonState.Pressed && info != null)
            {
                var pos = e.GetPosition(this);
                // Both ends shift by the same delta, so the span stays fixed while panning.
                StartTime = info.GetNewStartTime(pos);
                EndTime = info.GetNewEndTime(pos);
            }
        }

        void AshsTimeLineMouseWheel(object sender, MouseWheelEventArgs e)
        {

            var pos = e.GetPosition(this);
            // A standard wheel notch is 120; integer division means any delta between -119 and 119
            // gives 0 and does nothing.
            int ws = e.Delta/120;
            double length = this.EndTime - this.StartTime;
            // Each notch up shrinks the span by 10% of the current span, and each notch down grows
            // it: span 100 becomes 90 after one notch up, or 110 after one notch down.
            double newLength = length - ws*0.1 * (length);
            double dLength = this._endTime - this._startTime;
            // Zoom-out is capped at ten times the default span, and zoom-in is floored at
            // _minLength.
            if (newLength/dLength > 10)
            {
                newLength = dLength*10;
            }
            else if (newLength < _minLength)
            {
                newLength = _minLength;
            }

            double mult = this._viewRect.Width/newLength;
            // Keeps the time under the mouse at the same pixel. With view left 20, width 400,
            // range 0..100 and the mouse at x 220 (time 50), one notch gives span 90 and mult
            // 4.44, so StartTime = 50 - 200/4.44 = 5 and EndTime = 95; time 50 still maps to x
            // 220. XToTime uses the old StartTime and scale because it is evaluated before the
            // assignment.
            StartTime = -(pos.X - _viewRect.Left)/mult + XToTime(pos.X);
            EndTime = StartTime + newLength;
            FolowCursor = InRange(CurTime, this.StartTime, this.EndTime);
        }

        protected override void OnRender(DrawingContext cnt)
        {
            if (RenderSize.IsEmpty)
            {
                return;
            }
            // While following, an out-of-view CurTime is placed 10% of the span from the left
            // edge: range 0..100 with CurTime 150 becomes 140..240. Setting these render-affecting
            // properties here invalidates the visual again.
            if (ShowCurTime && FolowCursor && !InRange(CurTime, this.StartTime, this.EndTime))
            {
                double delta = this.EndTime - this.StartTime;
                this.StartTime = this.CurTime - delta/10;
                this.EndTime = this.CurTime + 9*delta/10;
            }

            // Helpers draw through this field, so it is only meaningful inside this call.
            context = cnt;
            // Order matters: row end times must be reset before RenderVials reads them, and
            // CalcMult must run before any TimeToX call.
            CreateThermoLineArray();
            CalcMult();
            DrawBase();
            DrawTimeAxis();
            DrawThermoLine();
            RenderVials();
            DrawCurTime();
            DrawInfoBlocks();
        }

        void CreateThermoLineArray()
        {
            // Reallocated only when ThermoCount changes, and cleared on every render so overlap
            // detection starts fresh.
            if (this._thermoLine == null || this._thermoLine.Length != this.ThermoCount)
            {
                this._thermoLine = new double[this.ThermoCount];
            }
            for (int i = 0; i < this._thermoLine.Length; i++)
            {
                this._thermoLine[i] = 0;
            }
        }

        void CalcMult()
        {
            // The base area is centred vertically and tall enough for the rows plus the legend
            // strip. The view area leaves YAxisWidth on the left for row numbers and XAxisHeight
            // at the bottom for time labels.
            _baseRect = new Rect(0, (RenderSize.Height - RenderHeight)/2 + 2, RenderSize.Width, RenderHeight + InfoBlockHeight);
            _viewRect = new Rect(YAxisWidth, _baseRect.Top, Math.Max(0, _baseRect.Width - YAxisWidth),
                Math.Max(0, _baseRect.Height - XAxisHeight));
            // Pixels per time unit: a 400 px view over 0..100 gives 4.
            _multX = _viewRect.Width/(EndTime - StartTime);
        }

        void DrawInfoBlocks()
        {
            // Legend along the top edge: a 10x10 swatch per stage, in the same brush RenderVials
            // uses for that stage, followed by its label. Each next swatch starts after the
            // previous label plus 20 px.
            double x0 =10;
            double y0 = 0;
            double blockWidth = 10;
            double blockHeight = 10;
            double textPosTop = 3;
            double xPosition = x0;
            var prefix = " - ";
            var ftLoad = GetText(prefix + Properties.Resources.Stage_Loading, BlackBrush);
            DrawInfoBlock(
                WhiteBrush, new Rect(x0, y0, blockWidth, blockHeight),
                ftLoad, new Point(x0 + blockWidth, textPosTop));
            xPosition += ftLoad.WidthIncludingTrailingWhitespace + blockWidth * 2;

            var ftIncubation = GetText(prefix + Properties.Resources.Stage_Incubation, BlackBrush);
            DrawInfoBlock(
                HeatBrush, new Rect(xPosition, y0, blockWidth, blockHeight),
                ftIncubation, new Point(xPosition + blockWidth, textPosTop));
            xPosition += ftIncubation.WidthIncludingTrailingWhitespace + blockWidth * 2;

            var ftSampling = GetText(prefix + Properties.Resources.Stage_Sampling, BlackBrush);
            DrawInfoBlock(
                SamplingBrush, new Rect(xPosition, y0, blockWidth, blockHeight),
                ftSampling, new Point(xPosition + blockWidth, textPosTop));
            xPosition += ftSampling.WidthIncludingTrailingWhitespace + blockWidth * 2;

            var ftAnalysis = GetText(prefix + Properties.Resources.Stage_Analysis, BlackBrush);
            DrawInfoBlock(
                AnalyseBrush, new Rect(xPosition, y0, blockWidth, blockHeight),
                ftAnalysis, new Point(xPosition + blockWidth, textPosTop));
            xPosition += ftAnalysis.WidthIncludingTrailingWhitespace + blockWidth * 2;

            var ftDelay = GetText(prefix + Properties.Resources.Stage_Delay, BlackBrush);
            DrawInfoBlock(
                GrayBrush, new Rect(xPosition, y0, blockWidth, blockHeight),
                ftDelay, new Point(xPosition + blockWidth, textPosTop));

        }

        private void DrawInfoBlock(Brush brush, Rect rect, FormattedText ft, Point textPoint)
        {
            context.DrawRectangle(brush, BlackPen, rect);
            // The label is anchored at the swatch's right edge and centred vertically on its
            // anchor; it is dropped if it would reach the view's right edge.
            DrawText(PlaceType.CenterRight, textPoint, ft, null);
        }

        void DrawCurTime()
        {
            if (!ShowCurTime || !InRange(CurTime, this.StartTime, this.EndTime))
            {
                return;
            }
            // The start point switches between top and bottom through discrete key frames in a 0.5
            // s auto-reversing cycle. It sits at the top until 0.3 s and at the bottom afterwards,
            // collapsing the line onto its end point, so the red cursor blinks.
            double x = TimeToX(this.CurTime);
            var animation = new PointAnimationUsingKeyFrames()
            {
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new Duration(TimeSpan.FromSeconds(0.5))
            };
            animation.KeyFrames.Add(
                new DiscretePointKeyFrame(new Point(x, _viewRect.Top), KeyTime.FromTimeSpan(
                    TimeSpan.FromSeconds(0))));
            animation.KeyFrames.Add(
                new DiscretePointKeyFrame(new Point(x, _viewRect.Bottom), KeyTime.FromTimeSpan(
                    TimeSpan.FromSeconds(0.3))));

            var anm1 = new PointAnimation
                           {

                           };

            // The clocks animate the line's points in the render data without further OnRender
            // calls.
            this.context.DrawLine(CursorPen, new Point(x, _viewRect.Top), animation.CreateClock(),
                                    new Point(x, _viewRect.Bottom), anm1.CreateClock());
        }

        void RenderVials()
        {
            var vials = this._vials;
            if (vials == null)
            {
                return;
            }
            // Rows share the view height equally. IncubatorNumber picks the row from the top and
            // must lie in 0..ThermoCount-1, because it also indexes _thermoLine.
            double height = this._viewRect.Height/ThermoCount;
            foreach (var vial in vials)
            {
                // Vials entirely outside the visible range are skipped, and they also do not
                // update their row's last end time.
                if (vial.EndTime < this.StartTime || vial.StartTime > this.EndTime)
                    continue;
                double y = _viewRect.Top + height*vial.IncubatorNumber;
                PointD calc = null;
                double thermoLineEndTime = this._thermoLine[vial.IncubatorNumber];
                // The vial starts before the previously drawn vial in its row ended. Build a line
                // from this vial's start, just below mid-row, up to that previous end, just above
                // mid-row, so the shared region can be split between the two vials.
                if (vial.StartTime < thermoLineEndTime)
                {
                    calc = CalcLinear(
                        TimeToX(vial.StartTime), y + height - height*YPartMerge,
                        TimeToX(thermoLineEndTime), y + height*YPartMerge);
                }


                // Stages are laid end to end: start 10 with load 2 and incubation 5 puts loading
                // at 10..12, incubation at 12..17 and sampling from 17.
                double startTime = vial.StartTime;

                DrawViewRect(y, height, startTime, vial.LoadTime, WhiteBrush, calc);
                DrawViewRect(y, height, startTime += vial.LoadTime, vial.IncubationTime, HeatBrush, calc);
                DrawViewRect(y, height, startTime += vial.IncubationTime, vial.SamplingTime, SamplingBrush, calc);
                // Only the first three stages are cut by the overlap line; analysis and delay are
                // drawn as full-height rectangles.
                DrawViewRect(y, height, startTime += vial.SamplingTime, vial.AnalysisTime, AnalyseBrush);
                DrawViewRect(y, height, startTime += vial.AnalysisTime, vial.DelayTime, GrayBrush);



                // Visible start and end of the vial in pixels, clamped to the view range; used for
                // the overlap outline and the name label.
                double ltTextX = TimeToX(Math.Max(this.StartTime, vial.StartTime));
                double endTextX = TimeToX(Math.Min(this.EndTime, vial.EndTime));
                if (calc != null)
                {
                    double textThermoLineEndTime = TimeToX(Math.Min(thermoLineEndTime, this.EndTime));
                    Point startPoint = new Point(ltTextX, GetValue(ltTextX, calc));
                    Point thermoLineEndPoint = new Point(textThermoLineEndTime, GetValue(textThermoLineEndTime, calc));
                    // Outline for an overlapping vial: a dashed diagonal across the shared region
                    // and vertical ticks at its ends, plus top, bottom and right edges clipped to
                    // the view.
                    this.context.DrawLine(BlackDashPen, startPoint,
                        thermoLineEndPoint);

                    this.context.DrawLine(BlackPen, new Point(startPoint.X, y + height), startPoint);
                    this.context.DrawLine(BlackPen, thermoLineEndPoint, new Point(thermoLineEndPoint.X, y));


                    Point pdown = new Point(TimeToX(vial.EndTime), y + height);
                    Point pup = new Point(TimeToX(vial.EndTime), y);
                    DrawViewLineEx(BlackPen, new Point(TimeToX(vial.StartTime), y + height), pdown);
                    DrawViewLineEx(BlackPen, new Point(TimeToX(vial.StartTime), y), pup);
                    DrawViewLineEx(BlackPen, pdown, pup);
                }
                else
                {
                    // No overlap: the pen-only overload outlines the whole vial with no fill.
                    DrawViewRect(y, height, vial.StartTime, vial.EndTime - vial.StartTime, BlackPen, null);
                }

                // Later vials in the same row compare their start against this value, so overlap
                // detection depends on the array order.
                this._thermoLine[vial.IncubatorNumber] = vial.EndTime;

                var ft = GetText(vial.Name, BlackBrush);
                // The name is drawn only when the visible part of the vial is at least 2 px wider
                // than the text, on a semi-transparent white backdrop.
                if (endTextX - ltTextX >= ft.Width + 2)
                {
                    DrawText(PlaceType.CenterRight, new Point(ltTextX + 2, y + height / 2), ft, WhiteTransperentBrush);
                }

            }
        }

        /// <summary>
        /// StartTime and EndTime form the visible range; every pan, zoom and follow step works by
        /// setting them.
        /// </summary>
        public double EndTime
        {
            get { return (double)this.GetValue(EndTimeProperty); }
            set { this.SetValue(EndTimeProperty, value); }
        }

        public double StartTime
        {
            get { return (double)this.GetValue(StartTimeProperty); }
            set { this.SetValue(StartTimeProperty, value); }
        }

        private void DrawThermoLine()
        {
            // Draws the left border, gray separators between rows (none after the last row, where
            // the time axis line lies) and 1-based row numbers centred at x 10 in the left strip.
            double height = this._viewRect.Height/ThermoCount;
            context.DrawLine(BlackPen, new Point(_viewRect.Left, _viewRect.Top), new Point(_viewRect.Left, _viewRect.Bottom));
            for (int i = 1; i <= ThermoCount; i++)
            {
                double y = this._viewRect.Top + height*i;
                if (i != ThermoCount)
                {
                    context.DrawLine(GrayPen, new Point(_viewRect.Left, y), new Point(_baseRect.Right, y));
                }
                DrawText(PlaceType.Center, new Point(_baseRect.Left + 10, y - height/2), i.ToString(CultureInfo.InvariantCulture));
            }
        }

        void DrawBase()
        {
            context.DrawRectangle(AliceBlueBrush, null, _baseRect);
            context.DrawRectangle(WhiteBrush, null, _viewRect);
        }

        void DrawTimeAxis()
        {
            context.DrawLine(BlackPen, new Point(_viewRect.Left, _viewRect.Bottom), new Point(_viewRect.Right, _viewRect.Bottom));


            // Start with one tick per YAxisWidth of view width, e.g. 20 ticks for 400 px;
            // GetStartPointEx may lower this and returns the final count.
            int count = (int)Math.Round(_viewRect.Width / YAxisWidth, MidpointRounding.AwayFromZero);
            double inc;
            double start = GetStartPointEx(this.StartTime, this.EndTime, out inc, ref count);
            // The loop is inclusive: ticks run from start to start + inc*count, which stays at or
            // below EndTime.
            for (int i = 0; i <= count; i++)
            {
                double value = start + inc*i;
                double x = TimeToX(value);
                context.DrawLine(BlackPen, new Point(x, _viewRect.Bottom), new Point(x, _viewRect.Bottom + 3));
                // Labels are centred on their tick and sit just above the base area's bottom edge,
                // inside the axis strip.
                DrawText(PlaceType.UpCenter, new Point(x, _baseRect.Bottom), value.ToString(DigitFormat, CultureInfo.InvariantCulture));
            }
        }


        FormattedText GetText(string text, Brush brush, double mult = 1.0)
        {
            // All text uses the invariant culture, left-to-right flow and the base font size
            // scaled by mult.
            return new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, TypeFace,
                TextFontSize * mult, brush);
        }

        void DrawText(PlaceType textPlace, Point pos, string text)
        {
            this.DrawText(textPlace, pos, text, 1, BlackBrush);
        }

        void DrawText(PlaceType textPlace, Point pos, string text, double multText, Brush textBrush, Brush fillBrush = null)
        {
            DrawText(textPlace, pos, GetText(text, textBrush, multText), fillBrush);
        }

        void DrawText(PlaceType textPlace, Point pos, FormattedText ft, Brush fillBrush)
        {
            // The anchor is converted to the text's top-left corner. The backdrop is drawn even
            // when the text itself is then dropped for reaching the view's right edge.
            Point ltPos = GetLeftTopPosition(textPlace, new Rect(pos.X, pos.Y, ft.Width, ft.Height));
            if (fillBrush != null)
            {
                context.DrawRectangle(fillBrush, null, new Rect(ltPos.X, ltPos.Y, ft.Width, ft.Height));
            }
            if (ltPos.X + ft.Width < this._viewRect.Right)
            {
                context.DrawText(ft, ltPos);
            }
        }

        /// <summary>
        /// PlaceType says where the text lies relative to the anchor. BottomRight keeps the anchor
        /// as the top-left corner, the Up variants lift the text by its height, Left variants shift
        /// it left by its full width and Center variants by half; any other value centres it on
        /// both axes.
        /// </summary>
        Point GetLeftTopPosition(PlaceType placeType, Rect rect)
        {
            switch (placeType)
            {
                case PlaceType.BottomRight:
                    return new Point(rect.Left, rect.Top);
                case PlaceType.BottomLeft:
                    return new Point(rect.Left - rect.Width, rect.Top);
                case PlaceType.BottomCenter:
                    return new Point(rect.Left - rect.Width/2, rect.Top);
                case PlaceType.UpRight:
                    return new Point(rect.Left, rect.Top - rect.Height);
                case PlaceType.UpLeft:
                    return new Point(rect.Left - rect.Width, rect.Top - rect.Height);
                case PlaceType.UpCenter:
                    return new Point(rect.Left - rect.Width/2, rect.Top - rect.Height);
                case PlaceType.CenterLeft:
                    return new Point(rect.Left - rect.Width, rect.Top - rect.Height/2);
                case PlaceType.CenterRight:
                    return new Point(rect.Left, rect.Top - rect.Height/2);
                default:
                    return new Point(rect.Left - rect.Width/2, rect.Top - rect.Height/2);
            }
        }

        /// <summary>
        /// Получение стартовой координаты шкалы. Дополнительно проверяем, что надписи не перекрывают друг друга. Изменяем интервал при необходимости.
        /// </summary>
        public double GetStartPointEx(double min, double max, out double inc, ref int count)
        {
            //получаем стартовое значение и приращение
            double start = GetStartPoint(min, max, out inc, ref count);
            // tmp ends up holding the widest of the four sampled labels.
            double tmp = 0;
            //замеряем ширину минимального, максимального и двух близких к ним значений
            MaxNumberWidth(start, ref tmp);
            MaxNumberWidth(start + inc, ref tmp);
            MaxNumberWidth(start + inc*(count - 2), ref tmp);
            MaxNumberWidth(start + inc*(count - 1), ref tmp);
            //если есть пересечение их, то переопределяем координаты метонположения шкалы
            if (2*count*tmp > _viewRect.Width)
            {
                // If count labels at twice the widest label width do not fit, recompute with a
                // spacing of 2.2 label widths. Example: width 400, widest 30 and count 20 gives
                // 1200 > 400, so count becomes round(400/66) = 6.
                count = (int)Math.Round(_viewRect.Width / (tmp * 2.2), MidpointRounding.AwayFromZero);
                start = GetStartPoint(min, max, out inc, ref count);
            }
            return start;
        }

        void MaxNumberWidth(double number, ref double width)
        {
            double min = GetNumberWidth(number);
            if (min > width)
            {
                width = min;
            }
        }

        double GetNumberWidth(double number)
        {
            return GetText(number.ToString(DigitFormat, CultureInfo.InvariantCulture), BlackBrush).Width;
        }

        public double GetStartPoint(double min, double max, out double inc, ref int count)
        {
            //расчитываем приращение
            double adMin = (max - min)/count;
            //по этом значению определяем степень
            double exMax = Math.Floor(Math.Log10(adMin));
            // The candidates are 10^e, 5*10^e and 2*10^e, where 10^e is the power of ten at or
            // below the raw step.
            double adExIncMax = Math.Pow(10, exMax);
            double incMid = 10*adExIncMax/2;
            double incMin = 10*adExIncMax/5;
            //вычисляем ошибку заданного приращения относительно вычисленного
            double err = double.MaxValue;
            inc = 0;
            // The candidate closest to the raw step wins, and a tie keeps the earlier candidate.
            // Example: range 3..97 with count 20 gives a raw step of 4.7 and candidates 1, 5 and
            // 2, so inc is 5.
            CheckIncError(adMin, adExIncMax, ref inc, ref err);
            CheckIncError(adMin, incMid, ref inc, ref err);
            CheckIncError(adMin, incMin, ref inc, ref err);

            //округляем координаты
            double start = Math.Round(min/inc)*inc;
            // Start is the nearest multiple of inc, moved up one step if it fell below min. For
            // 3..97 with inc 5, 3/5 rounds to 1, so start is 5 and count becomes floor((97-5)/5) =
            // 18, giving ticks at 5..95.
            if (start < min)
            {
                start += inc;
            }
            //вычисляем количество линий
            count = (int)Math.Floor((max - start)/inc);
            return start;
        }

        void CheckIncError(double inc, double newInc, ref double resultInc, ref double error)
        {
            double err = Math.Abs(inc - newInc);
            if (err < error)
            {
                error = err;
                resultInc = newInc;
            }
        }

        private void DrawViewRect(double y, double height, double startTime, double timeLength, Brush brush,
            PointD calc = null)
        {
            DrawViewRect(y, height, startTime, timeLength, null, brush, calc);
        }

        private void DrawViewRect(double y, double height, double startTime, double timeLength, Pen pen, Brush brush,
            PointD calc = null)
        {
            // Clip the stage to the view horizontally; a stage with nothing visible draws nothing.
            double startX = Math.Max(TimeToX(startTime), _viewRect.Left);
            double endX = Math.Min(_viewRect.Right, TimeToX(startTime + timeLength));
            if (endX <= startX)
            {
                return;
            }

            // The sloped shape is used only when the clipped stage overlaps the x span of the
            // fitted line.
            if (calc != null && calc.XStart <= endX && calc.XEnd >= startX)
            {
                context.DrawGeometry(brush, pen, GetTriangle(y, height, startX, endX, calc));
            }
            else
            {
                context.DrawRectangle(brush, pen, new Rect(startX, y, endX - startX, height));
            }
        }

        Geometry GetTriangle(double y, double height, double startX, double endX, PointD calc = null)
        {
            StreamGeometry geo = new StreamGeometry();

            using (StreamGeometryContext geometryContext = geo.Open())
            {
                // The polygon starts bottom-left and rises to the line at startX. If the line
                // reaches its upper end (the previous vial's end) before endX, it follows the line
                // there and then runs full height to endX; otherwise it goes to the line at endX,
                // clamped to the row top. It then drops to bottom-right. The area above the line
                // stays as the previous vial drew it.
                geometryContext.BeginFigure(new Point(startX, y + height), true /* is filled */, true /* is closed */);
                var points = new PointCollection {new Point(startX, GetValue(startX, calc))};
                double tmp = GetXValue(y + height*YPartMerge, calc);
                if (tmp < endX)
                {
                    points.Add(new Point(tmp, y + height*YPartMerge));
                    points.Add(new Point(tmp, y));
                    points.Add(new Point(endX, y));
                }
                else
                {
                    points.Add(new Point(endX, Math.Max(GetValue(endX, calc), y)));
                }
                points.Add(new Point(endX, y + height));
                geometryContext.PolyLineTo(points, true, true);
            }

            // Frozen so the geometry can no longer change once handed to the drawing context.
            geo.Freeze();
            return geo;
        }

        void DrawViewLineEx(Pen pen, Point point0, Point point1)
        {
            var p0 = point0;
            var p1 = point1;
            // Endpoints are ordered by X, and the line is skipped when it lies wholly left or
            // right of the view. Only X is clamped; Y values pass through unchanged.
            if (point1.X < point0.X)
            {
                p0 = point1;
                p1 = point0;
            }
            if (p1.X < _viewRect.Left || p0.X > _viewRect.Right)
            {
                return;
            }
            this.context.DrawLine(pen, new Point(Math.Max(p0.X, _viewRect.Left), p0.Y), new Point(Math.Min(p1.X, _viewRect.Right), p1.Y));
        }

        void DrawViewLine(Pen pen, Point point0, Point point1)
        {
            // Draws only when both endpoints' X lie within the view; the Rect overload of InRange
            // checks X alone.
            if (!InRange(point0, _viewRect) || !InRange(point1, _viewRect))
            {
                return;
            }
            this.context.DrawLine(pen, point0, point1);
        }



        /// <summary>
        /// Shared brushes and pens are frozen, making them immutable so one static instance serves
        /// every control.
        /// </summary>
        static readonly Brush WhiteBrush = CreateBrush(Colors.White);
        static readonly Brush WhiteTransperentBrush = CreateBrush(Colors.White, 0.7);
        static readonly Brush AliceBlueBrush = CreateBrush(Colors.AliceBlue);
        static readonly Brush GrayBrush = CreateBrush(Colors.LightGray);
        static readonly Brush HeatBrush = CreateBrush(Colors.LemonChiffon);
        static readonly Brush CursorBrush = CreateBrush(Colors.Red);
        static readonly Brush SamplingBrush = CreateBrush(Colors.LimeGreen);
        static readonly Brush AnalyseBrush = CreateBrush(Colors.LightSkyBlue);
        static readonly Brush BlackBrush = CreateBrush(Colors.Black);

        static readonly Pen WhitePen = CreatePen(WhiteBrush);
        static readonly Pen BlackPen = CreatePen(BlackBrush);

        static readonly Pen BlackDashPen = CreatePen(BlackBrush, dashStyle: DashStyles.Dash);

        static readonly Pen GrayPen = CreatePen(GrayBrush);
        static readonly Pen CursorPen = CreatePen(CursorBrush, 2);


        /// <summary>
        /// Axis labels show up to seven decimals and no trailing zeros.
        /// </summary>
        private const string DigitFormat = "0.#######";
        /// <summary>
        /// Width of the left strip for row numbers, and also the target pixel spacing between axis
        /// ticks.
        /// </summary>
        private const double YAxisWidth = 20;
        private const double XAxisHeight = 20;

        /// <summary>
        /// Fraction of row height that sets the ends of the overlap line: it runs from about 0.55
        /// to 0.45 of the row height below the row top.
        /// </summary>
        private const double YPartMerge = 1.0/2.2;
        private const double InfoBlockHeight = 12;
        const double TextFontSize = 14;
        private MoveInfo _moveInfo;
        private DrawingContext context;
        private Typeface TypeFace;

        private Rect _baseRect;
        private Rect _viewRect;
        private double _multX;



        /// <summary>
        /// Inclusive at both ends.
        /// </summary>
        private static bool InRange(double value, double min, double max)
        {
            return min <= value && value <= max;
        }

        private static bool InRange(Point point, Rect rec)
        {
            return InRange(point.X, rec.Left, rec.Right);
        }

        /// <summary>
        /// Inverse of XToTime: with view left 20, StartTime 0 and 4 px per unit, time 50 maps to x
        /// 220. Both depend on _multX from the last CalcMult.
        /// </summary>
        public double TimeToX(double time)
        {
            return (time - StartTime)*_multX + _viewRect.Left;
        }

        public double XToTime(double x)
        {
            return (x - _viewRect.Left)/_multX + StartTime;
        }


        /// <summary>
        /// Least-squares line y = kx + b over the first n pairs; for two points it is the exact
        /// line through them. Example: (0,10) and (10,0) give sums x 10, y 10, xy 0 and x² 100, so
        /// k = -100/100 = -1 and b = 1000/100 = 10. When every y equals the first, k is forced to
        /// 0. XStart and XEnd record the x range.
        /// </summary>
        public static PointD CalcLinear(IList<double> x, IList<double> y)
        {
            int n = Math.Min(x.Count, y.Count);
            double sumXy = 0;
            double sumX = 0;
            double sumY = 0;
            double sumX2 = 0;
            bool verticalLine = true;

            for (int i = 0; i < n; i++)
            {
                verticalLine &= y[i] == y[0];
                sumXy += x[i]*y[i];
                sumX += x[i];
                sumY += y[i];
                sumX2 += x[i]*x[i];
            }

            double k = verticalLine ? 0 : (n*sumXy - sumX*sumY)/(n*sumX2 - sumX*sumX);
            double b = (sumY*sumX2 - sumX*sumXy)/(n*sumX2 - sumX*sumX);
            return new PointD(k, b) {XStart = x.Min(), XEnd = x.Max()};
        }

        public static PointD CalcLinear(double x1, double y1, double x2, double y2)
        {
            return CalcLinear(new[] {x1, x2}, new[] {y1, y2});
        }


        /// <summary>
        /// Evaluates the line at x; GetXValue inverts it by dividing by K.
        /// </summary>
        public static double GetValue(double x, PointD calc)
        {
            return calc.K*x + calc.B;
        }

        public static double GetXValue(double y, PointD calc)
        {
            return (y - calc.B)/calc.K;
        }


        static Brush CreateBrush(Color color, double opacity = 1)
        {
            var br = new SolidColorBrush(color) {Opacity = opacity};
            br.Freeze();
            return br;
        }

        static Pen CreatePen(Brush brush, int width = 1, DashStyle dashStyle = null)
        {
            var pen = new Pen(brush, width);
            if (dashStyle != null)
            {
                pen.DashStyle = dashStyle;
            }

            pen.Freeze();
            return pen;
        }


        /// <summary>
        /// Properties registered with AffectsRender trigger a new OnRender when they change.
        /// ShowCurTime uses plain metadata, so changing it alone does not repaint.
        /// </summary>
        public static readonly DependencyProperty RenderHeightProperty = DependencyProperty.Register("RenderHeight",
            typeof(double), typeof(ASHSTimeLine),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime",
            typeof(double), typeof(ASHSTimeLine),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime",
            typeof(double), typeof(ASHSTimeLine),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CurTimeProperty = DependencyProperty.Register("CurTime",
            typeof(double), typeof(ASHSTimeLine),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ShowCurTimeProperty = DependencyProperty.Register("ShowCurTime",
            typeof(bool), typeof(ASHSTimeLine), new PropertyMetadata(false));

        /// <summary>
        /// Number of incubator rows; also sets the size of _thermoLine.
        /// </summary>
        public static readonly DependencyProperty ThermoCountProperty = DependencyProperty.Register("ThermoCount",
            typeof(int), typeof(ASHSTimeLine),
            new FrameworkPropertyMetadata(4, FrameworkPropertyMetadataOptions.AffectsRender));



        #region Properties

        public double RenderHeight
        {
            get { return (double)GetValue(RenderHeightProperty); }
            set { SetValue(RenderHeightProperty, value); }
        }



        public double CurTime
        {
            get { return (double)GetValue(CurTimeProperty); }
            set { SetValue(CurTimeProperty, value); }
        }

        public bool ShowCurTime
        {
            get { return (bool)GetValue(ShowCurTimeProperty); }
            set { SetValue(ShowCurTimeProperty, value); }
        }

        public int ThermoCount
        {
            get { return (int)GetValue(ThermoCountProperty); }
            set { SetValue(ThermoCountProperty, value); }
        }

        #endregion


    }

    /// <summary>
    /// A pair of doubles. When produced by CalcLinear, K and B read X and Y as slope and intercept,
    /// and XStart and XEnd hold the x range of the fitted points.
    /// </summary>
    public class PointD
    {
        public PointD(double xVal, double yVal)
        {
            X = xVal;
            Y = yVal;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public double K { get { return X; } }
        public double B { get { return Y; } }

        public double XStart { get; set; }
        public double XEnd { get; set; }
        public override string ToString()
        {
            return string.Format("{0} {1}", X, Y);
        }
    }

    /// <summary>
    /// Drag state captured at mouse down, holding the range and scale of that moment.
    /// </summary>
    class MoveInfo
    {
        public MoveInfo(Point startPoint, double startTime, double endTime, double multX)
        {
            StartPoint = startPoint;
            StartTime = startTime;
            EndTime = endTime;
            MultX = multX;
        }


        public double MultX { get; private set; }
        public Point StartPoint { get; private set; }

        public double StartTime { get; private set; }
        public double EndTime { get; private set; }

        public double GetNewEndTime(Point pos)
        {
            return EndTime + GetTimeDelta(pos);
        }

        public double GetNewStartTime(Point pos)
        {
            return StartTime + GetTimeDelta(pos);
        }

        /// <summary>
        /// Dragging right moves the view to earlier times: with MultX 4, a 40 px move right gives a
        /// delta of -10, turning range 0..100 into -10..90, so the content follows the mouse.
        /// </summary>
        double GetTimeDelta(Point pos)
        {
            return (StartPoint.X - pos.X)/MultX;
        }
    }
}
