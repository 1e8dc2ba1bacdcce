/*
 * Lets the Up and Down keys step the attached view through every ViewType value, wrapping at both
 * ends. The constructor caches the enum values and registers the selector element in shared
 * storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.LeftControlControls
{
    /// <summary>
    /// Логика взаимодействия для ViewControl.xaml
    /// </summary>
    public partial class ViewControl : UserControl
    {
        private IAnalytic31View _view;
        
        private readonly List<ViewType> _viewTypeValues;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ViewControl"/>
        /// </summary>
        [Localizable(false)]
        public ViewControl()
        {
            InitializeComponent();
            // Enum.GetValues returns the values sorted by underlying number, which sets the
            // cycling order.
            _viewTypeValues = ((ViewType[]) Enum.GetValues(typeof (ViewType))).Cast<ViewType>().ToList();
            eSelector.RegisterIn(Storage.UniversalStorage, Prefixs.Extension + "_Selector"); 
        }

        /// <summary>
        /// Раскрывает событие <see cref="UIElement.PreviewKeyDown"/>
        /// </summary>
        /// <param name="e">Параметры события</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // With no view attached, arrow keys pass through untouched.
            if (_view != null)
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    e.Handled = true;
                    var ind = _viewTypeValues.IndexOf(_view.ViewType);
                    // Adding Count-1 then taking the modulo steps back without going negative:
                    // with 3 values, Up from index 0 gives (0+2)%3 = 2, and Down from 2 gives 3%3
                    // = 0.
                    ind += e.Key == Key.Down ? 1 : _viewTypeValues.Count - 1;
                    ind %= _viewTypeValues.Count;
                    _view.ViewType = _viewTypeValues[ind];
                }
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
