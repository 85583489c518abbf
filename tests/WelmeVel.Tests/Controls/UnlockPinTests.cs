using MELTAZA.LANLEBEX.Security;
using Xunit;

namespace WelmeVel.Tests.Controls
{
    public class UnlockPinTests
    {
        [Fact]
        public void EveryUnlockPinIsRefused()
        {
            var unlockPinService = new UnlockPinService();
            Assert.Equal(UnlockPinResult.Invalid, unlockPinService.CheckUnlockPin("MYOP", "clinician", "123456"));
        }
    }
}
