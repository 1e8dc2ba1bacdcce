/*
 * Hosts a CalcMiddleResult control named calcMiddle and adds a ShowGroup command that toggles it
 * between component and group display. Grid settings and column handlers are passed straight
 * through to the inner control.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls {
    public partial class CalcMiddleResultEx : IAnalytic31ViewControlDataGrid {
        #region Constructors

        public CalcMiddleResultEx() {
            InitializeComponent();

            CreateCommands();
        }
        #endregion
        /// <summary>
        /// Returns this so the call can be chained after construction.
        /// </summary>
        public CalcMiddleResultEx SetDataGridProps(string value, StorageType storage) {
            calcMiddle.SetDataGridProps(value, storage);
            return this;
        }

        public ColumnHandler[] GetAllColumnHandlers() { return calcMiddle.GetAllColumnHandlers(); }

        #region Private
        private void CreateCommands() {
            ShowGroup = Analytic31Command.CreateCommand(
                a => {
                    // The toggle goes through IsGroup's setter, which reloads the tables, and
                    // Refresh then lets the command pick up the new state.
                    calcMiddle.IsGroup = !calcMiddle.IsGroup;
                    ShowGroup.Refresh();
                },
                a => true,
                () => calcMiddle.IsGroup, 
                "XIcon", "SumExIcon", "XDisabledIcon", "SumExDisabledIcon", 
                Properties.Resources.ResultTableEx_CreateCommands_Отобразить_по_группам, 
                Properties.Resources.ResultTableEx_CreateCommands_Отобразить_по_компонентам);
        }
        
        /// <summary>
        /// Built once in the constructor and uses the inner control's IsGroup as its on/off state.
        /// </summary>
        public IAnalytic31Command ShowGroup { get; private set; }
        
        #endregion
    }
}
