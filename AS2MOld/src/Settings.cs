namespace AS2MOld
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Serialization;

    using static AS2MOld.Analysis;

    using Welnovel.Panel.Common.Primitives.Helpers;
    using Welnovel.Panel.Periphery.Common;
    using Welnovel.Panel.Periphery.Common.Helpers;

    using static Welnovel.Panel.Periphery.Common.Helpers.AsOldMode;

    /// <summary>
    /// Параметры плагина поддержки прибора "ДАЖ-2М".
    /// </summary>
    public partial class Settings : NotifyPropertyChanged, ISequence
    {
        /// <summary>
        /// The "B" format gives a braced GUID string, the same form as DefaultModeId and the ids
        /// made by AddNewMode.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("B");

        /// <summary>
        /// Идентификатор режима анализа по умолчанию.
        /// </summary>
        public const string DefaultModeId = "{8AC2394C-1F3B-4E17-9BB2-56E2A377627C}";

        /// <inheritdoc />
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private Analyses _analyses;

        /// <summary>
        /// Пользовательские параметры плагина.
        /// </summary>
        public Analyses Analyses
        {
            // Created on first read, so callers never see null even if deserialization left the
            // field unset.
            get => _analyses ?? ( _analyses = new Analyses( ) );
            set => SetProperty( ref _analyses, value );
        }

        /// <summary>
        /// Not serialized, so a loaded settings object always starts as not busy.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Признак выполненя секвенции.
        /// </summary>
        [XmlIgnore]
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty( ref _isBusy, value );
        }

        /// <inheritdoc />
        public IEnumerable<ISample> Samples => Analyses;

        private As2MOldModes _modes = new As2MOldModes( );

        /// <summary>
        /// Параметры режимов работы ДАЖ-2М
        /// </summary>
        public As2MOldModes Modes
        {
            get => _modes;
            set => SetProperty( ref _modes, value );
        }
    }

    /// <summary>
    /// Коллекция режимов работы ДАЖ-2М
    /// </summary>
    [Serializable]
    public class As2MOldModes : ObservableCollection<AsOldMode>
    {
        private const string NewModeName = "Новый режим";

        /// <summary>
        /// Получение или добавление для дальнейшего редатирования режима анализа с указанным идентификатором.
        /// </summary>
        /// <param name="id">Идентификатор режима анализа.</param>
        /// <returns>Режим работы</returns>
        public AsOldMode this[string id]
        {
            // A lookup by an unknown id adds a new mode to the collection, so reading this indexer
            // can change the collection.
            get
            {
                // An empty id gets a detached mode that is not added, so it is never saved and no
                // collection change is raised.
                if ( string.IsNullOrEmpty( id ) )
                    return new AsOldMode( );

                var mode = this.FirstOrDefault( m => m.ModeId == id );
                if ( mode != null )
                    return mode;

                mode = new AsOldMode
                {
                    ModeName = NewModeName,
                    ModeId = id
                };

                // Suffixes rise until the name is free: with "Новый режим" and "Новый режим (1)"
                // taken, the new mode gets "Новый режим (2)".
                for ( var i = 1; this.Any( m => m.ModeName == mode.ModeName ); i++ )
                    mode.ModeName = $"{NewModeName} ({i})";

                // Add runs through the panel thread helper, because collection changes raise
                // notifications that bound controls handle on their own thread.
                PanelThreadHelper.Invoke( ( Action )( ( ) => Add( mode ) ) );

                return mode;
            }
        }

        /// <summary>
        /// Добавление нового режима с уникальным именеми и автоматически созалнным идентификатором. 
        /// </summary>
        /// <returns>Созданный режим.</returns>
        public AsOldMode AddNewMode( )
        {
            // A fresh GUID never matches an existing mode, so this always goes down the adding
            // branch of the indexer.
            return this[Guid.NewGuid( ).ToString( "B" )];
        }
    }
}
