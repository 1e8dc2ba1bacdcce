/*
 * A user control that wraps the inner componentsTable element and forwards update batching, grid
 * setup and column queries to it. SetDataGridProps returns the control itself, so setup can be
 * chained after construction. A private handler fills a button menu with items that all run the
 * remove-trace command, each carrying its own loop index as the parameter.
 */
using System.Windows.Controls;

using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ComponentsTableContols {
    /// <summary>
    /// Interaction logic for ComponentsTableEx.xaml
    /// </summary>
    public partial class ComponentsTableEx : UserControl, IAnalytic31UpdateControl, IAnalytic31ViewControl, IAnalytic31ViewControlDataGrid {
        public ComponentsTableEx() {
           
            InitializeComponent();
        }
        
        
        
        /// <summary>
        /// Both calls only pass through to componentsTable, so any batching rules are those of the
        /// inner table.
        /// </summary>
        public void BeginUpdate() { componentsTable.BeginUpdate(); }
        public void EndUpdate() { componentsTable.EndUpdate(); }

        public ComponentsTableEx SetDataGridProps(string id, string name, StorageType storage) {
            
            componentsTable.SetDataGridProps(id, name, storage);
            return this;
        }

        
        
        
        

        private void ButtonMenuBeforeInit(ButtonMenu menu) {
            var removeCommand = Analytic31Commands.GetCommand(Analytic31CommandType.RemoveTrace);
            // With no remove-trace command registered, the menu is left untouched and no items are
            // added.
            if(removeCommand == null) return;

            // Five items result: index 0 takes one resource string as its header, and indices 1 to
            // 4 take the other one formatted with i, so i = 3 fills {0} with 3.
            for (int i = 0; i < 5; i++) {
                //Текст пункта меню
                var header = i <= 0 
                    ? Welnovel.Analytic31.UserControls.Properties.Resources.ComponentsTableEx_ButtonMenuCreated_Убрать
                    : string.Format(Welnovel.Analytic31.UserControls.Properties.Resources.ComponentsTableEx_ButtonMenuCreated_Количество_ионов, i);
                //Создаем пункт меню
                var mi = new MenuItem {
                    Header         = header,
                    Command        = removeCommand,
                    CommandParameter = i
                };
                //Добавляем
                menu.MenuItems.Add(mi);
            }
        }


        /// <summary>
        /// Returns whatever the inner table reports, without copying or filtering.
        /// </summary>
        public ColumnHandler[] GetAllColumnHandlers() {
            return componentsTable.GetAllColumnHandlers();
        }
    }
}
