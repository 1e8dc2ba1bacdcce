using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Autosampler settings; the volume starts at 1.
    /// </summary>
    public class PalSettings : ASSettingsBase<PalMethod, PalMethod, PalConfig>
    {
        private double _volume = 1;

        public PalSettings(ASMethodStorage<PalMethod> methodStorage, ASMethodStorage<PalMethod> samplePreparationStorage)
            : base(methodStorage, samplePreparationStorage)
        {
        }

        public double Volume
        {
            get { return _volume; }
            set
            {
                // The setter stores the value and then passes it on to SetupVolume.
                _volume = value;
                SetupVolume(_volume);
            }
        }
    }
}
