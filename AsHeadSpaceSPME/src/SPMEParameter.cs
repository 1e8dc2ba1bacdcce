/*
 * Exposes one side of a Param as an IParameter: Id holds the SPMEParamId as an int, and
 * ObjectValue reads and writes through the delegates given at construction, so one Param can back
 * both its measured and its controlled id.
 */
#region Using Directives

using System;
using Welnovel.Common.CadrWrapper;
using Welnovel.Panel.Common;

#endregion

namespace AsHeadSpaceSPME {
  public class SPMEParameter: IParameter {
    #region Constructors

    public SPMEParameter(Param param, SPMEParamId id, Func<Param, Object> getter, Action<Param, Object> setter) {
      _param = param;
      Id = (int)id;
      _getter = getter;
      _setter = setter;
    }

    #endregion

    #region Properties

    public int Id {
      get;
      private set;
    }

    public object ObjectValue {
      get {
        return _getter(_param);
      }
      set {
        _setter(_param, value);
      }
    }

    #endregion

    #region Fields

    private readonly Param _param;
    private readonly Func<Param, object> _getter;
    private readonly Action<Param, object> _setter;

    #endregion
  }
}
