/*
 * Copies a source parameter's Assigned value into this set's copy once it appears. A copy added
 * with no Assigned value subscribes to its source, and the first non-null Assigned on the source
 * is written into the copy.
 */
using System.ComponentModel;
using Welnovel.Panel.Common;

namespace Welnovel.Periphery.TDS2
{
    public abstract class TdsClonedParamsSet : TdsParamsSet
    {
        protected override void OnParamAdded(Param param, Param originalParam)
        {
            if (param.Assigned == null)
            {
                originalParam.PropertyChanged += OriginalParamPropertyChanged;
            }
        }

        private void OriginalParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Assigned") return;
            var pm = sender as Param;
            if (pm == null) return;
            if (pm.Assigned == null) return;
            // The copy is found by the source's Id, because AddParam builds each copy with the
            // same device id, number and param id.
            var p = Instrument.Params[pm.Id];
            if (p == null) return;
            p.Assigned = pm.Assigned;
            // After unsubscribing, later changes to the source's Assigned no longer reach this
            // set.
            pm.PropertyChanged -= OriginalParamPropertyChanged;
        }
    }
}
