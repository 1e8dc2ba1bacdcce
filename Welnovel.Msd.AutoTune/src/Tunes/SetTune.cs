/*
 * Applies tune parameters given as free XML attributes on a Set element. Each attribute name is
 * taken as a property of the tune and its value is assigned through Reflector.SetProperty.
 * IonizationPolarity is handled separately by parsing it as an sbyte.
 */
namespace Welnovel.Msd.AutoTune.Tunes
{
    using Welnovel.Msd.AutoTune.Helpers;
    using Welnovel.Msd.Communication.Scanning;
    using System.Xml.Serialization;

    [XmlType("Set")]
    public class SetSettings
    {
        [XmlAnyAttribute]
        public System.Xml.XmlAttribute[] Attributes;

        public SetSettings()
        {
        }
    }

    public class SetTune : QueueItem
    {
        private SetSettings _settings;

        public override string Name
        {
            get { return Properties.Resources.SetTune; }
        }

        public SetSettings Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value ?? new SetSettings()); }
        }

        public SetTune()
        {
            Settings = null;
        }

        protected override bool Run(QueueState state, System.Action checkCancellation)
        {
            // A null Attributes array counts as no attributes, and Run returns true.
            foreach (var attribute in Settings.Attributes ?? new System.Xml.XmlAttribute[0])
            {
                // Names containing a colon (namespace-qualified attributes) are skipped.
                if (attribute.Name.Contains(":"))
                {
                    continue;
                }
                Log.Instance.Debug(attribute.Name + " = " + attribute.Value);
                if (attribute.Name == "IonizationPolarity")
                {
                    // sbyte.Parse throws on a non-numeric value or one outside -128..127, so a bad
                    // value raises an exception instead of returning false.
                    state.Tune.SetIonizationPolarity(sbyte.Parse(attribute.Value));
                }
                else
                {
                    // An empty value is passed as null. The first failure stops the loop, and
                    // attributes applied before it stay set on the tune.
                    if (!Reflector.SetProperty(
                            state.Tune,
                            attribute.Name,
                            string.IsNullOrEmpty(attribute.Value) ? null : attribute.Value))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
