/*
 * Keeps a static registry of open story scenes so other code can ask whether any is visible and
 * pause or resume them all at once. Subclasses add themselves on open and remove themselves on
 * close, and every query first drops entries whose Unity objects have been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseStoryScene : PriorityFocusGroup
{
    private static List<BaseStoryScene> scenes = new List<BaseStoryScene>();

    public static bool AnyStoryVisible
    {
        get
        {
            CleanUpScenes();
            return scenes.Count > 0;
        }
    }

    public override UIElementPriority Priority
    {
        get { return UIElementPriority.StoryScenes; }
    }

    public static void PauseAll()
    {
        CleanUpScenes();
        
        for (int i = 0; i < scenes.Count; i++)
        {
            scenes[i].Pause();
        }
    }

    public static void ResumeAll()
    {
        CleanUpScenes();

        for (int i = 0; i < scenes.Count; i++)
        {
            scenes[i].Resume();
        }
    }

    public virtual void Pause()
    {
    }

    public virtual void Resume()
    {
    }

    protected static void OnStorySceneOpened(BaseStoryScene scene)
    {
        scenes.Add(scene);
    }

    protected static void OnStorySceneClosed(BaseStoryScene scene)
    {
        scenes.Remove(scene);
    }

    private static void CleanUpScenes()
    {
        for (int i = 0; i < scenes.Count; i++)
        {
            if (scenes[i] == null)
            {
                scenes.RemoveAt(i);
                // Step back so the element that shifted into slot i after RemoveAt is checked too;
                // two destroyed scenes in a row are then both removed.
                i--;
            }
        }
    }
}
