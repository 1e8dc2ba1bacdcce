/*
 * Contract for objects that handle one Command per call.
 */
using Welnovel.Panel.CommonPM3;

namespace Welnovel.Panel.SimplePM3
{
    interface ICommandProcessor
    {
        void ProcessCommand(Command command);
    }
}
