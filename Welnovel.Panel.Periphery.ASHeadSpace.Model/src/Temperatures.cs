/*
 * Defines the temperature stage: syringe, needle and thermostat temperatures, each created with
 * the limits of a pair of static bounds. The needle temperature is created hidden and is not set
 * by ASHSMethod.Default, which sets the other two to 80.
 */
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class Temperatures : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        /// <summary>
        /// Инжектор
        /// </summary>
        public static double MinSyringeTemp = 20.0;
        public static double MaxSyringeTemp = 150.0;

        /// <summary>
        /// Игла
        /// </summary>
        public static double MinTemp = 20.0;
        public static double MaxTemp = 100.0;

        /// <summary>
        /// подогрев пробирки при отборе пробы
        /// </summary>
        public static double MinThermostatTemp = 20.0;
        public static double MaxThermostatTemp = 170.0;

        /// <summary>
        /// Температура игл
        /// </summary>
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> SyringeTemp { get; private set; }

        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> NeedleTemp { get; private set; }

        /// <summary>
        /// Температура в камере испарителя
        /// </summary>
        public Welnovel.Panel.Periphery.ASCommon.Parameter<double> ThermostatTemp { get; private set; }

        public Temperatures()
        {
            Init(Resources.Temperatures_Name, true, "{5589E826-B650-423D-BE63-6E13AA899986}"); //Температура

            // The limits are read from the static fields at this moment, so later changes to those
            // statics affect only instances created afterwards.
            SyringeTemp = CreateParameter(Resources.Temperatures_SyringeTemp, 60.0, MinSyringeTemp, MaxSyringeTemp);
            // Uses MinTemp and MaxTemp, so the needle range is 20 to 100.
            NeedleTemp = CreateParameter(Resources.Temperatures_NeedleTemp, 60.0, MinTemp, MaxTemp);
            NeedleTemp.IsVisible = false;
            ThermostatTemp = CreateParameter(Resources.Temperatures_ThermostatTemp, 60.0, MinThermostatTemp, MaxThermostatTemp);
        }
    }
}
