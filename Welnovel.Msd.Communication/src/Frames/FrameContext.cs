/*
 * Carries the connection state that frame readers and writers consult: the identify reply, whose
 * flags select data formats, and the current flash configuration.
 */
namespace Welnovel.Msd.Communication.Frames
{
    public class FrameContext
    {
        public readonly IdentifyReadable Identify;

        private FlashConfiguration _configuration;
        public FlashConfiguration Configuration
        {
            get { return this._configuration; }
            // Null is swapped for a default of FlashIonSource.Usual with zero flags, so
            // Configuration is never null. The constructor relies on this by assigning null.
            internal set { this._configuration = value ?? new FlashConfiguration(FlashIonSource.Usual, default(FlashFlags)); }
        }

        public bool HasPN10kV { get; internal set; }

        public FrameContext(IdentifyReadable identify)
        {
            this.Identify = identify;
            this.Configuration = null;
        }
    }
}
