/*
 * Holds one product license as change-notifying properties that are written to and read from XML.
 * Days10 and Date are kept out of the XML and travel in the leading bytes of Signature, which the
 * Signature setter decodes back into them. ISignable.Buffer gathers the fields that a signature
 * covers. Error calls LicenseManager.Verify on every read, so it reflects the current field values
 * and this machine.
 */
using Welnovel.Cryptography.Helpers;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Welnovel.Cryptography
{
    /// <summary>
    /// Лицензия на продукт.
    /// </summary>
    public sealed class License : NotifyPropertyChanged, ISignable
    {
        internal const string VersionProp = nameof(Version);

        private int _version = 1;

        [XmlAttribute]
        public int Version
        {
            get { return _version; }
            set { this.SetProperty(ref this._version, value, VersionProp); }
        }

        internal const string ProductProp = nameof(Product);

        private string _product;

        /// <summary>
        /// Продукт, идентификатор.
        /// </summary>
        public string Product
        {
            get { return this._product; }
            // ErrorProp is passed here, as on every field covered by the signature, because
            // changing the field alters the result of Error.
            set { this.SetProperty(ref this._product, value, ProductProp, ErrorProp); }
        }

        internal const string UserProp = nameof(User);

        private string _user;

        /// <summary>
        /// Клиент, которому выдается лицензия.
        /// </summary>
        public string User
        {
            get { return this._user; }
            set { this.SetProperty(ref this._user, value, UserProp, ErrorProp); }
        }

        internal const string DateProp = nameof(Date);

        private DateTime _date = DateTime.Today;

        /// <summary>
        /// Дата начала действия лицензии.
        /// </summary>
        [XmlIgnore]
        public DateTime Date
        {
            get { return this._date; }
            set { this.SetProperty(ref this._date, value, DateProp, ErrorProp); }
        }

        internal const string Days10Prop = nameof(Days10);
        internal const string DaysProp = nameof(Days);

        private byte _days10;

        /// <summary>
        /// Срок действия лицензии, в десятках дней.
        /// </summary>
        [XmlIgnore]
        public byte Days10
        {
            // Тип сделан byte, что бы занимал в подписи один байт.
            get { return _days10; }
            // Zero means no time limit: Verify skips the date check, and the encoded prefix holds
            // no date. The largest value, 255, allows 2550 days.
            set => this.SetProperty(ref _days10, value, Days10Prop, DaysProp, ErrorProp);
        }

        /// <summary>
        /// Срок действия лицензии, в днях.
        /// </summary>
        [XmlIgnore]
        public int Days => _days10 * 10;

        internal const string HardwareProp = nameof(Hardware);

        /// <summary>
        /// An empty array leaves the license unbound to any machine, and the setter stores null as
        /// an empty array too.
        /// </summary>
        private byte[] _hardware = new byte[0];

        /// <summary>
        /// Хэш оборудования.
        /// </summary>
        public byte[] Hardware
        {
            get { return this._hardware; }
            set { this.SetProperty(ref this._hardware, value ?? new byte[0], HardwareProp, ErrorProp); }
        }

        internal const string SignatureProp = nameof(Signature);

        private byte[] _signature = new byte[0];

        /// <summary>
        /// Цифровая подпись лицензии.
        /// </summary>
        public byte[] Signature
        {
            get { return this._signature; }
            set
            {
                // Stops when SetProperty reports no change, so assigning the same signature does
                // not decode it again.
                if (!this.SetProperty(ref this._signature, value ?? new byte[0], SignatureProp)) return;
                // Writes the backing fields directly and then raises their notifications by hand.
                // For a license read back from XML, this is where Days10 and Date get their
                // values.
                LicenseManager.DecodeSignature(_signature, out _days10, out _date);
                this.RaisePropertyChanged(Days10Prop, DaysProp, DateProp, ErrorProp);
            }
        }

        byte[] ISignable.Buffer
        {
            get
            {
                // Буферизуем только то, что может изменять сам клиент
                List<byte> buffer = new List<byte>();

                // The bytes are Product, then User, then the encoded Days10 and Date, then
                // Hardware, with no separators; Signature itself is left out. With Days10 at 0,
                // the middle part is a single zero byte.
                if (!string.IsNullOrEmpty(Product)) buffer.AddRange(Encoding.UTF8.GetBytes(Product));
                if (!string.IsNullOrEmpty(User)) buffer.AddRange(Encoding.UTF8.GetBytes(User));
                buffer.AddRange(LicenseManager.EncodeSignature(Days10, Date));
                buffer.AddRange(Hardware);
                return buffer.ToArray();
            }

        }

        internal const string ErrorProp = nameof(Error);

        /// <summary>
        /// Ощибка лицензии.
        /// </summary>
        public LicenseError Error => LicenseManager.Verify(this);

        /// <summary>
        /// This is not a property, so it stays out of the XML. Verify accepts the license without
        /// further checks when this value matches the process key for its product.
        /// </summary>
        private string _runTimeKey; // не сохранять в файл

        public string GetRunTimeKey()
        {
            return _runTimeKey;
        }

        public void SetRunTimeKey(string value)
        {
            _runTimeKey = value;
        }
    }
}
