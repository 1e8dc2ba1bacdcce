/*
 * Enumerations for build mode, error kind, export formats and the three answers to saving a log
 * change.
 */
namespace Welnovel.Analytic31.ViewModel
{
    public enum BuildType { Classic, IgnoreSegments }

    public enum ErrorType { Unknown, Connection }

    public enum ExportParam { AIA, XML, TXT, CSV, HTML, PDF, XPS, XLSX, ODS }

    public enum LogChangeResult { DontSave, Save, Cancel }
}
