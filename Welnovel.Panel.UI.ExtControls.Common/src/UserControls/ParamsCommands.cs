namespace Welnovel.Panel.UI.ExtControls.Common.UserControls
{
     /// <summary>
     /// Имена команд параметров (CommandName у <see cref="ParamBinding"/>)
     /// </summary>
     public static class ParamsCommands
     {
          /// <summary>
          /// Единица времени
          /// </summary>
          public const string TimeUnit = "TimeUnit";
     }
}
