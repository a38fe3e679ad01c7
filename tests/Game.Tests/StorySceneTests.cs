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
        public void StoryScenesGivenByIdPlayToTheirEndAndCallBack()
        {
            bool finished = false;
            StorySceneVideoPlayer.Show("S01", () => StorySceneObjectPlayer.Show("S02", () => finished = true));

            Assert.True(session.RunUntil(() => finished, 20000), session.Log.ToString());
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString());
        }
    }
}
