using Velromex.HpApp.Views;
using Xunit;

namespace Velromex.Tests
{
    public class StartupTests
    {
        [Fact]
        public void WithNoHeadsetInReachTheAppWaitsOnTheConnectGuide()
        {
            AppHost.Start(AppHost.Phone(headset: "\"inRange\": false"));
            AppHost.WaitFor<ConnectStartGuidePage>();
        }
    }
}
