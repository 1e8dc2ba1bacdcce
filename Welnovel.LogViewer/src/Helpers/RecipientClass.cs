/*
 * Four named recipient kinds, with explicit values fixed from 0 to 3.
 */
namespace Welnovel.LogViewer.Helpers
{
    public enum RecipientClass
    {
        Orig = 0,
        To = 1,
        Cc = 2,
        Bcc = 3,
    }
}
