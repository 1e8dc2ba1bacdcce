/*
 * Pairs pump program editors with text presenters for quaternary, binary, multiple-pump binary and
 * isocratic programs. Each editor subclasses a base pump control, hides its valve controls in the
 * constructor and overrides Id. Each presenter subclasses the matching presenter type and only
 * overrides Id. The Id string is the only link between an editor, its presenter and the parameter
 * they handle, so these constants hold all the behaviour added here.
 */
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    #region Quaternary
    /// <summary>
    /// Reuses the base gradient editor under its own parameter Id with the valve controls hidden;
    /// the editor and its text presenter share the same Id.
    /// </summary>
    public class WelnovelPumpQuaternary : CalnorenPumpQuaternaryGradientControl 
    {
        private const string ID = "WelnovelPump_QuaternaryGradientProgram";

        public WelnovelPumpQuaternary()
        {
            // This runs after the base constructor, so it replaces whatever valve visibility the
            // base control sets.
            ValvesVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Read-only and constant, so every instance of this editor reports the same Id however it
        /// was created.
        /// </summary>
        public override string Id
        {
            get { return ID; }
        }
    }

    public class WelnovelPumpQuaternaryText : PumpProgPresenterQuaternary
    {
        private const string ID = "WelnovelPump_QuaternaryGradientProgram";

        public override string Id
        {
            get { return ID; }
        }
    }
    #endregion

    #region Binary
    public class WelnovelPumpBinary : CalnorenPumpBinaryGradientControl
    {
        private const string ID = "WelnovelPump_BinaryGradientProgram";

        public WelnovelPumpBinary()
        {
            ValvesVisibility = Visibility.Collapsed;
        }

        public override string Id
        {
            get { return ID; }
        }
    }

    public class WelnovelPumpBinaryText : PumpProgPresenterBinary
    {
        /// <summary>
        /// Same string as WelnovelPumpBinary's ID; changing one without the other registers the
        /// editor and presenter under different parameters.
        /// </summary>
        private const string ID = "WelnovelPump_BinaryGradientProgram";

        public override string Id
        {
            get { return ID; }
        }
    }

    public class WelnovelMultiplePumpBinary : CalnorenPumpBinaryGradientControl
    {
        private const string ID = "WelnovelMultiplePump_BinaryGradientProgram";

        public WelnovelMultiplePumpBinary()
        {
            // The valves are hidden as in the other editors; this variant differs from
            // WelnovelPumpBinary only in its Id.
            ValvesVisibility = Visibility.Collapsed;
        }

        public override string Id
        {
            get { return ID; }
        }
    }

    public class WelnovelMultiplePumpBinaryText : PumpProgPresenterBinary
    {
        /// <summary>
        /// This text presenter's Id is spelled differently from the editor's Id above, so the two
        /// are registered under different parameters.
        /// </summary>
        private const string ID = "WelnovelMultiplePumpPump_BinaryGradientProgram";

        public override string Id
        {
            get { return ID; }
        }
    }
    #endregion

    #region QuIsocratic
    public class WelnovelPumpIsocratic : CalnorenPumpIsocraticControl
    {
        private const string ID = "WelnovelPump_IsocraticProgram";

        public WelnovelPumpIsocratic()
        {
            ValvesVisibility = Visibility.Collapsed;
        }

        public override string Id
        {
            get { return ID; }
        }
    }

    public class WelnovelPumpIsocraticText: PumpProgPresenterIsocratic
    {
        /// <summary>
        /// Matches WelnovelPumpIsocratic's ID, so this presenter shows the parameter that the
        /// isocratic editor edits.
        /// </summary>
        private const string ID = "WelnovelPump_IsocraticProgram";

        public override string Id
        {
            get { return ID; }
        }
    }
    #endregion
}
