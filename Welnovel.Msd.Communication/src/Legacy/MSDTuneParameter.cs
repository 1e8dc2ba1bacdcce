/*
 * Plain data holder for one named tune parameter, with a description and its value kept as a
 * string.
 */
namespace Welnovel.Msd.Communication.Legacy
{
    public class MSDTuneParameter
     {
         #region Properties
         public string Name { get; set; }
         public string Description { get; set; }
         public string Val { get; set; }
         #endregion Properties
     }
}
