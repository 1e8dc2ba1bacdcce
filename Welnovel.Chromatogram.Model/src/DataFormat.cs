using System.Security.Cryptography;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    public enum DataFormat
    {
        Unknown,
        V30,
        V31,
        /// <summary>Выбор по настройке FastSave</summary>
        Auto,
        /// <summary>Сжатый XML целиком</summary>
        Proprietary,
        /// <summary>Пакет OPC с частями XML</summary>
        Xml,
    }
}
