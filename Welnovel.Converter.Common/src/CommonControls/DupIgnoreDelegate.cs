/*
 * Two object-returning delegates: one maps a current value, one takes nothing.
 */
using System;

namespace Welnovel.Converter.Common.CommonControls
{
    public delegate object DupIgnoreDelegate(object currentValue);

    public delegate object DupIgnoreInitialItemDelegate();
}
