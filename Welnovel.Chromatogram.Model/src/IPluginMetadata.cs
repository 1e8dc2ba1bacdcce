/*
 * Base plugin contract carrying only a string Id.
 */
using System.ComponentModel.Composition;

namespace Welnovel.Chromatogram.Model
{
    public interface IPluginMetadata
    {
        string Id { get; }
    }
}
