using UnityEngine;
using Xunit;

namespace PriroRex.Tests
{
    public class BootTests
    {
        [Fact]
        public void FirstLaunchStartsARunInTheDungeonAndLaterLaunchesGoToTheHubOrResume()
        {
            using var play = new Play(firstLaunch: true);
            Assert.Equal("DungeonScene", EngineHost.ActiveScene);
            Assert.NotNull(Play.Get<IRunService>().CurrentRun);
            Assert.True(ServiceLocator.TryGet<ISaveService>(out _) && ServiceLocator.TryGet<IWeaponService>(out _)
                && ServiceLocator.TryGet<ICameraService>(out _) && ServiceLocator.TryGet<IAudioService>(out _));

            play.Restart();
            Assert.Equal("DungeonScene", EngineHost.ActiveScene);

            Play.Get<IRunService>().EndRun(false);
            play.Restart();
            Assert.Equal("HubScene", EngineHost.ActiveScene);
        }
    }
}
