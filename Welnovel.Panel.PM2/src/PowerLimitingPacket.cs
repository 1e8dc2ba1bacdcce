/*
 * Carries eight power entries, each sent as a nominal power byte followed by a limiting byte, in
 * entry order. Read values are written into the existing Power objects, which raise no change
 * notifications, so listeners rely on the Updated event that follows a ReaderWrapper pass.
 */
namespace Welnovel.Panel.PM2
{
    using System;

    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    public class PowerLimitingPacket : NotifyPropertyChanged, IPacket<byte>
    {
        private const byte Id = 0x5D;

        /// <summary>
        /// Eight entries are fixed at construction, and that count sets the frame layout.
        /// </summary>
        private readonly Power[] _powers = new[]
        {
            new Power(), new Power(), new Power(), new Power(),
            new Power(), new Power(), new Power(), new Power()
        };

        public void Serialize(Wrapper wrapper)
        {
            for (var i = 0; i < this._powers.Length; i++)
            {
                // A copy of the loop index, so each pair of lambdas keeps its own entry.
                var i1 = i;
                wrapper.AsByte(() => this._powers[i1].NominalPower, b=> this._powers[i1].NominalPower = b);
                wrapper.AsByte(() => this._powers[i1].Limiting, b => this._powers[i1].Limiting = b);
            }

            if (wrapper is ReaderWrapper)
            {
                PacketHelper.RaiseUpdated(this.Updated, this);
            }
        }

        public event EventHandler Updated;

        public Power[] Powers
        {
            get { return this._powers; }
        }

        #region IPacket

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private static readonly byte MaxLength = new Lazy<byte>(() => new PowerLimitingPacket().Length()).Value;

        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion

        public class Power
        {
            public int NominalPower { get; set; }
            public int Limiting { get; set; }
        }
    }
}
