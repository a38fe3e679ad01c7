/*
 * Adding a SteamConnector when the process was not launched through Steam must request a quit at
 * once, before any frame runs; the test object is then destroyed.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class LaunchCheckTests
    {
        public LaunchCheckTests(GameSession session)
        {
        }

        [Fact]
        public void TheSteamBuildEndsWhenNotStartedThroughSteam()
        {
            GameObject connector = new GameObject("SteamConnector");
            connector.AddComponent<SteamConnector>();

            Assert.True(Engine.QuitRequested);
            Object.DestroyImmediate(connector);
        }
    }
}
