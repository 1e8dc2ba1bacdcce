/*
 * Describes the sampler's configuration frame. The constructor registers byte and ushort
 * parameters in a fixed order and then builds the work array. The properties read values back by
 * key and convert them: lengths, depths and volume in tenths, step sizes in ten-thousandths, and
 * the attribute byte split into bit flags. VersionStr joins the three version bytes into one
 * label.
 */
using System;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    public class HSConfigCadr : Cadr
    {
        /// <summary>
        /// Each property below unboxes with (byte) or (ushort) to match the parameter type
        /// registered for that key. Changing a parameter's type here would make that cast throw
        /// InvalidCastException.
        /// </summary>
        public HSConfigCadr()
        {
            Add(new ByteParameter(HSConfigParam.Id));
            Add(new ByteParameter(HSConfigParam.AsType));
            Add(new ByteParameter(HSConfigParam.DesignVersion));
            Add(new ByteParameter(HSConfigParam.BoardVersion));
            Add(new ByteParameter(HSConfigParam.SoftwareVersion));
            Add(new ByteParameter(HSConfigParam.SyringeHolderType));

            Add(new UShortParameter(HSConfigParam.SyringeVolume));
            Add(new UShortParameter(HSConfigParam.SyringeScaleLength));
            Add(new UShortParameter(HSConfigParam.NeedleLength));
            Add(new ByteParameter(HSConfigParam.SyringeAttr));

            Add(new ByteParameter(HSConfigParam.WorkVialNum));
            Add(new ByteParameter(HSConfigParam.SolventVialNum));
            Add(new UShortParameter(HSConfigParam.SampleVialNeedlemaxDepth));
            Add(new UShortParameter(HSConfigParam.ServiceVialNeedleMaxDepth));
            Add(new UShortParameter(HSConfigParam.EvaporatorNeedleMaxDepth));
            Add(new UShortParameter(HSConfigParam.CarrStep));
            Add(new UShortParameter(HSConfigParam.NeedleStep));
            Add(new ByteParameter(HSConfigParam.ThermostatPositionNum));

            CreateWorkArray();
        }

        public Byte SamplerType
        {
            get { return (byte) Find(HSConfigParam.AsType).ObjectValue; }
        }

        public Byte CountVials
        {
            get { return (byte)Find(HSConfigParam.WorkVialNum).ObjectValue; }
        }

        public Byte CountSolventVials
        {
            get { return (byte)Find(HSConfigParam.SolventVialNum).ObjectValue; }
        }

        public Byte ThermostatPositionNum
        {
            get { return (byte)Find(HSConfigParam.ThermostatPositionNum).ObjectValue; }
        }

        public Byte DesignVersion
        {
            get { return (byte)Find(HSConfigParam.DesignVersion).ObjectValue; }
        }

        public Byte BoardVersion
        {
            get { return (byte)Find(HSConfigParam.BoardVersion).ObjectValue; }
        }

        public Byte SoftwareVersion
        {
            get { return (byte)Find(HSConfigParam.SoftwareVersion).ObjectValue; }
        }

        /// <summary>
        /// Stored in tenths: a raw value of 435 becomes 43.5.
        /// </summary>
        public Double WorkVialNeedleMaxDepth
        {
            get { return (ushort) Find(HSConfigParam.SampleVialNeedlemaxDepth).ObjectValue / 10.0; }
        }

        public Double ServiceVialNeedleMaxDepth
        {
            get { return (ushort) Find(HSConfigParam.ServiceVialNeedleMaxDepth).ObjectValue / 10.0; }
        }

        public Double EvaporatorNeedleMaxDepth
        {
            get { return (ushort) Find(HSConfigParam.EvaporatorNeedleMaxDepth).ObjectValue / 10.0; }
        }

        /// <summary>
        /// Stored in tenths: a raw value of 25 becomes 2.5, which equals the larger built-in
        /// syringe volume.
        /// </summary>
        public Double SyringeVolume
        {
            get { return (ushort) Find(HSConfigParam.SyringeVolume).ObjectValue / 10.0; }
        }

        public Double SyringeScaleLength
        {
            get { return (ushort)Find(HSConfigParam.SyringeScaleLength).ObjectValue / 10.0; }
        }

        public Double NeedleLength
        {
            get { return (ushort)Find(HSConfigParam.NeedleLength).ObjectValue / 10.0; }
        }

        /// <summary>
        /// Returns the whole byte. The state frame, by contrast, masks its holder value to the low
        /// four bits.
        /// </summary>
        public Byte SyringeTypeHolder
        {
            get { return GetByte(HSConfigParam.SyringeHolderType); }
        }

        /// <summary>
        /// Bit 2 (0x04) of the attribute byte.
        /// </summary>
        public Boolean ThermostabilizedTray
        {
            get { return (GetByte(HSConfigParam.SyringeAttr) & 0x04) > 0; }
        }

        /// <summary>
        /// Bit 0 (0x01) of the attribute byte.
        /// </summary>
        public Boolean TopWashingSyringe
        {
            get { return (GetByte(HSConfigParam.SyringeAttr) & 0x01) > 0; }
        }

        /// <summary>
        /// The bit is masked but not shifted, so the result is 0 or 2. For example, a raw byte of
        /// 0x03 gives 2.
        /// </summary>
        public Byte SyringeType
        {
            get { return (Byte)(GetByte(HSConfigParam.SyringeAttr) & 0x02); }
        }

        /// <summary>
        /// Stored in ten-thousandths: a raw NeedleStep of 750 gives 0.075, the PP3 default in
        /// BaseHSConfig. PP4 reads CarrStep the same way.
        /// </summary>
        public Double PP3
        {
            get { return (ushort) Find(HSConfigParam.NeedleStep).ObjectValue / 10000.0; }
        }

        public Double PP4
        {
            get { return (ushort) Find(HSConfigParam.CarrStep).ObjectValue / 10000.0; }
        }

        /// <summary>
        /// For example, versions 1, 2 and 3 give "v 1.2.3".
        /// </summary>
        public String VersionStr()
        {
            return string.Format(@"v {0}.{1}.{2}", DesignVersion, BoardVersion, SoftwareVersion);
        }
    }
}
