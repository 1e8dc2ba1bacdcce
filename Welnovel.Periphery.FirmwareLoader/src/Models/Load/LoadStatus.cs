using Welnovel.Periphery.FirmwareLoader.Client;

namespace Welnovel.Periphery.FirmwareLoader.Models.Load
{
    /// <summary>
    ///     Статус прошивки
    /// </summary>
    public class LoadStatus
    {
        /// <summary>
        ///     Количество отправленных пакетов
        /// </summary>
        public int SendPackage { get; set; }
        /// <summary>
        ///     Общее количество пакетов для отправки
        /// </summary>
        public int TotalPackage { get; set; }
        /// <summary>
        ///     Количество отправленных данных
        /// </summary>
        public decimal SendData { get; set; }
        /// <summary>
        ///     Общее количество данных для отправки
        /// </summary>
        public decimal TotalData { get; set; }
        /// <summary>
        ///     Количество повторов текущего пакета
        /// </summary>
        public int RetryCurrentPackage { get; set; }
        /// <summary>
        ///     Максимальное количество повторов
        /// </summary>
        public int MaxRetry { get; set; }
        /// <summary>
        ///     Общее количество повторов
        /// </summary>
        public int TotalRetry { get; set; }
        /// <summary>
        ///     Состояние прошивки
        /// </summary>
        public UpdateState State { get; set; }

        /// <summary>
        /// The first package shows as 1/N because SendPackage counts acknowledged packages and the
        /// one shown is the next one. Sizes are in kilobytes with two decimals, for example 2048 of
        /// 65536 bytes gives "2.00Кб/64.00Кб".
        /// </summary>
        public override string ToString()
        {
            var result = $"{SendPackage+1}/{TotalPackage} ";
            result += $"{SendData/1024:F}Кб/{TotalData/1024:F}Кб ";
            result +=  $"{RetryCurrentPackage}/{MaxRetry}";

            return result;
        }
    }
}
