/*
 * Reads a data file through the base class. The constructor loads the table from stream offset 0
 * and then sets the cache size. Settings and the device method are read lazily from offsets stored
 * in that table, once each, and kept in fields. Every stream access happens under LockObject and
 * pairs GetStream with FreeStream, and binary readers decompress the stream with GZip.
 */
using System.IO;
using System.IO.Compression;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data
{
    public class MSData : MSDataBase
    {
        private A4MSDSettings _settings;
        private DeviceMethod _deviceMethod;

        public MSData(string fileName, int cacheSize = 40) : base(fileName)
        {
            // The table must be loaded first, because the later reads take their offsets from it.
            LoadTable();
            SetCacheSize(cacheSize);
        }

        private void LoadTable()
        {
            lock (LockObject)
            {
                var stream = GetStream();
                stream.Position = 0;
                var table = MSTableUtils.LoadFromBinStream(stream);
                FreeStream(stream);
                InitTable(table);
            }
        }

        protected override BinaryReader GetBinaryReader(Stream stream)
        {
            // Passing true keeps the underlying stream open after the GZip wrapper is disposed.
            return new BinaryReader(MSUtilsCommon.GetBuffer(new GZipStream(stream, CompressionMode.Decompress, true)));
        }

        private A4MSDSettings LoadSettings()
        {
            lock (LockObject)
            {
                // The field is checked again under the lock, so two threads that enter through
                // Settings at the same time load the settings only once.
                if (_settings == null)
                {
                    var stream = GetStream();
                    stream.Position = Table.SettingsPosition;
                    _settings = MSDSettingsUtils.LoadFromBinStream(stream);
                    FreeStream(stream);
                }

                return _settings;
            }
        }

        public override A4MSDSettings Settings
        {
            // The field is read without the lock; only a null value takes the locked load path.
            get { return _settings ?? LoadSettings(); }
        }

        private DeviceMethod LoadDeviceMethod()
        {
            lock (LockObject)
            {
                if (_deviceMethod == null)
                {
                    var stream = GetStream();
                    stream.Position = Table.DeviceMethodPosition;
                    _deviceMethod = MSMethodUtils.LoadFromBinStream(stream);
                    FreeStream(stream);
                }
                return _deviceMethod;
            }

        }

        public override DeviceMethod DeviceMethod
        {
            get { return _deviceMethod ?? LoadDeviceMethod(); }
        }

        /// <summary>
        /// Метод добавлен для проваривания подгрузки параметров вначале
        /// </summary>
        public void PreloadSettingsAndMethods()
        {
            lock (LockObject)
            {
                // Both loads run inside a single lock and between the BeginLongWork and
                // EndLongWork calls.
                BeginLongWork();
                LoadSettings();
                LoadDeviceMethod();
                EndLongWork();
            }
        }

        
    }
}
