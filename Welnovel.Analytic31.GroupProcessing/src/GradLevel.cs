using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Уровень градуировки
    /// </summary>
    public class GradLevel : BasePropertyChanged {
        private readonly Dictionary<string, int> _gradLevels;
        private readonly string _key;
        
        /// <summary>
        /// Создаёт уровень градуировки для хроматограммы
        /// </summary>
        /// <param name="key"> Имя хроматограммы </param>
        /// <param name="gradLevels"> Словарь градуировочных уровней </param>
        /// <param name="isSample"> Если истино, то данная хроматограмма является образцом </param>
        public GradLevel(string key, Dictionary<string, int> gradLevels, bool isSample) {
            // The dictionary is not copied, so Level reads and writes the owner's shared store.
            _gradLevels = gradLevels;
            _key = key;
            IsSample = isSample;
        }
        /// <summary>
        /// Хроматограмма является образцом
        /// </summary>
        public bool IsSample { get; set; }
        /// <summary>
        /// Имя хроматограммы
        /// </summary>
        public string Key {
            get {
                return _key;
            }
        }
        /// <summary>
        /// Уровень градуировки
        /// </summary>
        public int Level {
            get {
                int value;
                // A chromatogram with no stored level reads as 0.
                _gradLevels.TryGetValue(_key, out value);
                return value;
            }
            set {
                // Setting a level adds the key to the shared dictionary if it is missing.
                _gradLevels[_key] = value;
                OnPropertyChanged("Level");
            }
        }
    }
}
