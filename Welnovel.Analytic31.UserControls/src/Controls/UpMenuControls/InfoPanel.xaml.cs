/*
 * Builds a read-only strip of labelled fields for the chromatogram held in the DataContext. A
 * ChromatogramBind tracks that context, and both a context change and its Changed event lead to
 * Rebuild. Rebuild clears the grid and lays out one bold label plus one editor for each visible
 * info field, ordered by Order. The _isRebuilding flag keeps Changed from rebuilding again while a
 * context change is already rebuilding. Update lets callers force the same rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using PassportValueType = Welnovel.Analytic31.CommonClasses.PassportValueType;

namespace Welnovel.Analytic31.UserControls.Controls.UpMenuControls
{
    /// <summary>
    /// Interaction logic for InfoPanel.xaml
    /// </summary>
    public partial class InfoPanel
    {
        private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
        /// <summary>
        /// Set only around Bind and Rebuild in the DataContext handler; while true, Changed
        /// notifications are ignored, so one context change yields one rebuild.
        /// </summary>
        private bool _isRebuilding;



        private GridLength GLAuto = new GridLength(1, GridUnitType.Auto);
        private GridLength GLStar = new GridLength(1, GridUnitType.Star);
        /// <summary>
        /// Width of the spacer column inserted between two field columns.
        /// </summary>
        private GridLength GlDelta = new GridLength(5, GridUnitType.Pixel);
        /// <summary>
        /// Disposed and nulled at the start of each Rebuild, then replaced; while null,
        /// UpdateComboboxWithStoredValues does nothing.
        /// </summary>
        private ComboBoxControlerEx[] _controllers;


        /// <summary>
        /// Editors created by the latest Rebuild, cleared before each new layout.
        /// </summary>
        private readonly List<UIElement> _elements = new List<UIElement>();

        public InfoPanel()
        {
            InitializeComponent();
            DataContextChanged += InfoPanelDataContextChanged;
            _chromatogramBind.Changed += ChromatogramBindChanged;
        }

        private void InfoPanelDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _isRebuilding = true;
            _chromatogramBind.Bind(DataContext);
            Rebuild();
            _isRebuilding = false;
        }

        private void ChromatogramBindChanged(object arg1, string arg2)
        {
            if (_isRebuilding) return;
            Rebuild();
        }


        public PassportFields PassportFields
        {
            get { return Storage.ProjectSettings.PassportFields; }
        }

        public InfoFields InfoFields { get { return Storage.ProjectSettings.InfoFields; } }
        public void UpdateComboboxWithStoredValues()
        {
            if (_controllers == null) return;
            foreach (var ctrl in _controllers)
            {
                ctrl.UpdateItems(true);
            }

        }
        private void Rebuild()
        {
            DisposeControlers();
            var grid = grd;
            var children = grd.Children;
            // Set before the null check, so the grid's bindings follow the current chromatogram,
            // or null.
            grd.DataContext = _chromatogramBind.Chromatogram;
            children.Clear();

            var record = _chromatogramBind.Chromatogram;
            if (record == null)
            {
                children.Add(FieldsHelper.CreateTextBlock(Properties.Resources.InfoPanel_Rebuild_Информационная_панель));
                return;
            }
            PassportFields.CheckUserFields(record);
            // Rows persist across rebuilds and are added only once; only the columns are rebuilt
            // each time.
            if (grid.RowDefinitions.Count == 0)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GLAuto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GLAuto });
            }

            grid.ColumnDefinitions.Clear();



            var fields =
                InfoFields.Fields.Where(a => a.IsVisible).OrderBy(a => a.Order).ToList();
            // No visible fields shows the same placeholder caption as a missing chromatogram.
            if (!fields.Any())
            {
                children.Add(FieldsHelper.CreateTextBlock(Properties.Resources.InfoPanel_Rebuild_Информационная_панель));
                return;
            }
            var columnAdd = 0;
            var columnEditor = 2;
            var columnPosition = 0;

            _elements.Clear();
            var controllers = new List<ComboBoxControlerEx>();
            foreach (var pass in fields)
            {
                var path = pass.FullPath;
                var vt = pass.ValueType;
                // An Auto type is resolved here: fixed fields read it from the record at their
                // path; others infer it from the default value, a Double or DateTime default
                // giving that type and anything else String, and store it on the field.
                if (vt == PassportValueType.Auto)
                {
                    if (pass.IsFixed)
                    {
                        vt = PassportField.GetType(path, record);
                    }
                    else
                    {
                        var defValue = pass.DefaultValue;
                        if (defValue is Double) vt = PassportValueType.Double;
                        else if (defValue is DateTime) vt = PassportValueType.DateTime;
                        else
                            vt = PassportValueType.String;
                        pass.SetValueType(vt);

                    }

                }
                // Fields of type None are skipped without taking a column, so columnPosition does
                // not advance.
                if (vt == PassportValueType.None)
                    continue;
                // Each field gets an Auto column, preceded by a spacer from the second field on:
                // the first field sits in column 0, a spacer in 1, the second in 2.
                if (columnPosition > 0)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GlDelta });
                }
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GLAuto });

                var textblk = (TextBlock)FieldsHelper.CreateTextBlock(pass.Name);
                textblk.FontWeight = FontWeights.Bold;
                textblk.Tag = pass;
                textblk.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetRow(textblk, columnAdd);
                Grid.SetColumn(textblk, columnPosition);
                children.Add(textblk);
                FrameworkElement ui = null;


                // The editor is a TextBlock bound through its Text property to the field path, so
                // values are shown, not edited.
                ui = FieldsHelper.AddEditor(children, new TextBlock(), TextBlock.TextProperty, path, columnEditor,
                    columnPosition);

                if (ui != null)
                {
                    _elements.Add(ui);
                    FieldsHelper.SetupGLPElements(ui, path);
                }

                FieldsHelper.SetupReadOnly(ui, pass);
                columnPosition += 2;
            }

            _controllers = controllers.ToArray();
        }

        private void DisposeControlers()
        {
            if (_controllers == null) return;
            foreach (var controller in _controllers)
            {

                controller.Dispose();
            }
            _controllers = null;
        }

        public void Update()
        {
            Rebuild();
        }
    }

}
