/*
 * Represents one numbered inlet as a named device made of a Heater and a Gas part, both chosen by
 * the inlet number. It sends nothing itself: Packets, TransferConfig and TransferMode return null
 * and IsReady is always true. Its packets come from the parts listed in DeviceParts.
 */
using Welnovel.Panel.Common.Helpers;
using System.Collections.Generic;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    class Inlet : NotifyPropertyChanged, INamedDevice, IConfigDevice, IModeDevice
    {
        public Inlet(Instrument instrument, int number, InstrumentInformationPacket instrumentInformationPacket, Common.InstrumentSettings settings)
        {
            // Number must be set before the Heater is built, because GetHeaterType reads it.
            Number = number;
            Heater = new Heater(GetHeaterType(), instrument, settings);
            // Only numbers 1 to 3 get a Gas. Any other number leaves Gas null, and DeviceParts
            // then yields null in its place.
            switch (number)
            {
                case 1:
                    Gas = new Gas(GasChannel.InletColumn1, GasChannel3.NAInletColumn1, GasChannelEx.InletColumn1, instrumentInformationPacket);
                    break;
                case 2:
                    Gas = new Gas(GasChannel.InletColumn2, GasChannel3.InletColumn2, GasChannelEx.InletColumn2, instrumentInformationPacket);
                    break;
                case 3:
                    Gas = new Gas(GasChannel.InletColumn3, GasChannel3.InletColumn3, GasChannelEx.InletColumn3, instrumentInformationPacket);
                    break;
            }
            FlatParams = new FlatParams(this, instrument, null);
        }

        public Gas Gas { get; private set; }

        public Heater Heater { get; private set; }

        /// <summary>
        /// Numbers 1 and 2 map to their own inlet heaters; every other number, including 3, maps to
        /// AuxInlet.
        /// </summary>
        protected Heaters GetHeaterType()
        {
            switch (Number)
            {
                case 1:
                    return Heaters.Inlet1;
                case 2:
                    return Heaters.Inlet2;
                default:
                    return Heaters.AuxInlet;
            }
        }

        public string Id
        {
            get { return "P"; }
        }

        public int Number { get; private set; }

        public void Dispose()
        {
        }

        /// <summary>
        /// Null rather than an empty sequence, so callers have to check before enumerating.
        /// </summary>
        public IEnumerable<IPacket> Packets { get { return null; } }

        public FlatParams FlatParams { get; private set; }

        public IEnumerable<IDevicePart> DeviceParts
        {
            get
            {
                yield return Heater;
                yield return Gas;
            }
        }

        public bool IsReady { get { return true; } }


        public IEnumerable<IPacket> TransferConfig()
        {
            return null;
        }

        public IEnumerable<IPacket> TransferMode()
        {
            return null;
        }
    }
}
