using System;
using System.Collections.Generic;
using System.Security;
using System.Text.RegularExpressions;

namespace Welnovel.Msd.AutoTune.Helpers
{
    /// <summary>
    /// XPS reports from XAML templates (ReportTemplates\*.xaml). The template text is filled first
    /// (CloneTemplates, then ReplaceFragments); the result is a FlowDocument written as XPS.
    /// </summary>
    public static partial class XpsReport
    {
        private static readonly Regex TemplateRegex = new Regex(@"\{\{#(\w+)\}\}(.*?)\{\{/\1\}\}", RegexOptions.Singleline);
        private static readonly Regex FragmentRegex = new Regex(@"\{\{(\w+)(?::([^}]*))?\}\}");

        /// <summary>
        /// Replaces every outermost template with the texts the callback gives for it (none removes
        /// it); nested templates are left to the callback.
        /// </summary>
        public static string CloneTemplates(string contents, Func<XpsReportFragment, IEnumerable<string>> onCloneTemplate)
        {
            return TemplateRegex.Replace(contents, match =>
                string.Concat(onCloneTemplate(new XpsReportFragment(match.Groups[1].Value, match.Groups[2].Value))));
        }

        /// <summary>
        /// Replaces every single fragment with the callback's text, escaped for XAML; null gives an
        /// empty text.
        /// </summary>
        public static string ReplaceFragments(string contents, Func<XpsReportFragment, string> onReplaceFragment)
        {
            return FragmentRegex.Replace(contents, match =>
                SecurityElement.Escape(onReplaceFragment(new XpsReportFragment(match.Groups[1].Value,
                    match.Groups[2].Success ? match.Groups[2].Value : string.Empty)) ?? string.Empty));
        }
    }
}
