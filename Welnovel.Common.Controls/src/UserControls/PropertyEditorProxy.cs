using System;
using System.Collections.Generic;

namespace Welnovel.Controls.Common.UserControls
{
    public static class PropertyEditorProxy
    {
        /// <summary>
        /// Set once for the process; every editor shares these functions.
        /// </summary>
        private static Func<string, IList<string>> _funcTemplates;

        private static Func<string, string, string> _nameConverter;

        /// <summary>Задает источник для шаблонов и конвертора.</summary>
        /// <param name="funcTemplates">Функция загрузки шаблонов для расчета.</param>
        /// <param name="nameConverter">Функция конвертирования ID отчета в имя.</param>
        public static void SetTemplateSource(Func<string, IList<string>> funcTemplates, Func<string, string, string> nameConverter)
        {
            _funcTemplates = funcTemplates;
            _nameConverter = nameConverter;
        }

        /// <summary>Возвращает список шаблонов для расчета.</summary>
        /// <param name="calculationId">Расчет.</param>
        /// <returns>Список шаблонов.</returns>
        public static IList<string> GetTemplates(string calculationId)
        {
            // With no registered source, no templates are returned and report fields show no
            // editor.
            if (_funcTemplates != null)
            {
                return _funcTemplates(calculationId);
            }
            return new List<string>();
        }

        /// <summary>Переводит шаблон в имя.</summary>
        /// <param name="calculationId">Расчет.</param>
        /// <param name="templateId">Идентификатор шаблона.</param>
        /// <returns>Имя.</returns>
        public static string GetTemplateName(string calculationId, string templateId)
        {
            if (_nameConverter != null)
            {
                return _nameConverter(calculationId, templateId);
            }
            // With no name converter, template items display as empty text.
            return String.Empty;
        }
    }
}
