/*
 * Command codes stored in ProgramElement.Command. SequenceCompiler creates elements with them, and
 * Player and ProgramElement.ToString choose their behaviour or text by a few of them.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public enum ASCommands
    {
        // Операции с пробирками
        MoveCassete = 0,
        MoveCasseteCycle = 1,

        // Операции с кареткой
        MoveCarret = 2,

        MovePiston = 3,

        // Конструктивные команды
        Wait = 4,
        Valve = 5,

        SetGoal = 6,

        EnterProbe = 7,

        MoveCasseteToEvaporator = 8,

        SmartWait = 9,

        StartStopwatch = 10,

        FinishStopwatch = 11,

        GetFreeVial = 12,

        MoveCasseteToLoadPosition = 13,

        CheckVialPosition = 14
    }
}
