/*
 * Holds the solvent calculator's inputs and outputs as bindable, XML-serializable properties under
 * the XML type name Settings. Each input setter stores its value, raises the change notification,
 * then calls Calculation.Calc. Calc writes SolventStrippingSpeed, SampleInjectionSpeed and
 * SolventStrippingTime back through their own setters. Those output setters only notify, so Calc
 * does not re-enter itself. The outputs are excluded from XML because they are recomputed from the
 * inputs.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.SolventCalculator
{
    [XmlType(TypeName = "Settings")]
    [Serializable]
    public class SolventCalculatorSettings : NotifyPropertyChanged
    {
        private SolventType _solventType;
        private double _sampleVolume;
        private double _inletTemperature;
        private PressureUnits _inletPressureUnits;
        private double _inletPressure;
        private PressureUnits _atmospherePressureUnits;
        /// <summary>
        /// This is the only field with a non-zero initial value. The others, including GasFlow,
        /// start at 0, and SolventType starts at its first member, Acetone.
        /// </summary>
        private double _atmospherePressure = 101.325;
        private double _gasFlow;
        private double _sampleInjectionSpeed;
        private double _solventStrippingSpeed;
        private double _solventStrippingTime;

        public SolventType SolventType
        {
            get { return _solventType; }
            set
            {
                SetProperty(ref _solventType, value, "SolventType");
                // Calc runs on every assignment, even one that leaves the value unchanged. It
                // reads all inputs, so the outputs reflect the latest full set.
                Calculation.Calc(this);
            }
        }

        public double SampleVolume
        {
            get { return _sampleVolume; }
            set
            {
                SetProperty(ref _sampleVolume, value, "SampleVolume");
                Calculation.Calc(this);
            }
        }

        public double InletTemperature
        {
            get { return _inletTemperature; }
            set
            {
                SetProperty(ref _inletTemperature, value, "InletTemperature");
                Calculation.Calc(this);
            }
        }

        public PressureUnits InletPressureUnits
        {
            get { return _inletPressureUnits; }
            // Changing units only raises a notification. Calc uses InletPressure and
            // AtmospherePressure as plain numbers and reads neither units property.
            set { SetProperty(ref _inletPressureUnits, value, "InletPressureUnits"); }
        }

        public double InletPressure
        {
            get { return _inletPressure; }
            set
            {
                SetProperty(ref _inletPressure, value, "InletPressure");
                Calculation.Calc(this);
            }
        }

        public PressureUnits AtmospherePressureUnits
        {
            get { return _atmospherePressureUnits; }
            set { SetProperty(ref _atmospherePressureUnits, value, "AtmospherePressureUnits"); }
        }

        public double AtmospherePressure
        {
            get { return _atmospherePressure; }
            set
            {
                SetProperty(ref _atmospherePressure, value, "AtmospherePressure");
                Calculation.Calc(this);
            }
        }

        public double GasFlow
        {
            get { return _gasFlow; }
            set
            {
                SetProperty(ref _gasFlow, value, "GasFlow");
                Calculation.Calc(this);
            }
        }

        /// <summary>
        /// This is an output of Calc, left out of XML because it is rebuilt from the inputs. Its
        /// setter does not call Calc, which keeps Calc from recursing when it assigns the value.
        /// </summary>
        [XmlIgnore]
        public double SampleInjectionSpeed
        {
            get { return _sampleInjectionSpeed; }
            set { SetProperty(ref _sampleInjectionSpeed, value, "SampleInjectionSpeed"); }
        }

        [XmlIgnore]
        public double SolventStrippingSpeed
        {
            get { return _solventStrippingSpeed; }
            set { SetProperty(ref _solventStrippingSpeed, value, "SolventStrippingSpeed"); }
        }

        [XmlIgnore]
        public double SolventStrippingTime
        {
            get { return _solventStrippingTime; }
            set { SetProperty(ref _solventStrippingTime, value, "SolventStrippingTime"); }
        }
    }
}
