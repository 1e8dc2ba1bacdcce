using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data
{
  /// <summary>
  /// Класс для доступа к данным без предварительного набора их записи в поток. Масштабируемость - достаточна для файлов до 4гб (пока что не проверялось).
  /// </summary>
  public class MSDataOld : IMSData
  {
    /// <summary>
    /// Словарь, хранящий соответствие номера сканов 
    /// </summary>
    private Dictionary<UInt32, UInt32> _group;

    /// <summary>
    /// Максимальный размер группы. Используется как параметр при выделении памяти. Т.е. объем выделенной памяти всегда будет "с запасом"
    /// </summary>
    private int _maxGroupSize;

    private readonly long _startScanPosition;
    private IScan[] _scans;

    private readonly A4MSDSettings _settings;

    private readonly DeviceMethod _deviceMethod;

    private DeviceScan[] _deviceScans;

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="fileName">Имя бинарного файла, в котором содержатся сохранненные данные</param>
    public MSDataOld(string fileName)
    {
      Provider = fileName;

      // The file is opened with FileShare.ReadWrite so it can be read while another process still
      // has it open for writing. Only the settings and the start of the scans are read here; the
      // scans themselves load lazily on first access to Scans.
      using (var mainStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        //Считываем настройки
        _settings = MSDSettingsUtilsOld.LoadFromStream(mainStream);

        //Пропускаем метод
        _startScanPosition = ScipTextMethod(mainStream);

        _deviceMethod = _settings.ToDeviceMethod();
        // Must run after _settings is loaded, because the group sizes and the scan-to-group map
        // come from the settings.
        CreateDictionary();
      }
    }

    /// <summary>
    /// Построение словаря соответствия
    /// </summary>
    private void CreateDictionary()
    {
      if (_settings.ModeType == ModeType.TSimChina)
      {
        // In Sim mode no map is built and _group stays null; the extra slot gives room beyond the
        // configured scan count.
        _maxGroupSize = _settings.TSimChinaMode.Scans.Length + 1;
        return;
      }


      _maxGroupSize = 0;
      _group = new Dictionary<uint, uint>();

      var segments = _settings.GetClassicSegments(double.MaxValue);

      for (uint iSegment = 0; iSegment < segments.Length; iSegment++)
      {
        var segment = segments[iSegment];

        // The counter is shared across all groups of one segment, so every elementary scan in the
        // segment gets its own id while mapping back to the id of its group.
        uint dictinaryIndex = 0;
        for (uint iScanGroup = 0; iScanGroup < segment.Scans.Length; iScanGroup++)
        {
          var scan = segment.Scans[iScanGroup];
          var scanId = MSDHelper.GetScanId(iSegment, iScanGroup);
          // _maxGroupSize sets the buffer length used in CompileScans, so it must cover the
          // largest group of any segment.
          _maxGroupSize = Math.Max(scan.ElementaryScans.Length, _maxGroupSize);

          for (uint iTik = 0; iTik < scan.ElementaryScans.Length; iTik++)
            _group[MSDHelper.GetScanId(iSegment, dictinaryIndex++)] = scanId;
        }
      }
    }

    private static readonly byte[] TextMethodHeader = new byte[]
    {
      77,65,45, 83,70,73
    };

    public static bool CheckTextMethodHeader(Stream stream)
    {
      // All stops at the first mismatch, so on a wrong header the stream may have moved by fewer
      // than six bytes; the caller restores the position.
      return TextMethodHeader.All(b => Helper.ReadUByte(stream) == b);
    }

    /// <summary>
    /// Вычисляет позицию начала сканов в потоке данных
    /// </summary>
    /// <param name="stream">Поток данных, связанный с файлом</param>
    /// <returns>Позиция начала сканов</returns>
    private long ScipTextMethod(Stream stream)
    {
      var startPosition = stream.Position;

      if (CheckTextMethodHeader(stream))
      {
        var textMethodLength = Helper.ReadInt(stream);
        // The text method length counts characters, two bytes each, so the byte length is twice
        // the stored count; e.g. 100 characters end 200 bytes past the length field.
        return stream.Position + (textMethodLength << 1);
      }

      // Если заголовок не соответсвует формату, значит старый файл - возвращаем позицию потока на начало

      stream.Position = startPosition;

      return startPosition;
    }

    private IScan[] LoadScans()
    {
      using (var stream = new FileStream(Provider, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        // A file that ends before the recorded start of the scans yields an empty scan set instead
        // of an error.
        if (stream.Length < _startScanPosition)
          return new IScan[0];

        stream.Position = _startScanPosition;


        using (var gstream = new GZipStream(stream, CompressionMode.Decompress))
        {
          using (var stream2 = gstream.GetBuffer())
          {
            using (var reader = new BinaryReader(stream2))
            {
              // This leading integer must be read to move the reader to the first scan record,
              // even though the value is not used afterwards.
              var remainSize = (int) reader.ReadInt32();

              // The readers are lazy and must be fully consumed, here through ToArray, before the
              // streams opened above are disposed.
              var scans = _deviceMethod.IsCentroid ? LoadCentroidScans(reader) : LoadProfileScans(reader);

              var compiledScans = Settings.ModeType == ModeType.TSimChina
                ? CompileChinaScans(scans, Settings.TSimChinaMode.UseTik ? 1 : 0)
                : CompileScans(scans);

              var res = compiledScans.ToArray();

              return res;
            }
          }
        }
      }
    }

    /// <summary>
    /// Сжимает исходный набор сканов в соответствии с настройками TSim
    /// </summary>
    /// <param name="scans">Посекундный набор сканов</param>
    /// <param name="simNumber">Количество исходных сканов, обрабатываемых для формирования одного TSim скана</param>
    /// <returns>Сжатый файл TSim</returns>
    private IEnumerable<IScan> CompileChinaScans(IEnumerable<IScan> scans, int simNumber)
    {
      var stored = new IScan[_maxGroupSize];
      var groupSize = 0;
      var groupByteSize = 0;
      uint groupNumSegment = 0;
      uint groupInSegment = 0;

      int blockNumber = 0;
      var comparer = new ScanComparer();
      float minMass = float.MaxValue;

      foreach (var scan in scans)
      {
        // переход к другой "строке" - отдача скана формата ChinaTsim
        if (scan.NumSegment != groupNumSegment || groupInSegment >= scan.NumScanInGroup)
        {
          if (groupSize > 0)
          {
            Array.Sort(stored, 0, groupSize, comparer);
            // Sorting first decides which scan lands in slot 0 and carries the classic-mode number
            // for the merged scan.
            stored[0].NumScanInClassicMode = (short)(simNumber + 1);
            yield return StoredSegment.Merge(stored, groupSize, groupByteSize, blockNumber++, minMass);
          }
          {
            minMass = float.MaxValue;
            groupSize = 0;
            groupByteSize = 0;
          }
        }
        
        //Если номер "колонки" меньше simNumber - то выдаем скан
        if (scan.NumScanInGroup < simNumber)
        {
          // Both the passed-through scans and the merged scans draw from the same blockNumber, so
          // the output numbers stay consecutive.
          scan.Number = blockNumber++;
          scan.NumScanInClassicMode = (short)(scan.NumScanInGroup + 1);
          yield return scan;
          // 1 2 3 (на схеме) - выдает сканы
        }
        else
        {
          // второй вид сканов (каждый время как основной режим зонд)
          stored[groupSize++] = scan;
          // Despite its name, minMass holds the earliest BeginTime of the stored scans and is
          // passed to Merge as the block time.
          minMass = Math.Min(minMass, scan.BeginTime);
          groupByteSize += scan.Count;
        }

        groupInSegment = scan.NumScanInGroup;
        groupNumSegment = scan.NumSegment;
      }

      if (groupSize > 0)
      {
        Array.Sort(stored, 0, groupSize, comparer);
        stored[0].NumScanInClassicMode = (short)(simNumber + 1);
        yield return StoredSegment.Merge(stored, groupSize, groupByteSize, blockNumber++, minMass);
      }
    }

    /// <summary>
    /// Структуризация списка сканов в блоки (segmented) в соответствии с номером секции
    /// </summary>
    /// <param name="scans"></param>
    /// <returns></returns>
    private IEnumerable<IScan> CompileScans(IEnumerable<IScan> scans)
    {
      var storedScans = new IScan[_maxGroupSize];
      var numberOfStored = 0;
      var bytesOfStored = 0;
      uint lastGroup = 0;
      uint lastScanNum = 0;
      int block = 0;

      foreach (var scan in scans)
      {
        var newGroup = MSDHelper.GetScanId((IScanDescription) scan);

        uint currentGroup;
        // Scans whose id is not in the map are dropped without being stored.
        if (!_group.TryGetValue(newGroup, out currentGroup))
          continue;

        // A block closes when the group changes or the scan id does not increase, so the next
        // repeat of the same group starts a new block.
        if ((currentGroup != lastGroup) || (lastScanNum >= newGroup))
        {
          if (numberOfStored > 0)
            yield return StoredSegment.Merge(storedScans, numberOfStored, bytesOfStored, block++, storedScans[0].BeginTime);

          numberOfStored = 0;
          bytesOfStored = 0;
        }

        lastGroup = currentGroup;
        lastScanNum = newGroup;

        storedScans[numberOfStored++] = scan;
        bytesOfStored += scan.Count;
      }

      if (numberOfStored > 0)
      {
        // The trailing partial block is emitted too, so no scans are lost at the end of the data.
        yield return StoredSegment.Merge(storedScans, numberOfStored, bytesOfStored, block++, storedScans[0].BeginTime);
      }
    }

    /// <summary>
    /// Загружает из потока reader сканы
    /// </summary>
    /// <param name="reader">Поток для считывания. Позиция потока указывает на начало данных первого скана</param>
    /// <returns>Пошаговый список сканов</returns>
    private IEnumerable<IScan> LoadProfileScans(BinaryReader reader)
    {
      ProfileScan scan;

      int number = 0;

      while (true)
      {
        try
        {
          scan = new ProfileScan()
          {
            BeginTime = reader.ReadSingle(),
            NumScanInGroup = reader.ReadUInt16(),
            NumSegment = reader.ReadUInt16(),
            Number = number++,

            StartMass = reader.ReadSingle()
          };

          // The file stores the mass step; its reciprocal rounded gives samples per mass unit,
          // e.g. a step of 0.05 gives 20.
          var massStep = 1.0/reader.ReadDouble();
          scan.SamplesPerMass = (float) Math.Round(massStep);

          var intensityCount = reader.ReadInt32();

          // A count that is negative or larger than the bytes left ends the reading instead of
          // allocating a huge array.
          if (!FitsInStream(reader, intensityCount, sizeof(float)))
            break;

          scan.ArY = new float[intensityCount];

          for (int i = 0; i < intensityCount; i++)
            scan.ArY[i] = reader.ReadSingle();
        }
        catch(Exception exception)
        {
          // Any read failure, such as the end of the data inside a record, ends the sequence; the
          // scans read so far are kept.
          break;
        }

        yield return scan;
      }
    }

    /// <summary>
    /// Загружает из потока reader сканы
    /// </summary>
    /// <param name="reader">Поток для считывания. Позиция потока указывает на начало данных первого скана</param>
    /// <returns>Пошаговый список сканов</returns>
    private IEnumerable<IScan> LoadCentroidScans(BinaryReader reader)
    {
      CentroidScan scan;
      int number = 0;

      while (true)
      {
        try
        {
          scan = new CentroidScan()
          {
            BeginTime = reader.ReadSingle(),
            NumScanInGroup = reader.ReadUInt16(),
            NumSegment = reader.ReadUInt16(),
            Number = number++
          };

          var startMass = reader.ReadSingle();
          var endMass = reader.ReadSingle();
          scan.Count = reader.ReadInt32();

          if (!FitsInStream(reader, scan.Count, 2 * sizeof(float)))
            break;

          scan.ArX = new float[scan.Count];
          scan.ArY = new float[scan.Count];

          for (int i = 0; i < scan.Count; i++)
          {
            // Each point is stored as intensity first, then mass.
            scan.ArY[i] = reader.ReadSingle();
            scan.ArX[i] = reader.ReadSingle();
          }

          scan.CalcStartEndMass();
        }
        catch (Exception exception)
        {
          break;
        }

        yield return scan;
      }
    }

    /// <summary>
    /// Проверяет, что заявленное количество элементов не отрицательно и помещается в оставшуюся часть потока
    /// </summary>
    private static bool FitsInStream(BinaryReader reader, int count, int itemSize)
    {
      if (count < 0)
        return false;

      var stream = reader.BaseStream;
      // Non-seekable streams, such as the decompressed buffer if it cannot seek, are not checked
      // and rely on the read failing instead. The count is widened to long so large counts cannot
      // overflow the product.
      return !stream.CanSeek || (long) count * itemSize <= stream.Length - stream.Position;
    }

    protected IScan[] Scans
    {
      get
      {
        // Scans are loaded once on first access and cached; later calls reuse the same array.
        return _scans ?? (_scans = LoadScans());
      }
    }

    public A4MSDSettings Settings
    {
      get { return _settings; }
    }

    public DeviceMethod DeviceMethod
    {
      get { return _deviceMethod; }
    }

    public DeviceScan[] DeviceScans
    {
      get
      {
        return _deviceScans ?? (_deviceScans = DeviceMethod.Segments.SelectMany(a => a.Scans).ToArray());
      }
    }

    public bool OldVersion { get { return true; } }

    public UInt32 TotalRealCount { get { return (UInt32) Scans.Length; } }

    /// <summary>
    /// Получение скана по времени с точностью до ближайшего времени скана. Время (п.скана) может отличаться от запрошенного, но разница минимальна.
    /// </summary>
    /// <param name="time">Запрашиваемое время</param>
    /// <returns></returns>
    public IScan GetScanByTime(float time)
    {
      int startIndex;

      return MSDataBase.GetScanByTime(Scans, time, out startIndex);
    }

    public IScan GetScanByIndex(int index)
    {
      // Out-of-range indexes return null instead of throwing.
      if (index.InArrayRange(Scans.Length))
        return Scans[index];

      return null;
    }

    /// <summary>
    /// Поиск скана в сформированном массиве ScansDictionary
    /// </summary>
    /// <param name="time">Запрашиваемое время скана</param>
    /// <param name="scanIds">Сформированный список сканов, по которому будет производиться поиск</param>
    /// <returns>Скан, соответствующий массу, если такого скана нет null</returns>
    public IScan GetScanByTime(float time, IList<uint> scanIds)
    {
      int startIndex;
      return MSDataBase.GetScanByTime(Scans, time, scanIds, out startIndex);
    }

    /// <summary>
    /// Считывает несколько сканов и генерируется один "средний" скан
    /// </summary>
    /// <param name="startTime">Начальное время</param>
    /// <param name="endTime">Конечно время</param>
    /// <remarks>
    /// ПРИМЕЧАНИЕ: метод реализован за счет создания результирующего скана по всем сканам, кроме этого проводится нормирование количества пиков до заранее заданного. Это приводит к единичным аномалиям на масс-спектре.
    /// </remarks>
    /// <returns>Рузельтирующий "средний" скан</returns>
    public MidScan GetMidScan(float startTime, float endTime)
    {
      return DeviceMethod.IsCentroid ? MSDataBase.GetMidCentroidScan(EnumerateScansByTime(startTime, endTime)) : MSDataBase.GetMidProfileScan(EnumerateScansByTime(startTime, endTime));
    }

    public IEnumerable<IScan> EnumerateAllScans()
    {
      return Scans;
    }

    /// <summary>
    /// Отдает скан, наиболее приближенный к заданному времени
    /// </summary>
    /// <param name="startTime">Начальное время</param>
    /// <param name="endTime">Конечное время</param>
    /// <returns>Скан, наиболее отвечающий заданным условиям (startTime, endTime). Интервал возвращенного скана - минимальна и скан начинается после заданных условий</returns>
    public IEnumerable<IScan> EnumerateScansByTime(float startTime, float endTime)
    {
      var localScans = Scans;


      int index;
      // The index of the scan nearest to startTime is where the enumeration begins.
      MSDataBase.GetScanByTime(Scans, startTime, out index);

      var minDiff = Single.MaxValue;

      for (var iScan = index; iScan < localScans.Length; iScan++)
      {
        var diff = Math.Abs(endTime - localScans[iScan].BeginTime);

        // Stops as soon as the scans start moving away from endTime, so the last scan returned is
        // the one closest to endTime.
        if (diff > minDiff)
          yield break;

        minDiff = diff;

        yield return localScans[iScan];
      }
    }

    /// <summary>
    /// Путь к файлу с данными
    /// </summary>
    public string Provider { get; private set; }
  }
}
