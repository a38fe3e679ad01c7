/*
 * Measures the frame rate over roughly the first second after opening with FX quality forced to
 * High, drops it to Low below 30 fps, marks the test done, saves the settings, closes, and calls
 * the callback from OnClose.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class PerformanceTestWindow : BaseWindow
{
    private System.Diagnostics.Stopwatch stopWatch= new System.Diagnostics.Stopwatch();
    private int numFrames;
    private Action callback;

    public void Show(Action callback)
    {
        GameSettings.Current.FXQuality = (int)FXQuality.High;
        GameSettings.Current.ApplyGraphicsOptions();
        this.callback = callback;
        base.Open();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        stopWatch.Start();
        numFrames = 0;
    }

    protected override void Update()
    {
        base.Update();
        // Measuring stops once the flag is set.
        if(GameSettings.Current.DonePerformaceTest)
        {
            return;
        }
        numFrames++;
        if(stopWatch.Elapsed.TotalSeconds >= 1.0f)
        {
        	// Average over the elapsed time, for example 45 frames in 1.5 seconds gives 30 fps,
        	// which keeps High, while 29 fps switches to Low.
        	double framerate = numFrames / stopWatch.Elapsed.TotalSeconds;
            UnityEngine.Debug.Log("Framerate: " + framerate);
            if(framerate < 30)
            {
                if(GameSettings.Current.FXQuality > (int)FXQuality.Low)
                {
                    GameSettings.Current.FXQuality = (int)FXQuality.Low;
                }
            }
            GameSettings.Current.DonePerformaceTest = true;
            GameSettings.Current.ApplyGraphicsOptions();
            GameSettings.Current.Save();
            Close();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Show must have supplied the callback before the window closes.
        callback();
    }


}
