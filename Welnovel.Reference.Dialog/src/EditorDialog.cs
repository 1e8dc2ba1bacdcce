using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welnovel.Reference.Dialog.Helpers;

namespace Welnovel.Reference.Dialog
{
    /// <summary>
    /// Вызов обёртки редактора вещества.
    /// </summary>
    public static class EditorDialog
    {
        /// <summary>
        /// Вызов окна редактора (открытия окна) для заданной ссылочной характеристики.
        /// </summary>
        /// <param name="referenceName">Наименование ссылочной характеристики.</param>
        /// <param name="owner">Принадлежащее окно.</param>
        public static void OpenDialog(string referenceName, Window owner)
        {
            // The dialog is modal; each overload returns only after the window is closed.
            MainWindow wnd = new MainWindow(false) {Owner = owner, InitialReferencePath = referenceName};
            wnd.ShowDialog();
        }

        /// <summary>
        /// Вызов окна редактора (открытия окна) для заданной ссылочной характеристики, с заданным компонентом текущего.
        /// </summary>
        /// <param name="referenceName">Наименование ссылочной характеристики.</param>
        /// <param name="component">Наименование компонента.</param>
        /// <param name="owner">Принадлежащее окно.</param>
        public static void OpenDialog(string referenceName, string component, Window owner)
        {
            MainWindow wnd = new MainWindow(false) { Owner = owner, InitialReferencePath = referenceName, InitialComponent = component };
            wnd.ShowDialog();
        }

        /// <summary>
        /// Вызов окна редактора (открытия окна) для заданной ссылочной характеристики, внешнего помещения информации и презапоминания, при необходимости.
        /// </summary>
        /// <param name="referenceName">Наименование ссылочной характеристики.</param>
        /// <param name="package">Внешний пакет.</param>
        /// <param name="saveAction">Действие жесткой перезаписи, необходимо для использования ReferenceMonitor</param>
        /// <param name="owner">Принадлежащее окно.</param>
        /// <param name="referenceVerifier">Функциия для проверки валидности текущей ссылочной характеристики.</param>
        public static void OpenDialog(string referenceName, ReferencePackage package, SaveReferenceAction saveAction, Window owner, Func<bool> referenceVerifier = null)
        {
            // This overload gives the window a ready reference built over the caller's package,
            // marks it not copyable, and passes the save action on to the window.
            MainWindow wnd = new MainWindow(false) { Owner = owner, IsNotCopyable = true, ExternalSaveAction = saveAction, InitialReferencePath = referenceName, CurrentReference = new Helpers.ReferenceWrapper(referenceName, package, null, referenceVerifier, null) };
            wnd.ShowDialog();
        }

        /// <summary>
        /// Вызов окна редактора (открытия окна) для заданной ссылочной характеристики с информацией об открытой папке, внешнего помещения информации и презапоминания, при необходимости.
        /// </summary>
        /// <param name="package">Внешний пакет.</param>
        /// <param name="folder">Внешние данные о папке.</param>
        /// <param name="referenceName">Наименование ссылочной характеристики.</param>
        /// <param name="owner">Принадлежащее окно.</param>
        /// <param name="component">Текущий компонент.</param>
        /// <param name="referenceVerifier">Функциия для проверки валидности текущей ссылочной характеристики.</param>
        public static void OpenDialog(ReferencePackage package, string folder, string referenceName, Window owner, string component = null, Func<bool> referenceVerifier = null)
        {
            // This overload sets the folder in both the window and the wrapper, so both see the
            // same folder.
            MainWindow wnd = new MainWindow(folder, new Helpers.ReferenceWrapper(referenceName, package, folder, referenceVerifier, null)) { Owner = owner, InitialReferencePath = referenceName, InitialComponent = component };
            wnd.ShowDialog();
        }

        /// <summary>
        /// Вызов окна редактора (открытия окна) для заданной ссылочной характеристики с информацией об открытой папке, внешнего помещения информации и презапоминания, при необходимости.
        /// </summary>
        /// <param name="package">Внешний пакет.</param>
        /// <param name="embeddedName">Имя с сохранёнными настройками из Externals.</param>
        /// <param name="folder">Внешние данные о папке.</param>
        /// <param name="referenceName">Наименование ссылочной характеристики.</param>
        /// <param name="owner">Принадлежащее окно.</param>
        /// <param name="component">Текущий компонент.</param>
        /// <param name="componentInitializer">Функция для инициализации компонента ссылочной характеристики.</param>
        /// <param name="referenceVerifier">Функция для проверки валидности текущей ссылочной характеристики.</param>
        /// <param name="tables">Какие таблицы показывать.</param>
        /// <param name="columns">Какие колонки данных показывать в таблицах.</param>
        /// <param name="tableOrder">Порядок отображения вкладок со свойствами компонентов при выборе компонента</param>
        /// <param name="preSortedColumn">Колонка в таблице, по которой ссылочная характеристика сортируеться при первом отображении в редакторе вещества</param>
        public static void OpenDialog(ReferencePackage package, string embeddedName, string folder, string referenceName, Window owner, string component = null, Action<Component> componentInitializer = null, Func<bool> referenceVerifier = null, Tables tables = Tables.All, Columns columns = Columns.All,List<String> tableOrder = null,string preSortedColumn = "")
        {
            // The visibility settings are written to the shared application settings before the
            // window is created, so the new window reads them. They persist for later dialogs
            // until another call to this overload rewrites them.
            AdjustTablesVisibility(tables);
            AdjustColumnsVisibility(columns);
            // The wrapper is built from embeddedName, not from referenceName; referenceName is
            // only the initial path to open.
            MainWindow wnd = new MainWindow(folder, new ReferenceWrapper(embeddedName,package,folder,referenceVerifier,tableOrder)) { Owner = owner, InitialReferencePath = referenceName, InitialComponent = component, ComponentInitializer = componentInitializer,PreSortedColumn = preSortedColumn,TableOrder = tableOrder};
            wnd.ShowDialog();
        }

