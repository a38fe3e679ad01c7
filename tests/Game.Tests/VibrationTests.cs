/*
 * Measures how long a vibration pattern stays active by reading the manager's private
 * playingVibration field through reflection and stepping the session until the field clears.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class VibrationTests
    {
        private readonly GameSession session;

        public VibrationTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void AVibrationLastsItsPattern()
        {
            VibrationManager manager = Object.FindObjectOfType<VibrationManager>();
            FieldInfo playing = typeof(VibrationManager).GetField("playingVibration", BindingFlags.NonPublic | BindingFlags.Instance);
            VibrationManager.PlayVibration(VibrationTypes.BigHit);
            VibrationManager.VibrationData pattern = (VibrationManager.VibrationData)playing.GetValue(manager);
            Assert.Equal(0.5f, pattern.Duration);

            int frames = 0;
            // The counter rises on each check, the second argument bounds the wait, and the
            // assertion requires that the field cleared within that bound.
            Assert.True(session.RunUntil(() => { frames++; return playing.GetValue(manager) == null; }, 600));
            // Half a second at 60 frames a second (the game's time scale is 1 outside the pause menu).
            Assert.InRange(frames, 30, 34);
        }
    }
}
