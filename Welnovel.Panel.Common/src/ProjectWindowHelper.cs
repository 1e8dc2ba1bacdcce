using System;
using Welnovel.Panel.Common.Services;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Holds replaceable delegates for UI actions, so code here can call them without depending on
    /// a window. The defaults return null for the dialog and return the input array unchanged for
    /// editing.
    /// </summary>
    public static class ProjectWindowHelper
    {
        private static Func<string> _showProjectDialog = () => null;
        public static Func<string> ShowProjectDialog
        {
            get { return _showProjectDialog; }
            set { _showProjectDialog = value; }
        }

        private static Func<double[], double[]> _editParams = doubles => doubles;
        public static Func<double[], double[]> EditParams
        {
            get { return _editParams; }
            set { _editParams = value; }
        }
    }
}
