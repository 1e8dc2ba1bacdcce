/*
 * Records mass-spec data alongside a chromatogram during acquisition. InitData opens a record
 * process and a channel builder. Each SetNewCount feeds newly arrived scans to the builder and
 * merges the channels into the chromatogram, and FinishProcess closes the record. One lock guards
 * all state, and HaveMSData makes the per-count calls do nothing until InitData finds MS data or
 * after StartRecord.
 */
using System.Collections.Generic;
using Welnovel.A4MSD.Data;
using Welnovel.Analytic31.MSD;
using System;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.A4MSD.SearchResult;

namespace Welnovel.Analytic31.FileMsdWriter
{
	/// <summary>
	/// 存储MS数据和色谱数据
	/// </summary>
	public class MsdWriter : IMsdWriter
	{
		public bool HaveMSData { get; private set; }
		public void InitData(MSDInfo msdInfo, Chromatogram.Model.Chromatogram chromatogram, string fileName)
		{
			try
			{
				lock (_lockObject)
				{
					HaveMSData = msdInfo.HaveMsdData;
					SetMSDSearchResult(null);

					// Cleared before the HaveMSData check, so a file without MS data keeps no
					// earlier process, builder or file name.
					_msdFileName = null;
					_recordProcess = null;
					_channelBuilder = null;

					if (!HaveMSData)
						return;

					_chromatogram = chromatogram;
					_msdFileName = Welnovel.A4MSD.Data.StoreUtils.MSDataUtils.GetMsdFileName(fileName);

					_recordProcess = new MSRecordProcess(msdInfo.MSDFileName, _msdFileName);
					IMSData sourceData = _recordProcess.GetMSData();
					_channelBuilder = new MSDChannelBuilder();
					_channelBuilder.Init(MsdWork.GetRulesDefinition(chromatogram, sourceData), sourceData.Settings);
				}
			}
			finally
			{
				// Runs even if setup throws, and raises Loaded only when a record process was
				// created.
				if (_recordProcess != null) OnLoaded();
			}
		}
		public void StartRecord()
		{
			lock (_lockObject)
			{
				// Clearing this first makes SetNewCount and FinishProcess return early until
				// InitData runs again.
				HaveMSData = false;
				if (_recordProcess != null) _recordProcess.Finish();

				_recordProcess = null;
				_msdSearchResult = null;
			}
		}
		public void SetNewCount(int newCount)
		{
			// Checked without the lock to skip locking cheaply, then again inside because
			// StartRecord may clear it meanwhile.
			if (!HaveMSData)
				return;

			lock (_lockObject)
			{
				if (!HaveMSData)
					return;

				IEnumerable<A4MSD.Data.Scans.IScan> newScans = _recordProcess.SetRawCount(newCount);
				foreach (var scan in newScans)
					_channelBuilder.Process(scan);

				MsdWork.MergeChannels(_channelBuilder, _chromatogram);
			}
		}
		public void FinishProcess()
		{
			if (!HaveMSData)
				return;

			lock (_lockObject)
			{
				if (!HaveMSData)
					return;

				_recordProcess.Finish();
			}
		}
		public void ResetMSDChannelBuilder()
		{
			lock (_lockObject)
			{
				IMSData data = _recordProcess.GetMSData();
				_channelBuilder.Init(MsdWork.GetRulesDefinition(_chromatogram, data), data.Settings);

				//全部重新扫描
				foreach (A4MSD.Data.Scans.IScan scan in data.EnumerateAllScans())
					_channelBuilder.Process(scan);

				MsdWork.MergeChannels(_channelBuilder, _chromatogram);
			}
		}
		public void SetRecordChromatogram(Chromatogram.Model.Chromatogram chromatogram)
		{
			lock (_lockObject)
			{
				_chromatogram = chromatogram;
			}
		}
		public object GetMSDData()
		{
			lock (_lockObject)
			{
				return HaveMSData ? (object)_recordProcess.GetMSData() : null;
			}
		}
		public event Action Loaded;
		private readonly object _lockObject = new object();
		private MSRecordProcess _recordProcess;
		private MSDChannelBuilder _channelBuilder;
		private Chromatogram.Model.Chromatogram _chromatogram;
		private string _msdFileName;
		private MSDSearchResult _msdSearchResult;
		public MSDSearchResult MSDSearchResult { get { return _msdSearchResult; } }
		public void SetMSDSearchResult(MSDSearchResult msdSearchResult)
		{
			lock (_lockObject)
			{
				// A result is kept only when its unprefixed provider names this record's
				// destination or source file, otherwise the previous one stays.
				if (msdSearchResult == null || _recordProcess == null)
					return;

				string oriName = Utils.UnPrefix(msdSearchResult.MSDDataProvider);
				if (oriName == _recordProcess.DestFileName || oriName == _recordProcess.SourceFileName)
					_msdSearchResult = msdSearchResult;
			}
		}
		private void OnLoaded()
		{
			// The local copy keeps a handler removed on another thread from leaving a null
			// delegate between check and call.
			Action action = Loaded;
			if (action != null)
				action();
		}
	}
}
