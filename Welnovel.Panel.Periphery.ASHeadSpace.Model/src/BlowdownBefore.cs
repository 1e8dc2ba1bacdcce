/*
 * Defines the blowdown stage that precedes sampling, with a duration and a volume, created
 * disabled. ASHSMethod.Default enables it with duration 1 and volume 0.
 */
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class BlowdownBefore : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> Duration { get; private set; }  // перевод в промежутки

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> Volume { get; private set; }    // Объемно-дозированная отдувка

        public BlowdownBefore()
        {
            Init(Resources.BlowdownBefore_Name, false, "{F04493EA-30F3-4DA0-8925-608C85B10033}"); //Перед отбором пробы

            IsEnabled = false;
            Duration = CreateParameter(Resources.BlowdownBefore_Duration, 5.0, 0.1, 600);
            // ASHSMethod binds this parameter's Max to the syringe volume and adds discrete
            // validation against that volume.
            Volume = CreateParameter(Resources.BlowdownBefore_Volume, 1.0, 0.0, 1000);
        }
    }
}
