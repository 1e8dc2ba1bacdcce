/*
 * Decodes a device data frame into parameter values: buffers of at least 14 bytes go, minus their
 * first 2 bytes, to one shared SPMETempCadr, which writes into the collection; shorter or failing
 * input returns false.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Common.CadrWrapper;

#endregion

namespace AsHeadSpaceSPME {
  public static class SPMECadrParser {
    #region Methods: Public

    public static bool ParseTempCadr(byte[] data, IEnumerable<IParameter> collection) {
      try {
        if(data.Length >= 14) {
          tempCadr.GetDataFrom(data.Skip(2).ToArray());
          tempCadr.SetValuesToCollection(collection);
          return true;
        }
        return false;
      }
      catch(Exception) {
        return false;
      }
    }

    #endregion

    #region Fields

    private static SPMETempCadr tempCadr = new SPMETempCadr();

    #endregion
  }
}
