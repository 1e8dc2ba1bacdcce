/*
 * Presents a ServiceUI panel as a plugin page, hosting it as this control's content. The panel is
 * created for DagType.O2010 and connected to the given ASOldCommunication. The IPluginControl
 * members return fixed values: no commands, the control itself, a title from resources and black
 * title text. IsActive only stores its value and raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;
using System.Linq;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;

namespace Welnovel.Panel.Periphery.ASHeadSpace.UserControls
{
    public class ASHeadSpaceService : ContentControl, IPluginControl, INotifyPropertyChanged
    {
        private ServiceUI _service;

        private bool _isActive;

        /// <summary>
        /// The communication object is handed straight to the service panel, and this class keeps
        /// no other reference to it.
        /// </summary>
        public ASHeadSpaceService(ASOldCommunication communication)
        {
            _service = new ServiceUI(DagType.O2010);
            _service.OldCommunication = communication;
            Content = _service;
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                return Enumerable.Empty<IPluginCommand>();
            }
        }

        public FrameworkElement Control
        {
            get
            {
                return this;
            }
        }

        public string Title
        {
            get
            {
                return Properties.Resources.ASHeadSpaceService_Title_Сервисный_режим;
            }
        }
    
        public Brush TitleForeground
        {
            get
            {
                return Brushes.Black;
            }
        }

        /// <summary>
        /// Setting IsActive raises PropertyChanged even when the value does not change.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler into a local before the null check so that a subscriber removed at
        /// the same moment cannot cause a call on null.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
