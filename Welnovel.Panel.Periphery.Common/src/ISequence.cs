/*
 * A sequence seen only as the samples it contains.
 */
using System.Collections.Generic;

namespace Welnovel.Panel.Periphery.Common
{
    public interface ISequence
    {
        IEnumerable<ISample> Samples { get; }
    }
}
