/*
 * Finds peaks in a profile given as SpectrResult points by reusing the chromatogram recognition
 * process. The points are split into channels, one per run of evenly spaced X values. Each channel
 * is padded with 100 zeros at both ends and passed to RecognitionProcess.FindPeaks with fixed
 * integration settings and a FakeLog instance as its log. Each peak found becomes a SpectrPeak
 * whose top is moved to the highest sample. Its begin and end are the half-height crossings, which
 * give WidthH2.
 */
using System;
using System.Collections.Generic;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Recognition.Process;

namespace Welnovel.Analytic31.ViewModel.Classes
{
    public static class SpectrPeakCalc
    {
        // ReSharper disable once InconsistentNaming
        private static ProcessIntegration _settings;
        /// <summary>
        /// Created on first use and shared by all calls; the lazy creation is not locked.
        /// </summary>
        public static ProcessIntegration Settings => _settings ?? (_settings = CreateSettings());

        private static ProcessIntegration CreateSettings()
        {
            return new ProcessIntegration
            {
                Width1 = 90,
                Width2 = 90,
                Asymmetry = 1
            };
        }

        public static SpectrPeak[] PeakCalc(SpectrResult profilePoints)
        {
            var result = new List<SpectrPeak>();

            if ( profilePoints?.Points == null )
            {
                return result.ToArray();
            }

            // A single point also yields an empty result, since GetChannels starts at the second
            // point and builds no channel.
            if ( profilePoints.Points.Count < 1 )
            {
                return result.ToArray();
            }
            // Заворачиваем в каналы
            var channels = GetChannels( profilePoints.Points );
            // Zeros are prepended and appended to each channel, and its StartTime is moved earlier
            // to account for the prepended ones.
            MagicChannels( channels, 100 );

            var peaks = new List<SpectrPeak>();
            foreach ( var channel in channels )
            {
                RecognitionProcess.FindPeaks( channel, Settings, _fakeLog, null );

                foreach ( var peak in channel.Peaks )
                {
                    peaks.Add( ConvertToSpectrPeak( peak, channel.Samples ) );
                }
            }
            return peaks.ToArray();
        }

        private static SpectrPeak ConvertToSpectrPeak( Peak peak, Samples samples )
        {
            var startTime = samples.TimeToIndex( peak.Points.Begin.Time, false );
            var endTime = samples.TimeToIndex( peak.Points.End.Time, false );

            int topIndex = -1;
            // Scans the inclusive index range for the largest sample; the strict < keeps the first
            // of equal maxima.
            for ( int i = startTime; i <= endTime; i++ )
            {
                if ( topIndex < 0 )
                {
                    topIndex = i;
                }
                else if ( samples.Data[topIndex] < samples.Data[i] )
                {
                    topIndex = i;
                }
            }
            peak.Points.Top.Time = samples.IndexToTime( topIndex, false );
            peak.Points.Top.Response = samples.Data[topIndex];

            SpectrPeak spectrPeak = new SpectrPeak( peak );

            // Half of the top response, e.g. a top of 80 gives 40, is the level for the width at
            // half height.
            var topH2 = peak.Points.Top.Response / 2;

            // Walks left from the top toward startTime and right toward endTime until a sample
            // falls below half height.
            spectrPeak.Points.Begin = GetTimeResponce( samples, topH2, topIndex, -1, startTime );
            spectrPeak.Points.End = GetTimeResponce( samples, topH2, topIndex, 1, endTime );

            spectrPeak.WidthH2 = spectrPeak.Points.End.Time - spectrPeak.Points.Begin.Time;

            return spectrPeak;
        }

        private static TimeResponse GetTimeResponce( Samples samples, double h2, int topIndex, int increment, int border )
        {
            int oldIndex = topIndex;
            // The border index itself is not examined in the loop. On the first sample below h2,
            // the crossing time comes from the MathEx.CalcLinear line through that sample and the
            // previous one.
            for ( var i = topIndex; i != border; i += increment )
            {
                if ( samples.Data[i] < h2 )
                {
                    PointD pLine = MathEx.CalcLinear( samples.IndexToTime( oldIndex, false ), samples.IndexToTime( i, false ), samples.Data[oldIndex], samples.Data[i] );
                    double time = MathEx.GetXValue( h2, pLine );
                    return new TimeResponse { Time = time, Response = MathEx.GetValue( time, pLine ) };
                }
                oldIndex = i;
            }

            // If no sample falls below half height before the border, the border sample is
            // returned as the crossing.
            return new TimeResponse { Time = samples.IndexToTime( border, false ), Response = samples.Data[border] };
        }

        private static void MagicChannels( Channel[] channels, int count )
        {
            foreach ( Channel channel in channels )
            {
                var data = channel.Samples.Data;

                for ( int i = 0; i < count; i++ )
                {
                    data.Insert( 0, 0 );
                    data.Add( 0 );
                }

                channel.Samples.StartTime -= channel.Samples.IndexToTime( count, true );
            }
        }

        /// <summary>
        /// Groups consecutive points into channels whose X steps stay close to the running average
        /// step, within 0.001 by IsSame. A mismatching step closes the channel without adding its
        /// point. The next iteration starts a new channel at that point. Trace for X 0,1,2,4,5:
        /// steps 1,1 fill a channel with points 0..2. The step of 2 gives an average of 4/3 and
        /// closes it. A new channel starts at X 4 and takes X 5.
        /// </summary>
        private static Channel[] GetChannels( IList<SpectrPoint> points )
        {
            List<Channel> channels = new List<Channel>();
            double lastDiff = 0.0;

            Channel channel = null;
            int currentLength = 0;
            double currentSum = 0.0;
            for ( int i = 1; i < points.Count; i++ )
            {
                SpectrPoint oldPoint = points[i - 1];
                double diff = points[i].X - oldPoint.X;

                if ( channel == null )
                {
                    currentLength = 0;
                    currentSum = 0.0;
                    channel = new Channel();
                    channel.Samples.StartTime = oldPoint.X;
                    channel.Samples.Data = new List<double> { oldPoint.Y };
                    channels.Add( channel );
                }
                currentLength++;
                currentSum += diff;

                lastDiff = currentSum / currentLength;

                if ( !lastDiff.IsSame( diff, 0.001 ) )
                {
                    channel = null;
                    continue;
                }
                // Frequency is derived from the average step: a step of 0.5 gives 1/0.5/60 ≈
                // 0.0333.
                channel.Samples.Frequency = 1.0 / lastDiff / 60;
                channel.Samples.Data.Add( points[i].Y );
            }
            return channels.ToArray();
        }

        private static ILog _fakeLog = new FakeLog();
    }
}
