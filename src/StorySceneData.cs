/*
 * Parses a story scene line: the id is split on '_', so "S01_3" gives SceneId "S01" and TextIndex
 * 3, and the speaker comes from JSON.
 */
using System;
using UnityEngine;


[Serializable]
public class StorySceneData : BaseData
{
    public string SceneId;
    public int TextIndex;
    public StorySceneCharacters Speaker;

    protected override void LoadFromJson(LitJson.JsonData data)
    {
        var splitted = Id.Split(new char[] { '_' });
        SceneId = splitted[0];
        int.TryParse(splitted[1], out TextIndex);
        if (!TryParseEnum(data, "Speaker", out Speaker))
        {
            Debug.LogError("Could not parse speaker for " + Id);
        }
    }
}
