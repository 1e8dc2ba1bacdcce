/*
 * Holds a property-change-notifying type whose constructor takes an instrument wrapper and does
 * nothing with it.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Periphery.TDS2
{
    public class ServiceMode : NotifyPropertyChanged
    {
        public ServiceMode(InstrumentWrapper instrument)
        {
        }
    }
}
