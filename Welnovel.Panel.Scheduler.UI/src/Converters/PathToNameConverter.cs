/*
 * Converts a path string to its file name without the extension; a null or non-string value
 * becomes an empty string, so the binding never receives null.
 */
using System;
using System.Globalization;
using System.IO;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.Converters
  {
  class PathToNameConverter : ConverterBase<PathToNameConverter>
    {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // Example: a value of "C:\data\run.seq" gives "run".
        return Path.GetFileNameWithoutExtension(value as string ?? string.Empty);
      }
    }
  }
