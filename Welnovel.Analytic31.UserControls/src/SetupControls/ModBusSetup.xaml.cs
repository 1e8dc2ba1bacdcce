/*
 * Code-behind for a setup view that exposes a ModBus property for callers to assign; Dispose only
 * clears the content of the XAML-defined contentControl.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Логика взаимодействия для ModBusSetup.xaml
    /// </summary>
    public partial class ModBusSetup : IDisposable
    {
        public ModBusSetup()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            contentControl.Content = null;
        }

        #region Properties

        public CommonClasses.ModBus ModBus { get; set; }

        #endregion
    }
}
