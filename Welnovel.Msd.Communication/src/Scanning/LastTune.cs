using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.Communication.Scanning
{
    /// <summary>
    /// イオン化モードごとに最新のチューニングデータを特定するためのヘルパー
    /// </summary>
    public static class LastTune
    {
        /// <summary>
        /// 磁場型 EI (Electron Ionization); + (Positive) ion polarity key です。
        /// </summary>
        public const string PositiveElectronIonizationKey = "<E+>";

        /// <summary>
        /// 磁場型 EI (Electron Ionization); - (Negative) ion polarity key です。GC では使わない key です。
        /// </summary>
        public const string NegativeElectronIonizationKey = "<E->";

        /// <summary>
        /// 磁場型 CI (Chemical Ionization); + (Positive) ion polarity key です。
        /// </summary>
        public const string PositiveChemicalIonizationKey = "<C+>";

        /// <summary>
        /// 磁場型 CI (Chemical Ionization); - (Negative) ion polarity key です。
        /// </summary>
        public const string NegativeChemicalIonizationKey = "<C->";

        /// <summary>
        /// とりあえず、四重極の場合のみ指定の NegativePolarity を使い、
        /// 四重極か炭化水素なら NegativePolarity のみ指定する想定。
        /// </summary>
        /// <param name="isChemicalIonization"></param>
        /// <param name="isNegativeIonization"></param>
        /// <returns></returns>
        public static string GetKey(bool isChemicalIonization, bool isNegativeIonization)
        {
            // With CI the negative flag picks between the two CI keys; otherwise it picks between
            // the two EI keys.
            if (isChemicalIonization) {
                return isNegativeIonization ? NegativeChemicalIonizationKey : PositiveChemicalIonizationKey;
            }
            return isNegativeIonization ? NegativeElectronIonizationKey : PositiveElectronIonizationKey;
        }

        /// <summary>
        /// Key を predicate に。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Func<KeyValuePair<string, ITuneInfo>, bool> GetPredicate(string key)
        {
            // The key is upper-cased before matching, so "<e+>" finds the same predicate as
            // "<E+>"; a null key throws here.
            switch (key.ToUpperInvariant())
            {
                case PositiveElectronIonizationKey:
                    // Each predicate splits on polarity >= 0 or < 0, the same rule the setter
                    // uses, so every stored tuning matches exactly one key.
                    return pair => (pair.Value.IonizationType == TuneInfo.ElectronIonization) && (pair.Value.IonizationPolarity >= 0);
                case NegativeElectronIonizationKey:
                    return pair => (pair.Value.IonizationType == TuneInfo.ElectronIonization) && (pair.Value.IonizationPolarity < 0);
                case PositiveChemicalIonizationKey:
                    return pair => (pair.Value.IonizationType == TuneInfo.ChemicalIonization) && (pair.Value.IonizationPolarity >= 0);
                case NegativeChemicalIonizationKey:
                    return pair => (pair.Value.IonizationType == TuneInfo.ChemicalIonization) && (pair.Value.IonizationPolarity < 0);
            }
            // Unknown keys return null instead of throwing; Last checks for this.
            return null;
        }

        internal static KeyValuePair<string, Tune>? Last(this IEnumerable<KeyValuePair<string, ITuneInfo>> tuneInfos, string key)
        {
            var func = GetPredicate(key);
            if (func == null)
                return null;
            // A stable sort by TimeStamp makes the newest tuning last; on equal times the one that
            // came later in the source wins. With no match this returns a default pair whose Key
            // is null.
            var pair = tuneInfos.Where(func).OrderBy(p => p.Value.TimeStamp).LastOrDefault();
            if (pair.Key == null || pair.Value == null)
                return null;
            // When the newest match is an ITuneInfo but not a Tune, the Value of the result is
            // null even though the pair itself is returned.
            return new KeyValuePair<string, Tune>(pair.Key, pair.Value as Tune);
        }
    }
}
