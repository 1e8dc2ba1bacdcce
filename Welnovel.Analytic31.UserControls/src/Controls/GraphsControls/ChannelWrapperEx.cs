/*
 * Wraps a chromatogram Channel for chart display, taking its colour and visibility from the
 * project's per-channel ChannelSettings. The constructor subscribes through weak events to the
 * channel's Name changes and to every property change of the settings. ReceiveWeakEvent routes
 * each notification by sender. A channel rename rebuilds the display name on the GUI thread. A
 * settings Color change recolours the series unless BlockColorChange is set, and an IsVisible
 * change is re-raised to this wrapper's own listeners.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    public class ChannelWrapperEx : ChannelWrapper, IWeakEventListener, IDisposable
    {
        private readonly ChannelSettings _settings;
        public const String IsVisibleStr = "IsVisible";

        public ChannelWrapperEx( Channel channel, ProjectSettingsUI projectSettings ) : base( channel )
        {
            _settings = projectSettings.GetChannelSettings( channel );

            PropertyChangedEventManager.RemoveListener( channel, this, "Name" );
            PropertyChangedEventManager.AddListener(     channel, this, "Name" );

            UpdateName();
            Color = _settings.Color;

            // An empty property name makes the manager deliver every property change of the
            // settings, not just one.
            PropertyChangedEventManager.RemoveListener( _settings, this, string.Empty );
            PropertyChangedEventManager.AddListener(     _settings, this, string.Empty );
        }        

        public Channel Channel
        {
            get { return ( ( IChannelWrapper )this ).Channel; }
        }

        /// <summary>
        /// Appends the response unit when there is one: name "TIC" with unit "mV" gives "TIC, mV";
        /// an empty or null unit gives just "TIC".
        /// </summary>
        private void UpdateName()
        {
            var ch = Channel;
            Name = String.IsNullOrEmpty( ch.ResponseUnit ) ? ch.Name : String.Format( "{0}, {1}", ch.Name, ch.ResponseUnit );
        }

        /// <summary>
        /// Used when the sender is an Extra: name "TIC" and extra value "5" give "TIC | 5".
        /// </summary>
        private void SetupName( Extra extra )
        {
            Name = Channel.Name + " | " + extra.Value;
        }

        public int Number { get; set; }
        public bool BlockColorChange { get; set; }
        /// <summary>
        /// Visibility lives in the shared settings object, not in the wrapper; equal values return
        /// early so no redundant change notification is raised.
        /// </summary>
        public bool IsVisible
        {
            get { return _settings.IsVisible; }
            set
            {
                if ( _settings.IsVisible == value )
                {
                    return;
                }

                _settings.IsVisible = value;
                RaisePropertyChanged( IsVisibleStr );
            }
        }

        public void UpdateColor()
        {
           Color = _settings.Color;
        }

        /// <summary>
        /// Changes only the drawn colour and leaves the settings alone; UpdateColor restores the
        /// settings colour, and BlockColorChange keeps a temporary colour from being overwritten by
        /// settings changes.
        /// </summary>
        public void SetupTempColor( Color color )
        {
            Color = color;
        }

        /// <summary>
        /// Checks the sender type first, so channel and Extra notifications never reach the
        /// property-name switch. It returns false only when the arguments are not
        /// PropertyChangedEventArgs.
        /// </summary>
        public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
        {
            if ( sender is Extra )
            {
                GuiUtils.InvokeInGui( () => SetupName( ( Extra )sender ) );
                return true;
            }

            if ( sender is Channel )
            {
                GuiUtils.InvokeInGui( UpdateName );
                return true;
            }

            var par = e as PropertyChangedEventArgs;
            if ( par == null )
            {
                return false;
            }

            String name = par.PropertyName;

            // Other settings properties are ignored but still reported as handled.
            switch ( name )
            {
                case "Color":
                    if ( !BlockColorChange )
                    {
                        Color = _settings.Color;
                    }
                    break;

                case IsVisibleStr:
                    RaisePropertyChanged( IsVisibleStr );
                    break;
            }

            return true;
        }

        /// <summary>
        /// Detaches only the settings listener; the channel's Name listener stays registered.
        /// </summary>
        public void Dispose()
        {
            PropertyChangedEventManager.RemoveListener( _settings, this, string.Empty );
        }
    }
}
