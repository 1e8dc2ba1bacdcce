using System;
using System.ComponentModel.Composition;

#pragma warning disable 618 // MetadataAttribute, ExportAttribute, IPluginMetadata is Obsolete
namespace Welnovel.Chromatogram.Model
{
    /// <summary>Атрибут плагина</summary>
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class), Obsolete("Необязательно, т.к. MEF больше не используется")]
    public class PluginExportAttribute : ExportAttribute, IPluginMetadata
    {
        /// <summary>Инициализация</summary>
        /// <param name="id">Идентификатор общего предназначения</param>
        public PluginExportAttribute(string id) : base(typeof(IPluginMetadata))
        {
            // The id is stored as given, and the constructor does not check it.
            Id = id;
        }

        /// <summary>Уникальный идентификатор [обязательно]</summary>
        public string Id { get; private set; }
    }
}
#pragma warning restore
