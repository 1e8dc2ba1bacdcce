using System;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M24{
    /// <summary>
    /// Кадр конфигурации дозатора.
    /// </summary>
    public class AS24ConfigCadr : Cadr {
        /// <summary>
        /// Конструктор кадра конфигурации.
        /// </summary>
        public AS24ConfigCadr() {
            // The order of these Add calls is the order of the fields in the frame, so inserting,
            // removing or reordering a parameter shifts every field after it.
            Add(new ByteParameter(AS24ConfigParams.Id));
            Add(new ByteParameter(AS24ConfigParams.Version));
            Add(new ByteParameter(AS24ConfigParams.VersionMetal));
            Add(new ByteParameter(AS24ConfigParams.VersionPlate));
            Add(new ByteParameter(AS24ConfigParams.VersionSoft));
            Add(new ByteParameter(AS24ConfigParams.ConfigNum));
            // The second argument is the scale between the stored short and the double value. With
            // 10, a syringe volume of 12.3 travels as 123, so only one decimal place survives.
            Add(new ShortDoubleParameter(AS24ConfigParams.SyringeVolume, 10));
            Add(new ShortDoubleParameter(AS24ConfigParams.SyringeScaleLength, 10));
            Add(new ShortDoubleParameter(AS24ConfigParams.NeedleLength, 10));
            Add(new ByteParameter(AS24ConfigParams.SyringeAttr));
            Add(new ByteParameter(AS24ConfigParams.CountSampleVials));
            Add(new ByteParameter(AS24ConfigParams.CountWashVials));
            Add(new ShortDoubleParameter(AS24ConfigParams.MaxSampleVialDepth, 10));
            Add(new ShortDoubleParameter(AS24ConfigParams.MaxSolventVialDepth, 10));
            Add(new ShortDoubleParameter(AS24ConfigParams.MaxEvaporatorDepth, 10));
            // PP4 and PP3 use a scale of 1e4, so a value of 1.5 is stored as 15000. Values much
            // beyond about 3.2 would not fit if the stored short is signed.
            Add(new ShortDoubleParameter(AS24ConfigParams.PP4, 1e4));
            Add(new ShortDoubleParameter(AS24ConfigParams.PP3, 1e4));
            // This must come after every Add and before any SetByte, because the work array is
            // sized from the parameters added so far.
            CreateWorkArray();
            // The frame identifier is fixed at 0x01. The state frame uses 4.
            SetByte(AS24ConfigParams.Id, 0x01);
        }
        /// <summary>
        /// Строковое представление версии.
        /// </summary>
        /// <returns>Строковое представление версии.</returns>
        public String VersionStr() {
            return String.Format("v {0}.{1}.{2}.{3}", Version.ToString(), VersionMetal.ToString(), VersionPlate.ToString(), VersionSoft.ToString());
        }
        /// <summary>
        /// Версия прибора.
        /// </summary>
        public byte Version {
            get { return GetByte(AS24ConfigParams.Version); }
            set { SetByte(AS24ConfigParams.Version, value); }
        }
        /// <summary>
        /// Версия платы железа.
        /// </summary>
        public byte VersionMetal {
            get { return GetByte(AS24ConfigParams.VersionMetal); }
            set { SetByte(AS24ConfigParams.VersionMetal, value); }
        }
        /// <summary>
        /// Версия платы геометрии.
        /// </summary>
        public byte VersionPlate {
            get { return GetByte(AS24ConfigParams.VersionPlate); }
            set { SetByte(AS24ConfigParams.VersionPlate, value); }
        }
        /// <summary>
        /// Версия ПО.
        /// </summary>
        public byte VersionSoft {
            get { return GetByte(AS24ConfigParams.VersionSoft); }
            set { SetByte(AS24ConfigParams.VersionSoft, value); }
        }
        /// <summary>
        /// Номер конфигурации (шприц-автосемплер).
        /// Bits 0-4: Номер кода шприца;<br/>
        /// Bits 5-7: Тип Лотока.<br/>
        /// </summary>
        public byte ConfigNum {
            get { return GetByte(AS24ConfigParams.ConfigNum); }
            set { SetByte(AS24ConfigParams.ConfigNum, value); }
        }
        /// <summary>
        /// Код шприца.
        /// </summary>
        public byte SyringeType {
            // The low five bits give a syringe code in the range 0 to 31. For ConfigNum 0x43 this
            // gives 3.
            get { return (byte) (ConfigNum & 0x1F); }
        }
        /// <summary>
        /// Номер типа лотока автосемплера.
        /// </summary>
        public byte LotokType {
            // The top three bits give the tray type in the range 0 to 7. For ConfigNum 0x43 this
            // gives 2.
            get { return (byte) (ConfigNum >> 5); }
        }
        /// <summary>
        /// Атрибуты шприца<br/>
        /// Bit0 - Флаг обратного хода плунжера 4мкл шприца;<br/>
        /// Bit1 - Флаг типа шприца Воздушный;<br/>
        /// </summary>
        public byte SyringeAttr {
            get { return GetByte(AS24ConfigParams.SyringeAttr); }
            // The setter is private, so the flags can only be changed together through
            // SetSyringeAttr. This keeps the unused upper bits at zero.
            private set { SetByte(AS24ConfigParams.SyringeAttr, value); }
        }
        /// <summary>
        /// Флаг обратного хода плунжера на шприце 4мкл.
        /// </summary>
        public bool IsWashUp { get { return (SyringeAttr & 0x1) > 0; } }
        /// <summary>
        /// Флаг типа шприца Воздушный.
        /// </summary>
        public bool IsAirSyringe { get { return (SyringeAttr & 0x2) > 0; } }
        /// <summary>
        /// Установить атрибуты.
        /// </summary>
        /// <param name="isWashUp">Флаг обратного хода плунжера 4мкл шприца</param>
        /// <param name="isAirSyringe">Флаг типа шприца - Воздушный</param>
        public void SetSyringeAttr(bool isWashUp, bool isAirSyringe) {
            // Both flags are rebuilt from scratch, so any other bit set earlier is cleared.
            // Setting both flags gives 0x03.
            SyringeAttr = (byte) ((isWashUp ? 0x1 : 0) | (isAirSyringe ? 0x2 : 0));
        }
        /// <summary>
        /// Объем шприца в мкл.
        /// </summary>
        public double SyringeVolume {
            get { return GetDouble(AS24ConfigParams.SyringeVolume); }
            set { SetDouble(AS24ConfigParams.SyringeVolume, value); }
        }
        /// <summary>
        /// Длина шкалы шприца в мм.
        /// </summary>
        public double SyringeScaleLength {
            get { return GetDouble(AS24ConfigParams.SyringeScaleLength); }
            set { SetDouble(AS24ConfigParams.SyringeScaleLength, value); }
        }
        /// <summary>
        /// Длина иглы шприца в мм.
        /// </summary>
        public double NeedleLength {
            get { return GetDouble(AS24ConfigParams.NeedleLength); }
            set { SetDouble(AS24ConfigParams.NeedleLength, value); }
        }
        /// <summary>
        /// Количество мест на лотке под флаконы с пробами.
        /// </summary>
        public byte CountSampleVials {
            get { return GetByte(AS24ConfigParams.CountSampleVials); }
            set { SetByte(AS24ConfigParams.CountSampleVials, value); }
        }
        /// <summary>
        /// Количество мест на лотке под флаконы с промывками.
        /// </summary>
        public byte CountWashVials {
            get { return GetByte(AS24ConfigParams.CountWashVials); }
            set { SetByte(AS24ConfigParams.CountWashVials, value); }
        }
        /// <summary>
        /// Максимальная глубина погружения иглы шприца во флакон с пробой в мм.
        /// </summary>
        public double MaxSampleVialDepth {
            get { return GetDouble(AS24ConfigParams.MaxSampleVialDepth); }
            set { SetDouble(AS24ConfigParams.MaxSampleVialDepth, value); }
        }
        /// <summary>
        /// Максимальная глубина погружения иглы шприца во флакон с растворителем в мм.
        /// </summary>
        public double MaxSolventVialDepth {
            get { return GetDouble(AS24ConfigParams.MaxSolventVialDepth); }
            set { SetDouble(AS24ConfigParams.MaxSolventVialDepth, value); }
        }
        /// <summary>
        /// Максимальная глубина погружения иглы шприца в вакуумный колпак с испарителем в мм.
        /// </summary>
        public double MaxEvaporatorDepth {
            get { return GetDouble(AS24ConfigParams.MaxEvaporatorDepth); }
            set { SetDouble(AS24ConfigParams.MaxEvaporatorDepth, value); }
        }
        /// <summary>
        /// Давление включения вакуумного насоса в Па.
        /// </summary>
        public double PP4 {
            get { return GetDouble(AS24ConfigParams.PP4); }
            set { SetDouble(AS24ConfigParams.PP4, value); }
        }
        /// <summary>
        /// Давление отключения вакуумного насоса в Па.
        /// </summary>
        public double PP3 {
            get { return GetDouble(AS24ConfigParams.PP3); }
            set { SetDouble(AS24ConfigParams.PP3, value); }
        }
    }
}
