/*
 * Run-wide outcome counters serialized with GameState. They start at zero, and nothing shown here
 * increments them.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GameStats
{
    public GameStats()
    {
    }

    public int CrimesSolved { get; set; }
    public int CrimesFailed { get; set; }
    public int CiviliansDied { get; set; }
    public int LegitimateCallsUnaswered { get; set; }
    public int FalseAlarmsAnswered { get; set; }
    public int NumSniperUsed { get; set; }
    public int NumTacticsWithoutDeath { get; set; }
}
