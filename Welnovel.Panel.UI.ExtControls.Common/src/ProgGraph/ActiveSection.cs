/*
 * Runs the base measure, which creates the text renderer that captions use later, but returns NaN,
 * so GraphBase.DrawSections sizes this section as a free one.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
     /// <summary>
     /// Секция на графике состава
     /// </summary>
     public class ActiveSection : SectionBase
     {
          public override double WidthMeasure(DependencyObject owner, DrawingContext context)
          {
               base.WidthMeasure(owner, context);
                return Double.NaN ;

          }
     }
}
