/*
 * Edit plugin that creates its control through NewCheckupProcess.GetControl from the extras and
 * the package's chromatogram, passing true for the single-edit path and false otherwise. It also
 * carries Merge and ToFlat, which fill null or empty Checkup-group values in one Extras tree from
 * another by matching flattened keys.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    public class NewCheckupProcessUI : IEditPluginSingle
    {
        private const string CHECKUP_SETTINGS_STORED_EXTRA = "CheckupSettings";
        private const string CHANNEL_EXTRAS_PREFIX = "Channel_";
        private const string PROCESS_EXTRA = "Process";
        private const string CHROMATOGRAM_EXTRA = "Chromatogram";

        #region IEditPlugin Members

        object IEditPlugin.GetUserControl(PluginData data, Extras extras)
        {
            return NewCheckupProcess.GetControl(extras, data.Package.Chromatogram, false);
        }

        [SuppressMessage(category: "Microsoft.Maintainability", checkId: "CA1502: AvoidExcessiveComplexity")]
        public ISingleEdit GetSingleUserControl(PluginData data, Extras extras)
        {
            return NewCheckupProcess.GetControl(extras, data.Package.Chromatogram, true);
        }

        #endregion

        private object _tempReference;

        /// <summary>
        /// For each flattened stored key also present in current, a null or empty-string current
        /// value is overwritten in place with the stored value. Other current values and unmatched
        /// stored keys are left alone. For example, stored Mode Auto with current Mode empty gives
        /// current Mode Auto.
        /// </summary>
        private static void Merge(Extras stored, Extras current)
        {
            var storedDict = new Dictionary<string, Extra>();
            ToFlat(stored, "", storedDict);
            var currentDict = new Dictionary<string, Extra>();
            ToFlat(current, "", currentDict);
            foreach (var keyPair in storedDict)
            {
                Extra currentValue;
                if (currentDict.TryGetValue(keyPair.Key, out currentValue))
                {
                    if (currentValue.Value == null)
                    {
                        currentValue.Value = keyPair.Value.Value;
                    }
                    if ((currentValue.Value as string) == string.Empty)
                    {
                        currentValue.Value = keyPair.Value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Only leaves in the Checkup group are recorded. A nested Extras passes its own key as
        /// prefix, so leaf Width under Process maps to ProcessWidth, and a duplicate key keeps the
        /// last leaf.
        /// </summary>
        private static void ToFlat(Extras extras, string prefix, IDictionary<string, Extra> dict)
        {
            foreach (var extra in extras)
            {
                if (extra.Value is Extras)
                {
                    ToFlat(extra.Value as Extras, extra.Key, dict);
                }
                else
                {
                    if (extra.Group != "Checkup") continue;
                    dict[prefix + extra.Key] = extra;
                }
            }
        }

        #region Implementation of IPluginMetadata

        string IPluginMetadata.Id
        {
            get
            {
                return "Rennodex.Chromatogram.NewCheckup.Process";
            }
        }

        #endregion
    }
}
