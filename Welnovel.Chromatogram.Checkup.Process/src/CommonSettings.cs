/*
 * Holds the protocol-wide settings of one checkup: the instrument under test, the ambient
 * conditions, the protocol and certificate numbers, the user and the document. Every property
 * stores into a backing field through SetProperty of the NotifyPropertyChanged base.
 * AmbientPressure is kept in one stored form, while AmbientPressureView shows it in the unit
 * chosen by PressureUnits. DetectorSettings items read PressureUnits, InstrumentType and Document
 * from the instance linked to them through DetectorsSettings.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Reference.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class CommonSettings : NotifyPropertyChanged, ISettingsItem
    {
        #region Проверяемый прибор

        private string _instrumentType;
        public string InstrumentType { get { return _instrumentType; } set { SetProperty(ref _instrumentType, value); } }

        /// <summary>
        /// Takes the current year at the moment the object is constructed.
        /// </summary>
        private int _yearOfIssue = DateTime.Now.Year;
        public int YearOfIssue { get { return _yearOfIssue; } set { SetProperty(ref _yearOfIssue, value); } }

        private string _instrumentOwner = string.Empty;
        public string InstrumentOwner { get { return _instrumentOwner; } set { SetProperty(ref _instrumentOwner, value); } }

        private uint _chromatographNumber;
        public uint ChromatographNumber { get { return _chromatographNumber; } set { SetProperty(ref _chromatographNumber, value); } }

        private string _chromatographSerialNumber = "000000";
        public string ChromatographSerialNumber { get { return _chromatographSerialNumber; } set { SetProperty(ref _chromatographSerialNumber, value); } }

        #endregion

        #region Параметры окружающей среды

        /// <summary>
        /// The temperature, humidity and voltage defaults are 21.0, 55.0 and 220.0; AmbientPressure
        /// has no initializer, so it starts at 0.
        /// </summary>
        private double _ambientTemperature = 21.0;
        public double AmbientTemperature { get { return _ambientTemperature; } set { SetProperty(ref _ambientTemperature, value); } }

        private double _relativeHumidity = 55.0;
        public double RelativeHumidity { get { return _relativeHumidity; } set { SetProperty(ref _relativeHumidity, value); } }

        private double _supplyVoltage = 220.0;
        public double SupplyVoltage { get { return _supplyVoltage; } set { SetProperty(ref _supplyVoltage, value); } }

        private double _ambientPressure;
        public double AmbientPressure { get { return _ambientPressure; } set { SetProperty(ref _ambientPressure, value); } }

        /// <summary>
        /// Only AmbientPressure goes to XML, and this view converts on every read and write, so
        /// switching PressureUnits never changes the stored value.
        /// </summary>
        [XmlIgnore]
        public double AmbientPressureView
        {
            get
            {
                // Every unit other than KPa is shown through ToMmHgSt.
                if (PressureUnits != PressureUnits.KPa) return AmbientPressure.ToMmHgSt();
                return AmbientPressure;
            }
            set
            {
                // Input is in the displayed unit: it is stored as it is under KPa, and otherwise
                // passed through TokPa first, so the stored value keeps one unit.
                AmbientPressure = PressureUnits == PressureUnits.KPa
                                       ? value
                                       : value.TokPa();

                // Raises both names, so bindings to the raw value and to the view refresh after a
                // single edit.
                RaisePropertyChanged("AmbientPressureView", "AmbientPressure");
            }
        }

        private PressureUnits _pressureUnits;
        /// <summary>
        /// Also names AmbientPressureView, because the same stored pressure must be shown again
        /// when the unit changes.
        /// </summary>
        public PressureUnits PressureUnits { get { return _pressureUnits; } set { SetProperty(ref _pressureUnits, value, "PressureUnits", "AmbientPressureView"); } }

        #endregion

        /// <summary>
        /// Будет ли это приложение к поверке
        /// </summary>
        private bool _isCheckupAppendix;
        public bool IsCheckupAppendix { get { return _isCheckupAppendix; } set { SetProperty(ref _isCheckupAppendix, value); } }

        /// <summary>
        /// Always returns the Protocol resource string; the setter ignores what is assigned.
        /// </summary>
        public string Name { get { return Properties.Resources.Protocol; } set { } }

        string _protocolNumber;
        public string ProtocolNumber { get { return _protocolNumber; } set { SetProperty(ref _protocolNumber, value); } }

        string _certificateNumber;
        public string CertificateNumber { get { return _certificateNumber; } set { SetProperty(ref _certificateNumber, value); } }

        string _user;
        public string User { get { return _user; } set { SetProperty(ref _user, value); } }

        string _document;
        public string Document { get { return _document; } set { SetProperty(ref _document, value); } }
    }

}
