using System;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Описывает ID параметра устройства/прибора
    /// </summary>
    [Serializable]
    public class Id : IEquatable<Id>
    {
        /// <summary>
        /// ID устройства.
        /// </summary>
        private readonly string _deviceId;

        /// <summary>
        /// Номер устройства.
        /// </summary>
        private readonly int _deviceNumber;

        /// <summary>
        /// ID параметра.
        /// </summary>
        private readonly string _paramId;

        #region Public Properties

        /// <summary>
        /// Получает ID устройства.
        /// </summary>
        public string DeviceId
        {
            get { return _deviceId; }
        }

        /// <summary>
        /// Получает номер устройства.
        /// </summary>
        public int DeviceNumber
        {
            get { return _deviceNumber; }
        }

        /// <summary>
        /// Получает ID параметра.
        /// </summary>
        public string ParamId
        {
            get { return _paramId; }
        }

        #endregion Public Properties

        #region Public Methods

        #region Implementation of the IEquatable<in Id> interface

        /// <summary>
        /// Указывает, равен ли текущий объект другому объекту того же типа.
        /// </summary>
        /// <returns>
        /// Значение true, если текущий объект равен параметру <paramref name="other"/>; в противном случае — значение false.
        /// </returns>
        /// <param name="other">Объект, который требуется сравнить с данным объектом.</param>
        public bool Equals(Id other)
        {
            if ((object)other == null)
            {
                return false;
            }
            // All three parts must match; string comparison is ordinal and case-sensitive.
            return DeviceId == other.DeviceId
                && DeviceNumber == other.DeviceNumber
                && ParamId == other.ParamId;
        }

        /// <summary>
        /// Указывает, равен ли указанный объект текущему объекту.
        /// </summary>
        /// <returns>
        /// Значение true, если указанный объект равен текущему объекту; в противном случае — значение false.
        /// </returns>
        /// <param name="obj">Объект, который требуется сравнить с текущим объектом.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as Id);
        }

        #endregion

        /// <summary>
        /// A null left side equals only a null right side, so null == null is true and
        /// null != null is false.
        /// </summary>
        public static bool operator ==(Id left, Id right)
        {
            if ((object)left == null)
            {
                return (object)right == null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(Id left, Id right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // Null ids hash as empty strings so hashing never throws. XOR means swapped device and
            // param ids collide, which is allowed.
            return (_deviceId ?? string.Empty).GetHashCode() ^ _deviceNumber.GetHashCode() ^
                   (_paramId ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Получает.
        /// </summary>
        /// <returns>Строку, содержащую ID устройства и параметра.</returns>
        public override string ToString()
        {
            // For example "Pump[2].Speed"; Parse reads this same format back.
            return DeviceId + "[" + DeviceNumber + "]." + ParamId;
        }

        #endregion Public Methods

        /// <summary>
        /// Example: "Pump[2].Speed" splits into "Pump", "2", "Speed". Text lacking either separator
        /// gives fewer than three parts and null; a null argument throws.
        /// </summary>
        public static Id Parse(string id)
        {
            var split = id.Split(new[] { "[", "]." }, 3, StringSplitOptions.None);

            var deviceId = split.Length > 0 ? split[0] : string.Empty;
            // A non-numeric number throws FormatException rather than returning null.
            var deviceNumber = split.Length > 1 ? int.Parse(split[1]) : 1;
            var paramId = split.Length > 2 ? split[2] : string.Empty;

            // The defaults above are discarded unless all three parts are present.
            return split.Length >= 3 ? new Id(deviceId, deviceNumber, paramId) : null;
        }

        #region Constructor(s)

        public Id(string deviceId, int deviceNumber, string paramId)
        {
            _deviceId = deviceId;
            _deviceNumber = deviceNumber;
            _paramId = paramId;
        }

        /// <summary>
        /// This overload uses device number 0, unlike Parse and ParamId, which default to 1, so the
        /// resulting ids do not compare equal.
        /// </summary>
        public Id(string deviceId, string paramId) : this(deviceId, 0, paramId)
        {
        }

        #endregion
    }
}
