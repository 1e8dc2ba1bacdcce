/*
 * Shows the mode configuration list of the chromatogram reached through the control's data
 * context. A non-null DataContext is handed to the ChromatogramBind. Its Changed event calls
 * Update only when the chromatogram itself is reported as changed. Update then fills the viewer
 * either with the chromatogram's configuration list or with an empty list.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
    public partial class Config : IAnalytic31ViewControl
    {
        private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();

        public Config()
        {
            InitializeComponent();

            ShowCaption = true;

            _chromatogramBind.Changed += ChromatogramBindChanged;
        }

        public ChromatogramBind ChromatogramBind
        {
            get { return _chromatogramBind; }
        }

        private void ChromatogramBindChanged(object obj, string name)
        {
            // Both names are matched because the chromatogram can be reported either directly or
            // through its package; changes under any other name leave the list as it is.
            if (name == "Chromatogram" || name == "ChromatogramPackage.Chromatogram")
            {
                Update();
            }
        }

        /// <summary>
        /// заголовок списка
        /// </summary>
        public bool ShowCaption { get; set; }

        protected void Update()
        {
            var chromatogram = _chromatogramBind.Chromatogram;
            // An empty list, not null, is assigned when there is no chromatogram or no instrument,
            // so the viewer always holds a list.
            if (chromatogram == null || String.IsNullOrEmpty(chromatogram.Instrument))
            {
                viewer.Items = new List<String>();
                return;
            }
            viewer.Items = chromatogram.GetModeConfigList(true);
        }

        private void UserControlDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext is ignored, so the binding made for the previous data context
            // stays in place.
            if (DataContext == null)
                return;

            _chromatogramBind.Bind(DataContext);
        }
    }
}
