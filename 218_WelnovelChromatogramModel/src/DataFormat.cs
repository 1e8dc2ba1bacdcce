using System.Security.Cryptography;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    public enum DataFormat
    {
        Unknown,
        V30,
        V31
    }
}
