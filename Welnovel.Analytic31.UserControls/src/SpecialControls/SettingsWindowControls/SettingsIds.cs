/*
 * Fixed identifier strings for settings sections: main and project settings, MSD, connection,
 * tables, graphs, spectra, processing modes, menus and others. Each value is a GUID in brace
 * format. They are static fields rather than const, so every use reads the field at run time
 * instead of a value compiled into the caller. Localizable(false) marks them as text that is not
 * to be translated.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls {
    [Localizable(false)]
    public static class SettingsIds {
        /// <summary>
        /// Each value is 38 characters long, well within the 100-character limit that
        /// TreeNodeAssertions.AssertId applies to node ids.
        /// </summary>
        public static string MainSettings = "{BB3B7C3B-D444-4D9E-BDB3-6370BFA0DB66}";
        public static string ProjectSettings = "{D57C4F11-960D-48C5-A6F5-EE197C6C0F51}";
        public static string ProjectMSD = "{31123F66-5900-467B-875A-856B15999FA6}";
        public static string ProjectConnection = "{D7AEDA4D-1BE0-46CE-A9D4-C1AA7887BD97}";
        public static string ComponentsTable = "{56233872-FD54-467D-A4D0-7EFD5ED65292}";
        public static string ResultTable = "{646100CF-9682-40EC-9971-C98AE4248BD1}";
        public static string Passport = "{0CAD9ABE-0141-4F84-994E-5B8AEA798761}"; 
        public static string Info = "{9C0CD32D-E31D-454C-BF66-62A994B89D47}";
        public static string Graph = "{165B634D-CD3D-4F68-A656-FB3BED93974A}";
        public static string PDAGraph = "{EDFCF568-84BA-455D-B723-2EEABB79E66E}";
        public static string GlobalGraph = "{C10AA097-DB97-45B9-8292-6AEAA9298FDF}";
        public static string NIST = "{DDECD047-2C15-438C-9AB3-55525906998E}";
        public static string Spectr = "{66658821-DEA1-4DE7-87FD-4878D9D6F4B9}";
        public static string Extension = "{CBA3F6BA-C8C0-4513-8603-6B09B23661D1}";
        public static string SynchroGraph = "{3B97261D-0204-41C1-9137-6FB18BA2DD7F}";
        public static string QualityAnalyse = "{65D9DD93-43AA-41B0-85FA-5BC1A4AFEAA8}";
        public static string MsdComponents = "{65E0DE0D-EA62-477C-B7E1-360316693593}";
        public static string ProcessByPrev = "{62864FAE-79EE-4F42-A076-D2970794DD4D}";
        public static string ProcessByMethod = "{557B63E4-D14D-4598-8528-688D8C275995}";
        public static string ProcessByPlanner = "{03723FAF-9488-4AB7-A3AE-02EF19F29620}";
        public static string Tables = "{67B13F17-7BFF-43F1-ABD6-896E9BF69FCA}";
        public static string Menus = "{DB8D7839-15EC-447D-83A9-2146CA769E30}";
    }
}
