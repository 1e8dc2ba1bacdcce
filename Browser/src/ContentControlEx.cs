/*
 * Wraps ContentControl so that its Content property forwards to the base property, and adds a
 * handler that paints hosted Control content white, logging any failure instead of rethrowing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;

namespace Browser
{
    public class ContentControlEx : ContentControl
    {
        private object _content;

        public ContentControlEx() : base()
        {
        }


        void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var control = Content as Control;
                // Content that is not a Control, such as a string or a plain element, has no
                // Background and is left unchanged.
                if (control == null)
                {
                    return;
                }

                control.Background = new SolidColorBrush(Colors.White);
            }
            catch (Exception ex)
            {
                StaticLog.LogError("ContentControlEx OnLoaded error: $" + ex.Message);
            }
        }

        /// <summary>
        /// The new modifier hides the base property, so code holding a ContentControl reference
        /// skips this accessor but still reads and writes the same base value.
        /// </summary>
        public new object Content
        {
            get { return base.Content; }
            set
            {
                base.Content = value;
            }
        }
    }
}
