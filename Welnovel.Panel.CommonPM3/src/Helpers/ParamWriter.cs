using System;
using System.IO;

namespace Welnovel.Panel.CommonPM3.Helpers
{
    /// <summary>
    /// Turns a Panel parameter into a PM3 command and writes it with CommandSerializer. The type
    /// chooses the value sent: Measured sends Measured, Controlled sends Controlled, every other
    /// type sends Assigned, or Measured when nothing is assigned.
    /// </summary>
    public class ParamWriter
    {
        private readonly CommandSerializer _serializer = new CommandSerializer();

        public Command ToCommand(Panel.Common.Param param, ParamType type, Func<Command> factory = null)
        {
            var command = factory != null ? factory() : new Command();
            command.Device = new Device { Id = param.Id.DeviceId, Number = param.Id.DeviceNumber };
            command.Param = new Param { Id = param.Id.ParamId, Type = type };
            command.Data = new Data();
            switch (type)
            {
                case ParamType.Measured:
                    command.Data.Item = param.Measured;
                    break;
                case ParamType.Controlled:
                    command.Data.Item = param.Controlled;
                    break;
                default:
                    command.Data.Item = param.Assigned ?? param.Measured;
                    break;
            }
            return command;
        }

        public void WriteCommand(Command command, Stream stream)
        {
            _serializer.WriteCommand(command, stream);
        }

        public void Write(Panel.Common.Param param, ParamType type, Stream stream)
        {
            WriteCommand(ToCommand(param, type), stream);
        }
    }
}
