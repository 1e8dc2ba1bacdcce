/*
 * Holds one full set of tuning parameters on top of the identity fields that TuneInfo supplies
 * (time stamp, ionization type and polarity, instrument). The same data has three views: XML
 * through the serializer attributes, an ordered name/value list through Pairs, and a fixed binary
 * layout through IFlashSerializable.Read and Write. TuneInfo builds Equals, GetHashCode and
 * ToString from Pairs, so what Pairs yields decides equality and the text dump. Read and Write
 * must keep the same field order and widths, and Write stamps the instance with the current UTC
 * time before it writes anything. TuneInterval is a plain mass and coefficient pair used only
 * inside the Intervals array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Welnovel.Msd.Communication.Scanning
{
    /// <summary>
    /// チューニング区間
    /// </summary>
    [Serializable]
    public class TuneInterval
    {
        /// <summary>
        /// マス
        /// </summary>
        [XmlAttribute]
        public double Mass { get; set; }

        /// <summary>
        /// 係数
        /// </summary>
        [XmlAttribute]
        public double Coeff { get; set; }
    }

    /// <summary>
    /// チューニングパラメータ。
    /// </summary>
    [Serializable]
    public class Tune : TuneInfo, IFlashSerializable
    {
        /// <summary>
        /// Fixes how many detector coefficients the binary layout holds. Write always emits exactly
        /// three doubles and Read always allocates three, whatever length the array had. For
        /// example, coefficients {1.5} are written as 1.5, 0, 0 and read back as a three-element
        /// array.
        /// </summary>
        private const int DetectorCoeffsLength = 3;

        /// <summary>
        /// Tune の識別子。ちゃんと0は設定しておくこと。
        /// </summary>
        internal const ushort Type = 0;

        /// <summary>
        /// fast scan の check() に使用いたします。
        /// </summary>
        public double FastResolutionIntercept { get; set; }

        /// <summary>
        /// slow scan の check() に使用いたします。
        /// </summary>
        public double SlowResolutionIntercept { get; set; }

        /// <summary>
        /// fast scan の rescale() に使用いたします。
        /// </summary>
        public double FastMassIntercept { get; set; }

        /// <summary>
        /// slow scan の rescale() に使用いたします。
        /// </summary>
        public double SlowMassIntercept { get; set; }

        /// <summary>
        /// fast scan の check() に使用いたします。slow scan でも値は測定されますが、データ送信に利用しておりません。
        /// </summary>
        public double ResolutionSlope { get; set; }

        /// <summary>
        /// rescale() に使用いたします。
        /// </summary>
        public double MassSlope { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double FastScanRate { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double SlowScanRate { get; set; }

        /// <summary>
        /// scan の後に Ion Offset を 5V から MaxV に切り替える。
        /// </summary>
        public double IonOffsetMax { get; set; }

        /// <summary>
        /// scan の前に Ion Offset を 5V から MinV に切り替える。
        /// </summary>
        public double IonOffsetMin { get; set; }

        /// <summary>
        /// OmegaControl8::start(maxLimit)
        /// </summary>
        public double MaxMass { get; set; }

        /// <summary>
        /// リボルバーで、detector gain = multiplierVoltage * totalGain になるように調整する。
        /// </summary>
        public double DetectorGain { get; set; }

        /// <summary>
        /// detectorCoeffs[0] + detectorCoeffs[1] * mass + detectorCoeffs[2] * mass * mass で計算する。
        /// </summary>
        [XmlArrayItem("DetectorCoeff")]
        public double[] DetectorCoeffs {
            get { return this._detectorCoeffs; }
            // Null becomes an empty array, so Pairs and Write can read Length without a null
            // check. The constructor relies on this by assigning null.
            set { this._detectorCoeffs = value ?? (new double[0]); }
        }
        private double[] _detectorCoeffs;

        /// <summary>
        /// 未使用
        /// </summary>
        public double TransferLineTemperature { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double IonSourceTemperature { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double PrefilterOffset { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double Lens3Voltage { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double Lens2Voltage { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double Lens1Voltage { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double ElectronLensVoltage { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double EmissionCurrent { get; set; }

        /// <summary>
        /// 未使用
        /// </summary>
        public double ElectronEnergy { get; set; }

        /// <summary>
        /// リボルバーで、detector gain = multiplierVoltage * totalGain になるように調整する。
        /// </summary>
        public double DcRfGain { get; set; }

        /// <summary>
        /// rescaleInterval() で使われる。
        /// </summary>
        [XmlArrayItem("Interval")]
        public TuneInterval[] Intervals
        {
            get { return this._intervals; }
            // Same null-to-empty rule as DetectorCoeffs, which keeps the interval loop in Pairs
            // from failing on a missing array.
            set { this._intervals = value ?? (new TuneInterval[0]); }
        }
        private TuneInterval[] _intervals;

        /// <summary>
        /// パラメータを順序付きで列挙する。
        /// </summary>
        public override IEnumerable<KeyValuePair<string, object>> Pairs
        {
            // TuneInfo.Equals concatenates both instances' Pairs, groups them by key and requires
            // every group to hold exactly two equal values. Keys must therefore be unique within
            // one instance, and two tunes with different array lengths compare unequal. For
            // example, a K2 present on only one side forms a group of one.
            get
            {
                // Base pairs come first, so InstrumentId, TimeStamp, Ionization and
                // RfDetectorTemperature lead the ToString output before the tune-specific values.
                foreach (var pair in base.Pairs)
                {
                    yield return pair;
                }
                yield return Pair("FastResolutionIntercept", this.FastResolutionIntercept);
                yield return Pair("SlowResolutionIntercept", this.SlowResolutionIntercept);
                yield return Pair("FastMassIntercept", this.FastMassIntercept);
                yield return Pair("SlowMassIntercept", this.SlowMassIntercept);
                yield return Pair("ResolutionSlope", this.ResolutionSlope);
                yield return Pair("MassSlope", this.MassSlope);
                yield return Pair("FastScanRate", this.FastScanRate);
                yield return Pair("SlowScanRate", this.SlowScanRate);
                yield return Pair("IonOffsetMax", this.IonOffsetMax);
                yield return Pair("IonOffsetMin", this.IonOffsetMin);
                yield return Pair("MaxMass", this.MaxMass);
                yield return Pair("DetectorGain", this.DetectorGain);
                // Each coefficient gets its own key K0, K1, and so on, so repeated entries stay
                // distinct when grouped. The count follows the actual array length, not
                // DetectorCoeffsLength.
                for (int i = 0; i < this.DetectorCoeffs.Length; i++) {
                    yield return Pair("K" + i, this.DetectorCoeffs[i]);
                }
                yield return Pair("TransferLineTemperature", this.TransferLineTemperature);
                yield return Pair("IonSourceTemperature", this.IonSourceTemperature);
                yield return Pair("PrefilterOffset", this.PrefilterOffset);
                yield return Pair("Lens3Voltage", this.Lens3Voltage);
                yield return Pair("Lens2Voltage", this.Lens2Voltage);
                yield return Pair("Lens1Voltage", this.Lens1Voltage);
                yield return Pair("ElectronLensVoltage", this.ElectronLensVoltage);
                yield return Pair("EmissionCurrent", this.EmissionCurrent);
                yield return Pair("ElectronEnergy", this.ElectronEnergy);
                yield return Pair("DcRfGain", this.DcRfGain);
                for (int i = 0; i < this.Intervals.Length; i++) {
                    TuneInterval vInt = this.Intervals[i];
                    // Each interval becomes a single text value under the key M0, M1 and so on.
                    // Equals therefore compares intervals by their formatted text; for example,
                    // Mass 100 and Coeff 2 give "100: 2".
                    yield return Pair("M" + i, vInt.Mass + ": " + vInt.Coeff);
                }
            }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Tune()
        {
            // VMS の tune値表示 と XmlSerializer の initialize を サボるためにいろいろ省略しています。
            this.DetectorCoeffs = null;
            // Both arrays start empty rather than null because the assignments go through the
            // setters.
            this.Intervals = null;

            // The base constructor has already set TimeStamp to now, EI and positive polarity.
            // Fields not assigned here, such as the resolution intercepts, ResolutionSlope,
            // PrefilterOffset and DcRfGain, stay at 0.
            this.FastMassIntercept = 60.0;
            this.SlowMassIntercept = 24.0;
            this.MassSlope = 0.9;
            this.FastScanRate = 3000;
            this.SlowScanRate = 100;
            this.IonOffsetMax = -3.0;
            this.IonOffsetMin = -3.0;
            this.MaxMass = 1200;
            this.DetectorGain = 100000.0;
            this.TransferLineTemperature = 125.0;
            this.IonSourceTemperature = 125.0;
            this.Lens3Voltage = -25.0;
            this.Lens2Voltage = -8.0;
            this.Lens1Voltage = -25.0;
            this.ElectronLensVoltage = 15.0;
            this.EmissionCurrent = 100.0;
            this.ElectronEnergy = 70.0;
        }

        // このバイナリ形式は SharedMemory 用につくったものです。
        void IFlashSerializable.Read(BinaryReader reader)
        {
            // Fields must be read in exactly the order Write emits them, because the stream
            // carries no names or lengths. The value goes through the TimeStamp setter, so it
            // comes back as UTC truncated to whole seconds.
            this.TimeStamp = DateTime.FromBinary(reader.ReadInt64());
            // ReadChar decodes with the reader's encoding, matching Write(char). The setter then
            // turns anything other than 'C' or 'c' into 'E'.
            this.IonizationType = reader.ReadChar();
            // One signed byte is read here. The setter maps 0 and any positive value to +1 and any
            // negative value to -1.
            this.IonizationPolarity = reader.ReadSByte();
            this.FastResolutionIntercept = reader.ReadDouble();
            this.SlowResolutionIntercept = reader.ReadDouble();
            this.FastMassIntercept = reader.ReadDouble();
            this.SlowMassIntercept = reader.ReadDouble();
            this.ResolutionSlope = reader.ReadDouble();
            this.MassSlope = reader.ReadDouble();
            this.FastScanRate = reader.ReadDouble();
            this.SlowScanRate = reader.ReadDouble();
            this.IonOffsetMax = reader.ReadDouble();
            this.IonOffsetMin = reader.ReadDouble();
            this.MaxMass = reader.ReadDouble();
            this.DetectorGain = reader.ReadDouble();
            // A new three-element array is allocated on every read, replacing whatever array the
            // instance held before. Intervals, InstrumentId and RfDetectorTemperature are not in
            // this layout and keep their previous values.
            this.DetectorCoeffs = new double[DetectorCoeffsLength];
            for (int i = 0; i < this.DetectorCoeffs.Length; i++) {
                this.DetectorCoeffs[i] = reader.ReadDouble();
            }
            // From here on, the remaining doubles follow in the same order as in Write.
            this.TransferLineTemperature = reader.ReadDouble();
            this.IonSourceTemperature = reader.ReadDouble();
            this.PrefilterOffset = reader.ReadDouble();
            this.Lens3Voltage = reader.ReadDouble();
            this.Lens2Voltage = reader.ReadDouble();
            this.Lens1Voltage = reader.ReadDouble();
            this.ElectronLensVoltage = reader.ReadDouble();
            this.EmissionCurrent = reader.ReadDouble();
            this.ElectronEnergy = reader.ReadDouble();
            this.DcRfGain = reader.ReadDouble();
        }

        // このバイナリ形式は SharedMemory 用につくったものです。
        void IFlashSerializable.Write(BinaryWriter writer)
        {
            // Writing changes this instance: the time stamp becomes the write time. That affects
            // Pairs, Equals and the time-stamp ordering that LastTune uses to pick the newest
            // tune.
            this.UpdateTimeStamp();
            // The setter has already made the time stamp UTC-kind, and ToBinary keeps that kind so
            // FromBinary in Read restores it.
            writer.Write(this.TimeStamp.ToBinary());
            // A char is written through the writer's encoding and must be read back with ReadChar
            // using a matching encoding.
            writer.Write(this.IonizationType);
            // The sbyte overload writes exactly one byte, which pairs with ReadSByte in Read.
            writer.Write(this.IonizationPolarity);
            writer.Write(this.FastResolutionIntercept);
            writer.Write(this.SlowResolutionIntercept);
            writer.Write(this.FastMassIntercept);
            writer.Write(this.SlowMassIntercept);
            writer.Write(this.ResolutionSlope);
            writer.Write(this.MassSlope);
            writer.Write(this.FastScanRate);
            writer.Write(this.SlowScanRate);
            writer.Write(this.IonOffsetMax);
            writer.Write(this.IonOffsetMin);
            writer.Write(this.MaxMass);
            writer.Write(this.DetectorGain);
            // Loops over the fixed slot count rather than the array length, so the record size
            // stays constant.
            for (int i = 0; i < DetectorCoeffsLength; i++) {
                // Missing coefficients are padded with 0.0, and any coefficients beyond the third
                // are not written.
                writer.Write(this.DetectorCoeffs.Length > i ? this.DetectorCoeffs[i] : 0.0);
            }
            writer.Write(this.TransferLineTemperature);
            writer.Write(this.IonSourceTemperature);
            writer.Write(this.PrefilterOffset);
            writer.Write(this.Lens3Voltage);
            writer.Write(this.Lens2Voltage);
            writer.Write(this.Lens1Voltage);
            writer.Write(this.ElectronLensVoltage);
            writer.Write(this.EmissionCurrent);
            writer.Write(this.ElectronEnergy);
            // DcRfGain is the last field written, and Read stops after reading it.
            writer.Write(this.DcRfGain);
        }

    }
}
