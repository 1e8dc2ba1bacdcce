/*
 * Parses the process command line in the static constructor into read-only static properties. A
 * shared CommandLineParser, created with chrompath as its default key, supplies the raw values.
 * Switches become true when their key has a non-empty value, while text options keep the string,
 * or null when absent. Derived flags combine several keys: AllOff implies the other off switches,
 * and IsStartFromPanel is true when a WCF session, a pipe id, or a session plus device pair was
 * given. The values cannot change after the static constructor has run.
 */
using System.Linq;
using System;
using System.Text;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public static class CommandLine
    {
        #region Known keys

        /// <summary>
        /// Keys are looked up case-insensitively through the parser. A switch is on when given as
        /// /key, which stores 1, or as key= with non-empty text.
        /// </summary>
        public const string cNewExtension = "newextension";
        public const string cLoadMode = "loadmodefrommethod";
        /// <summary>
        /// This is the same key the parser uses for the first argument, the executable path.
        /// </summary>
        public const string cExeName = @"\*exename";
        public const string cOldMsd = "oldmsd";
        public const string cChromPath = "chrompath";
        public const string cProjectPath = "projectpath";
        public const string cDeviceid = "deviceid";
        public const string cSessionid = "sessionid";
        public const string cWcfSessionId = "wcfsessionid";
        public const string cProfileId = "profileid";
        public const string cPipeid = "pipeid";
        public const string cReadOnly = "readonly";
        public const string cManualConditions = "manualconditions";
        public const string cFullLogMode = "fulllog";
        public const string cNeedRegister = "r";
        public const string cShowPlanerExtension = "showplanerextension";
        public const string cBuildPlannerExtensionInfo = "buildplannerextensioninfo";
        public const string cPlannerExecute = "plannerexecute";
        public const string cTestMode = "test";
        public const string cNoParallel = "noparallel";
        public const string cChartOff = "chartoff";
        public const string cPluginOff = "pluginoff";
        public const string cModBusOff = "modbusoff";
        public const string cComponentTableOff = "componenttableoff";
        public const string cAllOff = "alloff";
        public const string cGroupView = "groupview";
        public const string cExpertMode = "exp";
        public const string cShowDialogParam = "showdialogparam";
        public const string cForceConnected = "forceconnected";
        public const string cForceMsd = "forcemsd";
        public const string cLogSuffix = "suffix";
        public const string cMSDEx = "msdex";
        public const string cDataPath = "datapath";
        public const string cExtension = "extension";
        public const string cExtensionSettings = "extensionsettings";
        public const string cGLP = "glp";
        public const string cBlockImpersonate = "blockimpersonate";
        public const string cAuxLog = "auxlog";
        public const string cRu = "ru";
        public const string cRus = "rus";
        public const string cEn = "en";
        public const string cEng = "eng";
        public const string cLang = "lang";

        /// <summary>
        /// The field initializer runs before the static constructor body, so the parser is ready
        /// there. Bare arguments without a leading / or an = are stored under chrompath.
        /// </summary>
        public static readonly CommandLineParser CommandLineParser = new CommandLineParser(cChromPath);

        #endregion

        #region Known arguments

        public static bool MSDEx { get; private set; }

        public static bool GLP { get; private set; }

        public static bool BlockImpersonate { get; private set; }

        public static bool Test { get; private set; }

        public static string Lang { get; private set; }

        public static string DataPath { get; private set; }

        public static bool LoadMode { get; private set; }

        public static string LogSuffix { get; private set; }

        public static bool AuxLog { get; private set; }


        public static bool OldMsd { get; private set; }

        public static bool GroupView { get; private set; }

        public static string ExeName { get; private set; }

        public static string ExeNameOriginal { get; private set; }
        public static Guid DeviceId { get; private set; }

        public static Guid SessionId { get; private set; }

        /// <summary>
        /// True for any of the three launch channels; see IsWCF, IsPipe and IsCom.
        /// </summary>
        public static bool IsStartFromPanel { get { return IsCom || IsPipe || IsWCF; } }

        public static bool ForceMSD { get; private set; }

        public static bool IsForceConnected { get; private set; }

        public static string ChromatogramPath { get; private set; }

        public static string ShowDialogParam { get; private set; }

        public static string ProjectPath { get; private set; }

        public static string SessionIdStr { get; private set; }

        public static string WcfSessionId { get; private set; }

        public static string ProfileId { get; private set; }

        public static string PipeId { get; private set; }

        public static bool IsWCF { get; private set; }

        public static bool IsPipe { get; private set; }

        public static bool IsCom { get; private set; }

        public static string DeviceIdStr { get; private set; }

        public static bool ReadOnly { get; private set; }

        public static bool ManualConditions { get; private set; }

        public static bool FullLogMode { get; private set; }

        public static bool NeedRegister { get; private set; }

        public static bool ShowPlanerExtension { get; private set; }

        public static bool BuildPlannerExtensionInfo { get; private set; }

        public static string PlanerExecute { get; private set; }

        public static bool Rus { get; private set; }
        public static bool Eng { get; private set; }


        [Obsolete]
        public static string FullLogModeStr { get; private set; }

        public static bool TestMode { get; private set; }

        public static bool Test3D { get; private set; }

        public static int Test3DCount { get; private set; }

        public static bool ExpertMode { get; private set; }

        public static string Extension { get; private set; }

        public static string ExtensionSettings { get; private set; }

        public static bool AllOff { get; private set; }
        public static bool ChartOff { get; private set; }
        public static bool PluginOff { get; private set; }
        public static bool NoParallel { get; private set; }
        public static bool ComponentTableOff { get; private set; }

        public static bool ModBusOff { get; private set; }

        #endregion

        #region ctor

        static CommandLine()
        {
            // Example: /glp stores 1 and sets GLP; glp= stores an empty string and leaves it
            // false; absence gives null, which is also false.
            GLP = !string.IsNullOrEmpty(CommandLineParser[cGLP]);
            BlockImpersonate = !string.IsNullOrEmpty(CommandLineParser[cBlockImpersonate]);
            MSDEx = !string.IsNullOrEmpty(CommandLineParser[cMSDEx]);
            ForceMSD = !string.IsNullOrEmpty(CommandLineParser[cForceMsd]);
            ExpertMode = !string.IsNullOrEmpty(CommandLineParser[cExpertMode]);
            IsForceConnected = !string.IsNullOrEmpty(CommandLineParser[cForceConnected]);
            LoadMode = !string.IsNullOrEmpty(CommandLineParser[cLoadMode]);

            AllOff = !string.IsNullOrEmpty(CommandLineParser[cAllOff]);
            // AllOff forces each of these four switches on regardless of its own key. NoParallel
            // is not covered by AllOff.
            ChartOff = AllOff || !string.IsNullOrEmpty(CommandLineParser[cChartOff]);
            PluginOff = AllOff || !string.IsNullOrEmpty(CommandLineParser[cPluginOff]);
            ComponentTableOff = AllOff || !string.IsNullOrEmpty(CommandLineParser[cComponentTableOff]);
            ModBusOff = AllOff || !string.IsNullOrEmpty(CommandLineParser[cModBusOff]);
            NoParallel = !string.IsNullOrEmpty(CommandLineParser[cNoParallel]);
            TestMode = !string.IsNullOrEmpty(CommandLineParser[cTestMode]);
            // Keeps the raw text of the fulllog key alongside the FullLogMode flag, which is
            // derived from the same key further down.
            FullLogModeStr = CommandLineParser[cFullLogMode];
            NeedRegister = !string.IsNullOrEmpty(CommandLineParser[cNeedRegister]);

            ShowPlanerExtension = !string.IsNullOrEmpty(CommandLineParser[cShowPlanerExtension]);
            BuildPlannerExtensionInfo = !string.IsNullOrEmpty(CommandLineParser[cBuildPlannerExtensionInfo]);
            PlanerExecute = CommandLineParser[cPlannerExecute];

            FullLogMode = !string.IsNullOrEmpty(CommandLineParser[cFullLogMode]);
            ManualConditions = !string.IsNullOrEmpty(CommandLineParser[cManualConditions]);
            ReadOnly = !string.IsNullOrEmpty(CommandLineParser[cReadOnly]);
            DeviceIdStr = CommandLineParser[cDeviceid];
            SessionIdStr = CommandLineParser[cSessionid];
            ChromatogramPath = CommandLineParser[cChromPath];
            ShowDialogParam = CommandLineParser[cShowDialogParam];
            ProjectPath = CommandLineParser[cProjectPath];
            WcfSessionId = CommandLineParser[cWcfSessionId];
            ProfileId = CommandLineParser[cProfileId];
            PipeId = CommandLineParser[cPipeid];
            DataPath = CommandLineParser[cDataPath];
            Lang = CommandLineParser[cLang];
            Extension = CommandLineParser[cExtension];
            ExtensionSettings = CommandLineParser[cExtensionSettings];
            // The launch channels follow from the raw strings read just above, so these lines must
            // stay after them. IsCom needs both sessionid and deviceid.
            IsWCF = !string.IsNullOrEmpty(WcfSessionId);
            IsPipe = !string.IsNullOrEmpty(PipeId);
            IsCom = !string.IsNullOrEmpty(SessionIdStr) && !string.IsNullOrEmpty(DeviceIdStr);
            // Malformed or absent ids become Guid.Empty, so IsCom can be true while SessionId or
            // DeviceId is empty.
            SessionId = GetGuid(CommandLineParser[cSessionid]);
            DeviceId = GetGuid(CommandLineParser[cDeviceid]);
            ExeNameOriginal = CommandLineParser[cExeName];
            // Maps a Visual Studio hosting process name such as app.vshost.exe back to app.exe.
            // ExeNameOriginal keeps the unmodified path.
            ExeName = ExeNameOriginal.Replace(".vshost.exe", ".exe");

            OldMsd = !string.IsNullOrEmpty(CommandLineParser[cOldMsd]);
            GroupView = !string.IsNullOrEmpty(CommandLineParser[cGroupView]);
            // Either spelling turns the language flag on. Lang separately keeps the text of
            // lang=value.
            Rus = !string.IsNullOrEmpty(CommandLineParser[cRu]) || !string.IsNullOrEmpty(CommandLineParser[cRus]);
            Eng = !string.IsNullOrEmpty(CommandLineParser[cEn]) || !string.IsNullOrEmpty(CommandLineParser[cEng]);
            LogSuffix = CommandLineParser[cLogSuffix];
            AuxLog = !string.IsNullOrEmpty(CommandLineParser[cAuxLog]);
        }

        #endregion

        #region static methods

        /// <summary>
        /// Expects the GUID wrapped in one character on each side, as with braces: the first and
        /// last characters are cut before Guid.Parse. Each of these lands in the catch and gives
        /// Guid.Empty: a null string, a string shorter than two characters, or text that does not
        /// parse after trimming.
        /// </summary>
        public static Guid GetGuid(string stringGuid)
        {
            try
            {
                stringGuid = stringGuid.Substring(1, stringGuid.Length - 2);
                return Guid.Parse(stringGuid);
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Rebuilds the raw arguments for display, each in single quotes followed by a space, so
        /// [a.exe, /ro] gives 'a.exe' '/ro' with a trailing space. It reads Environment directly
        /// and ignores the parsed values.
        /// </summary>
        public static string GetOriginalString()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            StringBuilder builder = new StringBuilder();
            foreach (var arg in args)
            {
                builder.Append(String.Format("'{0}'", arg));
                builder.Append(" ");
            }
            return builder.ToString();
        }

        #endregion
    }
}
