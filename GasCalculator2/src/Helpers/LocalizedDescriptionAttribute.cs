/*
 * Supplies an enum member's description from a resource lookup on every read, so names follow the
 * resources' current UI culture.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace GasCalculator2.Helpers
{
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private ResourceManager _resourceManager;
        private string _resourceKey;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resourceManager = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                string displayName = _resourceManager.GetString(_resourceKey);

                // A missing or blank entry shows the key in double brackets, e.g. [[Argon_Enum]].
                if (string.IsNullOrWhiteSpace(displayName))
                    return string.Format("[[{0}]]", _resourceKey);

                return displayName;
            }
        }
    }
}
