using System.Collections.Generic;
using System.IO;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data
{
    /// <summary>
    /// Интерфейс доступа к данным
    /// </summary>
    public interface IMSData
    {
        /// <summary>
        /// Read access to stored scans, settings and the device method.
        /// </summary>
        bool OldVersion { get; }
        uint TotalRealCount { get; }
        string Provider { get; }

        IScan GetScanByTime(float time);
        IScan GetScanByIndex(int index);
        IScan GetScanByTime(float time, IList<uint> scanIds);

        /// <summary>
        /// Построить средний спектр для диапазона времени
        /// </summary>
        /// <param name="startTime">время начала интересующего диапазона</param>
        /// <param name="endTime">время конца интересующего диапазона</param>
        MidScan GetMidScan(float startTime, float endTime);

        /// <summary>
        /// Перебрать все сканы начиная с первого, при этом декомпрессировать каждый следующий скан
        /// </summary>
        IEnumerable<IScan> EnumerateAllScans();

        /// <summary>
        /// Перебрать все сканы в заданном временном диапазоне начиная с первого, при этом декомпрессировать каждый следующий скан
        /// </summary>
        IEnumerable<IScan> EnumerateScansByTime(float startTime, float endTime);

        A4MSDSettings Settings { get; }
        DeviceMethod DeviceMethod { get; }
        DeviceScan[] DeviceScans { get; }
    }

    /// <summary>
    /// Технологическая часть
    /// </summary>
    public interface IMSRecord
    {
        int Count { get; }
        bool IsCentroid { get; }
        uint EstimatedDataLength { get; }

        void BeginSave(Stream stream);

        /// <summary>
        /// Добавить скан центроидных данных
        /// </summary>
        void AppendCentroidScan(float time, ushort numSegment, ushort numScanInGroup, float[] values, float[] masses);

        /// <summary>
        /// Добавить скан профильных данных
        /// </summary>
        void AppendProfileScan(float time, float samplesPerMass, float startMass, ushort numSegment, ushort numScanInGroup, float[] values);

        void FinishSave();
    }
}
