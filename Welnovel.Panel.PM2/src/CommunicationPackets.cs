/*
 * Defines four binary packets: a programmable-inlet method, a programmable-inlet state, a
 * thermo-cabinet method and a thermo-cabinet state. Each Serialize method describes its fields
 * once, as getter/setter pairs handed to a Wrapper, so the same code both writes a packet and
 * reads one back. Temperatures travel as unsigned 16-bit values scaled by 10, and inlet times are
 * scaled by 60. A class fires Updated only after a ReaderWrapper has filled every field. Each
 * class computes its MaxLength once, by calling Length() on a default instance.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    /// <summary>
    /// ａ．编程进样口方法数据包
    /// </summary>
    public class ProgrammingInletMethodPacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Id
        /// <summary>
        /// Wire identifier, exposed only through the explicit IPacket&lt;byte&gt;.Id; each packet
        /// class here has its own value, from 0x94 to 0x97.
        /// </summary>
        private const byte Id = 0x94;
        #endregion

        private byte _channel;

        /// <summary>
        /// One stage of the inlet temperature program. It is a struct held in an array, so
        /// statements such as IsoTherms[i].Temperature = d change the stored element in place; a
        /// copy taken into a local would not.
        /// </summary>
        public struct IsoTherm
        {
            public double Temperature { get; set; }

            public double Time { get; set; }

            public double Speed { get; set; }
        }

        /// <summary>
        /// Returns the live array, not a copy, so callers and Serialize edit the same five stages.
        /// </summary>
        public IsoTherm[] IsoTherms
        {
            get { return _isotherms; }
        }

        /// <summary>
        /// Fixed at five stages; the readonly modifier pins the array reference only, and element
        /// edits raise no property-change notification.
        /// </summary>
        private readonly IsoTherm[] _isotherms = new IsoTherm[5];

        /// <see cref="IBinarySerializable.Serialize(Wrapper)"/>
        public void Serialize(Wrapper wrapper)
        {
            // Wire order: the channel byte, then 13 UInt16 values: temperature, time and speed for
            // stages 0 to 3, then stage 4's temperature alone.
            wrapper.AsByte(() => Channel, b => Channel = b);
            for (var i = 0; i < IsoTherms.Length; i++)
            {
                // The lambdas run later, inside the wrapper, and a for loop shares one variable
                // across iterations; copying i gives each closure its own index.
                var index = i;
                // Scaled by 10 for the wire: 150.5 is sent as 1505, and a read value of 1505
                // becomes 150.5 again.
                wrapper.AsUInt16(() => IsoTherms[index].Temperature * 10.0, d => IsoTherms[index].Temperature = d / 10.0);
                // The last stage carries only a temperature, so the loop stops before writing or
                // reading a time and a speed for it.
                if (i == IsoTherms.Length - 1) break;
                // Time is scaled by 60: a value of 2.5 is sent as 150, and a read value of 150
                // gives back 2.5.
                wrapper.AsUInt16(() => IsoTherms[index].Time * 60.0, d => IsoTherms[index].Time = d / 60.0);
                wrapper.AsUInt16(() => IsoTherms[index].Speed * 10.0, d => IsoTherms[index].Speed = d / 10.0);
            }
            // Raised only when reading and only after every field is set, so handlers see a
            // complete packet; writing raises nothing.
            if (wrapper is ReaderWrapper && Updated != null)
                Updated.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Flattens the stages into the same order as the wire, 13 values: T0, t0, s0, T1, t1, s1,
        /// and so on, ending with T4 alone.
        /// </summary>
        public double[] Program
        {
            get
            {
                var values = new List<double>();
                for (var i = 0; i < IsoTherms.Length; i++)
                {
                    var isoterm = IsoTherms[i];
                    values.Add(isoterm.Temperature);
                    if (i == IsoTherms.Length - 1) break;
                    values.Add(isoterm.Time);
                    values.Add(isoterm.Speed);
                }
                return values.ToArray();
            }
            set
            {
                // Reads values in that same order through a running index. A shorter array throws
                // IndexOutOfRangeException partway, after the earlier stages are already assigned.
                // Entries past the 13th are ignored.
                var index = 0;
                for (var i = 0; i < IsoTherms.Length; i++)
                {
                    IsoTherms[i].Temperature = value[index++];
                    if (i == IsoTherms.Length - 1) break;
                    IsoTherms[i].Time = value[index++];
                    IsoTherms[i].Speed = value[index++];
                }
            }
        }

        /// <summary>
        /// 通道
        /// </summary>
        public byte Channel
        {
            get { return _channel; }
            // SetProperty comes from NotifyPropertyChanged and is used by every bound property in
            // this file.
            set { SetProperty(ref _channel, value); }
        }

        /// <see cref="IPacket.Id"/>
        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        /// <see cref="IPacket{IdType}.MaxLength"/>
        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        /// <summary>
        /// 数据包更新事件
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// The Lazy is read at once, so the size is measured during static initialization by
        /// serializing a default instance through Length(). The explicit
        /// IPacket&lt;byte&gt;.MaxLength then returns this cached byte.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new ProgrammingInletMethodPacket().Length())
            .Value;
    }

    /// <summary>
    /// ｂ．编程进样口运行状态数据包
    /// </summary>
    public class ProgrammingInletStatePacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Id
        private const byte Id = 0x95;
        #endregion

        private byte _channel;

        private double _measuredTemperature;

        private double _controlledTemperature;

        /// <see cref="IBinarySerializable.Serialize(Wrapper)"/>
        public void Serialize(Wrapper wrapper)
        {
            // Layout: the channel byte, then the measured and the controlled temperature, each
            // sent as a UInt16 scaled by 10.
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsUInt16(() => MeasuredTemperature * 10.0, d => MeasuredTemperature = d / 10.0);
            wrapper.AsUInt16(() => ControlledTemperature * 10.0, d => ControlledTemperature = d / 10.0);
            // As in the inlet method packet, Updated fires only after a read has set every field.
            if (wrapper is ReaderWrapper && Updated != null)
                Updated.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 通道
        /// </summary>
        public byte Channel
        {
            get { return _channel; }
            set { SetProperty(ref _channel, value); }
        }

        /// <summary>
        /// 温度测量值（℃）
        /// </summary>
        public double MeasuredTemperature
        {
            get { return _measuredTemperature; }
            set { SetProperty(ref _measuredTemperature, value); }
        }

        /// <summary>
        /// 温度控制值（℃）
        /// </summary>
        public double ControlledTemperature
        {
            get { return _controlledTemperature; }
            set { SetProperty(ref _controlledTemperature, value); }
        }

        /// <see cref="IPacket.Id"/>
        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        /// <see cref="IPacket{IdType}.MaxLength"/>
        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        /// <summary>
        /// 数据包更新事件
        /// </summary>
        public event EventHandler Updated;

        private static readonly byte MaxLength = new Lazy<byte>(() => new ProgrammingInletStatePacket().Length())
            .Value;
    }

    /// <summary>
    /// ｃ．热台方法数据包
    /// </summary>
    public class ThermoCabinetMethodPacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Id
        private const byte Id = 0x96;
        #endregion

        private byte _channel;

        private double _temperature;

        /// <see cref="IBinarySerializable.Serialize(Wrapper)"/>
        public void Serialize(Wrapper wrapper)
        {
            // Layout: the channel byte and one temperature scaled by 10; a setpoint of 80.0 goes
            // out as 800.
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsUInt16(() => Temperature * 10.0, d => Temperature = d / 10.0);
            if (wrapper is ReaderWrapper && Updated != null)
                Updated.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 通道
        /// </summary>
        public byte Channel
        {
            get { return _channel; }
            set { SetProperty(ref _channel, value); }
        }

        /// <summary>
        /// 温度（℃）
        /// </summary>
        public double Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value); }
        }

        /// <see cref="IPacket.Id"/>
        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        /// <see cref="IPacket{IdType}.MaxLength"/>
        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        /// <summary>
        /// 数据包更新事件
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Measured once during static initialization, from a default instance, in the same way as
        /// the other packets.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new ThermoCabinetMethodPacket().Length())
            .Value;
    }

    /// <summary>
    /// ｄ．热台运行状态数据包
    /// </summary>
    public class ThermoCabinetStatePacket : NotifyPropertyChanged, IPacket<byte>
    {
        #region Id
        private const byte Id = 0x97;
        #endregion

        private byte _channel;

        private double _heater1Temperature;

        private double _heater2Temperature;

        private double _heater3Temperature;

        private double _heater4Temperature;

        private double _heaterMainTemperature;

        private double _support;

        private double _ground;

        private ThermoCabinetAlarms _alarms;

        /// <see cref="IBinarySerializable.Serialize(Wrapper)"/>
        public void Serialize(Wrapper wrapper)
        {
            // Layout: the channel byte, then heaters 1 to 4 and the main heater, each a UInt16
            // scaled by 10. Support, Ground and Alarms are not part of this sequence, so reading
            // the packet leaves them unchanged.
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsUInt16(() => Heater1Temperature * 10.0, d => Heater1Temperature = d / 10.0);
            wrapper.AsUInt16(() => Heater2Temperature * 10.0, d => Heater2Temperature = d / 10.0);
            wrapper.AsUInt16(() => Heater3Temperature * 10.0, d => Heater3Temperature = d / 10.0);
            wrapper.AsUInt16(() => Heater4Temperature * 10.0, d => Heater4Temperature = d / 10.0);
            wrapper.AsUInt16(() => HeaterMainTemperature * 10.0, d => HeaterMainTemperature = d / 10.0);
            // Fires after all six fields are read, so a handler sees five consistent heater
            // readings from one packet.
            if (wrapper is ReaderWrapper && Updated != null)
                Updated.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 通道
        /// </summary>
        public byte Channel
        {
            get { return _channel; }
            set { SetProperty(ref _channel, value); }
        }

        /// <summary>
        /// 加热器1温度
        /// </summary>
        public double Heater1Temperature
        {
            get { return _heater1Temperature; }
            set { SetProperty(ref _heater1Temperature, value); }
        }

        /// <summary>
        /// 加热器2温度
        /// </summary>
        public double Heater2Temperature
        {
            get { return _heater2Temperature; }
            set { SetProperty(ref _heater2Temperature, value); }
        }

        /// <summary>
        /// 加热器3温度
        /// </summary>
        public double Heater3Temperature
        {
            get { return _heater3Temperature; }
            set { SetProperty(ref _heater3Temperature, value); }
        }

        /// <summary>
        /// 加热器4温度
        /// </summary>
        public double Heater4Temperature
        {
            get { return _heater4Temperature; }
            set { SetProperty(ref _heater4Temperature, value); }
        }

        /// <summary>
        /// 加热器5温度
        /// </summary>
        public double HeaterMainTemperature
        {
            get { return _heaterMainTemperature; }
            set { SetProperty(ref _heaterMainTemperature, value); }
        }

        /// <summary>
        /// 底板温度
        /// </summary>
        public double Support
        {
            get { return _support; }
            set { SetProperty(ref _support, value); }
        }

        /// <summary>
        /// 基座温度
        /// </summary>
        public double Ground
        {
            get { return _ground; }
            set { SetProperty(ref _ground, value); }
        }

        /// <summary>
        /// 报警
        /// </summary>
        public ThermoCabinetAlarms Alarms
        {
            get { return _alarms; }
            set { SetProperty(ref _alarms, value); }
        }

        /// <see cref="IPacket.Id"/>
        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        /// <see cref="IPacket{IdType}.MaxLength"/>
        byte IPacket<byte>.MaxLength
        {
            get { return MaxLength; }
        }

        /// <summary>
        /// 数据包更新事件
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// As in the other classes, the length comes from a default-constructed instance when the
        /// type is first used.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new ThermoCabinetStatePacket().Length())
            .Value;
    }
}
