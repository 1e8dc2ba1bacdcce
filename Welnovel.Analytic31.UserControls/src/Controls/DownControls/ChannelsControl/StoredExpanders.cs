/*
 * Remembers whether a channel group's expander is open. The setter raises the IsExpanded
 * notification on every assignment, even when the value is unchanged.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class StoredExpanders : BasePropertyChanged
    {
        public StoredExpanders(ChannelGroup group)
        {
            Group = group;
        }

        public ChannelGroup Group { get; private set; }

        private bool _isExpanded;
        
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set 
            { 
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
    }
}
