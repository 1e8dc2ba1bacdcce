/*
 * Holds serializable settings: whether to use an improved spectrum, its ImprovedSpectrType, and
 * three percentages that each default to 50. Every setter stores the value and raises
 * PropertyChanged with the property's name. The percentage setters first clamp to
 * MinPercent..MaxPercent through MakeInRange.
 */
using System;
using System.Runtime.Serialization;

using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.A4MSD.SearchResult.Settings
{
   [Serializable]
   [DataContract]
   public class TriangleSettings : BasePropertyChanged
   {
      public const double MinPercent = 0;
      public const double MaxPercent = 100;

      #region Поля, обладающие значениями по умолчанию

      /// <summary>
      /// The private fields carry the serialized values. DataContractSerializer does not run field
      /// initializers, so a member absent from the data comes back as false, 0 or the first enum
      /// value rather than this default.
      /// </summary>
      [DataMember(Name = "UI")] private bool _useImprovedSpectr = true;

      public bool UseImprovedSpectr
      {
         get { return _useImprovedSpectr; }
         set
         {
            _useImprovedSpectr = value;
            OnPropertyChanged("UseImprovedSpectr");
         }
      }

      [DataMember(Name = "IT")] private ImprovedSpectrType _improvedSpectrType = ImprovedSpectrType.Substraction;

      public ImprovedSpectrType ImprovedSpectrType
      {
         get { return _improvedSpectrType; }
         set
         {
            _improvedSpectrType = value;
            OnPropertyChanged("ImprovedSpectrType");
         }
      }

      [DataMember(Name = "PW")] private double _percentHeight = 50.0;

      public double PercentHeight
      {
         get { return _percentHeight; }
         set
         {
            // Example: 150 is stored as 100 and -5 as 0; the notification fires either way.
            _percentHeight = value.MakeInRange(MinPercent, MaxPercent);
            OnPropertyChanged("PercentHeight");
         }
      }

      [DataMember(Name = "PL")] private double _percentLeft = 50.0;

      public double PercentLeft
      {
         get { return _percentLeft; }
         set
         {
            _percentLeft = value.MakeInRange(MinPercent, MaxPercent);
            OnPropertyChanged("PercentLeft");
         }
      }

      [DataMember(Name = "PR")] private double _percentRight = 50.0;

      public double PercentRight
      {
         get { return _percentRight; }
         set
         {
            _percentRight = value.MakeInRange(MinPercent, MaxPercent);
            OnPropertyChanged("PercentRight");
         }
      }

      #endregion
   }
}
