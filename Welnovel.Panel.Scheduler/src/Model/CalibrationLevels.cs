using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Model
{
    /// <summary>
    /// Уровни калибровок.
    /// </summary>
    public class CalibrationLevels : NotifyPropertyChanged
	{
        /// <summary>
        /// Property name strings must match the property names, since change notification is raised
        /// with them.
        /// </summary>
        public const string CalibrationLevelsCountPropertyName = "CalibrationLevelsCount";
        private int _calibrationLevelsCount;

        /// <summary>
        /// Количество уровней калибровки.
        /// </summary>
        public int CalibrationLevelsCount
        {
            get { return _calibrationLevelsCount; }
            // Not checked against the length of CalibrationLevelsNames; the two are set
            // independently.
            set { SetProperty(ref _calibrationLevelsCount, value, CalibrationLevelsCountPropertyName); }
        }

        public const string CalibrationLevelsNamesPropertyName = "CalibrationLevelsNames";
        private string[] _calibrationLevelsNames;

        /// <summary>
        /// Имена уровней калибровки задаются со знаком "плюс" в середине: "первое вещество+второе вещество".
        /// </summary>
        public string[] CalibrationLevelsNames
        {
            get { return _calibrationLevelsNames; }
            // The array reference is stored as given, so changing its elements raises no change
            // notification.
            set { SetProperty(ref _calibrationLevelsNames, value, CalibrationLevelsNamesPropertyName); }
        }

        public const string CalibrationChannelsPropertyName = "CalibrationChannels";
        private string _calibrationChannels;

        /// <summary>
        /// Номера каналов, по которым будет строиться калибровка, 
        /// записанные в порядке уменьшения приоритета выбора. Например, "1,3,4"
        /// означает, что сначала  будет выбран 1-й, а затем 3-й или 4-й канал (если пика на первом нет).
        /// </summary>
        public string CalibrationChannels
        {
            get { return _calibrationChannels; }
            // Kept as raw text with channel numbers in priority order, for example "1,3,4"; it is
            // not parsed or checked here.
            set { SetProperty(ref _calibrationChannels, value, CalibrationChannelsPropertyName); }
        }

        public const string IdPropertyName = "Id";
        private string _id;

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, IdPropertyName); }
        }
    }
}
