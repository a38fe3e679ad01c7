/*
 * Groups story scene lines by scene id and tells which character speaks a given line. Scene lists
 * and the id list are built by scanning all items. Speakers come from a per-scene cache that
 * GetSpeaker fills on first use and DoPostProcess empties, so the cache is rebuilt from the
 * processed items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StorySceneDatabase : BaseDatabase<StorySceneDatabase, StorySceneData>
{
    const string AssetName = "StorySceneDatabase";
    const string MenuName = "This is the Police/Data/Story Scene Database...";
    // private ===============================
    static StorySceneDatabase instance;

    // public ================================
    public static StorySceneDatabase Instance
    {
        get
        {
            if (instance == null) instance = DataAssetManager.LoadOrCreateDataAsset<StorySceneDatabase>(AssetName);
            return instance;
        }
    }

    /// <summary>
    /// Cache from scene id to a list of speakers, where position TextIndex - 1 holds that line's
    /// speaker.
    /// </summary>
    private Dictionary<string, List<StorySceneCharacters>> textSpeakers = new Dictionary<string, List<StorySceneCharacters>>();

    public List<StorySceneData> GetSceneData(string sceneId)
    {
        List<StorySceneData> list = new List<StorySceneData>();

        for (int i = 0; i < Items.Length; i++)
        {
            var data = Items[i];

            // Lines come back in database order, not sorted by TextIndex.
            if (data.SceneId == sceneId)
            {
                list.Add(data);
            }
        }

        return list;
    }

    public List<string> GetAllStorySceneIds()
    {
        List<string> ids = new List<string>();

        for (int i = 0; i < Items.Length; i++)
        {
            // Each id is kept once, in order of first appearance.
            if (!ids.Contains(Items[i].SceneId))
            {
                ids.Add(Items[i].SceneId);
            }
        }

        return ids;
    }

    public StorySceneCharacters? GetSpeaker(string sceneId, int textIndex)
    {
        // An empty cache is taken to mean it has not been built yet.
        if (textSpeakers.Count == 0)
        {
            // Prepare data.
            for (int i = 0; i < Items.Length; i++)
            {
                var item = Items[i];
                List<StorySceneCharacters> speakers = null;
                if (!textSpeakers.TryGetValue(item.SceneId, out speakers))
                {
                    speakers = new List<StorySceneCharacters>();
                    textSpeakers[item.SceneId] = speakers;
                }
                while (speakers.Count < item.TextIndex)
                {
                    speakers.Add(StorySceneCharacters.Jack);
                }
                speakers[item.TextIndex - 1] = item.Speaker;
            }
        }

        List<StorySceneCharacters> speakerList = null;
        if (textSpeakers.TryGetValue(sceneId, out speakerList))
        {
            // An unknown scene, or an index past the scene's last line, returns null. textIndex
            // must be at least 1.
            if (speakerList.Count >= textIndex)
            {
                return speakerList[textIndex - 1];
            }
        }
        return null;
    }

    #region Post-Processing
    protected override void DoPostProcess()
    {
        textSpeakers.Clear();
    }
    #endregion
}
