using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Video;

/// <summary>
/// Story scene characters.
/// 
/// IMPORTANT: Only add new characters (objects) at the END of the enum!
/// </summary>
public enum StorySceneCharacters
{
    /// <summary>
    /// Values are implicit from position, with Edgar at 35. Inserting a character anywhere but the
    /// end changes every later value.
    /// </summary>
    Jack = 0,
    Lilly,
    Jamie,
    Jessie,
    Corey,
    Gale,
    Charlie,
    Tip,
    Fry,
    Necktie1,
    Henderson,
    Moreno,
    Sherman,
    Carter,
    Courier,
    Man,
    Cliff,
    Cop1,
    Cop2,
    OldMan,
    Colin,
    Lana,
    WomanOnAnsweringMachine,
    Guy,
    Marla,
    Palmer,
    Postman,
    Homeless,
    Rocky,
    Soldier,
    Gilda,
    Emma,
    Reeves,
    Plunkett,
    Dylan,
    Edgar
}

/// <summary>
/// Steps a story scene runs through. Only the frame-based scene has NextFrame and NextPage.
/// </summary>
public enum StorySceneActions
{
    Text,
    NextFrame,
    NextPage,
    HideText,
    StartVibration,
    StopVibration
}

/// <summary>
/// The video scene uses the same steps minus the frame and page moves.
/// </summary>
public enum StorySceneVideoActions
{
    Text,
    HideText,
    StartVibration,
    StopVibration
}