        private static void AdjustTablesVisibility(Tables tables)
        {
            // Each table is shown only when its flag is set in tables; the default Tables.All
            // shows all of them.
            Properties.Settings.Default.TableAbsoluteDensityVisibility = tables.ToVisibility(Tables.AbsoluteDensity);
            Properties.Settings.Default.TableAddFactorVisibility = tables.ToVisibility(Tables.AddFactor);
            Properties.Settings.Default.TableCompressFactorVisibility = tables.ToVisibility(Tables.CompressFactor);
            Properties.Settings.Default.TableFugacityVisibility = tables.ToVisibility(Tables.Fugacity);
            Properties.Settings.Default.TableHighCombastionHeatVisibility = tables.ToVisibility(Tables.HighCombastionHeat);
            Properties.Settings.Default.TableLowCombastionHeatVisibility = tables.ToVisibility(Tables.LowCombastionHeat);
            Properties.Settings.Default.TableSensivityVisibility = tables.ToVisibility(Tables.Sensitivity);
            Properties.Settings.Default.TemperaturesToPressuresVisibility = tables.ToVisibility(Tables.TemperatureToPress);
            Properties.Settings.Default.ExtrasTableVisibility = tables.ToVisibility(Tables.Extra);
        }

        private static Visibility ToVisibility(this Tables tables, Tables flag)
        {
            if (tables.HasFlag(flag))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        private static void AdjustColumnsVisibility(Columns columns)
        {
            // Each Columns flag drives two settings, the grid column and the matching parameter
            // field, so both appear or hide together.
            Properties.Settings.Default.ColumnAcentricityCoeffVisibility = columns.ToVisibility(Columns.AcentricityCoeff);
            Properties.Settings.Default.ParamAcentricityFactorVisibility = columns.ToVisibility(Columns.AcentricityCoeff);

            Properties.Settings.Default.ColumnBoilingTemperatureVisibility = columns.ToVisibility(Columns.BoilingTemperature);
            Properties.Settings.Default.ParamBoilingTemperatureVisibility = columns.ToVisibility(Columns.BoilingTemperature);

            Properties.Settings.Default.ColumnFormulaVisibility = columns.ToVisibility(Columns.Formula);
            Properties.Settings.Default.ParamChamicalTextVisibility = columns.ToVisibility(Columns.Formula);

            Properties.Settings.Default.ColumnIndexVisibility = columns.ToVisibility(Columns.Index);
            Properties.Settings.Default.ParamIndexVisibility = columns.ToVisibility(Columns.Index);

            Properties.Settings.Default.ColumnMolarMassVisibility = columns.ToVisibility(Columns.MolarMass);
            Properties.Settings.Default.ParamMolarMassVisibility = columns.ToVisibility(Columns.MolarMass);

            Properties.Settings.Default.ColumnNameVisibility = columns.ToVisibility(Columns.Name);
            Properties.Settings.Default.ParamSynonymsVisibility = columns.ToVisibility(Columns.Name);

            // All four octane settings follow the single OctaneNumberMotor flag.
            Properties.Settings.Default.ColumnOctaneNumberMotorVisibility = columns.ToVisibility(Columns.OctaneNumberMotor);
            Properties.Settings.Default.ParamOctaneNumberMotorVisibility = columns.ToVisibility(Columns.OctaneNumberMotor);
            Properties.Settings.Default.ColumnOctaneNumberVisibility = columns.ToVisibility(Columns.OctaneNumberMotor);
            Properties.Settings.Default.ParamOctaneNumberVisibility = columns.ToVisibility(Columns.OctaneNumberMotor);

            Properties.Settings.Default.ColumnVapourPressureVisibility = columns.ToVisibility(Columns.VapourPressure);
            Properties.Settings.Default.ParamVapourPressureVisibility = columns.ToVisibility(Columns.VapourPressure);            

            // This setting name has no Visibility suffix, but it takes the same Visibility value
            // as the others.
            Properties.Settings.Default.ColumnCarbonAtomsNumber = columns.ToVisibility(Columns.CarbonAtomsNumber);
            Properties.Settings.Default.ParamCarbonAtomsNumberVisibility = columns.ToVisibility(Columns.CarbonAtomsNumber);

            Properties.Settings.Default.ColumnCriticalPressureVisibility = columns.ToVisibility(Columns.CriticalPressure);
            Properties.Settings.Default.ParamCriticalPressureVisibility = columns.ToVisibility(Columns.CriticalPressure);

            Properties.Settings.Default.ColumnCriticalTemperatureVisibility = columns.ToVisibility(Columns.CriticalTemperature);
            Properties.Settings.Default.ParamCriticalTemperatureVisibility = columns.ToVisibility(Columns.CriticalTemperature);
        }

        private static Visibility ToVisibility(this Columns columns, Columns flag)
        {
            // HasFlag is true when every bit of flag is set, so a combined flag counts only if all
            // its parts are present.
            if (columns.HasFlag(flag))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
    }
}
