/*
 * Presents one Heater as a named, numbered device whose only device part is that heater. It owns
 * no packets, so Packets, TransferConfig and TransferMode return null and IsReady is fixed at
 * true. Dispose just forwards to the heater.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    internal class AuxHeater : NotifyPropertyChanged, INamedDevice
    {
        public AuxHeater(Instrument instrument, int number, InstrumentSettings settings)
        {
            Number = number;
            // Number picks the Heaters value by its underlying integer: 1 gives 7, 2 gives 8, and
            // any other number, such as 0 or 3, gives 9.
            Heater = new Heater((Heaters) (number == 2 ? 8 : (number == 1 ? 7 : 9)), instrument, settings);
            FlatParams = new FlatParams(this, instrument);
        }

        public void Dispose()
        {
            Heater.Dispose();
        }

        public IEnumerable<IPacket> Packets
        {
            get { return null; }
        }

        public FlatParams FlatParams { get; private set; }

        public IEnumerable<IDevicePart> DeviceParts
        {
            // Yields the backing field, so callers see whatever Heater was last assigned.
            get { yield return _heater; }
        }

        public bool IsReady
        {
            get { return true; }
        }

        public IEnumerable<IPacket> TransferConfig()
        {
            return null;
        }

        public IEnumerable<IPacket> TransferMode()
        {
            return null;
        }

        public string Id
        {
            get { return "AuxHeater"; }
        }

        public int Number { get; private set; }

        public const string HeaterPropertyName = "Heater";
        private Heater _heater;

        public Heater Heater
        {
            get { return _heater; }
            set { SetProperty(ref  _heater, value, HeaterPropertyName); }
        }
    }
}
