/*
 * The start: the loading screen plays the intro movie, counts the launch and opens the main menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchOpensTheMainMenuAndCountsLaunches()
        {
            Play.Launch();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Contains(Host.Output, line => line.StartsWith("Movie "));
            int launches = AccountManager.Instance.user.launchCount;

            Play.Relaunch();
            Assert.Equal(launches + 1, AccountManager.Instance.user.launchCount);
        }
    }
}
