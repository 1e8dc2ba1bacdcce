/*
 * Turns the 18-vial autosampler's washing and drain choices into vial codes for the shared AS2
 * compiler, switching on the device's special-edition flag. The base compiler calls the overrides
 * here. Each override casts the config to AS18Config and the common parameters to
 * AS18CommonParameters, so they must be of those types. In the special edition, drains go to 250.
 * Otherwise the drain depends on the wash vial or on the common parameters.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using Stage = Welnovel.PeripheryPlugin.Common.Stage;

namespace Welnovel.Periphery.AS2M18
{
    public class AS18Compiler : AS2Compiler<IASCompiler>
    {
        private const byte VialD = 247;
        private const byte Special2MSliv = 250;

        /// <summary>
        /// In the special edition this is always false, whatever Use4SlivVial says; otherwise the
        /// user's Use4SlivVial choice decides.
        /// </summary>
        protected override bool UseAllToSliv()
        {
            if (((AS18Config)_config).IsSpecialEdition20)
                return false;

            return ((AS18CommonParameters)_commonParam).Use4SlivVial;
        }

        protected override ushort GetSlivVial()
        {
            if (((AS18Config)_config).IsSpecialEdition20)
                return Special2MSliv;

            // Outside the special edition, UseOnlyOneSlivVial gives one fixed drain at 247;
            // without it the code comes from GetCycleABSCode.
            return UseOnlyOneSlivVial ? VialD : GetCycleABSCode();
        }

        protected override ushort GetVialCode(SpecialVials specialVials)
        {
            switch (specialVials)
            {
                case SpecialVials.WashA: return 253;
                case SpecialVials.WashM: return 252;
                case SpecialVials.WashC: return 251;
                case SpecialVials.SliwASM:
                    // Not GetSlivVial's code: the special edition offers D as a wash vial, at 247,
                    // whose washes drain to 250 (CompileSolventWashing).
                    return ((AS18Config)_config).IsSpecialEdition20 ? VialD : Special2MSliv;

                default:
                    // Any other vial has no code on this device, and the exception carries the
                    // vial's name as its parameter.
                    throw new PeripheryException(Resources.GetVialCode_UnacceptableVial) { Parameters = new[] { specialVials.ToString() }};
            }
        }

        public override void CompileSolventWashing(IASCompiler compiler, SolventWashing solventWashing)
        {
            double volume = solventWashing.Volume;
            int count = solventWashing.Count;

            // Zero volume, zero repetitions or no selected wash vials mean nothing to wash, so no
            // commands are emitted.
            if (Utils.IsSame(volume, 0) || count == 0 || solventWashing.WashVials.IsEmpty())
                return;

            foreach (SpecialVials item in solventWashing.WashVials)
            {
                ushort emptySlivVial;

                if (((AS18Config)_config).IsSpecialEdition20)
                    emptySlivVial = Special2MSliv;
                else
                {
                    // In the standard edition, A drains into C's vial (251) and M drains into 247,
                    // while C and the drain vial are skipped. This matches the two wash vials
                    // AS18Method offers there; for example, WashA washes from 253 into 251.
                    switch (item)
                    {   // 1.8
                        case SpecialVials.WashA:
                            emptySlivVial = GetVialCode(SpecialVials.WashC);
                            break;

                        case SpecialVials.WashM:
                            emptySlivVial = VialD;
                            break;

                        default:
                            continue;
                    }
                }

                MakeWashing(compiler, GetVialCode(item), new[] { emptySlivVial }, volume, count, (byte)solventWashing.Speed, GetSolventVialDepth());
            }

        }
    }
}
