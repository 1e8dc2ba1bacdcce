/*
 * Common base for packets. Subclasses supply P and C, may override M (default 0x72), and implement
 * Serialize. The base exposes these through explicit IPacket members and raises Updated whenever a
 * subclass calls RaiseUpdated.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    public abstract class PacketBase : NotifyPropertyChanged, IPacket
    {
        #region Properties

        protected abstract byte P { get; }
        protected abstract byte C { get; }

        #endregion

        #region Public Method

        public abstract void Serialize(Wrapper wrapper);

        #endregion

        #region Public Events

        public event EventHandler Updated;

        #endregion

        protected virtual byte M { get { return 0x72; } }

        byte IPacket.M { get { return M; } }
        byte IPacket.P { get { return P; } }
        byte IPacket.C { get { return C; } }

        /// <summary>
        /// Computed by the Length extension on every access, not stored.
        /// </summary>
        byte IPacket.MaxLength { get { return this.Length(); } }

        protected virtual void RaiseUpdated()
        {
            var handler = Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
