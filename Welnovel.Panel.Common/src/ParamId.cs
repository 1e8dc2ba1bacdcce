/*
 * Identifies a parameter by instrument id, device id and number and parameter id, with display
 * names, and stores its descriptive info and an optional Param as XML text. The Info and ParamStr
 * properties convert between objects and that text: Info is decoded from InfoStr on each read, and
 * ParamStr serializes Param through a temporary Params collection. Info, Type and Param are
 * excluded from XML serialization, so the XML form carries the text properties instead. Plain
 * setters notify through SetProperty.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// ID параметра и его устройства.
    /// </summary>
    [Serializable]
    public class ParamId : NotifyPropertyChanged
    {
        /// <summary>
        /// ID прибора.
        /// </summary>
        public const string InstrumentIdPropertyName = "InstrumentId";
        private string _instrumentId;

        /// <summary>
        /// ID устройства.
        /// </summary>
        private string _deviceId;

        /// <summary>
        /// Defaults to 1, whereas the two-argument Id constructor uses 0; ToId passes this value
        /// through unchanged.
        /// </summary>
        private int _deviceNumber = 1;

        /// <summary>
        /// Names start from resource text rather than null, so ToString falls back to the ids only
        /// after a name is set to null.
        /// </summary>
        private string _deviceName = Resources.ParamId__deviceName;

        /// <summary>
        /// ID параметра.
        /// </summary>
        private string _parameterId;

        /// <summary>
        /// Имя параметра.
        /// </summary>
        private string _paramName = Resources.ParamId__paramName;

        /// <summary>
        /// Выбрано ли явно.
        /// </summary>
        private bool _isParamIdManual;

        /// <summary>
        /// Информация.
        /// </summary>
        public const string InfoPropertyName = "Info";
        private ParamInfo _info;

        /// <summary>
        /// Xml с информацией.
        /// </summary>
        public const string InfoStrPropertyName = "InfoStr";
        private string _infoStr;

        /// <summary>
        /// Тип значения, которое сохранит параметр.
        /// </summary>
        private Type _type;

        /// <summary>
        /// Параметр.
        /// </summary>
        public const string ParamPropertyName = "Param";
        private Param _param;

        /// <summary>
        /// Строка xml параметра.
        /// </summary>
        public const string ParamStrPropertyName = "ParamStr";

        #region Public Properties

        /// <summary>
        /// ID прибора.
        /// </summary>
        public string InstrumentId
        {
            get { return _instrumentId; }
            set { SetProperty(ref _instrumentId, value, InstrumentIdPropertyName); }
        }

        /// <summary>
        /// ID устройства.
        /// </summary>
        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value, "DeviceId"); }
        }

        /// <summary>
        /// Номер устройства.
        /// </summary>
        public int DeviceNumber
        {
            get { return _deviceNumber; }
            set { SetProperty(ref _deviceNumber, value, "DeviceNumber"); }
        }

        /// <summary>
        /// ID параметра.
        /// </summary>
        public string ParameterId
        {
            get { return _parameterId; }
            set { SetProperty(ref _parameterId, value, "ParameterId"); }
        }

        /// <summary>
        /// Имя устройства.
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set { SetProperty(ref _deviceName, value, "DeviceName"); }
        }

        /// <summary>
        /// Имя параметра.
        /// </summary>
        public string ParamName
        {
            get { return _paramName; }
            set { SetProperty(ref _paramName, value, "ParamName"); }
        }

        /// <summary>
        /// Выбрано ли явно.
        /// </summary>
        public bool IsParamIdManual
        {
            get { return _isParamIdManual; }
            set { SetProperty(ref _isParamIdManual, value, "IsParamIdManual"); }
        }

        /// <summary>
        /// Информация.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public ParamInfo Info
        {
            get
            {
                if (string.IsNullOrEmpty(InfoStr))
                    return null;

                // Each read deserializes InfoStr anew and returns the first entry, so two reads
                // give different objects, and edits to a returned ParamInfo are lost unless it is
                // assigned back.
                var paramInfos = new ParamInfos();
                // XmlResolver is null so that external resources referenced by the text are not
                // fetched.
                var xmlReader = new XmlTextReader(new StringReader(InfoStr)) { XmlResolver = null };
                Serializer.Deserialize(paramInfos, xmlReader);

                return paramInfos.FirstOrDefault();
            }
            set
            {
                if (value == null)
                {
                    // Clearing returns before the Info notification, so only InfoStr reports the
                    // change.
                    InfoStr = null;
                    return;
                }

                var textWriter = new StringWriter();
                var xmlWriter = new XmlTextWriter(textWriter);
                // The single info is wrapped in a ParamInfos collection, the same shape the getter
                // reads back with FirstOrDefault.
                Serializer.Serialize(new ParamInfos {value}, xmlWriter, false);
        
                InfoStr = textWriter.ToString();
                // Info is computed from InfoStr, so its change must be announced explicitly after
                // the text is stored.
                RaisePropertyChanged(InfoPropertyName);
            }
        }

        /// <summary>
        /// Xml с информацией.
        /// </summary>
        public string InfoStr
        {
            get { return _infoStr; }
            set { SetProperty(ref _infoStr, value, InfoStrPropertyName); }
        }

        /// <summary>
        /// Тип значения, которое сохранит параметр.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public Type Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, "Type"); }
        }

        /// <summary>
        /// Получает.
        /// </summary>
        /// <value>Строку, содержащую ID устройства и параметра.</value>
        public override string ToString()
        {
            // With DeviceId D, number 1, ParameterId P, DeviceName null and ParamName Temp this
            // yields "D-1-Temp"; if either id is null or empty the resource text for an unset id
            // is returned.
            return !string.IsNullOrEmpty(ParameterId) && !string.IsNullOrEmpty(DeviceId)
                       ? string.Format("{0}-{1}-{2}", DeviceName ?? DeviceId, DeviceNumber, ParamName ?? ParameterId)
                       : Resources.ParamId_NotSet;
        }

        /// <summary>
        /// Получает.
        /// </summary>
        /// <returns>ID.</returns>
        public Id ToId()
        {
            return new Id(DeviceId, DeviceNumber, ParameterId);
        }

        /// <summary>
        /// Получает.
        /// </summary>
        /// <returns>ID.</returns>
        public static ParamId FromParam(Param param)
        {
            // Info is assigned first and serialized at once into InfoStr; a param whose Info or
            // Info.Device is null makes this throw. InstrumentId, Type and Param stay unset.
            return new ParamId
            {
                Info = param.Info,
                DeviceId = param.Id.DeviceId,
                DeviceNumber = param.Id.DeviceNumber,
                ParameterId = param.Id.ParamId,
                ParamName = param.Info.Name,
                DeviceName = param.Info.Device.Name
            };
        }

        /// <summary>
        /// Параметр.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public Param Param
        {
            get { return _param; }
            set { SetProperty(ref _param, value, ParamPropertyName); }
        }

        /// <summary>
        /// Строка xml параметра.
        /// </summary>
        public string ParamStr
        {
            get
            {
                if (Param == null)
                    return null;

                var textWriter = new StringWriter();
                var xmlWriter = new XmlTextWriter(textWriter);

                // Any handlers the temporary collection attached to the param on add are detached
                // when it is disposed, so the param is not left wired to a discarded collection.
                using (
                    var @params = new Params()
                    {
                        Param
                    })
                {
                    Serializer.Serialize(@params, xmlWriter, "SchedulerTestVacuum", "NoFirmware", false);
                }

                return textWriter.ToString();
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Param = null;
                    return;
                }

                var xmlReader = new XmlTextReader(new StringReader(value)) { XmlResolver = null };
                using (var @params = new Params())
                {
                    // The current Info, decoded from InfoStr, is passed in a ParamInfos
                    // collection, so InfoStr should be set before ParamStr.
                    Serializer.Deserialize(@params, xmlReader, new ParamInfos {Info}, null);
                    // Only the first deserialized param is kept; the using block then detaches the
                    // temporary collection's handlers from it.
                    Param = @params.FirstOrDefault();
                }

                // ParamStr has no backing field, so its change is raised here; the empty-input
                // path returns earlier and leaves notification to the Param setter.
                RaisePropertyChanged(ParamStrPropertyName);
            }
        }
        #endregion Public Properties
    }
}
