/*
 * Lets a column expose a readable and settable binding named AutoFillBinding.
 */
using System.Windows.Data;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
  public interface IAutoFillColumn
    {
      BindingBase AutoFillBinding
      {
        get;
        set;
      }
    }
}
