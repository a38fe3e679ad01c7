using System;

/// <summary>
/// Outcome of a call: one flag for the suspect, one for the civilians and one for the cops,
/// combined. Text quest data names an outcome by its flags or by a numbered ending. Endings are
/// numbered from 1 over suspect (arrested, dead, escaped), then civilians (live, dead), then cops
/// (live, injured, dead); only the endings the code sets are declared.
/// </summary>
[Flags]
public enum CrimeResults
{
    SuspectArrested = 1,
    SuspectDead = 2,
    SuspectEscaped = 4,
    CiviliansLive = 8,
    CiviliansDead = 16,
    CopsLive = 32,
    CopsInjured = 64,
    CopsDead = 128,

    /// <summary>
    /// An unanswered call without civilians: the suspect escaped.
    /// </summary>
    End13 = SuspectEscaped | CiviliansLive | CopsLive,

    /// <summary>
    /// An unanswered call with civilians: the suspect escaped and a civilian died.
    /// </summary>
    End16 = SuspectEscaped | CiviliansDead | CopsLive
}
