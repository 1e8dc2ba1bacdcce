/*
 * Defines the injection stage parameters: warm times before and after, injection speed, and
 * evaporator depth. ASHSMethod.Default replaces every default given here.
 */
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class Injection : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> WarmTimeBefore { get; private set; }

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> WarmTimeAfter { get; private set; }

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> Speed { get; private set; }   // Скорость

        public Welnovel.Panel.Periphery.ASCommon.Parameter<int> EvaporatorDepth { get; private set; }   // Глубина в колонке


        public Injection()
        {
            Init(Resources.Injection_Name, true, "{D86431E0-ED1D-44C4-BE00-5FA2C26354C6}");

            WarmTimeBefore = CreateParameter(Resources.Injection_WarmTimeBefore, 1.0, 0.0, 600);
            WarmTimeAfter = CreateParameter(Resources.Injection_WarmTimeAfter, 2.0, 0.0, 600);
            Speed = CreateParameter(Resources.Injection_Speed, 10, 0.1, 1000);
            // An integer parameter ranging from 0 to 26. Default sets it to 26, the top of its
            // range, and sets Speed to 20 instead of 10.
            EvaporatorDepth = CreateParameter(Resources.Injection_EvaporatorDepth, 10, 0, 26);
        }
    }
}
