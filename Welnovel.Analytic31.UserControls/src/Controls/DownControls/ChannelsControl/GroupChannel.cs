/*
 * Groups channels under one ChannelGroup and keeps a three-state IsVisible for the group.
 * RecalcVisibility derives that state from the channels' settings without changing them. The
 * setter pushes a value down to every channel and wraps the loop in Update(true) and
 * Update(false).
 */
#region references

using System;
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class GroupChannel : BasePropertyChanged
    {
        internal const string IsVisibileStr = "IsVisible";

        public GroupChannel(ChannelGroup group)
        {
            Group = group;
            Channels = new List<ChannelEx>();
        }

        /// <summary>
        /// Raised with true before a batch of channel visibility changes and with false after it,
        /// even if the batch throws.
        /// </summary>
        public event Action<bool> Update;

        private void OnUpdate(bool flg)
        {
            Action<bool> handler = Update;
            if (handler != null)
            {
                handler(flg);
            }
        }

        public ChannelGroup Group { get; private set; }

        public List<ChannelEx> Channels { get; private set; }

        /// <summary>
        /// True when every channel is visible, null when visibility is mixed, and false when none
        /// are visible, which includes an empty list. For example, 2 visible and 1 hidden give
        /// null.
        /// </summary>
        public void RecalcVisibility()
        {
            int visibleCount = 0;
            int invisibleCount = 0;
            foreach (ChannelEx channelEx in Channels)
            {
                if (channelEx.Settings.IsVisible)
                {
                    visibleCount++;
                }
                else
                {
                    invisibleCount++;
                }
            }
            if (visibleCount == 0)
            {
                SetIsVisibile(false);
            }
            else if (invisibleCount == 0)
            {
                SetIsVisibile(true);
            }
            else
            {
                SetIsVisibile(null);
            }
        }

        private bool? _isVisible;

        public bool? IsVisible
        {
            get { return _isVisible; }
            set
            {
                // A null assignment is applied to the channels and stored as false. The channels
                // are updated before the property itself is set.
                var val = value ?? false;
                SetupVisibility(val);
                SetProperty(ref _isVisible, val, IsVisibileStr);
            }
        }

        private void SetupVisibility(bool value)
        {
            try
            {
                OnUpdate(true);
                foreach (var channelEx in Channels)
                {
                    channelEx.Settings.IsVisible = value;
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
            finally
            {
                OnUpdate(false);
            }
        }

        private void SetIsVisibile(bool? value)
        {
            SetProperty(ref _isVisible, value, IsVisibileStr);
        }
    }
}
