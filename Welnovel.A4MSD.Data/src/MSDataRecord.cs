using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data
{
	/// <summary>
	/// Запись о файле данных.
	/// </summary>
	public class MSDataRecord : MSDataBase
	{
        #region Поля

		private readonly MSTable _table;

		private string _compressedFileName;
		/// <summary>
		/// Было уплотнение после ошибки при чтении.
		/// </summary>
		private bool _isCompressed;

		private readonly DeviceMethod _deviceMethod;
		private readonly A4MSDSettings _settings;

        #endregion

		public MSDataRecord(MSTable table, A4MSDSettings settings,DeviceMethod deviceMethod,string rawFileName, string compressedFileName)
			: base(rawFileName)
        {
			// Нулевые значение параметров необходимы для корректной работы в DataRun
			_settings = settings;
			_deviceMethod = deviceMethod;
			_table = table;
            _compressedFileName = compressedFileName;

			// Opening and disposing a stream here forces the fallback check up front: if the raw
			// file cannot be opened, CreateFileStream switches to the compressed file and loads
			// its table before InitRecord runs.
			using(CreateFileStream()){}

        	// When the fallback already ran, InitRecord returns at once, so the table loaded from
        	// the compressed file is kept.
        	InitRecord();

			SetCacheSize(1);
		}

		/// <summary>
		/// Инициализация записи.
		/// </summary>
		private void InitRecord()
		{
			// Инициализация таблицы
            if (_isCompressed) return;
            MSTable table;
            // The shared table is cloned under a lock so that this record gets its own copy; the
            // source table can be shared with other users.
            lock (_table)
            {
                table = MSTableUtils.Clone(_table);
            }
            InitTable(table);
		}

		/// <summary>
		/// The switch to the compressed file is one-way. A second failure, or any failure after the
		/// switch, is rethrown.
		/// </summary>
		protected override Stream CreateFileStream()
        {
            // Файла нет, или он не читается из-за ошибки 
            try{
                return base.CreateFileStream();
            }catch (Exception )
            {
                if (!_isCompressed)
                {
                    _isCompressed = true;
                   SetNewFileName(_compressedFileName);
                    var stream = base.CreateFileStream();
                    // The compressed file starts with its own table, and that table replaces the
                    // one passed to the constructor.
                    var table = MSTableUtils.LoadFromBinStream(stream);
                    InitTable(table);

                    // A larger cache is used for compressed data, since each segment has to be
                    // decompressed whole.
                    SetCacheSize(40);
                    return stream;
                }
                throw;
            }
		}
        protected override BinaryReader GetBinaryReader(Stream stream)
        {
            // The GZip stream is opened with leaveOpen set to true, so the underlying file stream
            // stays under the caller's control.
            return _isCompressed
                     ? new BinaryReader((new GZipStream(stream, CompressionMode.Decompress, true)).GetBuffer())
                     : new MSBinaryReader(stream.GetBuffer());
        }
        
        /// <summary>
		/// Параметры прибора для регистрации.
		/// </summary>
		public override DeviceMethod DeviceMethod
		{
            get
            {
                return _deviceMethod;
            }
		}

		/// <summary>
		/// Параметры для обработки.
		/// </summary>
		public override A4MSDSettings Settings
        {
            get
            {
                return _settings;
            }
		}

		/// <summary>
		/// Всего спектров без маков.
		/// </summary>
		public override uint TotalRealCount
		{
			get
			{
				// Re-cloning the table on each access keeps the count in step with a shared table
				// that may still be growing while data is being recorded.
				InitRecord();
				return base.TotalRealCount;
			}
		}

		/// <summary>
		/// Начало работы со спектрами.
		/// </summary>
		private void StartWork()
		{
			InitRecord();
		}

		/// <summary>
		/// Конец работы со спектрами.
		/// </summary>
		private void EndWork()
		{
			// Each query puts the cache back to one entry, which releases memory between calls.
			SetCacheSize(1);
		}

		/// <summary>
		/// Загружает условный спектр в заданном временном интервале.
		/// </summary>
		/// <param name="time">Время.</param>
		/// <returns>Спектр.</returns>
		/// <remarks>Если время вне пределов спектров, то возвращется пустой спектр.</remarks>
		public override IScan GetScanByTime(float time)
		{
			StartWork();
			IScan result = base.GetScanByTime(time);
			EndWork();
			return result;
		}

		/// <summary>
		/// Same pattern as the time lookup: refresh the table, read the scan, then shrink the
		/// cache.
		/// </summary>
		public override IScan GetScanByIndex(int index)
		{
			StartWork();
			IScan result = base.GetScanByIndex(index);
			EndWork();
			return result;
		}

		public override IScan GetScanByTime(float time, IList<uint> scanIds)
		{
			StartWork();
			IScan result = base.GetScanByTime(time, scanIds);
			EndWork();
			return result;
		}

		public override MidScan GetMidScan(float startTime, float endTime)
		{
			StartWork();
			MidScan result = base.GetMidScan(startTime, endTime);
			EndWork();
			return result;
		}

		/// <summary>
		/// Генератор спектров из всей записи.
		/// </summary>
		/// <returns>Поледовательность спектров.</returns>
		public override IEnumerable<IScan> EnumerateAllScans()
		{
			StartWork();
			foreach (IScan scan in base.EnumerateAllScans())
			{
				yield return scan;
			}
			// EndWork runs only if the caller enumerates to the end. An enumeration that is
			// abandoned early leaves the cache at its current size.
			EndWork();
        }

		/// <summary>
		/// Генератор последовательности спектров
		/// из сегментом из заданного интревала.
		/// </summary>
		/// <param name="startTime">Начальное время интервала.</param>
		/// <param name="endTime">Конечное время интервала.</param>
		/// <returns>Последовательность спекторв.</returns>
		public override IEnumerable<IScan> EnumerateScansByTime(float startTime, float endTime)
		{
			StartWork();
			foreach (IScan scan in base.EnumerateScansByTime(startTime, endTime))
			{
				yield return scan;
			}
			EndWork();
		}
	}
}
