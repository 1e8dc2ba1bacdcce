/*
 * Declares a two-value enumeration naming the extrapolation modes Line and Const.
 */
namespace Welnovel.Reference.Helpers
{
  public enum Extrapolation { Line, Const };
}
