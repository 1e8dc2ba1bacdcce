/*
 * Exposes the ASTM D2425 settings edit control to the host through IExtensionSettingsEditor. A
 * single control is created on the first read of SettingsEditControl and reused; View,
 * GetSettingsEditControl and RegisterIn all go through that property, so whichever is called first
 * creates it. At creation the editor subscribes to the control's DataValidChanged and re-raises it
 * as its own event, so hosts subscribe to the editor, not the control.
 */
using System;
using System.Windows.Controls;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ASTMD2425.SettingsEdit
{
    public class ASTMD2425SettingsEditor: IExtensionSettingsEditor
    {
        #region IControl

        #region Settings edit control

        private ASTMD2425SettingsEditControl _settingsEditControl;

        #endregion // Settings edit control

        #region Sources

        public void Refresh()
        {
            
        }

        #endregion

        #region Settings edit control

        public  ASTMD2425SettingsEditControl  SettingsEditControl
        {
            get
            {
                // The null check makes creation happen once; later reads return the same control.
                return _settingsEditControl ?? (_settingsEditControl = CreateSettingsEdit());

            }
                      
        }

        private ASTMD2425SettingsEditControl CreateSettingsEdit()
        {
           
                var control = new   ASTMD2425SettingsEditControl();           

                // The editor's event is read when the control raises it, so handlers added to the
                // editor after the control was created still receive the value.
                control.DataValidChanged += b =>
                                        {
                                            Action<bool> handler = DataValidChanged;
                                            if (handler != null) handler(b);
                                        };                       
                    

                return control;           

        }

        #endregion // Settings edit control

        #endregion // IControl

        #region IExtensionSettingsEditor

        #region IControl members

        public string IdCalculation
        {
            // A constant string that does not touch the control, so reading it never creates one.
            get { return "Welnovel.Analytic31.ASTMD2425";}
        }

        public IAnalytic31View View
        {
            get
            {
                 // The view is stored on the control, not on the editor; getting or setting it
                 // creates the control if needed.
                 return  SettingsEditControl.View;
              
            }
            set
            {
                SettingsEditControl.View = value;
            }
        
        } 

        #endregion

        public object GetSettingsEditControl()
        {
            
             return SettingsEditControl;
            
        }

        public event Action<bool> DataValidChanged;

        public void RegisterIn(UniversalStorage storage)
        {
            // Passes the storage to the control's RegisterIn, creating the control first if it
            // does not exist yet.
            SettingsEditControl.RegisterIn(storage);
        }        

        #endregion
    }
}
