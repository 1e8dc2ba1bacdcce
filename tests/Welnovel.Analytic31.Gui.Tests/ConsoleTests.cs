using System.Linq;
using Analytic31ConsoleView;
using Xunit;

namespace Welnovel.Analytic31.Gui.Tests
{
    /// <summary>
    /// The service command window of Analytic 3.1 opens when CONSOLE and then Tab is typed anywhere in
    /// the program, and COMMAND and then Tab runs the service command (Analytic31View.InitKeyboardHook).
    /// </summary>
    public class ConsoleTests
    {
        private static void Type(KeysSequences sequences, string keys)
        {
            foreach (var key in keys.Split(' '))
                sequences.OnKey((Keys)System.Enum.Parse(typeof(Keys), key));
        }

        [Fact]
        public void OnlyTheWholeWordFollowedByTabStartsItsAction()
        {
            var console = 0;
            var command = 0;
            // Not installed: the keys come from the test instead of the system hook.
            var sequences = new KeysSequences(new KeyboardHook());
            sequences.AddSequence(null, "CONSOLE".Select(a => (Keys)a).Concat(new[] { Keys.Tab }).ToArray(), _ => console++);
            sequences.AddSequence(null, "COMMAND".Select(a => (Keys)a).Concat(new[] { Keys.Tab }).ToArray(), _ => command++);

            Type(sequences, "C O N S O L Tab");
            Assert.Equal(0, console);

            Type(sequences, "A C O N S O L E Tab Tab");
            Assert.Equal(1, console);

            Type(sequences, "C O M M A N D Tab");
            Assert.Equal(1, command);
            Assert.Equal(1, console);
        }
    }
}
