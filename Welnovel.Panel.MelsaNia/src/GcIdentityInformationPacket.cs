/*
 * Handles a reply whose first byte is a request code and whose next eleven bytes hold text for
 * that code. After a read, the request code picks which string property receives the text, decoded
 * as ASCII, and Updated is raised. When writing, the same routine sends the request code followed
 * by an eleven-byte block.
 */
using System;
using System.Text;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class GcIdentityInformationPacket : PacketBase
    {
        protected override byte M { get { return 0x72; } }
        protected override byte P { get { return 0x00; } }
        protected override byte C { get { return 0x86; } }

        public override void Serialize(Wrapper wrapper)
        {
            // A fresh buffer is made on every call. On a write, the eleven bytes sent come from
            // this new array, not from any string property; on a read, the array is replaced by
            // the bytes received.
            var buffer = new byte[11];
            wrapper.AsByte(() => (byte)RequestCode, code => RequestCode = (GcIdentityRequestCode)code);
            wrapper.AsBytes(buffer.Length, () => buffer, bytes => buffer = bytes);
            if (wrapper is ReaderWrapper)
            {
                // The switch runs only on a read, after RequestCode has already been set from the
                // first byte. That code decides which property gets the text.
                switch (RequestCode)
                {
                    case GcIdentityRequestCode.GCType:
                        GCInformation = GetString(buffer);
                        break;
                    case GcIdentityRequestCode.Manufacturer:
                        Manufacturer = GetString(buffer);
                        break;
                    case GcIdentityRequestCode.FirmwareVersion:
                        FirmwareVersion = GetString(buffer);
                        break;
                    case GcIdentityRequestCode.GCSerialNumber:
                        GCSerrial = GetString(buffer);
                        break;
                    // This code updates no string property, but Updated is still raised below.
                    case GcIdentityRequestCode.RequestAllIdentityInformation:
                        break;
                    default:
                        // An unrecognised code throws before Updated is raised, but after
                        // RequestCode has already been stored.
                        throw new ArgumentOutOfRangeException();
                }

                RaiseUpdated();
            }
        }

        /// <summary>
        /// All eleven bytes are decoded, so padding stays in the string rather than being trimmed,
        /// and any byte above 0x7F comes out as '?'.
        /// </summary>
        private static string GetString(byte[] source)
        {
            return Encoding.ASCII.GetString(source);
        }

        #region Public Properties

        /// <summary>
        /// The name passed to SetProperty whenever RequestCode is set. The other ...PropertyName
        /// fields work the same way and are public and writable.
        /// </summary>
        public string RequestCodePropertyName = "RequestCode";

        /// <summary>
        /// The <see cref="RequestCode" /> property's name.
        /// </summary>
        public GcIdentityRequestCode RequestCode
        {
            get { return _requestCode; }
            set { SetProperty(ref _requestCode, value, RequestCodePropertyName); }
        }

        public string GCInformationPropertyName = "GCInformation";

        /// <summary>
        /// The <see cref="GCInformation" /> property's name.
        /// </summary>
        public string GCInformation
        {
            get { return _gcInformation; }
            set { SetProperty(ref _gcInformation, value, GCInformationPropertyName); }
        }

        public string ManufacturerPropertyName = "Manufacturer";

        /// <summary>
        /// The <see cref="Manufacturer" /> property's name.
        /// </summary>
        public string Manufacturer
        {
            get { return _manufacturer; }
            set { SetProperty(ref _manufacturer, value, ManufacturerPropertyName); }
        }

        public string FirmwareVersionPropertyName = "FirmwareVersion";

        /// <summary>
        /// The <see cref="FirmwareVersion" /> property's name.
        /// </summary>
        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
            set { SetProperty(ref _firmwareVersion, value, FirmwareVersionPropertyName); }
        }

        public string GCSerrialPropertyName = "GCSerrial";

        /// <summary>
        /// The <see cref="GCSerrial" /> property's name.
        /// </summary>
        public string GCSerrial
        {
            get { return _gcSerrial; }
            set { SetProperty(ref _gcSerrial, value, GCSerrialPropertyName); }
        }

        #endregion

        #region Private Properties

        private GcIdentityRequestCode _requestCode;
        private string _gcInformation;
        private string _manufacturer;
        private string _firmwareVersion;
        private string _gcSerrial;

        #endregion
    }
}
