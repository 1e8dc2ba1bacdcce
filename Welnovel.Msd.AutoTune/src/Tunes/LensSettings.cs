/*
 * Holds the settings for stepping one quantity, chosen by LensSettingsType, over a voltage range,
 * together with the masses to watch. LensMass holds the data seen for one mass. Both constructors
 * run the parameterless one first, which makes Masses an empty list and applies the Lens2Voltage
 * defaults. The typed constructor then runs Init again for its type and adds three masses.
 * Index2Voltage turns a step number back into its voltage.
 */
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Welnovel.Msd.AutoTune.Tunes
{
    [XmlType("Sum")]
    public class LensSettings
    {
        public const Double MassDelta = 2.5;

        #region Common
        [XmlAttribute]
        public Double ScanRate { get; set; }

        [XmlAttribute]
        public LensSettingsType Type { get; set; }

        private List<Int32> _masses;
        [XmlAttribute]
        public List<Int32> Masses
        {
            get { return _masses; }
            // Null becomes a new empty list, so Masses is never null once a constructor has run,
            // and Init can add to it directly.
            set { _masses = value ?? new List<Int32>(); }
        }
        #endregion

        #region Voltages
        [XmlAttribute]
        public Double MinVoltage { get; set; }

        [XmlAttribute]
        public Double MaxVoltage { get; set; }

        [XmlAttribute]
        public Double StepVoltage { get; set; }

        /// <summary>
        /// Linear map from step index to voltage. Index 20 with the Lens2Voltage values (MinVoltage
        /// -15, StepVoltage 0.1) gives -15 + 0.1 × 20 = -13. Nothing limits the result to
        /// MaxVoltage.
        /// </summary>
        public Double Index2Voltage(Double index)
        {
            return MinVoltage + StepVoltage * index;
        }
        #endregion

        #region Other
        [XmlAttribute]
        public Int32 Filter { get; set; }
        #endregion

        #region Construction
        /// <summary>
        /// Appends to the existing list instead of replacing it, so each call adds to what is
        /// already there. Masses must be non-null before this runs.
        /// </summary>
        private void Init(LensSettingsType type, params Int32[] masses)
        {
            foreach (var mass in masses)
                Masses.Add(mass);

            ScanRate = 150;

            Filter = 2;

            // Assigns Type and switches on it in one step. A type with no case keeps the voltages
            // set earlier; through the typed constructor these are the Lens2Voltage values written
            // by this().
            switch (Type = type)
            {
                case LensSettingsType.ElectronLensVoltage:
                    MinVoltage = -100;
                    MaxVoltage = 0;
                    StepVoltage = 2;
                    break;

                case LensSettingsType.ElectronsEnergy:
                    MinVoltage = 50;
                    MaxVoltage = 120;
                    StepVoltage = 1;
                    break;

                case LensSettingsType.EmissionCurrent:
                    MinVoltage = 5;
                    MaxVoltage = 150;
                    StepVoltage = 5;
                    break;

                case LensSettingsType.Lens1Voltage:
                    MinVoltage = -40;
                    MaxVoltage = -5;
                    StepVoltage = 1;
                    break;

                case LensSettingsType.Lens2Voltage:
                    MinVoltage = -15;
                    MaxVoltage = 0;
                    StepVoltage = 0.1;
                    break;

                case LensSettingsType.Lens3Voltage:
                    MinVoltage = -40;
                    MaxVoltage = -5;
                    StepVoltage = 1;
                    break;

                case LensSettingsType.PrefilterOffset:
                    MinVoltage = -10;
                    MaxVoltage = 0;
                    StepVoltage = 0.2;
                    break;
            }
        }        

        public LensSettings()
        {
            Masses = null;
            Init(LensSettingsType.Lens2Voltage);
        }

        public LensSettings(LensSettingsType type)
            : this()
        {
            // After this() the list is empty, so the masses end up as exactly 69, 219 and 502.
            // ScanRate and Filter are written again with the same values.
            Init(type, 69, 219, 502);
        }
        #endregion
    }

    public class LensMass : Welnovel.Msd.Communication.Helpers.NotifyPropertyChanged
    {
        #region ScanBuilded
        private ScanBuilded _scanBuilded;
        public ScanBuilded ScanBuilded
        {
            get { return _scanBuilded; }
            internal set
            {
                // Raises the change on every assignment, even when the same scan is set again.
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }
        #endregion

        #region Voltage2Height
        /// <summary>
        /// Editing this list raises nothing by itself; whoever fills it calls
        /// RaiseVoltage2HeightChanged afterwards so listeners hear of it.
        /// </summary>
        private readonly List<Double> _voltageIndex2Height = new List<Double>(4096);
        public IList<Double> VoltageIndex2Height
        {
            get { return _voltageIndex2Height; }
        }

        internal void RaiseVoltage2HeightChanged()
        {
            RaisePropertyChanged("VoltageIndex2Height");
        }
        #endregion
    }
}
