namespace Welnovel.Controls.Common
{
    /// <summary>
    /// What to do after a window error: continue or close the program.
    /// </summary>
    public enum WindowErrorAction
    {
        Continue,
        CloseProgram
    }
}
