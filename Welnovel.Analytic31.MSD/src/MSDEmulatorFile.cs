/*
 * Replays scans from a loaded MS data file into a new record written to a temporary file, as
 * analysis time advances. Setting SourceFileName loads the source. Start, when enabled and idle,
 * opens the record, the scan enumerator and the temp file. SetAnalysisTime appends scans up to the
 * start time plus the given offset. Stop flushes the rest, finishes the save and queues the temp
 * file for deletion by a background loop that retries every five seconds; _lockObject serialises
 * Start, Stop and SetAnalysisTime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.MSD
{
    public class MSDEmulatorFile : BasePropertyChanged, IMSDEmulator
    {
        /// <summary>
        /// Guards _record, _enumerator, _recordStream and _isFinished across Start, Stop and
        /// SetAnalysisTime.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly object _lockDelete = new object();
        private BackgroundWorker _bg;
        private IMSData _emulatedData;
        private IEnumerator<IScan> _enumerator;
        /// <summary>
        /// Temp files awaiting deletion, accessed only under _lockDelete.
        /// </summary>
        private List<string> _deleteList;
        private MSRecord _record;
        /// <summary>
        /// Begin time of the first source scan; analysis times are offsets from it.
        /// </summary>
        private float _startTime;
        private bool _isFinished;
        private FileStream _recordStream;
        private string _sourceFileName;
        private bool _isEnable;

        public MSDEmulatorFile()
        {
            _deleteList = new List<string>();
            _bg = new BackgroundWorker();
            _bg.DoWork += BgDoWork;
            _bg.RunWorkerAsync();
        }

        /// <summary>
        /// A file whose delete throws stays queued and is retried on the next pass. Removal happens
        /// after the loop because the list cannot change while it is being enumerated.
        /// </summary>
        private void BgDoWork(object sender, DoWorkEventArgs e)
        {
            List<string> hardDelete = new List<string>();
            while (!e.Cancel)
            {
                lock (_lockDelete)
                {
                    foreach (var file in _deleteList)
                    {
                        try
                        {
                            File.Delete(file);
                            hardDelete.Add(file);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    foreach (var hardFile in hardDelete)
                    {
                        _deleteList.Remove(hardFile);
                    }
                    hardDelete.Clear();
                }
                Thread.Sleep(5000);
            }
            
        }

        private void AddToDelete(string fileName)
        {
            lock (_lockDelete)
            {
                _deleteList.Add(fileName);
            }
        }

        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }

        public string SourceFileName
        {
            get
            {
                return _sourceFileName;
            }
            set
            {
                _sourceFileName = value;
                InitMsdData(value);
                OnPropertyChanged("SourceFileName");
            }
        }

        private void InitMsdData(string fileName)
        {
            _emulatedData = MSDataUtils.LoadFromFile(fileName, null);
        }

        public IMSData EmulatedData
        {
            get { return _emulatedData; }
        }

        public string FileName
        {
            // Reads the path of the temp file opened by Start.
            get { return _recordStream.Name; }
        }

        public int GetMsdScanCount()
        {
            // _record exists only between Start and Stop.
            return _record.Count;
        }

        public void Start()
        {
            lock (_lockObject)
            {
                // A second Start while recording, or a Start while disabled, does nothing.
                if (_record != null || !IsEnable)
                    return;

                _record = new MSRecord(_emulatedData.Settings, _emulatedData.DeviceMethod);
                _record.WorkWithOldScans();
                _enumerator = _emulatedData.EnumerateAllScans().GetEnumerator();
                // An empty source sets _isFinished at once, so SetTime appends nothing and
                // _startTime keeps its old value.
                _isFinished = !_enumerator.MoveNext();
                if (!_isFinished)
                {
                    _startTime = _enumerator.Current.BeginTime;
                }


				var fileName = Path.GetTempFileName();
                
                // FileShare.Read lets other readers open the file while it is being written.
                _recordStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                _record.BeginSave(_recordStream);
            }
        }

        private void FinishSave()
        {
            var rec = _record;
            if (rec != null)
            {
                // MaxValue exceeds every begin time, so all remaining scans are appended before
                // the save is finished.
                SetTime(Double.MaxValue);
                rec.FinishSave();
                _record = null;
                var fileName = _recordStream.Name;
                _recordStream.Close();
                _recordStream.Dispose();
                // Deletion is left to the background loop, which retries until it succeeds.
                AddToDelete(fileName);
            }
        }

        public void Stop()
        {
            lock (_lockObject)
            {
                FinishSave();
            }
        }

        public void SetAnalysisTime(double time)
        {
            lock (_lockObject)
            {
                if (_record == null)
                    return;
                SetTime(time);
            }
        }

        public bool GetIsMsdExists()
        {
            return _emulatedData != null && IsEnable;
        }


        private void ProcessScan(IScan scan)
        {
            if (_emulatedData.DeviceMethod.IsCentroid)
            {
                _record.AppendCentroidScan(scan.BeginTime, scan.NumSegment, scan.NumScanInGroup, scan.ArY, scan.ArX);
            }
            else
                _record.AppendProfileScan(scan.BeginTime, scan.SamplesPerMass, scan.StartMass, scan.NumSegment, scan.NumScanInGroup, scan.ArY);
        }

        /// <summary>
        /// Appends scans in order while their begin time is below _startTime plus time. For
        /// example, with _startTime 2 and time 5, scans up to just under 7 are written; the first
        /// scan at or past 7 stays current for the next call.
        /// </summary>
        private void SetTime(double time)
        {
            var newTime = time + _startTime;
            while (!_isFinished)
            {
                if (!(_enumerator.Current.BeginTime < newTime))
                    break;
                ProcessScan(_enumerator.Current);
                _isFinished = !_enumerator.MoveNext();
                if (_isFinished)
                    break;
            }
        }
    }
}
