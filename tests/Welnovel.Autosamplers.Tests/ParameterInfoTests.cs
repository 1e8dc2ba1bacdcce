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
    }
}
