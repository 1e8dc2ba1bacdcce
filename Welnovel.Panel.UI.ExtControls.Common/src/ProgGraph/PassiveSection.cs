using System.Windows;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
     /// <summary>
     /// Секция графика времени
     /// </summary>
     public class PassiveSection : SectionBase
     {
     }
}
