/*
 * Saves a screenshot when F5 is pressed, using ScreenCapture to write a PNG named after the
 * current tick count into the process working directory. Two coroutines read the rendered frame
 * into a texture after rendering ends. They encode it as PNG and write it one folder above the
 * data path under a running counter.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class ScreenshotGrabber : MonoBehaviour
{
    Camera cam;
    int count;

    void Start()
    {
        cam = GetComponent<Camera>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            // The file name is DateTime.Now.Ticks, so presses in different ticks get distinct
            // names.
            string path = Path.Combine(Directory.GetCurrentDirectory(), DateTime.Now.Ticks + ".png");
            ScreenCapture.CaptureScreenshot(path);
            Debug.Log("Saved a screenshot in: " + path);
        }
    }

    IEnumerator ScreenshotEncode()
    {
        // Waiting for the end of the frame lets ReadPixels read the fully rendered frame.
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        yield return 0;

        byte[] bytes = texture.EncodeToPNG();

        File.WriteAllBytes(Application.dataPath + "/../testscreen-" + count + ".png", bytes);
        // count is advanced after writing, so the log line uses count - 1 to report the file just
        // saved.
        count++;
        DestroyObject(texture);
        Debug.Log(Application.dataPath + "/../testscreen-" + (count - 1) + ".png");
    }


    IEnumerator ScreenshotHigh()
    {
        yield return new WaitForEndOfFrame();

        RenderTexture target = new RenderTexture(Screen.width * 2, Screen.height * 2, 32);
        // The current active render texture is kept here and restored after the read, so later
        // reads go back to the previous target.
        RenderTexture active = RenderTexture.active;

        RenderTexture.active = target;
        cam.targetTexture = target;
        cam.rect = new Rect(-1, -1, 2f, 2f);
        cam.Render();


        Texture2D texture = new Texture2D(Screen.width * 2, Screen.height * 2, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        RenderTexture.active = active;

        yield return 0;

        byte[] bytes = texture.EncodeToPNG();

        File.WriteAllBytes(Application.dataPath + "/../testscreen-" + count + ".png", bytes);
        count++;
        DestroyObject(texture);
        Debug.Log(Application.dataPath + "/../testscreen-" + (count - 1) + ".png");
    }
}
