using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data
{
    /// <summary>
    /// Класс эмулирует данные работы прибора
    /// </summary>
    public class MSDataGenerator
    {
        #region Player properties/field
        /// <summary>
        /// Сегменты с используемымим для проигрывания параметрами
        /// </summary>
        public PlayerSegment[] Segments { get; set; }
        /// <summary>
        /// Текущее время проигрывания, в секундах
        /// </summary>
        private double _curTime;
        /// <summary>
        /// Полное время проигрывания, в секундах
        /// </summary>
        private double _totalTime;
        #endregion
        /// <summary>
        /// Метод
        /// </summary>
        private DeviceMethod _method;
        
        private readonly Random _random;

        #region Constructor
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="deviceMethod">Метод работы прибора</param>
        public MSDataGenerator(DeviceMethod deviceMethod)
        {
            // A fixed seed makes every run of the same method produce the same sequence of
            // intensities.
            _random = new Random(2102);
            _totalTime = deviceMethod.AnalysisTime * 60; //[min to s]
            _curTime = 0;
            _method = deviceMethod;

            var segments = new List<PlayerSegment>();
            for (var i = 0; i < deviceMethod.Segments.Length; i++)
            {
                var segment = new PlayerSegment(deviceMethod.Segments[i]);

                segments.Add(segment);
                // Each segment starts where the previous one actually ended, which may be later
                // than its own configured start because Init rounds up to whole cycles.
                if(i > 0)
                    segment.BeginTime = segments[i - 1].EndTime;

                double endtime;
                if(i < deviceMethod.Segments.Length - 1)
                {
                    endtime = deviceMethod.Segments[i + 1].BeginTime * 60;   //[min to s]
                }
                else
                {
                    // If the last segment begins at or after the analysis end, it is still given
                    // one minute, so its length is never zero or negative.
                    endtime = segment.BeginTime >=_totalTime ? segment.BeginTime + 60 : _totalTime;
                }
                segment.Init(endtime);
            }
            Segments = segments.ToArray();
        }
        #endregion
        /// <summary>
        /// Устанавливает текущее время
        /// </summary>
        /// <param name="time">Значение времени, в с</param>
        public void SetTime(double time)
        {
            // Time only moves forward; a request for an earlier or equal time does nothing.
            if (time <= _curTime) return;
            for (ushort i = 0; i < Segments.Length; i++)
            {
                var s = Segments[i];

                // Every cycle that starts before the requested time is raised, so one call may
                // fire the event many times and may overshoot the time by up to one cycle.
                while (!s.IsFinished && s.CurrentTime < time)
                {
                    OnMSDScan(EmulateScans(s, i));
                }
            }
            _curTime = time;
        }

        private BuildedScan[] EmulateScans(PlayerSegment playerSegment, ushort numSegment)
        {
            var result = new List<BuildedScan>();
            var curTime = playerSegment.CurrentTime;

            for (var i = 0; i < playerSegment.Scans.Length; i++)
            {
                var scan = playerSegment.Scans[i];
                var bScan = EmulateScan(scan);
                bScan.BeginTime = (float) curTime;
                bScan.NumSegment = numSegment;
                bScan.NumScanInGroup = (ushort) i;
                curTime += scan.ScanLength;

                result.Add(bScan);
            }
            // One call emits a full cycle, one scan per configured scan, and advances the segment
            // by one position.
            playerSegment.CurrentPosition++;
            return result.ToArray();
        }

        private BuildedScan EmulateScan(DeviceScan scan)
        {
            // One mass unit spans samplesPer1Mass points; for example, masses 50 to 60 with 4.5
            // samples per mass give 10 × 5 = 50 points.
            var samplesCount = (uint)Math.Round(scan.MaxMass - scan.MinMass);
            var samplesPer1Mass = (int)Math.Ceiling(_method.SamplesPerMass);
            var arY = new double[samplesCount * samplesPer1Mass];

            var startY = 0.0;
            var keff = 0.0;
            var k = (int) Math.Truncate(_method.SamplesPerMass/2);

            // delta shifts the peak pattern so that peak centres fall near whole masses when
            // MinMass is fractional.
            var mA = Math.Ceiling(scan.MinMass) - scan.MinMass + 0.5;

            var delta = (int) Math.Truncate(mA*_method.SamplesPerMass)%samplesPer1Mass;

            for (var i = 0; i < arY.Length; i++)
            {
                var index = (i + delta) % samplesPer1Mass;

                // Each mass unit gets a new random baseline and slope, giving a triangle that
                // rises up to k and then falls.
                if (index == 0 || i == 0)
                {
                    startY = _random.NextDouble()*100;
                    keff = _random.NextDouble()*1000000/k;
                }
                var res = index <= k ? index : samplesPer1Mass - index - 1;
                arY[i] = res*keff + startY;
            }

            // endMass comes from the real point count, so it may exceed MaxMass; startMass is
            // shifted back by half the excess to centre the range.
            var endMass = arY.Length / ((double) _method.SamplesPerMass) + scan.MinMass;
            var startMass = scan.MinMass - (endMass - scan.MaxMass) / 2;

            var scanResult = new BuildedScan();
            scanResult.SamplesPerMass = (float)_method.SamplesPerMass;

            if (_method.IsCentroid)
            {
                Func<int, double> func = index => startMass + (index/_method.SamplesPerMass);
                var result = new List<Centroid>();
                if (scan.IsSim)
                {
                    //Тут сразу считаем по одной центроиде на скан;
                    result.Add(Calc(arY, 0, arY.Length, func, arY.Length));
                }
                else
                {
                    var start = 0;
                    while (start < arY.Length)
                    {
                        // The first block is shortened by delta so that later blocks line up with
                        // the mass boundaries.
                        var tmp = start == 0 ? samplesPer1Mass - delta : samplesPer1Mass;
                        // No more than samplesCount centroids are kept, even if a short trailing
                        // block remains.
                        if (result.Count < samplesCount)
                            result.Add(Calc(arY, start, Math.Min(start + tmp, arY.Length), func, samplesPer1Mass));
                        start += tmp;
                    }
                }
                scanResult.ArY =
                    result.Select(a => a.Value).ToArray();
                scanResult.ArX =
                    result.Select(a => a.Mass).ToArray();
            }
            else
            {
                // In raw mode ArX stays unset; masses follow from StartMass and SamplesPerMass.
                scanResult.ArY =
                    arY.Select(a => (float)a).ToArray();
            }
            scanResult.StartMass = (float)startMass;
            scanResult.EndMass = (float)endMass;
            return scanResult;
        }

        public event Action<BuildedScan[]> MsdScansBuilded;

        private void OnMSDScan(BuildedScan[] scans)
        {
            // A local copy keeps the handler from becoming null between the check and the call.
            var action = MsdScansBuilded;
            if(action != null)
            {
                if (scans != null && scans.Any())
                {
                    action(scans);
                }
            }
        }

        /// <summary>
        /// Рассчитывает центроиду
        /// </summary>
        /// <param name="values">Массив с данными</param>
        /// <param name="index1">Индекс начала</param>
        /// <param name="index2">Индекс конца</param>
        /// <param name="indexToMass">Функция преобразования индекса в массу</param>
        /// <returns>Центроида</returns>
        internal static Centroid Calc(IList<double> values, int index1, int index2,
                Func<int, double> indexToMass, double samplesPerMass)
        {
            // The mass is the intensity-weighted mean over [index1, index2); the value is the sum
            // divided by samplesPerMass. A zero sum gives NaN.
            double sumX = 0, sumY = 0;
            for (var i = index1; i < index2; i++)
            {
                sumX += values[i] * indexToMass(i);
                sumY += values[i];
            }

            return new Centroid((float)(sumX / sumY), (float)(sumY / samplesPerMass));
        }
    }
    
    internal class Centroid
    {
        public float Value { get; private set; }
        public float Mass { get; private set; }

        public Centroid(float mass, float value)
        {
            Mass = mass;
            Value = value;
        }
    }

    /// <summary>
    /// Контейнер для хранения всех данных сегмента, включая их статус
    /// </summary>
    public class PlayerSegment
    {
        private readonly DeviceSegment _deviceSegment;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="deviceSegment">Сегмент работы прибора</param>
        public PlayerSegment(DeviceSegment deviceSegment)
        {
            _deviceSegment = deviceSegment;
            BeginTime = deviceSegment.BeginTime*60; // 60 = min to s
            if(deviceSegment.Scans.Length == 0)
            {
                IsEmpty = true;
            }
            else
            {
                IsEmpty = false;
                OneCircleTime = deviceSegment.Scans.Select(a => a.ScanLength).Sum();
            }
        }

        /// <summary>
        /// Инициализирует описатель, задавая конец выполнения работы
        /// </summary>
        /// <param name="endTime"></param>
        public void Init(double endTime)
        {
            if (IsEmpty)
            {
                // An empty segment still takes one position covering its whole span, so time can
                // move through it.
                Count = 1;
                EndTime = endTime;
                OneCircleTime = EndTime - BeginTime;
            }
            else
            {
                // The end is rounded up to whole cycles; for example, a 100 s span with 30 s
                // cycles gives 4 cycles and ends 120 s after the start.
                Count = (uint)Math.Max(1.0, Math.Ceiling((endTime - BeginTime)/OneCircleTime));
                EndTime = OneCircleTime * Count + BeginTime;
            }
        }
        /// <summary>
        /// Время начала сегмента, с
        /// </summary>
        public double BeginTime { get; set; }
        /// <summary>
        /// Время конца сегмента, с
        /// </summary>
        public double EndTime { get; private set; }
        /// <summary>
        /// Время, за которое начнет срабатывать каждый сегмент
        /// </summary>
        public double OneCircleTime { get; private set; }
        /// <summary>
        /// Позиция
        /// </summary>
        public uint CurrentPosition { get; set; }
        /// <summary>
        /// Количество элементов
        /// </summary>
        public uint Count { get; set; }

        /// <summary>
        /// Признак достижперия конца
        /// </summary>
        public bool IsFinished { get { return CurrentPosition == Count; } }
        /// <summary>
        /// Текущее время
        /// </summary>
        public double CurrentTime { get { return CurrentPosition * OneCircleTime + BeginTime; } }

        /// <summary>
        /// Признак того, что сегмент пустой
        /// </summary>
        public bool IsEmpty { get; set; }
        /// <summary>
        /// Сканы
        /// </summary>
        public DeviceScan[] Scans { get { return _deviceSegment.Scans; }}
    }

    /// <summary>
    /// Сканы, набираемые измерительным комплексом (МСД)
    /// </summary>
    public class BuildedScan 
    {
        /// <summary>
        /// Время начала скана
        /// </summary>
        public float BeginTime { get; set; }
        /// <summary>
        /// Количество точек данных на единицу массы
        /// </summary>
        public float SamplesPerMass { get; set; }
        /// <summary>
        /// Номер скана в сегменте
        /// </summary>
        public ushort NumScanInGroup { get; set; }
        /// <summary>
        /// Номер сегмента
        /// </summary>
        public ushort NumSegment { get; set; }
        /// <summary>
        /// Начальная масса 
        /// </summary>
        public float StartMass { get; set; }
        /// <summary>
        /// Конечная масса 
        /// </summary>
        public float EndMass { get; set; }
        /// <summary>
        /// Данные
        /// </summary>
        public float[] ArY { get; set; }
        /// <summary>
        /// Массы
        /// </summary>
        public float[] ArX { get; set; }
    }
}
