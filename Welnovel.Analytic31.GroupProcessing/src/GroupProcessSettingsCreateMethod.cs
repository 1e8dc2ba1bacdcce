using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Настрока для создания метода
    /// </summary>
    public class GroupProcessSettingsCreateMethod : BasePropertyChanged {
        private string _name;

        /// <summary>
        /// Создает настройки для создания метода
        /// </summary>
        public GroupProcessSettingsCreateMethod() {
        }
        /// <summary>
        /// Имя для сохраняемого метода
        /// </summary>
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
    }
}
