/*
 * Method for the 18-vial autosampler: it supplies AS18CommonParameters and keeps the wash vials
 * offered before and after a run in step with the config's special-edition flag. The wash vials
 * are rebuilt on init and whenever the subscribed config reports a change.
 */
using System;
using System.Runtime.Serialization;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M18
{
    [DataContract]
    public class AS18Method : AS2MethodBase<AS18Config>
    {
        protected override CommonParameters CreateCommonParameters()
        {
            return new AS18CommonParameters();
        }

        protected override void Init()
        {
            base.Init();
            UpdateWashVials();
            Subscribe(Config);
        }

        protected SpecialVials[] CreateWashVials()
        {
            // Without a config there is no vial list.
            if (Config == null)
                return null;

            // The standard edition offers only A and M, the two vials CompileSolventWashing
            // handles there.
            if (!Config.IsSpecialEdition20)
                return new []{SpecialVials.WashA, SpecialVials.WashM};

            return new[] { SpecialVials.WashA, SpecialVials.WashM, SpecialVials.WashC, SpecialVials.SliwASM };
        }

        private void UpdateWashVials()
        {
            // Each washing gets its own array from a separate call.
            _solventWashingAfter.WashVialsValues = CreateWashVials();
            _solventWashingBefore.WashVialsValues = CreateWashVials();
        }

        protected override void OnWeakPropertyChanged(object sender, EventArgs e)
        {
            base.OnWeakPropertyChanged(sender, e);
            UpdateWashVials();
        }

        protected override void AddRules()
        {
            var lv = (AS18CommonParameters)_commonParameters;

            // Use4SlivVial is held false except when washing from vials outside the special
            // edition. The lambdas read Config on each check, so a config change is taken into
            // account.
            AddAutoCorrectMinMaxRule(_commonParameters, "Use4SlivVial", () => false, () =>
                                                                                                 {
                                                                                                     return lv.TypeWashing ==
                                                                                                            TypeWashing
                                                                                                                .FromVials &&
                                                                                                            !Config.IsSpecialEdition20;
                                                                                                 }, () => Config.IsInvalid);
        }
    }
}
