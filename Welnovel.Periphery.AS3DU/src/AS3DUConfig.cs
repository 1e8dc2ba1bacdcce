/*
 * Holds the AS3DU device configuration. It fixes the model's vial, evaporator, piston and drain
 * values on top of the AS3D configuration, and adds a firmware error flag that raises a change
 * notification.
 */
using System.Xml.Serialization;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS3D;

namespace Welnovel.Periphery.AS3DU
{
    /// <summary>
    /// Конфигурация АСОВа
    /// </summary>
    public class AS3DUConfig : AS3DConfig
    {
        bool _firmwareError;


        public AS3DUConfig(Syringes syringes)
            : base(syringes)
        {
            // These assignments run after the base constructor, so they take the place of any
            // values it set. CountWashVials 4 matches the four wash vials that the compiler
            // numbers.
            base.ASType = ASType.AS3DU;
            MaxVialNumber = 150;
            EvaporatorsCount = 3;
            PP3 = 0.075;
            PP4 = 0.075;
            PP5 = 76.3;
            PP6 = 18;

            PP7 = 77.27;
            DefPistonSpeed = 224;
            MinPistonSpeed = 128;
            SlivVialDepth = 0;
            MinSlivVialDepth = 0;
            MaxSlivVialDepth = 12;
            CountWashVials = 4;

            FirmwareError = false;
        }



        /// <summary>
        /// Ошибка прошивки контроллера
        /// </summary>
        public bool FirmwareError
        {
            get { return _firmwareError; }
            // PropertyChanged fires on every set, even when the value is unchanged.
            set
            {
                _firmwareError = value;
                OnPropertyChanged("FirmwareError");
            }
        }
    }
}
