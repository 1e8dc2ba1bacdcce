/*
 * Holds the report options for group processing: a set of plugin extras and the user info attached
 * to a printed report. Assigning Extras hooks its CollectionChanged. Each collection change then
 * re-hooks PropertyChanged on every element, so an edit to any extra raises this object's
 * PropertyChanged. IsWrongReportMode reads two extras to decide whether the report mode is
 * acceptable.
 */
using System.Collections.Specialized;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Настройки отчёта
    /// </summary>
    public class GroupProcessReportSettings : BasePropertyChanged {
        private Extras _extras;
        /// <summary>
        /// Конструктор настроек отчёта
        /// </summary>
        public GroupProcessReportSettings() {
            Extras = new Extras();
            UserInfo = new UserInfo();
        }
        /// <summary>
        /// Дополнительные параметры плагина
        /// </summary>
        public Extras Extras {
            get {
                return _extras;
            }
            set {
                // Subscribe dereferences value, so assigning a null Extras throws here. Unhooking
                // before hooking keeps a single handler when the same instance is assigned again.
                _extras = Subscribe(value);
            }
        }
         /// <summary>
        /// Проверка режима отчёта:
        /// если процесс отчёта не задан или является стандартным, а режим отчёта
        /// не задан или меньше 2, то вернётся правда
        /// </summary>
        /// <returns></returns>
        public bool IsWrongReportMode() {
            var procIdExtra = Extras["SmartReportProcess_ProcessId"];
            
            bool wrongMode;
            // Only a null process entry or this exact process id leads to the mode check. Any
            // other process id counts as a correct mode.
            if (procIdExtra == null || procIdExtra.Value as string == "Welnovel.Chromatogram.SmartReport.Process") {
                var reportMode = Extras["SmartReportProcess_ReportMode"];
                if (reportMode == null) {
                    wrongMode = true;
                } else {
                    try {
                        // Example: a stored mode of 1 gives true and 2 gives false. A value that
                        // cannot be unboxed to int throws and falls through to false below.
                        wrongMode = (int)reportMode.Value < 2;
                    } catch {
                        wrongMode = false;
                    }
                }
            } else {
                wrongMode = false;
            }
            return wrongMode;
        }
        private Extras Subscribe(Extras extras) {
            extras.CollectionChanged -= extras_CollectionChanged;
            extras.CollectionChanged += extras_CollectionChanged;

            return extras;
        }
        private void SubscribeElements(Extras extras) {
            foreach (var extra in extras) {
                // Removing before adding means elements already hooked on an earlier collection
                // change still end up with one handler each.
                extra.PropertyChanged -= extra_PropertyChanged;
                extra.PropertyChanged += extra_PropertyChanged;
            }
        }
        private void extra_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // A change to any single extra is reported with an empty property name rather than a
            // specific one.
            OnPropertyChanged("");
        }
        private void extras_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            SubscribeElements(Extras);
        }
        /// <summary>
        /// Информация о пользователе, вносящем изменения в отчет на печать
        /// </summary>
        public UserInfo UserInfo { get; set; }
    }
}
