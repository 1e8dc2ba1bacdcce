using Welnovel.PeripheryPlugin.Common;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class ParameterInfoTests
    {
        // Welnovel.PeripheryPlugin.Common: a method's rule check keeps the infos that are not null
        // (BasePeripheryMethod.CheckParameters); a null info equals only null.
        [Fact]
        public void AParameterInfoEqualsNullOnlyWhenItIsNull()
        {
            var info = new StateParameterInfo { StageId = 2, ParamName = "Speed", State = ParameterInfoStates.Error };

            Assert.True(info != null);
            Assert.False(info == null);
            Assert.True((StateParameterInfo)null == null);
        }

        // Welnovel.PeripheryPlugin.Common: a range with equal bounds (the default) or Min above Max is unlimited, so
        // MakeInRange leaves the value as InRange accepts it; a real range clamps.
        [Fact]
        public void AnUnlimitedRangeLeavesTheValueAndARealRangeClamps()
        {
            Assert.Equal(7, new Range<int>().MakeInRange(7));
            Assert.Equal(7, new Range<int>(5, 1).MakeInRange(7));
            Assert.Equal(5, new Range<int>(1, 5).MakeInRange(7));
        }
    }
}
