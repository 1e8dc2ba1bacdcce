using System.ComponentModel;
using Welnovel.Cryptography.Helpers;
using Welnovel.Cryptography.Properties;

namespace Welnovel.Cryptography
{
    /// <summary>
    /// 授权失败错误提示
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum LicenseError
    {
        /// <summary>
        /// 丢失
        /// </summary>
        Missed,
        /// <summary>
        /// 签名不一致
        /// </summary>
        Signature,
        /// <summary>
        /// 已失效
        /// </summary>
        Expired,
        /// <summary>
        /// 硬件信息不同
        /// </summary>
        Hardware,
        /// <summary>
        /// 无错误
        /// </summary>
        None,
        /// <summary>
        /// Без ошибок: лицензия поддерживается (то же, что None).
        /// </summary>
        Supported = None
    }
}
