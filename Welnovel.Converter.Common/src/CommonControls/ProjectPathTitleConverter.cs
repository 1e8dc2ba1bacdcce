/*
 * Value converter that turns a bound project path into a title, showing the SelectProjectOrFolder
 * resource string when there is no path.
 */
namespace Welnovel.Converter.Common.CommonControls {
    using System;
    using System.Globalization;

    class ProjectPathTitleConverter : ConverterBase<ProjectPathTitleConverter> {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The as cast gives null for any non-string value, so such values also get the
            // resource text.
            var path = value as String;

            if(String.IsNullOrEmpty(path)) {
                return Properties.Resources.SelectProjectOrFolder;
            }
            else {
                return path;
            }
        }
    }
}
