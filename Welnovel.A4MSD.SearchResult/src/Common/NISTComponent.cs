/*
 * Data-contract records for one search match: its name, a probability, two integer scores, a
 * library name and an ID, plus a Tag for the caller's own data. NISTName raises PropertyChanged
 * only when SearchName is set, and prints as its Name.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Welnovel.A4MSD.SearchResult.Common
{
   #region Класс NISTComponent

   [DataContract]
   public class NISTComponent
   {
      [DataMember] public NISTName Name { get; set; }
      [DataMember] public double Probability { get; set; }
      [DataMember] public int SimNum { get; set; }
      [DataMember] public int RevSimNum { get; set; }
      [DataMember] public string Library { get; set; }
      [DataMember] public int ID { get; set; }
      /// <summary>
      /// Has no DataMember, so serialization leaves it out; Browsable(false) hides it from property
      /// grids.
      /// </summary>
      [Browsable(false)]
      public object Tag { get; set; }
   }

   #endregion

   #region Класс NISTName

   [DataContract]
   public class NISTName: BasePropertyChanged
   {
      string _searchName;
      [DataMember] public string Name { get; set; }
      [DataMember]
      public string SearchName
      {
         get { return _searchName; }
         // Name has no notification, so only SearchName changes reach bound listeners.
         set
         {
            _searchName = value;
            OnPropertyChanged("SearchName");
         }
      }

      public override string ToString()
      {
         return Name;
      }
   }

   #endregion
}
