using Welnovel.Periphery.ASHS;
using Xunit;
using RangeType = Welnovel.Panel.Periphery.ASHeadSpace.RangeType;

namespace Welnovel.Headspace.Tests
{
    /// <summary>
    /// The planning under HSHiCompiler.RecalcAllStartTime: thermostat slots and the shared
    /// syringe's timeline. (The vials and methods themselves, HSSettings and HSMethod, subscribe
    /// through WPF's weak event managers, which Mono lacks.)
    /// </summary>
    public class ScheduleTests
    {
        // A vial goes to the slot that is free earliest (a never used one first); a slot whose
        // vial failed to load is out of the plan, and with every slot out planning stops.
        [Fact]
        public void VialTakesTheEarliestFreeSlotAndABlockedSlotIsNeverFree()
        {
            var thermostat = new Thermostat(new[] { 2, 4, 5 });
            int slot;
            Assert.Equal(int.MinValue, thermostat.GetTimeFree(out slot));
            Assert.Equal(1, slot);

            thermostat.SetTime(1, 900);
            thermostat.SetTime(3, 300);
            Assert.Equal(int.MinValue, thermostat.GetTimeFree(out slot));
            Assert.Equal(4, slot);
            thermostat.SetTime(4, 600);
            Assert.Equal(300, thermostat.GetTimeFree(out slot));
            Assert.Equal(3, slot);

            thermostat.SetInfinityTime(3);
            Assert.Equal(600, thermostat.GetTimeFree(out slot));
            Assert.Equal(4, slot);
            thermostat.SetInfinityTime(1);
            thermostat.SetInfinityTime(4);
            Assert.True(thermostat.AllInfinity());
        }

        // On the syringe's timeline two samplings may not overlap, while the syringe's blow-down
        // may run during a vial load or unload; the line stays ordered by start time.
        [Fact]
        public void SamplingsCollideButABlowDownMayOverlapAVialMove()
        {
            var line = new RangeLine<int, IHSVial>();
            line.Add(new[]
            {
                new Range<int, IHSVial> { Min = 100, Max = 160, RangeType = RangeType.Sampling },
                new Range<int, IHSVial> { Min = 0, Max = 27, RangeType = RangeType.Load },
            });
            Assert.Equal(RangeType.Load, line.Ranges[0].RangeType);

            Assert.Null(line.GetCollision(new[] { new Range<int, IHSVial> { Min = 10, Max = 70, RangeType = RangeType.BlowDown } }));
            var collision = line.GetCollision(new[] { new Range<int, IHSVial> { Min = 150, Max = 200, RangeType = RangeType.Sampling } });
            Assert.NotNull(collision);
            Assert.Equal(100, collision.BusyRange.Min);
            Assert.NotNull(line.GetCollision(new[] { new Range<int, IHSVial> { Min = 20, Max = 40, RangeType = RangeType.Unload } }));
        }
    }
}
