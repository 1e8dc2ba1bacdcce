/*
 * A validation-type stage whose title is the localized needle heat-treatment string. It adds
 * nothing else to its base Stage.
 */
namespace Welnovel.Periphery.AS3DU2ThermoAux
{
    using Welnovel.Periphery.AS3DU2ThermoAux.Properties;
    using Welnovel.PeripheryPlugin.Common;

    /// <summary>
    /// Этапы: термообработка иглы
    /// </summary>
    public class NeedleThermostating : Stage
    {
        public override StageType StageType => StageType.Validation;

        public NeedleThermostating()
            : base()
        {
            Title = Resources.NeedleThermostating;
        }
    }
}
