/*
 * Path-keyed registry of leaf wrappers whose Add ignores a key that is already present, so the
 * first wrapper registered for a path is kept and no exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class PropertyStorage : Dictionary<string, IPropertyWrapper>
  {
    public new void Add(string key, IPropertyWrapper value)
    {
      if (Keys.Contains(key))
      {
        return;
      }

      base.Add(key, value);
    }
  }
}
