using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.SequencePlayer;
using Xunit;

namespace Welnovel.Headspace.Tests
{
    [Collection("HeadspaceLink")]
    public class Asan2Tests
    {
        // Welnovel.Periphery.ASAN2: the commands only the ASAN-2 compiler emits (vial to the dispenser past the barcode
        // reader and back, carriage by depth, piston by volume) are played through the headspace
        // connection to the sampler stand-in, each going out as a byte-code step (03) that the
        // status frames confirm. (The compiler itself needs ANSettings/ANMethod, whose weak event
        // managers Mono does not implement.)
        [Fact]
        public void Asan2CommandsArePlayedThroughTheConnection()
        {
            var program = new SeqObject[]
            {
                new HSElement(null, HSCommand.MoveBarcode, 3, 1),
                new HSElement(null, HSCommand.CarretByDepth, 320, 5),
                new HSElement(null, HSCommand.MovePistonByVolume, 400, 20),
                new HSElement(null, HSCommand.CarretByDepth, -1, 5),
                new HSElement(null, HSCommand.MoveVialToSampler, 1, 3),
            };
            using (var link = new DirectLink())
            {
                var player = new Player();
                link.Connection.Start(player);
                player.Init(link.Connection.Send, link.Connection.IsFree);
                player.Enqueue(program, true);
                player.Play();
                DirectLink.WaitFor(() => player.State == PlayerState.Done);

                Assert.True(link.Count(3) >= program.Length);
                Assert.Equal(link.Connection.State, link.Device.State);
            }
        }
    }
}
