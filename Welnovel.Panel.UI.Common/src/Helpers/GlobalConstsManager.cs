namespace Welnovel.Panel.UI.Common.Helpers
{
  /// <summary>
  /// Sizes shared by the Panel's controls (the tool buttons take their default ButtonSize from here).
  /// </summary>
  public class GlobalConstsManager
  {
    private static GlobalConstsManager _instance;

    public static GlobalConstsManager Instance => _instance ?? (_instance = new GlobalConstsManager());

    public IGlobalConsts Consts { get; } = new GlobalConsts();

    private class GlobalConsts : IGlobalConsts
    {
      public double ToolBarButtonSize => 48;
    }
  }
}
