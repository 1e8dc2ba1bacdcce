/*
 * Lists the four kinds of view the UI can switch between.
 */
namespace Welnovel.A4MSD.UI.Classes
{
  public enum MSDViewType
  {
    Config,
    Mode,
    DirectInput,
    RuleBuilding
  }
}
