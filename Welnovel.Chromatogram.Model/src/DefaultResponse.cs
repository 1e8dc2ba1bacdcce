/*
 * Default peak response, None, Area or Height, with localized names.
 */
using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum DefaultResponse
    {
        None,
        Area,
        Height
    }
}
