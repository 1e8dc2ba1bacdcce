using Welnovel.Panel.MelsaNia.Helpers;
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.MelsaNia.Model
{

    /// <summary>
    /// 进样模式
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum InjectionMode { Normal, Two_Teer, Three_Teer, }

    /// <summary>
    /// 柱类型
    /// </summary>
    public enum ColumnType
    {
        None = 0,

        /// <summary>
        /// 填充柱
        /// </summary>
        PackedColumn = 0x01,
        /// <summary>
        /// Explicit codes are the instrument's own type codes; the values are sent or matched as
        /// they are, so changing one breaks the exchange with the device.
        /// </summary>
        CapillaryColumn = 0x11
    }

    /// <summary>
    /// 柱前进样口类型
    /// </summary>
    public enum InletType { Split, Splitless }

    /// <summary>
    /// 实时状态代码 对应仪器状态栏
    /// </summary>
    public enum InstrumentStatus
    {
        /// <summary>
        /// The order gives the numbers 0 to 6, the same as ChannelStatus, so inserting or
        /// reordering members changes which channel code each status matches.
        /// </summary>
        Stop,
        NotReady,     //未准备好
        Ready,        //准备好
        Running,      //在运行
        PostRun,      //后运行
        Alarm,        // 报警
        GasSaver      // 节气模式
    }

    /// <summary>
    /// The order sets the stored value of each syringe size (ul1 = 0 to ul50 = 3); adding a size
    /// anywhere but the end shifts the others.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum SyringeType { ul1, ul5, ul10, ul50 }

    /// <summary>
    /// 电子气路单位
    /// </summary>
    public enum GasMode
    {
        Pressure = 0x00,
        Flow = 0x01,
        //平均线速度模式
        LinearSpeed = 0x02,
        /// <summary>
        /// TotalFlow is 0x06 while 0x03 to 0x05 have no member, so a received code must be checked
        /// before it is cast to this enum.
        /// </summary>
        TotalFlow = 0x06
    }


    /// <summary>
    /// 压力单位
    /// </summary>
    public enum PressureUnits { psi, bar, kPa }


    /// <summary>
    /// 检测器类型
    /// </summary>
    public enum DetectorType
    {
        None,
        FID = 0x01,
        TCD = 0x02,
        ECD = 0x03,
        FPD = 0x04,
        NPD = 0x05,
        /// <summary>
        /// HID is 0x07 and 0x06 has no member. None takes 0 implicitly, so it is the default for an
        /// unset detector.
        /// </summary>
        HID = 0x07
    }

    /// <summary>
    /// The Normal code 0x00 is the only healthy state; every other member is a motor fault.
    /// </summary>
    public enum FanStatus
    {
        /// <summary>
        /// 通风单元状态:                 正常 
        /// </summary>
        Normal = 0x00,
        /// <summary>
        /// 风机电机状态:     过流
        /// </summary>
        OverCurrent,
        /// <summary>
        /// 风机电机状态: 过温
        /// </summary>
        OverTemperature,
        /// <summary>
        /// 风机电机状态: 过压
        /// </summary>
        OverVoltage,
        /// <summary>
        /// 风机电机状态: 欠压
        /// </summary>
        LessVoltage,
        /// <summary>
        /// 风机电机状态: 传感器异常
        /// </summary>
        SensorAnomalies,
        /// <summary>
        /// 风机电机状态: 过转
        /// </summary>
        OverRpm,
        /// <summary>
        /// 风机电机状态: 堵转
        /// </summary>
        LockedRotor = 0x08,

        /// <summary>
        /// 风机电机状态: 系统故障
        /// </summary>
        SystemFault,
        /// <summary>
        /// 风机电机状态: 通信中断
        /// </summary>
        CommunicationOutage
    }

    /// <summary>
    /// Each on/off pair uses an even code for off and the next odd code for on, so the low bit
    /// gives the state and code &gt;&gt; 1 gives the function.
    /// </summary>
    public enum OnOffControl
    {
        /// <summary>
        /// 关闭火焰
        /// </summary>
        FlameOff = 0x00,
        /// <summary>
        /// 打开火焰
        /// </summary>
        FlameOn = 0x01,

        /// <summary>
        /// 关闭高压
        /// </summary>
        TurnOffHighVoltages = 0x02,
        /// <summary>
        /// 打开高压
        /// </summary>
        TurnOnHighVoltages = 0x03,
        /// <summary>
        /// 关闭光学加热
        /// </summary>
        TurnOffOpticalHeating = 0x04,
        /// <summary>
        /// 打开光学加热
        /// </summary>
        TurnOnOpticalHeating = 0x05,

        /// <summary>
        /// 关闭电流
        /// </summary>
        TurnOffCurrent = 0x06,
        /// <summary>
        /// 打开电流
        /// </summary>
        TurnOnCurrent = 0x07

    }
    public enum HeaterStatus
    {
        Stop = 0,
        NotReady,//仪器未就绪
        Ready,//加热单元就绪
        Running,//加热中
        /// <summary>
        /// Alarm codes all have the high bit set (0x81 and up), so any value of 0x80 or more is an
        /// alarm and values 0 to 3 are normal heater states.
        /// </summary>
        PlatinumResistanceShortOut = 0x81,
        PlatinumResistanceOpenCircuit = 0x82,
        OverLimitTemperature = 0x83,// 超限报警（ 机芯温度超限报警）
        HeatingFailure = 0x84,
        TemperatureAnomalies = 0x85,
        DoorOpenOnHeating = 0x86,//加热时前门打开
        BackDoorAnomalies = 0x87,//后门异常报警
        TemperatureDifferenceAnomalies = 0x88,//温度配比异常报警
        ADCAnomalies = 0x89,  // ADC 芯片工作状态异常
        AuxADCAnomalies = 0x8A,  // Aux ADC 芯片工作状态异常
        HeatingPowerAnomalies = 0x8B,  // 加热时功率异常
        FanAnomalies = 0x8C    // 风扇异常异常
    }
    /// <summary>
    /// 柱箱排布器件
    /// </summary>
    public enum Heaters
    {
        /// <summary>
        /// The order sets the values, None being 0; reordering changes the number stored or sent
        /// for each heater position.
        /// </summary>
        None, Oven, FrontDetector, BackDetector, AuxDetector, Inlet1, Inlet2, Aux1, Aux2, Aux3, AuxInlet
    }

    public interface IDevice : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 传输所有参数到仪器
        /// </summary>
        IEnumerable<IPacket> Packets { get; }

        /// <summary>
        /// 方法的参数
        /// </summary>
        FlatParams FlatParams { get; }

        /// <summary>
        /// 此方法包含的模块
        /// </summary>
        IEnumerable<IDevicePart> DeviceParts { get; }


        /// <summary>
        /// A device is ready only when its own state allows a run; the parts report their own
        /// IsReady through IDevicePart.
        /// </summary>
        bool IsReady { get; }
    }

    /// <summary>
    /// Each part gives its mode and config packets separately through TransferMode and
    /// TransferConfig, apart from the full Packets set.
    /// </summary>
    public interface IDevicePart : IDisposable, IModeDevice, IConfigDevice
    {
        /// <summary>
        /// 传输所有参数到仪器
        /// </summary>
        IEnumerable<IPacket> Packets { get; }

        bool IsReady { get; }
    }

    public interface INamedDevice : IDevice, System.ComponentModel.INotifyPropertyChanged, IDisposable, IConfigDevice, IModeDevice
    {
        /// <summary>
        /// id 用于保存 在columnKey
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 安装位置
        /// </summary>
        int Number { get; }
    }

    public interface IModeDevice
    {
        /// <summary>
        /// 模式参数
        /// </summary>
        IEnumerable<IPacket> TransferMode();
    }

    public interface IConfigDevice
    {
        /// <summary>
        /// 配置参数
        /// </summary>
        IEnumerable<IPacket> TransferConfig();
    }
    /// <summary>
    /// 进样口位置
    /// </summary>
    public enum InletPosition
    {
        /// <summary>
        /// None is 0, so an unset position defaults to None; the other members keep their
        /// order-based numbers 1 to 3.
        /// </summary>
        None, FrontInlet, BackInlet, AuxInlet,
    }

    public enum DetectorPosition
    {
        /// <summary>
        /// none is 0 as the default for an unassigned detector; the positions follow as 1 to 3.
        /// </summary>
        none, FrontDetector, BackDetector, AuxDetector,
    }

    public enum ColumnOutletPressure
    {
        AtmosphericPressure = 0,//腔室压力模式=常压
        Vacuum = 1,//腔室压力模式=真空
        PositivePressure = 2,//腔室压力模式=正压
    }

    /// <summary>
    /// 每个进样口的管路特征
    /// </summary>
    public enum GasChannel
    {
        /// <summary>
        /// No channel of this kind (the code 0 the detectors pass).
        /// </summary>
        None = 0x00,

        /// <summary>
        /// 柱前口1气路
        /// </summary>
        InletColumn1 = 0x01,

        /// <summary>
        /// 柱前口2气路
        /// </summary>
        InletColumn2 = 0x02,

        /// <summary>
        /// 柱前口3气路
        /// </summary>
        InletColumn3 = 0x03,

        /// <summary>
        /// AUX EPC1气路
        /// </summary>
        AuxEPC1 = 0x11,

        /// <summary>
        /// AUX EPC2气路
        /// </summary>
        AuxEPC2 = 0x12,

        /// <summary>
        /// AUX EPC3气路
        /// </summary>
        AuxEPC3 = 0x13,

        /// <summary>
        /// AUX EPC4气路
        /// </summary>
        AuxEPC4 = 0x14,

        /// <summary>
        /// 非柱前口1气路
        /// </summary>
        NAInletColumn1 = 0x21,

        /// <summary>
        /// 非柱前口2气路
        /// </summary>
        NAInletColumn2 = 0x22,

        /// <summary>
        /// 非柱前口3气路
        /// </summary>
        NAInletColumn3 = 0x23,

        /// <summary>
        /// 非柱前口4气路
        /// </summary>
        NAInletColumn4 = 0x24
    }

    /// <summary>
    /// 每个检测器的管路特征
    /// </summary>
    public enum GasChannelEx
    {
        /// <summary>
        /// No channel of this kind (the code 0 the detectors pass).
        /// </summary>
        None = 0x00,

        /// <summary>
        /// 柱前口1气路
        /// </summary>
        InletColumn1 = 0x01,

        /// <summary>
        /// 柱前口2气路
        /// </summary>
        InletColumn2 = 0x02,

        /// <summary>
        /// 柱前口3气路
        /// </summary>
        InletColumn3 = 0x03,
        /// <summary>
        /// 检测器1气路
        /// </summary>
        Detector1 = 0x11,

        /// <summary>
        /// 检测器2气路
        /// </summary>
        Detector2 = 0x12,

        /// <summary>
        /// 检测器3气路
        /// </summary>
        Detector3 = 0x13,

        /// <summary>
        /// AUX EPC1气路
        /// </summary>
        AuxEPC1 = 0x21,

        /// <summary>
        /// AUX EPC2气路
        /// </summary>
        AuxEPC2 = 0x22,

        /// <summary>
        /// AUX EPC3气路
        /// </summary>
        AuxEPC3 = 0x23,

        /// <summary>
        /// AUX EPC4气路
        /// </summary>
        AuxEPC4 = 0x24,
        /// <summary>
        /// 非柱前口1气路
        /// </summary>
        NAInletColumn1 = 0x31,

        /// <summary>
        /// 非柱前口2气路
        /// </summary>
        NAInletColumn2 = 0x32,

        /// <summary>
        /// 非柱前口3气路
        /// </summary>
        NAInletColumn3 = 0x33,

        /// <summary>
        /// 非柱前口4气路
        /// </summary>
        NAInletColumn4 = 0x34

    }


    /// <summary>
    /// 每个进样口的管路特征
    /// </summary>
    public enum GasChannel3
    {
        /// <summary>
        /// 柱前口1气路
        /// </summary>
        InletColumn1 = 0x31,

        /// <summary>
        /// 柱前口2气路
        /// </summary>
        InletColumn2 = 0x32,

        /// <summary>
        /// 柱前口3气路
        /// </summary>
        InletColumn3 = 0x33,

        /// <summary>
        /// AUX EPC1气路
        /// </summary>
        AuxEPC1 = 0x41,

        /// <summary>
        /// AUX EPC2气路
        /// </summary>
        AuxEPC2 = 0x42,

        /// <summary>
        /// AUX EPC3气路
        /// </summary>
        AuxEPC3 = 0x43,

        /// <summary>
        /// AUX EPC4气路
        /// </summary>
        AuxEPC4 = 0x44,

        /// <summary>
        /// 非柱前口1气路
        /// </summary>
        NAInletColumn1 = 0x51,

        /// <summary>
        /// 非柱前口2气路
        /// </summary>
        NAInletColumn2 = 0x52,

        /// <summary>
        /// 非柱前口3气路
        /// </summary>
        NAInletColumn3 = 0x53,

        /// <summary>
        /// 非柱前口4气路
        /// </summary>
        NAInletColumn4 = 0x54
    }

    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum Speed
    {
        Fast = 0,
        Slow = 1
    }

    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum AsRunningStatus
    {
        Stop = 0,
        Error = 1,
        InjectionReset = 2,
        SolventPreWash = 3,
        SolventAPreWash = 4,
        SolventBPreWash = 5,
        SamplWash = 6,
        Plunger = 7,
        SampleExtraction = 8,
        InjectionWaiting = 9,
        Injection = 10,
        Analyzing = 11,
        SolventPostWash = 12,
        SolventAPostWash = 13,
        SolventBPostWash = 14,
        Calibration = 15,
        /// <summary>
        /// From here on the codes are written in hex; 0x10 is 16 and follows Calibration (15) with
        /// no gap, so the member list is a continuous 0 to 0x13 range.
        /// </summary>
        WaitingForReady = 0x10,

        Ready = 0x11,
        SampleReturnToOriginalPosition = 0x12,
        Unknown2 = 0x13,

    }

    /// <summary>
    /// 进样器类型
    /// </summary>
    public enum AutosamplerType
    {
        ManualInjection = 0x00,
        /// <summary>
        /// The high nibble groups autosampler families (0x2_, 0x3_, 0x4_, 0x5_) and the low nibble
        /// picks the model within a family.
        /// </summary>
        FL1090_FL1090B = 0x21,
        FL1092T_A = 0x31,
        FL1092T_B = 0x32,
        FL1092T_C = 0x33,
        ExternalInjection = 0x41,
        ValveInjection = 0x51,
    }
    /// <summary>
    /// 自动进样器台面号
    /// </summary>
    public enum AutoSamplerNumber
    { Front = 0, Back = 1, SampleTray150 = 2, SequenceControl = 3 }

    /// <summary>
    /// 进样密封垫吹扫模式，标准模式
    /// </summary>
    public enum SeptumPurgeMode
    {
        Standard, OnOff
    }


    public enum GcIdentityRequestCode
    {
        /// <summary>
        /// Code 0x00 requests every identity item at once; codes 1 to 4 request one item each and
        /// line up by number with IdentityInformationType.
        /// </summary>
        RequestAllIdentityInformation = 0x00,

        GCType = 0x01,

        Manufacturer = 0x02,

        /// <summary>
        /// 软件版本
        /// </summary>
        FirmwareVersion = 0x03,

        /// <summary>
        /// 整机序列号
        /// </summary>
        GCSerialNumber = 0x04
    }

    public enum IdentityInformationType
    {
        /// <summary>
        /// Numbered from 1 so each type has the same value as its request code in
        /// GcIdentityRequestCode; 0 has no member here.
        /// </summary>
        GCInformation = 1,
        Manufacturer = 2,
        FirmwareVersion = 3,
        GCSerial = 4,
    }

    [System.ComponentModel.TypeConverter(typeof(ResourceEnumConverter))]
    public enum AutosamplerPosition { None, FrontAutosampler, BackAutosampler, AuxAutosamploer }

    public enum ChannelStatus
    {
        Stop = 0x00,
        NotReady = 0x01,
        Ready = 0x02,
        Running = 0x03,
        PostRun = 0x04,
        Alarm = 0x05,
        GasSaver = 0x06,
        /// <summary>
        /// The first seven codes match InstrumentStatus by number (Stop 0 to GasSaver 6); PerRun
        /// 0x07 has no InstrumentStatus member, so a direct cast from a ChannelStatus value gives
        /// an undefined InstrumentStatus.
        /// </summary>
        PerRun = 0x07,
    }

    /// <summary>
    /// 采样频率
    /// </summary>
    internal enum Frequencyes
    {
        F1,
        F5,
        F10,
        F25,
        F50,
        F100,
        F500,
        F1000
    }

    /// <summary>
    /// 进样器状态
    /// </summary>
    public enum SequenceRunningStatus
    {
        Stop,
        WaitingForReady,
        WaitingForInjection,
        Analyzing,
        WaitingNextInjection,
    }

    public enum ValveStatus
    {
        Stop,
        WaitingForReady,
        Injection,
        Analyzing,
        WaitingForNextInjection,
    }




    /// <summary>
    /// 顶空3800V2溶剂废液代码
    /// </summary>
    public enum SolventWasteNo
    {
        A0, A1, A2, B0, B1, B2, W0, W1, W2, W3
    }

    /// <summary>
    /// MakeUp气类型
    /// </summary>
    public enum MakeupGasType
    {
        /// <summary>
        /// These codes are the instrument's make-up gas selection values, N2 being the default 0.
        /// </summary>
        N2 = 0x00,
        H2 = 0x01,
        He = 0x02,
        Ar = 0x03
    }

    public enum SequenceControl
    {
        /// <summary>
        /// Set is 0 and is the default, so a command left unset sends parameters rather than
        /// starting or stopping.
        /// </summary>
        Set = 0,
        Start = 1,
        Stop = 2
    }

    public enum ValveControl
    {
        Set = 0,
        Start = 1,
        Stop = 2
    }

}
