using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Scanning
{
    /// <summary>
    /// チューニング情報
    /// </summary>
    [Serializable]
    public class TuneInfo : ITuneInfo
    {
        /// <summary>
        /// 磁場型 EI (Electron Ionization) ion polarity indicator.
        /// </summary>
        public const char ElectronIonization = 'E';

        /// <summary>
        /// 磁場型 CI (Chemical Ionization) ion polarity indicator.
        /// </summary>
        public const char ChemicalIonization = 'C';

        /// <summary>
        /// ion polarity indicator for positive ion.
        /// </summary>
        public const sbyte PositiveIonization = 1;

        /// <summary>
        /// ion polarity indicator for negative ion.
        /// </summary>
        public const sbyte NegativeIonization = -1;

        /// <summary>
        /// チューニング機種
        /// </summary>
        [XmlAttribute]
        public string InstrumentId { get; set; }

        /// <summary>
        /// チューニング日時
        /// </summary>
        [XmlAttribute]
        public DateTime TimeStamp
        {
            // Reads return the value already normalized by the setter, so callers always get a UTC
            // time whose sub-second part is zero.
            get { return this._timeStamp; }
            set
            {
                // チューニングデータの日付がこの後どのように利用されるか不明なので、
                // とりあえず「年月日時分秒」符号化部分だけを抽出し UTC として扱うことにします。
                DateTime val = value.ToUniversalTime();
                // Milliseconds and ticks are dropped so that a value round-tripped through the XML
                // attribute or the binary layout compares equal to the original; the date and time
                // parts come from the UTC conversion of the value.
                this._timeStamp = new DateTime(val.Year, val.Month, val.Day, val.Hour, val.Minute, val.Second, DateTimeKind.Utc);
            }
        }
        private DateTime _timeStamp;

        /// <summary>
        /// Ionization type, 'E' for EI or 'C' for CI.
        /// </summary>
        [XmlIgnore]
        public char IonizationType
        {
            get { return this._ionizationType; }
            set
            {
                // Any character other than 'C' or 'c' is stored as 'E', so only the two constants
                // can ever be held; for example 'x' becomes 'E'.
                this._ionizationType = Char.ToUpperInvariant(value) == 'C' ? ChemicalIonization : ElectronIonization;
            }
        }
        private char _ionizationType;

        /// <summary>
        /// Ionization type serializer, 'E' for EI or 'C' for CI.
        /// </summary>
        [XmlAttribute("IonizationType")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string IonizationTypeAsString
        {
            get { return this.IonizationType.ToString(); }
            set
            {
                // A null or empty attribute falls back to EI, and only the first character of a
                // longer string is used, so "CI" reads as 'C'.
                this.IonizationType = String.IsNullOrEmpty(value) ? ElectronIonization : value[0];
            }
        }

        /// <summary>
        /// Ion polarity, 1 (positive) or -1 (negative) value.
        /// </summary>
        [XmlAttribute]
        public sbyte IonizationPolarity {
            get { return this._ionizationPolarity; }
            set
            {
                // 0 は ion polarity としておかしいので positive にします。
                this._ionizationPolarity = ((value >= 0) ? PositiveIonization : NegativeIonization);
            }
        }
        private sbyte _ionizationPolarity;

        /// <summary>
        /// RF generator temperature for GCMS only.
        /// </summary>
        [XmlAttribute]
        public double RfDetectorTemperature { get; set; }

        /// <summary>
        /// TimeStamp を現在時刻に。
        /// </summary>
        internal void UpdateTimeStamp()
        {
            this.TimeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// チューニング名を生成する。
        /// </summary>
        /// <example>
        /// E+ GCMS_101 2010-01-02T12_34_56
        /// </example>
        /// <returns></returns>
        internal string GenerateFileName()
        {
            // The time is converted back to local time before formatting, so the name shows the
            // local clock while the property holds UTC.
            return this.IonizationType + (this.IonizationPolarity >= 0 ? "+ " : "- ") + this.InstrumentId + " " + Timestamp.Create(this.TimeStamp.ToLocalTime());
        }

        #region Comparison

        /// <summary>
        /// パラメータを順序付きで列挙する。
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected KeyValuePair<string, object> Pair(string key, object value)
        {
            return new KeyValuePair<string, object>(key, value);
        }

        /// <summary>
        /// パラメータを順序付きで列挙する。
        /// </summary>
        public virtual IEnumerable<KeyValuePair<string, object>> Pairs
        {
            get
            {
                yield return Pair("InstrumentId", this.InstrumentId);
                // Both sides of a comparison are converted the same way, so equality is
                // unaffected; the conversion only changes what ToString prints.
                yield return Pair("TimeStamp", this.TimeStamp.ToLocalTime()); // TimeStamp は内部で UTC に変換して保持してるので、Local に戻して比較する。
                yield return Pair("Ionization", this.IonizationType.ToString() + (this.IonizationPolarity >= 0 ? '+' : '-'));
                yield return Pair("RfDetectorTemperature", this.RfDetectorTemperature);
            }
        }

#pragma warning disable 1591
        /// <summary>Compares two TuneInfo.</summary>
        /// <returns>Returns true if two TuneInfo instance have the same values.</returns>
        public override bool Equals(object obj)
        {
            TuneInfo that = obj as TuneInfo;
            if (that == null)
                return false;
            // Keys present on only one side leave a group of one, so tunings with different
            // numbers of coefficients or intervals are never equal; with duplicate keys the count
            // check would fail as well.
            return this.Pairs.Concat(that.Pairs)
                .GroupBy(pair => pair.Key)
                .All(g => g.Count() == 2 && Object.Equals(g.ElementAt(0).Value, g.ElementAt(1).Value));
        }

        public override int GetHashCode()
        {
            // XOR of the value hashes matches Equals, because equal tunings yield the same values;
            // null values add 0.
            return this.Pairs.Aggregate(0, (current, pair) => current ^ (pair.Value != null ? pair.Value.GetHashCode() : 0));
        }
#pragma warning restore 1591

        #endregion

        /// <summary>
        /// Default ctor.
        /// </summary>
        public TuneInfo()
        {
            // The setters are used instead of the fields so the default values go through the same
            // normalization as loaded values.
            this.TimeStamp = DateTime.UtcNow;
            this.IonizationType = ElectronIonization;
            this.IonizationPolarity = PositiveIonization;
        }

        #region ToString

        /// <inheritdoc/>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var pair in this.Pairs)
            {
                // 23 はメモ帳のタブサイズがデフォルト 4 なので、4 の倍数で決めました。
                sb.Append(pair.Key.PadRight(23)).Append(" = ").Append(pair.Value).AppendLine();
            }
            return sb.ToString();
        }
        #endregion
    }
}
