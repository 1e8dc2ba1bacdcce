using System;
using System.IO;
using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;
using Welnovel.Periphery.FirmwareLoader.Properties;
using Welnovel.Periphery.FirmwareLoader.Services;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Logger;

namespace Welnovel.Periphery.FirmwareLoader
{
    /// <summary>
    ///     Клас для работы с прошивками устройств
    /// </summary>
    public class FirmwareLoader: IFirmwareLoader
    {
        /// <summary>
        ///     Объект прошивки
        /// </summary>
        public Firmware Firmware { get; set; }
        /// <summary>
        ///     Признак загрузки Hex файла при попытке открытия файла прошивки
        /// </summary>
        public bool IsHex { get; set; }
        /// <summary>
        ///     Признак готовности прошивки к загрузке
        /// </summary>
        public bool ReadyForLoad { get; set; }
        /// <summary>
        ///     Признак наличия присоединения устройства
        /// </summary>
        public bool IsExistedConnection { get; set; }
        /// <summary>
        ///     Логирование процесса прошивки
        /// </summary>
        public ILoadingLogService LogService { get; private set; }

        private readonly IFileService _fileService;
        private readonly ILoadService _loadService;

        public FirmwareLoader(IFileService fileService, ILoadService loadService, ILoadingLogService logService)
        {
            IsHex = false;
            IsExistedConnection = false;
            Firmware = new Firmware();
            _fileService = fileService;
            _loadService = loadService;
            LogService = logService;
        }

        /// <summary>
        /// Tries HEX first; only if that parse fails is the stream re-read as a packaged file, and
        /// only if that fails too as raw binary. Both later readers rewind the stream themselves.
        /// </summary>
        private void OpenFromStream(Stream stream)
        {
            if (_fileService.CheckHex(stream, Firmware))
            {
                // A successful HEX parse leaves ReadyForLoad false, so Load does nothing until the
                // firmware is prepared by another path.
                IsHex = true;
                ReadyForLoad = false;
            }
            else
            {
                // A packaged file passes only its size and CRC checks here; Prepare then converts
                // and pads it, and its result becomes the readiness flag.
                ReadyForLoad = _fileService.CheckSave(stream, Firmware)
                    ? _fileService.Prepare(Firmware)
                    : _fileService.LoadBin(stream, Firmware);
                LogService.WriteLog("Info", ReadyForLoad
                    ? Resource.FirmwareLoader_ПрошивкаГотова
                    : Resource.FirmwareLoader_ПрошивкаНеГотова);
            }
        }
        /// <summary>
        ///     Считывает прошивку из массива байт
        /// </summary>
        /// <param name="bytes">Массив с прошивкой</param>
        public void FromByteArray(byte[] bytes)
        {
            LogService.WriteLog("Info", $"Чтение прошивки из массива");
            // The stream wraps the caller's array without copying it, so the array must not change
            // while it is being parsed.
            var stream = new MemoryStream(bytes);
            OpenFromStream(stream);
        }
        /// <summary>
        ///     Считывает прошивку из файла
        /// </summary>
        /// <param name="filePath">Путь до файла с прошивкой</param>
        public void FromFile(string filePath)
        {
            // Only the base stream is used, so the hex check and the later binary readers see the
            // same raw bytes; rewinding it is left to the readers.
            using (var stream = File.OpenText(filePath).BaseStream)
            {
                OpenFromStream(stream);
            }
        }
        /// <summary>
        ///     Прошивает устройство
        /// </summary>
        /// <param name="data">Данные для подключения</param>
        public void Load(ConnectionData data = null)
        {

            // When the firmware is not ready this call silently does nothing and reports no error.
            if (ReadyForLoad)
            {
                _loadService.Load(Firmware, data);
            }

        }
        /// <summary>
        ///     Создает файл прошивки
        /// </summary>
        /// <param name="filePath">Путь до файла</param>
        public void Save(string filePath)
        {
            _fileService.SaveToPrg(filePath, Firmware);
        }
        /// <summary>
        ///     Останавливает процесс прошивки
        /// </summary>
        public void stop()
        {
            _loadService.Stop();
        }
    }


    /// <summary>
    /// Builds a loader from its services, all sharing one log service so that file and flashing
    /// messages reach the same subscribers.
    /// </summary>
    public static class FirmwareLoaderManager
    {
        public static IFirmwareLoader GetFirmwareLoader(IPeripheralChannel channel = null)
        {   
            // Logs go to a fixed folder under the common application data directory.
            var logger = LogManager.GetLogWriter(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Logs"), "Welnovel.Periphery.FirmwareLoader"));
          
            var logService = new LoadingLogService(logger);
          
            // With no channel a standalone client is used; otherwise the given peripheral channel
            // carries the traffic.
            ILoaderClient client = channel == null
                ? (ILoaderClient)new LoaderClient(logService)
                : new PeripheralChannelClient(channel, logService);

            ILoadService loadService = new LoadService(logService, client);

            return new FirmwareLoader(new FileService(logService), loadService, logService);
        }
            

    }

}
