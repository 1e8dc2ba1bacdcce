/*
 * Reads samples that another process writes into a named memory-mapped file and copies them step
 * by step into RecordData buffers for drawing. Initialize stores the map name and data type and
 * opens the map. Each Refresh then picks a reader by DataType, asks the subclass for the total
 * sample count and reads only the samples past _position, which all readers share and advance.
 * Recompose switches to a new map name and grows the buffers. The DoubleDouble reader uses
 * RecordData and the other two use RecordDataFloat, so the matching buffer must be set before
 * Refresh.
 */
using System;
using System.IO.MemoryMappedFiles;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;
using Channel = Welnovel.Chromatogram.Model.Channel;

namespace Welnovel.Analytic31.CommonClasses.Connection
{
	/// <summary>
	/// Базовый класс для каналов прорисовки графика
	/// </summary>
	public abstract class BasePanelChannel : BasePropertyChanged, IDisposable
	{
		/// <summary>
		/// Тип получаемых данных
		/// </summary>
		public DataType DataType { get; private set; }
		protected RecordData<double> RecordData;
		protected RecordData<float> RecordDataFloat;
		private MemoryMappedFile _mpf;
		private MemoryMappedViewAccessor _accessor;

		/// <summary>
		/// Index of the next unread sample: it is both the element index in the buffer and, times
		/// the element size, the byte offset in the map.
		/// </summary>
		private int _position;
		private string _fileName;
		/// <summary>
		/// Number of FileNotFoundException failures in a row in Refresh.
		/// </summary>
		private int _countNotFound;


		protected abstract int GetTotalDataCount();

		protected void Initialize(string fileName, DataType dataType)
		{
			_fileName = fileName;
			_position = 0;
			DataType = dataType;
			OpenMemoryMappedFile();
		}

		protected void OpenMemoryMappedFile()
		{
			// Releases any previous view and map first, so reopening does not keep the old
			// handles; OpenExisting throws when no map with that name exists.
			Dispose();
			_mpf = MemoryMappedFile.OpenExisting(_fileName);
			_accessor = _mpf.CreateViewAccessor();
		}

		public void Dispose()
		{
			try
			{
				if(Common.IsNotNull(_accessor))
				{
					_accessor.Dispose();
					_accessor = null;
				}
				if(Common.IsNotNull(_mpf))
				{
					_mpf.Dispose();
					_mpf = null;
				}
			}
			catch(Exception ex)
			{
				Log(ex);
			}
		}

		/// <summary>
		/// Оповещает об изменении частоты для канала
		/// </summary>
		protected abstract void RefreshFrequency();

		protected virtual void Recompose(string fileName, int newCapacity)
		{
			// The same name is a no-op, so the mapping and buffers are kept.
			if(_fileName == fileName) return;
			_fileName = fileName;
			OpenMemoryMappedFile();
			// Resize ignores smaller capacities, so buffers only grow.
			if(RecordData != null) RecordData.Resize(newCapacity);
			if(RecordDataFloat != null) RecordDataFloat.Resize(newCapacity);
		}

		/// <summary>
		/// Возвращает параметры для трёхмерности
		/// </summary>
		public virtual object Channel3DParams
		{
			get { return null; }
		}

		/// <summary>
		/// Выполняет обновление данных
		/// </summary>
		/// <returns>Количество данных</returns>
		[System.ComponentModel.Localizable(false)]
		public int Refresh()
		{
			try
			{
				switch (DataType)
				{
					case DataType.DoubleDouble:
						// The reset action runs only after the reader returns without throwing, so
						// _countNotFound counts failures in a row.
						return DoFunc(RefreshDoubleDouble, () => _countNotFound = 0);
					case DataType.DoubleFloat:
						return DoFunc(RefreshDoubleFloat, () => _countNotFound = 0);
					case DataType.FloatFloat:
						return DoFunc(RefreshFloatFloat, () => _countNotFound = 0);
					default:
						throw new Analytic31Exception(string.Format("Неизвестный DataType={0}", DataType));
				}
			}
			catch (System.IO.FileNotFoundException)
			{
				_countNotFound++;
				// The first two misses in a row return 0; the third throws.
				if (_countNotFound >= 3) throw new Analytic31Exception(string.Format("{0} - не найден 3 или более раз", _fileName));
			}
			return 0;
		}

		private int DoFunc(Func<int> func, Action action)
		{
			var result = func.Invoke();
			action.Invoke();
			return result;
		}

		public int RefreshDoubleDouble()
		{
			int count = GetTotalDataCount() - _position;

			if (count < 1) return 0;

			var res = RecordData.Data;
			int total = res.Length;

			// Clips to the buffer: with _position 100, a total of 150 and a buffer length of 120,
			// count becomes 20.
			if (_position + count > total) count = total - _position;

			// A double takes 8 bytes, and the data is written at the same index, so Data mirrors
			// the start of the map.
			_accessor.ReadArray(_position * 8L, res, _position, count);
			RecordData.SetCount(_position + count);
			_position += count;
			RefreshFrequency();
			return count;
		}

		public int RefreshDoubleFloat()
		{
			int count = GetTotalDataCount() - _position;

			if (count < 1) return 0;

			int index = _position;
			// Clips the count against the float buffer, as the other readers do.
			if (_position + count > RecordDataFloat.Data.Length) count = RecordDataFloat.Data.Length - _position;
			var data = ReadDoubleArray(count);
			foreach (var d in data)
			{
				RecordDataFloat.Data[index] = (float)d;
				index++;
			}
			// ReadDoubleArray has already advanced _position by count, so this is the new total.
			RecordDataFloat.SetCount(_position);
			return count;
		}

		public int RefreshFloatFloat()
		{
			int count = GetTotalDataCount() - _position;

			if (count < 1) return 0;

			var res = RecordDataFloat.Data;
			int total = res.Length;

			if (_position + count > total) count = total - _position;

			// A float takes 4 bytes.
			_accessor.ReadArray(_position * 4L, res, _position, count);
			RecordDataFloat.SetCount(_position + count);
			_position += count;
			return count;
		}

		protected double[] ReadDoubleArray(int count)
		{
			if (count < 1) return new double[0];

			var res = new Double[count];
		
			// Reads into a fresh array from index 0, unlike the in-place readers, and then
			// advances the shared _position.
			_accessor.ReadArray(_position * 8L, res, 0, count);

			_position += count;
			return res;
		}

		protected float[] ReadFloatArray(int count)
		{
			if (count < 1) return new Single[0];

			var res = new Single[count];

			_accessor.ReadArray(_position * 4L, res, 0, count);

			_position += count;
			return res;
		}
	}
}
