/*
 * Holds the non-breaking space (character code 160) that keeps the parts of spectrum text
 * together. It also declares ImprovedSpectrType, the two-value data-contract enum that
 * TriangleSettings uses.
 */
using System;
using System.Runtime.Serialization;

using Welnovel.A4MSD.SearchResult.Utils;

namespace Welnovel.A4MSD.SearchResult.Common
{
   public static class Utils
   {
      public static char NBSP = Convert.ToChar(160);
   }

   [DataContractAttribute]
   public enum ImprovedSpectrType
   {
      [EnumMember]
      Clear,
      [EnumMember]
      Substraction
   }
}
