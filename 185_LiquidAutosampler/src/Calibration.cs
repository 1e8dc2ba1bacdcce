using System.ComponentModel;

namespace LiquidAutosampler
{
    /// <summary>
    /// The calibration step the Calibration tab sends: stage (a CalibrationStages value: the position
    /// being taught, or complete/cancel), motion direction (a Directions value) and step count, in the
    /// order of the calibration frame.
    /// </summary>
    public class Calibration : INotifyPropertyChanged
    {
        private byte _calibrationStage;
        private byte _motionDirection;
        private byte _stepNumber = 1;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public byte CalibrationStage
        {
            get { return _calibrationStage; }
            set { _calibrationStage = value; OnPropertyChanged("CalibrationStage"); }
        }

        public byte MotionDirection
        {
            get { return _motionDirection; }
            set { _motionDirection = value; OnPropertyChanged("MotionDirection"); }
        }

        public byte StepNumber
        {
            get { return _stepNumber; }
            set { _stepNumber = value; OnPropertyChanged("StepNumber"); }
        }

        /// <summary>The frame bytes of this step: stage, direction, step count.</summary>
        public byte[] ToBytes()
        {
            return new[] { CalibrationStage, MotionDirection, StepNumber };
        }
    }
}
