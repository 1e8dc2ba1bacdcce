/*
 * Lays out the six values of the temperature frame in a fixed order, temperatures with multiplier
 * 10 and shaker speeds with 1. CreateWorkArray runs after all of them are added.
 */
#region Using Directives

using Welnovel.Common.CadrWrapper;

#endregion

namespace AsHeadSpaceSPME {
  public class SPMETempCadr: Cadr {
    #region Constructors

    public SPMETempCadr() {
      const int Multiple = 10;
      Add(new ShortDoubleParameter(SPMEParamId.CleanTempSet, Multiple));
      Add(new ShortDoubleParameter(SPMEParamId.CleanTemp, Multiple));
      Add(new ShortDoubleParameter(SPMEParamId.ThermoTempSet, Multiple));
      Add(new ShortDoubleParameter(SPMEParamId.ThermoTemp, Multiple));
      Add(new ShortDoubleParameter(SPMEParamId.ShakerSpeedSet, 1));
      Add(new ShortDoubleParameter(SPMEParamId.ShakerSpeed, 1));
      CreateWorkArray();
    }

    #endregion
  }
}
