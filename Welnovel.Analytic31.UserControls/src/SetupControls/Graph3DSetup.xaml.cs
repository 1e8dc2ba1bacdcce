/*
 * Pairs a 3D graph setup view, which holds a Graph3DSettings object for its markup, with a
 * converter that turns enum values into text through ConvertToString and passes every other value
 * through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.UserControls.Controls.PDA;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Interaction logic for Graph3DSetup.xaml
    /// </summary>
    public partial class Graph3DSetup : UserControl
    {
        public Graph3DSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This plain property raises no change notification, so it must be assigned before
        /// bindings read it.
        /// </summary>
        public Graph3DSettings Graph3DSettings { get; set; }
    }

    public class TagToString : ValueConverter
    {
        private static TagToString _instance;
        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public static TagToString Instance
        {
            get { return _instance ?? (_instance = new TagToString()); }
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enm = value as Enum;
            if(enm == null)
            {
                // Non-enum values, including null, come back unchanged.
                return value;
            }

            return enm.ConvertToString();
        }
    }
}
