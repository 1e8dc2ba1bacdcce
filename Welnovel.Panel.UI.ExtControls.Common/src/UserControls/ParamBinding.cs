using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Panel.UI.ExtControls.Common.UserControls
{
     /// <summary>
     /// Привязка к значению параметра: путь Param (или CommandName, если Param не задан) от DataContext,
     /// с конвертером Convert и направлением BindingDirection
     /// </summary>
     public class ParamBinding : MarkupExtension
     {
          public string Param { get; set; }

          public string CommandName { get; set; }

          public IValueConverter Convert { get; set; }

          public BindingMode BindingDirection { get; set; } = BindingMode.Default;

          public override object ProvideValue(IServiceProvider serviceProvider)
          {
               var binding = new Binding(Param ?? CommandName)
                             {
                                  Converter = Convert,
                                  Mode = BindingDirection
                             };
               return binding.ProvideValue(serviceProvider);
          }
     }
}
