/*
 * Observable collection of syringes. It is built through Create, which adds the built-in set, or
 * through CreateEmpty, since the constructor is private. Init adds ten predefined syringes and
 * then calls RebuildNames, which formats each OriginalName together with its needle length, so
 * entries sharing a localized capacity label become distinguishable by needle. The string indexer
 * looks a syringe up by Guid and falls back to the shared Empty syringe instead of returning null.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.PeripheryPlugin.Common.Properties;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Класс-перечень шприцов
    /// </summary>
    public class Syringes : ObservableCollection<ISyringe>
    {
        /// <summary>
        /// One Empty instance is created on first access and shared by all collections; it is never
        /// added to any list, and its IsEmpty flag is what marks the fallback result.
        /// </summary>
        private static Syringe _empty;
        public static Syringe Empty
        {
            get
            {
                return _empty ?? (_empty = new Syringe()
                                               {
                                                   Guid = "EMPTY",
                                                   IsEmpty = true
                                               });
            }
        }

        /// <summary>
        /// Создание объекта класса Syringes
        /// </summary> 
        public static Syringes Create()
        {
            var syringes = new Syringes();
            syringes.Init();
            return syringes;
        }

        /// <summary>
        /// Создание объекта класса Syringes без добавления стандартного набора шприцов
        /// </summary>        
        public static Syringes CreateEmpty()
        {
            return new Syringes();
        }

        private Syringes() { }

        /// <summary>
        /// Init appends without clearing, so a second call duplicates every entry; the Guid indexer
        /// then returns the first match.
        /// </summary>
        public void Init()
        {
            // Entries come in pairs per capacity that differ by needle length (43 or 51 mm); the
            // 51 mm variants also set MaxEvaporatorDepth to 37. The two air syringes add
            // MaxVialDepth 14, and their IsUpWashingEnabled reads false.
            Add(new Syringe { Name = Resources.Syringes_Init__10_мкл__узел_дозирования, Guid = "{0A7A9B22-MINA-RTFM-8D8C-72C8AA0DC41C}", MaxVolume = 10, ScaleLength = 54, NeedleLength = 43, IsUpWashingEnabled = true});
            Add(new Syringe { Name = Resources.Syringes_Init__10_мкл__узел_дозирования, Guid = "{761C44FC-346B-4C03-A2EB-0480BD38C9A6}", MaxVolume = 10, ScaleLength = 54, NeedleLength = 51, MaxEvaporatorDepth = 37, IsUpWashingEnabled = true });
            Add(new Syringe { Name = Resources.Syringes_Init__10_мкл__шприц, Guid = "{3E28A1A9-2DFF-4BF3-8E21-E7CC9B15792B}", MaxVolume = 10, ScaleLength = 54, NeedleLength = 43, IsUpWashingEnabled = false });
            Add(new Syringe { Name = Resources.Syringes_Init__10_мкл__шприц, Guid = "{E3570C07-BCF6-46A2-AF35-65317CA3AE6D}", MaxVolume = 10, ScaleLength = 54, NeedleLength = 51, MaxEvaporatorDepth = 37, IsUpWashingEnabled = false });
            Add(new Syringe { Name = Resources.Syringes_Init__5_0_мкл__шприц, Guid = "{BB6B6A62-2B3E-4196-868B-3ED345C49466}", MaxVolume = 5, ScaleLength = 54, NeedleLength = 43 });
            Add(new Syringe { Name = Resources.Syringes_Init__5_0_мкл__шприц, Guid = "{4A1D7B00-DFD7-45AD-9B57-39D1E0A23CCE}", MaxVolume = 5, ScaleLength = 54, NeedleLength = 51, MaxEvaporatorDepth = 37 });
            Add(new Syringe { Name = Resources.Syringes_Init__1_0_мкл__шприц, Guid = "{79EFDB45-A209-4E4B-B524-20802CF4CE6E}", MaxVolume = 1, ScaleLength = 27, NeedleLength = 43 });
            Add(new Syringe { Name = Resources.Syringes_Init__0_5_мкл__шприц, Guid = "{C23FAFE6-BCE4-4DBF-A178-A3698A674690}", MaxVolume = 0.5, ScaleLength = 27, NeedleLength = 43 });
            Add(new Syringe { Name = Resources.Syringes_Init__100_мкл__шприц, Guid = "{8E69F98C-5AC4-4FC4-AC70-05C41A84C2AC}", MaxVolume = 100, ScaleLength = 60, NeedleLength = 51, MaxEvaporatorDepth = 37, MaxVialDepth = 14, IsAirSyringe = true });
            Add(new Syringe { Name = Resources.Syringes_Init__250_мкл__шприц, Guid = "{4F90EF95-2103-42ED-865D-EA61DADA0C76}", MaxVolume = 250, ScaleLength = 60, NeedleLength = 51, MaxEvaporatorDepth = 37, MaxVialDepth = 14, IsAirSyringe = true });
            // Runs after all entries are added so every default entry gets its needle-qualified
            // name.
            RebuildNames();
        }

        public void RebuildNames()
        {
            // Every item must be a Syringe because Name can only be set there; another ISyringe
            // implementation makes the cast throw. Formatting from OriginalName keeps repeated
            // calls from nesting: a second run yields the same name, not the suffix twice.
            foreach (var syringe in this)
            {
                ((Syringe) syringe).Name = string.Format(
                    Resources.Syringes_Init__0__c_иглой__1__мм_,
                    syringe.OriginalName,
                    syringe.NeedleLength);
            }
        }

        public ISyringe this[string guid]
        {
            get
            {
                // Guid strings are compared with case-sensitive ==; a null or unknown guid,
                // including "EMPTY" itself, returns Empty.
                return this.FirstOrDefault(a => a.Guid == guid) ?? Empty;
            }
        }
    }
}
