/*
 * Multi-value converter that turns a method identifier into its display name by searching a
 * collection of modes. The first bound value is the identifier and the second is the collection,
 * either LASModes or LASUserModes. Null comes back when the identifier is not a string, the
 * collection is of another type, or no entry matches.
 */
using System;
using System.Globalization;
using System.Linq;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.Periphery.LAS2.UI.ColumnControl
{
    internal class ModeConverter : MultiConverterBase<ModeConverter>
    {
      public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        var value = values[0] as string;
        if (value == null)
        {
          return null;
        }
        var modes = values[1] as LASModes;
        if (modes != null)
        {
          // FirstOrDefault means that if identifiers repeat, the earliest entry's name is
          // returned.
          var method = modes.FirstOrDefault(m => m.MethodId == value);
          if (method != null)
          {
            return method.MethodName;
          }
          return null;
        }
        var userModes = values[1] as LASUserModes;
        if (userModes != null)
        {
          var method = userModes.FirstOrDefault(m => m.MethodId == value);
          if (method != null)
          {
            return method.MethodName;
          }
          return null;
        }
        return null;
      }
    }

}
