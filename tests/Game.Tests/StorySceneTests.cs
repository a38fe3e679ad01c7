using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StorySceneTests
    {
        private readonly GameSession session;

        public StorySceneTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void AStorySceneGivenByIdPlaysToItsEndAndCallsBack()
        {
            bool finished = false;
            StorySceneObjectPlayer.Show("S01", () => finished = true);

            Assert.True(session.RunUntil(() => finished, 20000), session.Log.ToString());
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString());
        }
    }
}
