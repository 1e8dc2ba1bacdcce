/*
 * Exposes the settings edit control to the host through IExtensionSettingsEditor. The control is
 * created lazily on first use, and View, RegisterIn and GetSettingsEditControl all go through it.
 * If the registry path names no existing database file, the control's content is replaced by a
 * message instead.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ExportMiddleToEnergy.Helpers;

namespace Welnovel.Analytic31.ExportMiddleToEnergy.SettingsEdit
{
    public class ExportMiddleToEnergySettingsEditor : IExtensionSettingsEditor, IControl
    {
        ExportMiddleToEnergySettingsEditControl _settingsEditControl;

        public void Refresh()
        {
            
        }

        public ExportMiddleToEnergySettingsEditControl SettingsEditControl
        {
            get
            {
                return _settingsEditControl ??
                       (_settingsEditControl = CreateSettingsEdit());
            }
        }

        /// <summary>
        /// Reads the same registry value that the control later uses to open its database.
        /// </summary>
        private ExportMiddleToEnergySettingsEditControl CreateSettingsEdit()
        {
            string databasePath = Registr.GetRegistrValue(@"\Welnovel\Energetic3", @"DataBase");

            var settingsEditControl = new ExportMiddleToEnergySettingsEditControl();

            // Forwards the control's validity changes to this editor's own DataValidChanged
            // subscribers.
            settingsEditControl.DataValidChanged += (b) =>
            {
                if (DataValidChanged != null)
                    DataValidChanged( b);
            };

            // A missing database file is logged and the normal editor content is replaced by a
            // text block showing the message; the control is still returned.
            if (!File.Exists(databasePath))
            {
                StaticLog.LogInfo(Welnovel.Analytic31.ExportMiddleToEnergy.SettingsEdit.Properties.Resources.EnergyProcess_DatabaseNotFound);
                settingsEditControl.Content = new TextBlock
                {
                    Text = Welnovel.Analytic31.ExportMiddleToEnergy.SettingsEdit.Properties.Resources.EnergyProcess_DatabaseNotFound,
                    FontSize = 14,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
            }

            return settingsEditControl;
        }

        public string IdCalculation
        {
            get { return "Welnovel.Analytic31.ExportMiddleToEnergy"; }
        }

        /// <summary>
        /// Both the getter and the setter create the control on first access if it does not exist
        /// yet.
        /// </summary>
        public IAnalytic31View View
        {
            get
            {
                return SettingsEditControl.View;
            }

            set
            {
                SettingsEditControl.View = value;
            }
        }

        public object GetSettingsEditControl()
        {
            return SettingsEditControl;
        }

        public event Action<bool> DataValidChanged;

        public void RegisterIn(UniversalStorage storage)
        {
            SettingsEditControl.RegisterIn(storage);
        }
    }
}
