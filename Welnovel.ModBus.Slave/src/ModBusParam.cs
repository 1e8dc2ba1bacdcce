/*
 * Defines the parameter model that is mapped onto Modbus registers. A base class holds address,
 * name, comment and an overlap flag, a typed layer holds a value, and abstract per-type classes
 * fix the register length and implement Serialize. Serialize hands the wrapper a getter and a
 * setter for Value, plus type options; the wrapper decides which one is used, and the error byte
 * returned by SetValue, if it was called, becomes Serialize's result. Property setters go through
 * SetProperty, so owners such as RegistersSet can react to changes of Address and Length.
 */
namespace Welnovel.ModBus.Slave
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using Helpers;

    [Serializable]
    public abstract class ModBusParam : ModBusNotifyPropertyChanged, IDisposable
    {
        public const string CommentPropertyName = "Comment";

        private ushort _address;

        protected string _name = "Параметр ModBus";

        private bool _isAddressCorrect;

        #region Abstract properties and methods

        /// <summary>
        /// Size in 16-bit registers, not bytes; RegistersSet uses it together with Address when
        /// checking overlaps and when placing new parameters.
        /// </summary>
        public abstract ushort Length { get; }

        public abstract string Description { get; }

        public abstract string ParamTypeStr { get; }

        /// <summary>
        /// Returns an error byte, which is ModBusErrorHelper.NoError when the value was accepted or
        /// only read.
        /// </summary>
        public abstract byte Serialize(StreamWrapper wrapper);
        #endregion
        public ushort Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public virtual string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Computed by the owning RegistersSet from overlaps, so it is not stored in XML.
        /// </summary>
        [XmlIgnore]
        public bool IsAddressCorrect
        {
            get => _isAddressCorrect;
            set => SetProperty(ref _isAddressCorrect, value);
        }

        #region Destructors

        public virtual void Dispose()
        {
        }

        #endregion

        private string _comment;

        public string Comment
        {
            get => _comment;
            // Raises the notification under CommentPropertyName, which equals this property's
            // name.
            set => SetProperty(ref _comment, value, CommentPropertyName);
        }
    }

    [Serializable]
    public abstract class ModBusTypedParam<T> : ModBusParam where T : IConvertible
    {
        protected T _value;

        [XmlIgnore]
        public T Value
        {
            // Both accessors go through virtual methods so subclasses can validate or convert; the
            // setter discards the error byte that SetValue returns.
            get => GetValue();
            set => SetValue(value);
        }

        protected virtual T GetValue() => _value;

        /// <summary>
        /// Returns the error byte that Serialize passes back; this default accepts every value.
        /// </summary>
        protected virtual byte SetValue(T value)
        {
            SetProperty(ref _value, value, nameof(Value));
            return ModBusErrorHelper.NoError;
        }
    }

    [Serializable]
    public abstract class FloatingPointParam : ModBusTypedParam<double>
    {
        /// <summary>
        /// Four registers for every ParamType, including the Float kinds.
        /// </summary>
        private const ushort ParamLength = 4;
        private FloatingPointParamType _paramType;

        public FloatingPointParamType ParamType
        {
            get => _paramType;
            set => SetProperty(ref _paramType, value);
        }

        public override ushort Length => ParamLength;

        public override byte Serialize(StreamWrapper wrapper)
        {
            var result = ModBusErrorHelper.NoError;

            // These local functions capture result, so whichever setter the wrapper calls leaves
            // its error code there; the Float kinds widen the float to double when storing it.
            void SetFloat(float f) => result = SetValue(f);
            void SetDouble(double d) => result = SetValue(d);

            switch (ParamType)
            {
                case FloatingPointParamType.Float:
                    // Reading narrows the double to float, so extra precision is lost and values
                    // outside the float range become infinity.
                    wrapper.AsSingle(() => (float)Value, SetFloat, false);
                    break;
                case FloatingPointParamType.FloatInverse:
                    // The Inverse kinds differ from their plain counterparts only in passing true
                    // as the wrapper's last argument.
                    wrapper.AsSingle(() => (float)Value, SetFloat, true);
                    break;
                case FloatingPointParamType.Double:
                    wrapper.AsDouble(() => Value, SetDouble, false);
                    break;
                case FloatingPointParamType.DoubleInverse:
                    wrapper.AsDouble(() => Value, SetDouble, true);
                    break;
                default:
                    // An undefined ParamType value stops serialization with an exception instead
                    // of returning an error byte.
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        public override string ToString() => "Floating point parameter";
    }

    [Serializable]
    public abstract class UShortParam : ModBusTypedParam<ushort>
    {
        /// <summary>
        /// One register for the 16-bit types; the 32-bit types below take two registers and
        /// LongParam takes four.
        /// </summary>
        private const ushort ParamLength = 1;

        public override ushort Length => ParamLength;

        public override string ParamTypeStr => "UShort";

        public override byte Serialize(StreamWrapper wrapper)
        {
            var result = ModBusErrorHelper.NoError;
            wrapper.AsUInt16(() => Value, i => result = SetValue(i));
            return result;
        }

        public override string ToString() => "Unsigned int16 parameter";
    }

    [Serializable]
    public abstract class ShortParam : ModBusTypedParam<short>
    {
        private const ushort ParamLength = 1;

        public override ushort Length => ParamLength;

        public override string ParamTypeStr => "Short";

        public override byte Serialize(StreamWrapper wrapper)
        {
            var result = ModBusErrorHelper.NoError;
            wrapper.AsInt16(() => Value, i => result = SetValue(i));
            return result;
        }

        public override string ToString() => "Int16 parameter";
    }

    [Serializable]
    public abstract class UIntParam : ModBusTypedParam<uint>
    {
        private const ushort ParamLength = 2;

        public override ushort Length => ParamLength;

        public override byte Serialize(StreamWrapper wrapper)
        {
            var result = ModBusErrorHelper.NoError;
            wrapper.AsUInt32(() => Value, i => result = SetValue(i));
            return result;
        }

        public override string ToString() => "Unsigned int32 parameter";
    }

    [Serializable]
    public abstract class IntParam : ModBusTypedParam<int>
    {
        private const ushort ParamLength = 2;

        public override ushort Length => ParamLength;

        public override byte Serialize(StreamWrapper wrapper)
        {
            var result = ModBusErrorHelper.NoError;
            wrapper.AsInt32(() => Value, i => result = SetValue(i));
            return result;
        }

        public override string ToString() => "Int32 parameter";
    }

    [Serializable]
    public abstract class LongParam : ModBusTypedParam<long>
    {
        private const ushort ParamLength = 4;

        private LongParamType _paramType;

        public LongParamType ParamType
        {
            get => _paramType;
            set => SetProperty(ref _paramType, value);
        }

        public override ushort Length => ParamLength;

        public override byte Serialize(StreamWrapper wrapper)
        {
            var result = ModBusErrorHelper.NoError;
            switch (ParamType)
            {
                case LongParamType.Long:
                    wrapper.AsInt64(() => Value, i => result = SetValue(i), false);
                    break;
                case LongParamType.LongInverse:
                    wrapper.AsInt64(() => Value, i => result = SetValue(i), true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        public override string ToString() => "Long parameter";
    }

    [Serializable]
    public abstract class StringParam : ModBusTypedParam<string>
    {
        #pragma warning disable SA1310 // Field names must not contain underscore

        private const ushort InitialLength = 50;

        private const ushort MinLength = 2;

        private ushort _stringLength = InitialLength;

        protected StringParam()
        {
            // Runs after the field initializers, so StringLength is already 50 and a null Value
            // becomes fifty '\0' characters.
            Value = CorrectString(Value, StringLength);
        }

        public ushort StringLength
        {
            get => _stringLength;
            set
            {
                // Lengths below 2 are raised to 2; for example, setting 0 gives 2.
                var length = Math.Max(value, MinLength);
                // Value is cut or padded to the new length before the field changes. Length and
                // Address are then announced as well, so a RegistersSet listening for Length
                // re-checks overlaps.
                Value = CorrectString(Value, length);
                SetProperty(ref _stringLength, length, nameof(StringLength), nameof(Length), nameof(Address));
            }
        }

        /// <summary>
        /// Integer division: 50 characters give 25 registers, and 51 characters also give 25.
        /// </summary>
        public override ushort Length => (ushort)(StringLength / 2);

        public override byte Serialize(StreamWrapper wrapper)
        {
            var result = ModBusErrorHelper.NoError;
            // The getter always yields exactly StringLength characters, even if Value was set to
            // something shorter, longer or null.
            wrapper.AsString(() => CorrectString(Value, StringLength), s => result = SetValue(s), StringLength);
            return result;
        }

        /// <summary>
        /// Example: "abc" with length 5 gives "abc\0\0", "abcdef" with length 4 gives "abcd", and
        /// null gives only '\0' characters.
        /// </summary>
        private static string CorrectString(string source, int length)
        {
            var result = source ?? string.Empty;
            if (length < result.Length)
            {
                result = new string(result.Take(length).ToArray());
            }

            result += new string(Enumerable.Repeat('\0', length - result.Length).ToArray());
            return result;
        }

        public override string ToString() => "String parameter";

        #pragma warning restore SA1310 // Field names must not contain underscore
    }
}
