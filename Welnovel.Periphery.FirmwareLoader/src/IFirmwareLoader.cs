using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;
using Welnovel.Periphery.FirmwareLoader.Services;

namespace Welnovel.Periphery.FirmwareLoader
{
    /// <summary>
    /// Loads a firmware image from a file or bytes, saves it, and uploads it to a device.
    /// </summary>
    public interface IFirmwareLoader
    {
        /// <summary>
        /// Прошивка
        /// </summary>
        Firmware Firmware { get; set; }

        /// <summary>
        /// Загрузка hex
        /// </summary>
        bool IsHex { get; set; }

        /// <summary>
        /// Готовность к загрузке
        /// </summary>
        bool ReadyForLoad { get; set; }


        /// <summary>
        /// Модуль логирования
        /// </summary>
        ILoadingLogService LogService { get; }

        /// <summary>
        /// Загрузить прошивку из файла
        /// </summary>
        void FromFile(string filePath);

        /// <summary>
        /// Загрузить прошивку из массива байт
        /// </summary>
        void FromByteArray(byte[] bytes);

        /// <summary>
        /// Сохранить в файл
        /// </summary>
        void Save(string filePath);

        /// <summary>
        /// Загрузить прошивку на периферию
        /// </summary>
        /// <param name="data">Данные подключения</param>
        void Load(ConnectionData data=null);

        /// <summary>
        /// Остановка процесса
        /// </summary>
        void stop();
    }
}
