/*
 * Checks the CrimeResults helpers: IsSuccess holds when civilians live and the suspect is arrested
 * or dead, whatever happens to the cops, and fails for End13 and End16, while IsGoodResult judges
 * single flags and throws for End13.
 */
using System;
using Xunit;

namespace Game.Tests
{
    public class CrimeResultTests
    {
        [Fact]
        public void ACallSucceedsOnlyWithCiviliansAliveAndTheSuspectCaught()
        {
            Assert.True((CrimeResults.SuspectArrested | CrimeResults.CiviliansLive | CrimeResults.CopsDead).IsSuccess());
            Assert.True((CrimeResults.SuspectDead | CrimeResults.CiviliansLive | CrimeResults.CopsLive).IsSuccess());
            Assert.False((CrimeResults.SuspectArrested | CrimeResults.CiviliansDead | CrimeResults.CopsLive).IsSuccess());
            Assert.False(CrimeResults.End13.IsSuccess());
            Assert.False(CrimeResults.End16.IsSuccess());
            // End16 includes CiviliansDead, matching its failed IsSuccess.
            Assert.True(CrimeResults.End16.Has(CrimeResults.CiviliansDead));
        }

        [Fact]
        public void OnlySingleOutcomesAreJudgedGoodOrBad()
        {
            Assert.True(CrimeResults.CopsLive.IsGoodResult());
            Assert.False(CrimeResults.CopsInjured.IsGoodResult());
            // Assert.Throws passes only for exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => CrimeResults.End13.IsGoodResult());
        }
    }
}
