/*
 * Checks the mapping from each FriendServices value to the Characteristics value it trains.
 */
using System;
using Xunit;

namespace Game.Tests
{
    public class FriendServiceTests
    {
        [Fact]
        public void ATrainingServiceTrainsTheStatOfItsNameAndTheOthersTrainNone()
        {
            foreach (FriendServices service in Enum.GetValues(typeof(FriendServices)))
            {
                Characteristics trained = service.GetCharacteristics();
                // None, Alcoholism and Energy map to Characteristics.None; every other service
                // maps to the characteristic whose name is spelled like its own.
                if (service == FriendServices.None || service == FriendServices.Alcoholism || service == FriendServices.Energy)
                {
                    Assert.Equal(Characteristics.None, trained);
                }
                else
                {
                    Assert.Equal(service.ToString(), trained.ToString());
                }
            }
        }
    }
}
