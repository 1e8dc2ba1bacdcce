/*
 * Holds twelve single-byte fields: detector, column and autosampler types, two counts and two raw
 * bytes. One Serialize routine both writes and reads them. Rather than deriving from PacketBase,
 * it implements IPacket itself, exposing private M, P and C constants through explicit interface
 * members and declaring its own Updated event, which fires after a read. The wire order is fixed
 * by the order of the AsByte calls, not by the order in which the properties are declared.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class InstrumentInformationPacket : NotifyPropertyChanged, IPacket
    {
        /// <summary>
        /// These are private constants rather than PacketBase overrides, so code outside the class
        /// reads them only through the explicit IPacket members at the end.
        /// </summary>
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x82;

        /// <summary>
        /// Each AsByte pair serves both directions: the getter when writing, the setter when
        /// reading. Reordering the calls therefore changes the byte layout in both directions at
        /// once.
        /// </summary>
        public void Serialize(Wrapper wrapper)
        {
            // Detector, column and autosampler bytes are cast to their enums without a range
            // check, so values with no named member pass through unchanged.
            wrapper.AsByte((() => (byte)FrontDetector),
                           (b => FrontDetector = (DetectorType)b));
            wrapper.AsByte((() => (byte)BackDetector),
                           (b => BackDetector = (DetectorType)b));
            wrapper.AsByte((() => (byte)AuxDetector),
                           (b => AuxDetector = (DetectorType)b));
            wrapper.AsByte((() => (byte)Inlet1Column),
                           (b => Inlet1Column = (ColumnType)b));
            wrapper.AsByte((() => (byte)Inlet2Column),
                           (b => Inlet2Column = (ColumnType)b));
            wrapper.AsByte((() => ValveQuantity),
                           (b => ValveQuantity = b));
            wrapper.AsByte((() => AuxEpcQuantity),
                           (b => AuxEpcQuantity = b));
            wrapper.AsByte((() => (byte)Autosampler1),
                           (b => Autosampler1 = (AutosamplerType)b));
            wrapper.AsByte((() => (byte)Autosampler2),
                           (b => Autosampler2 = (AutosamplerType)b));
            // B9 and B10 are kept as raw bytes so they are written back exactly as read.
            wrapper.AsByte((() => B9),
                           (b => B9 = b));
            wrapper.AsByte((() => B10),
                           (b => B10 = b));
            // Inlet3Column is the last byte, after B9 and B10, even though its property sits with
            // the other columns. Moving this call would put it on another field's byte.
            wrapper.AsByte((() => (byte)Inlet3Column),
                           (b => Inlet3Column = (ColumnType)b));

            // Updated fires only on a read, after all twelve fields have been set.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #region Public Properties

        /// <summary>
        /// Each ...PropertyName is a public, writable field. Its value is passed to SetProperty for
        /// its property, so changing it changes the name used for that property from then on.
        /// </summary>
        public string FrontDetectorPropertyName = "FrontDetector";

        /// <summary>
        /// The <see cref="FrontDetector" /> property's name.
        /// </summary>
        public DetectorType FrontDetector
        {
            get { return _frontDetector; }
            set { SetProperty(ref _frontDetector, value, FrontDetectorPropertyName); }
        }

        public string BackDetectorPropertyName = "BackDetector";

        /// <summary>
        /// The <see cref="BackDetector" /> property's name.
        /// </summary>
        public DetectorType BackDetector
        {
            get { return _backDetector; }
            set { SetProperty(ref _backDetector, value, BackDetectorPropertyName); }
        }

        public string AuxDetectorPropertyName = "AuxDetector";

        /// <summary>
        /// The <see cref="AuxDetector" /> property's name.
        /// </summary>
        public DetectorType AuxDetector
        {
            get { return _auxDetector; }
            set { SetProperty(ref _auxDetector, value, AuxDetectorPropertyName); }
        }

        public string Inlet1ColumnPropertyName = "Inlet1Column";

        /// <summary>
        /// The <see cref="Inlet1Column" /> property's name.
        /// </summary>
        public ColumnType Inlet1Column
        {
            get { return _inlet1Column; }
            set { SetProperty(ref _inlet1Column, value, Inlet1ColumnPropertyName); }
        }

        public string Inlet2ColumnPropertyName = "Inlet2Column";

        /// <summary>
        /// The <see cref="Inlet2Column" /> property's name.
        /// </summary>
        public ColumnType Inlet2Column
        {
            get { return _inlet2Column; }
            set { SetProperty(ref _inlet2Column, value, Inlet2ColumnPropertyName); }
        }

        public string Inlet3ColumnPropertyName = "Inlet3Column";

        /// <summary>
        /// The <see cref="Inlet3Column" /> property's name.
        /// </summary>
        public ColumnType Inlet3Column
        {
            get { return _inlet3Column; }
            set { SetProperty(ref _inlet3Column, value, Inlet3ColumnPropertyName); }
        }

        public string ValveQuantityPropertyName = "ValveQuantity";

        /// <summary>
        /// The <see cref="ValveQuantity" /> property's name.
        /// </summary>
        public byte ValveQuantity
        {
            get { return _valveQuantity; }
            set { SetProperty(ref _valveQuantity, value, ValveQuantityPropertyName); }
        }

        public string AuxEpcQuantityPropertyName = "AuxEpcQuantity";

        /// <summary>
        /// The <see cref="AuxEpcQuantity" /> property's name.
        /// </summary>
        public byte AuxEpcQuantity
        {
            get { return _auxEpcQuantity; }
            set { SetProperty(ref _auxEpcQuantity, value, AuxEpcQuantityPropertyName); }
        }

        public string Autosampler1PropertyName = "Autosampler1";

        /// <summary>
        /// The <see cref="Autosampler1" /> property's name.
        /// </summary>
        public AutosamplerType Autosampler1
        {
            get { return _autosampler1; }
            set { SetProperty(ref _autosampler1, value, Autosampler1PropertyName); }
        }

        public string Autosampler2PropertyName = "Autosampler2";

        /// <summary>
        /// The <see cref="Autosampler2" /> property's name.
        /// </summary>
        public AutosamplerType Autosampler2
        {
            get { return _autosampler2; }
            set { SetProperty(ref _autosampler2, value, Autosampler2PropertyName); }
        }

        public string B9PropertyName = "B9";

        /// <summary>
        /// The <see cref="B9" /> property's name.
        /// </summary>
        public byte B9
        {
            get { return _b9; }
            set { SetProperty(ref _b9, value, B9PropertyName); }
        }

        public string B10PropertyName = "B10";

        /// <summary>
        /// The <see cref="B10" /> property's name.
        /// </summary>
        public byte B10
        {
            get { return _b10; }
            set { SetProperty(ref _b10, value, B10PropertyName); }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// This class needs its own Updated event because it does not derive from PacketBase, which
        /// declares the one the other packets use.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Raises the <see cref="Updated" /> event.
        /// </summary>
        protected virtual void RaiseUpdated()
        {
            // The delegate is copied to a local before the null check. A subscriber removing
            // itself on another thread between the check and the call then cannot cause a null
            // invocation.
            var handler = Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// These backing fields are assigned only through the property setters, so every value
        /// Serialize reads passes through SetProperty.
        /// </summary>
        private DetectorType _frontDetector;
        private DetectorType _backDetector;
        private DetectorType _auxDetector;
        private ColumnType _inlet1Column;
        private ColumnType _inlet2Column;
        private ColumnType _inlet3Column;
        private byte _valveQuantity;
        private byte _auxEpcQuantity;
        private AutosamplerType _autosampler1;
        private AutosamplerType _autosampler2;
        private byte _b9;
        private byte _b10;
        #endregion

        /// <summary>
        /// Explicit implementation keeps M, P and C out of the class's public members while still
        /// letting code holding an IPacket read them.
        /// </summary>
        byte IPacket.M { get { return M; } }
        byte IPacket.P { get { return P; } }
        byte IPacket.C { get { return C; } }

        /// <summary>
        /// MaxLength is computed by the Length extension on every access rather than stored, and
        /// its byte type limits it to 255.
        /// </summary>
        byte IPacket.MaxLength { get { return this.Length(); } }
    }
}
