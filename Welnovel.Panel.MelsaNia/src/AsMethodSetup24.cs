/*
 * Carries the second half of an autosampler method: viscosity delay, dwell times before and after
 * injection, injection mode, three speed flags and two volumes. Serialize moves these through the
 * wrapper in wire order, packs the three speeds into one byte and scales the volumes by ten into
 * 16-bit fields. When the wrapper is a ReaderWrapper, RaiseUpdated follows the last field.
 * SelectPacket peeks at the leading autosampler byte to choose a matching instance, and
 * IsEqualsWith matches instances by type and autosampler only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// AutosSampler Only: Method Setup(Part 2 of 2 – Type=24)
    /// </summary>
    public class AsMethodSetup24 : PacketBase, IExtraIdPacket, IAutosamplerPacket
    {
        protected override byte P
        {
            get { return 11; }
        }

        /// <summary>
        /// C is 36, next to the first-half method packet's 35, under the same P of 11.
        /// </summary>
        protected override byte C
        {
            get { return 36; }
        }

        #region IBinarySerializable メンバ

        /// <summary>
        /// Byte layout: six single bytes, one packed speed byte, one skipped byte, then two 16-bit
        /// volumes, twelve bytes in all.
        /// </summary>
        public override void Serialize(Wrapper wrapper)
        {
            // This must stay first, because SelectPacket reads this byte to choose the instance.
            wrapper.AsByte(() => (byte)this.Autosampler, b => this.Autosampler = (AutoSamplerNumber)b);//   AutoSampler#
            wrapper.AsByte(() => this.MethodNumber, b => this.MethodNumber = b);//   Method#
            wrapper.AsByte(() => this.ViscosityDelayTime, b => this.ViscosityDelayTime = b);//   Viscosity Delay Time
            wrapper.AsByte(() => this.PreInjectionDwell, b => this.PreInjectionDwell = b);       // Pre-Injection Dwell Time
            wrapper.AsByte(() => this.PostInjectionDwell, b => this.PostInjectionDwell = b);       // Post-Injection Dwell Time
            // The enum cast does not check the byte, so a value outside the listed modes is stored
            // as it is.
            wrapper.AsByte(() => (byte)this.InjectionMode, b => this.InjectionMode = (InjectionMode)b);       // Injection Mode（1 = Normal, 2 = PreInjection, 3 = Split, 4 = Pulsed Split.
            // Writing puts each speed into its own bit, aspirating in bit 0, injection in bit 1
            // and plunger in bit 2; shifts bind tighter than |, so speeds of 1, 0 and 1 give 0x05.
            wrapper.AsByte(() => (byte)this.AspiratingSpeed 
                | (byte)this.InjectionSpeed << 1 
                | (byte)this.PlungerSpeed << 2, 
                b =>
                {
                    // Reading tests one bit per speed, mapping a set bit to (Speed)1 and a clear
                    // bit to (Speed)0, and ignores bits 3 to 7; 0x05 gives aspirating 1, injection
                    // 0 and plunger 1.
                    this.AspiratingSpeed = (Speed)((b & 0x01) == 0x01 ? 1 : 0);
                    this.InjectionSpeed = (Speed)((b & 0x02) == 0x02 ? 1 : 0);
                    this.PlungerSpeed = (Speed)((b & 0x04) == 0x04 ? 1 : 0);
                });       // b0=Aspirating speed, b1=injection speed, b2 = plunger speed; 1 = normal, 2 = fast
            // One byte between the speed flags and the L2 volume is skipped, which puts the two
            // volumes at body offsets 8 and 10.
            wrapper.Skip(1);
            // Volumes travel as tenths of a µL: 12.5 µL goes out as 125, and a 16-bit field holds
            // at most 65535, which is 6553.5 µL; on reading, the raw value is divided by ten.
            wrapper.AsUInt16(() => this.L2Volume * 10, d => this.L2Volume = d / 10);       //L2 Volume (uL) * 10  RESOLUTION: 0.1 uL
            wrapper.AsUInt16(() => this.L3Volume * 10, d => this.L3Volume = d / 10);       //L3 Volume (uL) * 10 RESOLUTION: 0.1 uL
            // RaiseUpdated runs only on reading, once all fields have been assigned.
            if (wrapper is ReaderWrapper)
                this.RaiseUpdated();
        }

        #endregion

        public const string AutoSamplerPropertyName = "Autosampler";
        private AutoSamplerNumber _autosampler;
        /// <summary>
        /// AutoSampler#(1=Front, 2=Rear)
        /// </summary>
        public AutoSamplerNumber Autosampler
        {
            get { return _autosampler; }
            set
            {
                SetProperty(ref _autosampler, value, AutoSamplerPropertyName);
            }
        }

        public const string MethodNumberPropertyName = "MethodNumber";
        private byte _methodNumber;
        /// <summary>
        /// Method#
        /// </summary>
        public byte MethodNumber
        {
            get { return _methodNumber; }
            set
            {
                SetProperty(ref _methodNumber, value, MethodNumberPropertyName);
            }
        }

        public const string ViscosityDelayTimePropertyName = "ViscosityDelayTime";
        private byte _viscosityDelayTime;
        /// <summary>
        /// Viscosity Delay Time
        /// </summary>
        public byte ViscosityDelayTime
        {
            get { return _viscosityDelayTime; }
            set
            {
                SetProperty(ref _viscosityDelayTime, value, ViscosityDelayTimePropertyName);
            }
        }

        public const string PreInjectionDwellPropertyName = "PreInjectionDwell";
        private byte _preInjectionDwell;
        /// <summary>
        /// Pre-Injection Dwell Time
        /// </summary>
        public byte PreInjectionDwell
        {
            get { return _preInjectionDwell; }
            set
            {
                SetProperty(ref _preInjectionDwell, value, PreInjectionDwellPropertyName);
            }
        }

        public const string PostInjectionDwellPropertyName = "PostInjectionDwell";
        private byte _postInjectionDwell;
        /// <summary>
        /// Post-Injection Dwell Time
        /// </summary>
        public byte PostInjectionDwell
        {
            get { return _postInjectionDwell; }
            set
            {
                SetProperty(ref _postInjectionDwell, value, PostInjectionDwellPropertyName);
            }
        }

        public const string InjectionModePropertyName = "InjectionMode";
        private InjectionMode _injectionMode;
        /// <summary>
        /// Injection Mode（1 = Normal, 2 = PreInjection, 3 = Split, 4 = Pulsed Split.
        /// </summary>
        public InjectionMode InjectionMode
        {
            get { return _injectionMode; }
            set
            {
                SetProperty(ref _injectionMode, value, InjectionModePropertyName);
            }
        }

        /// <summary>
        /// Holds the value decoded from bit 0 of the packed speed byte.
        /// </summary>
        public const string AspiratingSpeedPropertyName = "AspiratingSpeed";
        private Speed _aspiratingSpeed;
        /// <summary>
        /// Aspirating speed; 1 = normal, 2 = fast
        /// </summary>
        public Speed AspiratingSpeed
        {
            get { return _aspiratingSpeed; }
            set
            {
                SetProperty(ref _aspiratingSpeed, value, AspiratingSpeedPropertyName);
            }
        }

        /// <summary>
        /// Holds the value decoded from bit 1 of the packed speed byte.
        /// </summary>
        public const string InjectionSpeedPropertyName = "InjectionSpeed";
        private Speed _injectionSpeed;
        /// <summary>
        /// Injection speed; 1 = normal, 2 = fast
        /// </summary>
        public Speed InjectionSpeed
        {
            get { return _injectionSpeed; }
            set
            {
                SetProperty(ref _injectionSpeed, value, InjectionSpeedPropertyName);
            }
        }

        /// <summary>
        /// Holds the value decoded from bit 2 of the packed speed byte.
        /// </summary>
        public const string PlungerSpeedPropertyName = "PlungerSpeed";
        private Speed _plungerSpeed;
        /// <summary>
        /// Plunger speed; 1 = normal, 2 = fast
        /// </summary>
        public Speed PlungerSpeed
        {
            get { return _plungerSpeed; }
            set
            {
                SetProperty(ref _plungerSpeed, value, PlungerSpeedPropertyName);
            }
        }

        /// <summary>
        /// Stored as a double in µL; the wire carries it multiplied by ten in a 16-bit field.
        /// </summary>
        public const string L2VolumePropertyName = "L2Volume";
        private double _l2Volume;
        /// <summary>
        /// L2 Volume (uL)
        /// </summary>
        public double L2Volume
        {
            get { return _l2Volume; }
            set
            {
                SetProperty(ref _l2Volume, value, L2VolumePropertyName);
            }
        }

        public const string L3VolumePropertyName = "L3Volume";
        private double _l3Volume;
        /// <summary>
        /// L3 Volume (uL)
        /// </summary>
        public double L3Volume
        {
            get { return _l3Volume; }
            set
            {
                SetProperty(ref _l3Volume, value, L3VolumePropertyName);
            }
        }

        #region IPacket メンバ

        /// <summary>
        /// Only the type and the autosampler are compared, so packets that differ in method number
        /// count as equal; null or another packet type gives false.
        /// </summary>
        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as AsMethodSetup24;
            return p != null && p.Autosampler == Autosampler;
        }

        /// <summary>
        /// AutosamplerNumberで絞込み
        /// </summary>
        /// <param name="source"></param>
        /// <param name="wrapper"></param>
        /// <returns></returns>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            var an = AutoSamplerNumber.Front;
            // The getter is a placeholder; the setter captures the first byte of the body as the
            // autosampler number, and Front stays if it never runs.
            wrapper.AsByte(() => 0, b => an = (AutoSamplerNumber)b);
            // Rewinds the byte just peeked, leaving the wrapper where it was before.
            wrapper.Back(1);

            // Returns the first AsMethodSetup24 in source with that autosampler, or null when none
            // matches.
            return source.OfType<AsMethodSetup24>()
                .FirstOrDefault(p => p.Autosampler == an);
        }

        #endregion
    }
}
