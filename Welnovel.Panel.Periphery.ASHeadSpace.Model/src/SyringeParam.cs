/*
 * Holds the syringe volume, created from 1.0 and the list {1.0, 2.5} instead of a range.
 * ASHSMethod uses its Value to limit both volume parameters.
 */
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class SyringeParam : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> SyringeVolume { get; private set; }

        public SyringeParam()
        {
            Init(Resources.SyringeParam_Name, true, "{E8449DF0-E80B-4622-865B-3E329B70762C}");

            SyringeVolume = CreateParameter(Resources.SyringeParam_Volume, 1.0, new[] { 1.0, 2.5 });
        }
    }
}
