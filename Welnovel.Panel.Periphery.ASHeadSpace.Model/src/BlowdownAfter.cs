/*
 * Defines the blowdown stage that follows sampling, with a single Duration parameter. It is
 * created disabled, but ASHSMethod.Default enables it and sets the duration to 5.
 */
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class BlowdownAfter : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> Duration { get; private set; }  // перевод в промежутки

        public BlowdownAfter()
        {
            Init(Resources.BlowdownAfter_Name, false, "{56FE3713-6999-4B4C-AB04-19F3AC004E28}"); //После отбора пробы

            IsEnabled = false;
            Duration = CreateParameter(Resources.BlowdownAfter_Duration, 5.0, 0.1, 600);
        }
    }
}
