/*
 * Feeds the quest database parsed sheet rows through its loader interface, where Load takes the
 * rows and FlushData commits them. The first batch must yield one quest with its columns mapped
 * onto the quest's option fields. A second batch is then marked as failed with HadError before
 * FlushData, and the items from the first batch must stay in place.
 */
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class SheetDataTests
    {
        public SheetDataTests(GameSession session)
        {
        }

        /// <summary>
        /// Parses one JSON object into the row form the loader takes.
        /// </summary>
        private static JsonData Row(string json)
        {
            return JsonMapper.ToObject(json);
        }

        [Fact]
        public void SheetRowsReplaceTheItemsOnlyWhenEverySheetLoaded()
        {
            TextQuestDatabase database = ScriptableObject.CreateInstance<TextQuestDatabase>();
            ISheetDataLoader loader = database;

            // The row with an empty id is dropped, so only the first row becomes an item; a_fail
            // is read as the next quest's id and b_characteristic set to Sniper turns on
            // OptionB.Sniper.
            loader.Load(new[]
            {
                Row("{\"id\": \"QUEST9001_INITIAL\", \"crime_id\": \"CRIME9001\", \"a_characteristic\": \"Strength\", \"a_item\": \"Taser\", " +
                    "\"a_success\": \"End13\", \"a_fail\": \"QUEST9001_2\", \"a_fail_damage\": \"Injury12\", \"b_characteristic\": \"Sniper\"}"),
                Row("{\"id\": \"\", \"crime_id\": \"CRIME9002\"}"),
            });
            loader.FlushData();

            TextQuestData quest = Assert.Single(database.Items);
            Assert.Equal("QUEST9001_INITIAL", quest.ImageId);
            Assert.Equal(Characteristics.Strength, quest.OptionA.Characteristic);
            Assert.Equal(TacticsItems.Taser, quest.OptionA.Item);
            Assert.Equal(CrimeResults.End13, quest.OptionA.SuccessResult);
            Assert.Equal("QUEST9001_2", quest.OptionA.FailQuestId);
            Assert.Equal(CrimeResultInjury.Injury12, quest.OptionA.FailInjury);
            Assert.True(quest.OptionB.Sniper);

            loader.Load(new[] { Row("{\"id\": \"QUEST9002_INITIAL\", \"crime_id\": \"CRIME9002\"}") });
            // HadError between Load and FlushData makes the flush keep the old list, so the same
            // quest object is still the single item.
            loader.HadError();
            loader.FlushData();
            Assert.Same(quest, Assert.Single(database.Items));
        }
    }
}
