/*
 * Drives In Your Face events through the running game. Each test starts a new game on the map for
 * a given day. It then plays frames until the event resolves, and BackToTheMainMenu receives the
 * TutorialSettings that NewGameOnTheMap returned.
 */
using System.Linq;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class InYourFaceTests
    {
        private readonly GameSession session;

        public InYourFaceTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void AnOfferOfMoneyIsAcceptedOnItsDay()
        {
            // Uses the fixed event "IYF0025"; its day and time come from its database entry.
            InYourFaceData data = InYourFaceDatabase.Instance["IYF0025"];
            TutorialSettings seen = NewGameOnTheMap(session, data.Day);
            Assert.Contains(data, InYourFaceDatabase.Instance.GetMissionsOfTheDay(data.Day));
            int money = GameManager.State.Jack.Money;

            // At its hour the offer comes up with the money it brings; the player takes it, and is told what he received.
            SkipTo(data.Time);
            // Plays up to 6000 frames until the offer's confirmation window opens; on failure the
            // session log becomes the message.
            Assert.True(Play(session, () => Open<ConfirmationWithImageWindow>() != null, 6000), session.Log.ToString());
            Press<ConfirmationWithImageWindow>("Content/YesButton");
            Assert.True(Play(session, () => Open<MoneyRecievedWindow>() != null, 600), session.Log.ToString());
            // Accepting pays the first choice's MoneyYes on top of the money held before, and it
            // also switches the employees to bad tires.
            Assert.Equal(money + data.Choices[0].MoneyYes, GameManager.State.Jack.Money);
            Assert.True(GameManager.State.Employees.IsUsingBadTires);
            Assert.True(Play(session, () => !WindowManager.AnyWindowOpen, 1200), session.Log.ToString());
            // The event is marked done once every window has closed.
            Assert.True(GameManager.State.InYourFaceMissions.Missions.Single(m => m.Id == data.Id).IsDone);
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void AnAcceptedDealComesToItsResultWithOneCopOnTheShift()
        {
            TutorialSettings seen = NewGameOnTheMap(session, 2);
            var shift = GameManager.State.Employees.CurrentShift;
            // Cuts the current shift down to its first cop, so the result can affect only him.
            shift.RemoveRange(1, shift.Count - 1);
            Employee cop = shift[0];
            // Sets his happiness to 5 so that any gain shows as a value above 5.
            cop.Stats.Happiness = 5;

            // The day after the deal was accepted its result comes: the only cop dies or gains happiness, and the event ends.
            var mission = new InYourFaceMission4();
            mission.Initialize(InYourFaceDatabase.Instance["IYF0004"]);
            // Choices.Add(true) stands for the accepted deal; OnMapUpdate(null) then starts the
            // mission's update.
            mission.Choices.Add(true);
            mission.OnMapUpdate(null);
            Assert.True(Play(session, () => mission.IsDone, 3000), session.Log.ToString());
            // Either outcome is accepted: the cop dies or his happiness rises above 5.
            Assert.True(cop.IsDead || cop.Stats.Happiness > 5);
            BackToTheMainMenu(session, seen);
        }
    }
}
