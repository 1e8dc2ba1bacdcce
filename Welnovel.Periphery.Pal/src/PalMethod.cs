using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.Pal
{
    public class PalMethod : BaseASMethod<PalConfig>
    {
        private IPalMethod _params;

        public PalMethod():
            base()
        {
        }

        /// <summary>
        /// Mode-specific parameters; any method type can be stored here.
        /// </summary>
        public IPalMethod Params
        {
            get { return _params; }
            set { _params = value; }
        }
        protected override void Init()
        {
            // Subscribes to the config first and then to the method itself.
            Subscribe(Config);

            Subscribe(this);
        }
    }
}
