/*
 * Kinds of logged operations, from update to error, each with localized display text.
 */
using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum LogOperation
    {
        Update,
        Insert,
        Delete,
        Execute,
        Error
    }
}
