/*
 * Collects and uploads bug reports in two steps: GatherReportData captures a screenshot, the
 * in-memory log and a trimmed save, then calls back; SendReportData posts those bytes with the
 * user's email and description as a multipart form. The gathered arrays sit in public fields, so a
 * send relies on an earlier gather having filled them. Awake publishes the component as Instance
 * for callers such as the report window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BugReportUploader : MonoBehaviour
{
    public static BugReportUploader Instance { get; private set; }

    private readonly string bugreportURL = "http://fenvivio.example/assetserver/bugreport.php";

    public Texture2D Screenshot;
    public byte[] ScreenshotData;
    public byte[] LogFileData;
    public byte[] SaveFileData;

    private Action reportCallback;
    private Action<string> sendCallback;

    private const int MaxDaysInSaveFile = 5;

    public void GatherReportData(Action callback)
    {
        reportCallback = callback;
        StartCoroutine(GatherDataCoroutine());
    }

    public void SendReportData(string email, string description, Action<string> callback)
    {
        sendCallback = callback;
        StartCoroutine(SendDataCoroutine(email, description));
    }

    private void Awake()
    {
        Instance = this;
    }

    private IEnumerator GatherDataCoroutine()
    {
        if (Screenshot != null)
        {
            // The previous capture is destroyed before a new texture is allocated, because a Unity
            // texture is not freed just by dropping the reference.
            Destroy(Screenshot);
        }

        // ReadPixels reads the current render target, which holds the finished frame only after
        // rendering, so the capture waits for the end of the frame.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        Screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        Screenshot.Apply();
        ScreenshotData = Screenshot.EncodeToJPG();

        LogFileData = MyLogHandler.GetLogData();

        if (GameManager.CanLoadDays)
        {
            // Trim save file to only included up to 5 days
            GameSave save = new GameSave();
            // Keeps the most recent days: with 8 finished days, count is 5 and startIndex is 3, so
            // days 3 through 7 are copied; with 2 days, both are copied.
            int count = Mathf.Min(GameManager.GameSave.FinishedDays.Count, MaxDaysInSaveFile);
            int startIndex = GameManager.GameSave.FinishedDays.Count - count;
            save.FinishedDays.AddRange(GameManager.GameSave.FinishedDays, startIndex, count);
            SaveFileData = save.GetBytes();
        }
        else
        {
            // Cleared so a save from an earlier gather is not sent again; SendDataCoroutine skips
            // the save part when this is null.
            SaveFileData = null;
        }

        reportCallback();
    }

    private IEnumerator SendDataCoroutine(string email, string description)
    {
        WWWForm form = new WWWForm();
        form.AddBinaryData("screenshot", ScreenshotData, "screenshot.jpg", "image/jpg");
        form.AddBinaryData("log", LogFileData, "log.txt", "text/plain");
        if (SaveFileData != null)
        {
            form.AddBinaryData("save", SaveFileData, "save.xml", "text/plain");
        }
        form.AddField("email", email);
        form.AddField("description", description);

        WWW w = new WWW(bugreportURL, form);
        yield return w;
        // The callback receives null on success or the error text on failure, which the caller
        // uses to tell the two apart.
        if (string.IsNullOrEmpty(w.error))
        {
            print("Finished Uploading Report");
            sendCallback(null);
        }
        else
        {
            print(w.error);
            sendCallback(w.error);
        }
    }
}
