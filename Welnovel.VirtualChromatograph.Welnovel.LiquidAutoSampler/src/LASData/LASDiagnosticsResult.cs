/*
 * Holds the liquid autosampler's self-test outcomes as ten pass/fail flags, and ties them both to
 * property-change notification and to a StreamWrapper frame. Each setter stores its value and then
 * raises PropertyChanged with the property's own name, so listeners hear about every assignment.
 * That includes assignments the wrapper makes through Serialize, because Serialize passes a getter
 * and a setter for each flag. Serialize visits the ten flags in one fixed order.
 */
using System;
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// 液体自动进样器自检项
    /// </summary>
    [Serializable]
    public class LASDiagnosticsResult: ILasDiagnosticResults, IFrame, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the ten flags; all start false until a setter or Serialize assigns
        /// them.
        /// </summary>
        private bool _deviceCommonTestResult;
        private bool _devicePlus5VoltsTestResult;
        private bool _devicePlus12VoltsTestResult;
        private bool _devicePlus24VoltsTestResult;
        private bool _xAxiTestResult;
        private bool _yAxiTestResult;
        private bool _thickIdleMoveTestResult;
        private bool _thinIdleMoveTestResult;
        private bool _touchSensorTestResult;
        private bool _tapPositionTestResult;

        /// <summary>
        /// Every setter below follows the same pattern: assign, then notify, with no check for an
        /// unchanged value, so assigning the same value twice raises two notifications.
        /// </summary>
        public bool DeviceCommonTestResult
        {
            get { return this._deviceCommonTestResult; }
            set
            {
                this._deviceCommonTestResult = value;
                RaisePropertyChanged("DeviceCommonTestResult");
            }
        }

        /// <summary>
        /// The notification name must match the property name exactly, or bound listeners will not
        /// refresh; note this property's name differs from its field's name.
        /// </summary>
        public bool DevicePlusFiveVoltsTestResult
        {
            get { return this._devicePlus5VoltsTestResult; }
            set
            {
                this._devicePlus5VoltsTestResult = value;
                RaisePropertyChanged("DevicePlusFiveVoltsTestResult");
            }
        }

        public bool DevicePlusTwelveVoltsTestResult
        {
            get { return this._devicePlus12VoltsTestResult; }
            set
            {
                this._devicePlus12VoltsTestResult = value;
                RaisePropertyChanged("DevicePlusTwelveVoltsTestResult");
            }
        }

        public bool DevicePlusTwentyfourVoltsTestResult
        {
            get { return this._devicePlus24VoltsTestResult; }
            set
            {
                this._devicePlus24VoltsTestResult = value;
                RaisePropertyChanged("DevicePlusTwentyfourVoltsTestResult");
            }
        }

        public bool XAxiTestResult
        {
            get { return this._xAxiTestResult; }
            set
            {
                this._xAxiTestResult = value;
                RaisePropertyChanged("XAxiTestResult");
            }
        }

        public bool YAxiTestResult
        {
            get { return this._yAxiTestResult; }
            set
            {
                this._yAxiTestResult = value;
                RaisePropertyChanged("YAxiTestResult");
            }
        }

        public bool ThickIdleMoveTestResult
        {
            get { return this._thickIdleMoveTestResult; }
            set
            {
                this._thickIdleMoveTestResult = value;
                RaisePropertyChanged("ThickIdleMoveTestResult");
            }
        }

        public bool ThinIdleMoveTestResult
        {
            get { return this._thinIdleMoveTestResult; }
            set
            {
                this._thinIdleMoveTestResult = value;
                RaisePropertyChanged("ThinIdleMoveTestResult");
            }
        }

        public bool TouchSensorTestResult
        {
            get { return this._touchSensorTestResult; }
            set
            {
                this._touchSensorTestResult = value;
                RaisePropertyChanged("TouchSensorTestResult");
            }
        }

        public bool TapPositionTestResult
        {
            get { return this._tapPositionTestResult; }
            set
            {
                this._tapPositionTestResult = value;
                RaisePropertyChanged("TapPositionTestResult");
            }
        }

        /// <summary>
        /// Marked NonSerialized on the backing field, so binary serialization of this object does
        /// not carry its subscribers along.
        /// </summary>
        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers attached, this does nothing; otherwise it passes this object and the
        /// changed property's name to each handler.
        /// </summary>
        void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Hands the stream a getter and a setter lambda per flag rather than raw values, leaving
        /// to the wrapper whether it uses the getter or the setter. Calls made through a setter go
        /// via the property, so each one fires PropertyChanged.
        /// </summary>
        public void Serialize(StreamWrapper stream)
        {
            stream.AsBool(() => this.DeviceCommonTestResult, val => this.DeviceCommonTestResult = val);
            stream.AsBool(() => this.DevicePlusFiveVoltsTestResult, val => this.DevicePlusFiveVoltsTestResult = val);
            stream.AsBool(() => this.DevicePlusTwelveVoltsTestResult, val => this.DevicePlusTwelveVoltsTestResult = val);
            // The sequence of these ten calls fixes the order in which the wrapper handles the
            // flags, so inserting or moving a line changes that order for every frame.
            stream.AsBool(()=>this.DevicePlusTwentyfourVoltsTestResult,val=>this.DevicePlusTwentyfourVoltsTestResult=val);
            stream.AsBool(() => this.XAxiTestResult, val => this.XAxiTestResult = val);
            stream.AsBool(() => this.YAxiTestResult, val => this.YAxiTestResult = val);
            stream.AsBool(() => this.ThickIdleMoveTestResult, val => this.ThickIdleMoveTestResult = val);
            stream.AsBool(() => this.ThinIdleMoveTestResult, val => this.ThinIdleMoveTestResult = val);
            stream.AsBool(() => this.TouchSensorTestResult, val => this.TouchSensorTestResult = val);
            stream.AsBool(() => this.TapPositionTestResult, val => this.TapPositionTestResult = val);
        }
    }
}
