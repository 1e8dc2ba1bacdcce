/*
 * Defines the base step of an autosampler mode or program. Each step has an id, a name, a command
 * id, a cycle count, a parameter list and a nested child list, and each scalar property raises a
 * change notification when set. The XmlInclude list lets an XmlSerializer for this type write and
 * read the listed subclasses, so a new command subclass must be added there to round-trip through
 * XML. Subclass constructors call the (name, id) constructor and then set CommandId and
 * Parameters. ModeValidator switches on CommandId and reads Cycles and ModeElements for repeat
 * blocks.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Periphery.Common.NotifyPropertyChanged;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Common command
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(RepeatCommand))]
    [XmlInclude(typeof(WashingInPortCommand))]
    [XmlInclude(typeof(InjectionPortWashingCommand))]
    [XmlInclude(typeof(SolventWashingInVialCommand))]
    [XmlInclude(typeof(SyringePositioningCommand))]
    [XmlInclude(typeof(IntakeCommand))]
    [XmlInclude(typeof(OuttakeCommand))]
    [XmlInclude(typeof(TurnTapCommand))]
    [XmlInclude(typeof(DelayCommand))]
    [XmlInclude(typeof(StartAnalysisCommand))]
    [XmlInclude(typeof(SinkCommand))]
    [XmlInclude(typeof(SyringeInCommand))]
    [XmlInclude(typeof(SyringeOutCommand))]
    public class AsModeCommand : NotifyPropertyChanged, IAsModeCommand
    {
        /// <summary>
        /// The Id of a mode
        /// </summary>
        private string _id;

        private string _name;

        private AsModeCommandId _commandId;

        /// <summary>
        /// Starts at 255 for commands built by either constructor, and RepeatCommand's named
        /// constructor lowers it to 1. ModeValidator reads it only for repeat commands.
        /// </summary>
        private byte _cycles = 255;

        /// <summary>
        /// Инициализация объекта <seealso cref="AsModeCommand"/>
        /// </summary>
        public AsModeCommand()
        {
        }

        /// <summary>
        /// Инициализация объекта <seealso cref="AsModeCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public AsModeCommand(string name, string id)
        {
            Name = name;
            Id = id;
            // Only this constructor creates the child list. The parameterless constructor, which
            // XmlSerializer uses, leaves both ModeElements and Parameters null until they are
            // assigned.
            ModeElements = new AsModeCommands();
        }

        /// <summary>
        /// Id режима
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
                // The name is passed as a literal, so renaming the property means updating this
                // string too.
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Имя режима
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// The Id of a command
        /// </summary>
        public AsModeCommandId CommandId
        {
            get
            {
                return _commandId;
            }

            set
            {
                // ModeValidator dispatches on this value rather than on the runtime type, so it
                // must match the subclass.
                _commandId = value;
                RaisePropertyChanged("CommandId");
            }
        }

        /// <summary>
        /// Кол-во циклов
        /// </summary>
        public byte Cycles
        {
            get
            {
                return _cycles;
            }
            set
            {
                // Stored without checks. A value of 0 makes ModeValidator skip the block's body
                // entirely.
                _cycles = value;
                RaisePropertyChanged("Cycles");
            }
        }

        /// <summary>
        /// Set of parameters
        /// </summary>        
        public ObservableCollection<AsModeCommandParameter> Parameters { get; set; }

        /// <summary>
        /// Элементы команд
        /// </summary>
        public AsModeCommands ModeElements { get; set; }
    }
}
