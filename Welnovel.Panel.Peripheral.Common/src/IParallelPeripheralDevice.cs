using System.Collections.Generic;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Interface for devices processing vials in parallel.
    /// </summary>
    public interface IParallelPeripheralDevice
    {
        /// <summary>
        /// Process vilas in parallel.
        /// </summary>
        /// <param name="vials">The list of vials.</param>
        /// <param name="eventIndex"></param>
        void ProcessVials(IEnumerable<IPeripheralSettings> vials, int eventIndex);
    }
}
