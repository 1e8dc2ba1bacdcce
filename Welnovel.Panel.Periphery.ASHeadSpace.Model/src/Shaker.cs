/*
 * Defines the shaker stage with on and off times and a frequency. It is created disabled with 2.0,
 * 2.0 and 300, and ASHSMethod.Default enables it with 20, 5 and 550.
 */
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class Shaker : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        /// <summary>
        /// These are static and writable. They are read when each Shaker is constructed, so
        /// changing them affects only shakers created afterwards.
        /// </summary>
        public static double MinTime = 0.0;
        public static double MaxTime = 600.0;

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> TimeOn { get; private set; }
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> TimeOff { get; private set; }

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> Frequency { get; private set; }  // Частота

        public Shaker()
        {
            Init(Resources.Shaker_Name, false, "{55844F2C-276D-46CD-B093-CAB0FF630EF2}"); //Вращение

            IsEnabled = false;
            TimeOn = CreateParameter(Resources.Shaker_TimeOn, 2.0, MinTime, MaxTime);
            TimeOff = CreateParameter(Resources.Shaker_TimeOff, 2.0, MinTime, MaxTime);
            Frequency = CreateParameter(Resources.Shaker_Frequency, 300.0, 300.0, 600.0);
        }
    }
}
