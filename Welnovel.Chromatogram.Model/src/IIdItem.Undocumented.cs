/*
 * Items identified by a string Id, exposed read-only.
 */
using System;

namespace Welnovel.Chromatogram.Model
{
    public interface IIdItem
    {
        String Id { get; }
    }
}
