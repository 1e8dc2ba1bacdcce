using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Welnovel.A4MSD.SearchResult.Utils;

namespace Welnovel.A4MSD.SearchResult.Common
{
   #region Класс BasePropertyChanged

   /// <summary>
   /// Предоставляет встроенную поддержку уведомления о событии PropertyChanged.
   /// </summary>
   [Serializable]
   public abstract class BasePropertyChanged : INotifyPropertyChanged
   {
      /// <summary>
      /// Возникает при изменении значения свойства.
      /// </summary>
      [field: NonSerialized]
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Запускает событие PropertyChanged, даже если значение свойства не изменилось.
      /// </summary>
      /// <param name="propertyName">Имя свойства</param>
      protected void OnPropertyChanged(string propertyName)
      {
         // Copying the handler first keeps a subscriber that unsubscribes between the check and
         // the call from causing a null call.
         var headler = PropertyChanged;
         if (headler != null)
            headler(this, new PropertyChangedEventArgs(propertyName));
      }
   }

   #endregion
}
