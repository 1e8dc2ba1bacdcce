/*
 * Holds two values meant for binding, an end time and a vial-error flag, as WPF dependency
 * properties with defaults 0 and false. ASModelHelper exposes one shared instance. As a
 * DependencyObject, it is tied to the thread that created it, which is the thread that first
 * touched ASModelHelper.
 */
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class Helper : DependencyObject, INotifyPropertyChanged
    {
        [Localizable(false)]
        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime", typeof (int), typeof (Helper), new PropertyMetadata(0));

        public static readonly DependencyProperty HaveVialErrorProperty =
            DependencyProperty.Register("HaveVialError", typeof (bool), typeof (Helper), new PropertyMetadata(false));

        /// <summary>
        /// These CLR wrappers only call GetValue and SetValue. Bindings and styles go through the
        /// property system and bypass the wrappers, so logic added here would not run for them.
        /// </summary>
        public int EndTime
        {
            get { return (int) GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public bool HaveVialError
        {
            get { return (bool) GetValue(HaveVialErrorProperty); }
            set { SetValue(HaveVialErrorProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
