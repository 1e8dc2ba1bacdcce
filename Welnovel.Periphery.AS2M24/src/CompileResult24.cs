/*
 * Pairs a compiled result's name with the ProgramElement nodes built for it. Both properties stay
 * null until they are assigned.
 */
using System;
using System.Collections.Generic;
using Welnovel.Periphery.SequencePlayer;

namespace Welnovel.Periphery.AS2M24
{
    public class CompileResult24
    {    
        /// 获取或设置名称。
        public String Name
        {
            get;
            set;
        }

        /// 获取或设置构造好的模块节点。
       public IEnumerable<ProgramElement> Elements
        {
            get;
            set;
        }
    }
}
