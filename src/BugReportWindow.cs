/*
 * Bug report dialog: Show asks the uploader to gather data and opens only once the screenshot is
 * ready, and Send uploads the typed email and description. A sending flag blocks both a second
 * send and closing while an upload is in flight. Outside the editor the window keeps the cursor
 * visible while open and hides it again on close.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BugReportWindow : BaseWindow
{
    [SerializeField]
    private InputField Email;

    [SerializeField]
    private InputField Description;

    [SerializeField]
    private Button CloseButton;

    [SerializeField]
    private RawImage Screenshot;

    [SerializeField]
    private TextMeshProUGUI Status;

    private bool sending;

    [ContextMenu("Show")]
    public void Show()
    {
        // Opening waits for the callback because Open sizes the image from the texture assigned
        // just before it.
        BugReportUploader.Instance.GatherReportData(() =>
        {
            Screenshot.texture = BugReportUploader.Instance.Screenshot;
            Open();
        });
    }

    public override void Open()
    {
        base.Open();

        // Screenshot needs to preserve aspect ratio
        Texture texture = Screenshot.texture;
        Rect rect = Screenshot.rectTransform.rect;
        // Width follows from the fixed height: a 1920x1080 screenshot shown 270 units high becomes
        // 270 * 1920 / 1080 = 480 units wide.
        rect.width = rect.height * texture.width / texture.height;
        Screenshot.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.width);

        Status.text = string.Empty;
        if (!Application.isEditor)
        {
            Cursor.visible = true;
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        Email.Select();
    }

    public override void Close()
    {
        if (sending) { return; }

        base.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (!Application.isEditor)
        {
            Cursor.visible = false;
        }
    }

    public void Send()
    {
        if (sending) { return; }

        sending = true;
        Status.text = "Uploading report...";
        BugReportUploader.Instance.SendReportData(Email.text, Description.text, result =>
        {
            // Cleared before Close is called, since Close returns early while sending is set.
            sending = false;
            if (string.IsNullOrEmpty(result))
            {
                Status.text = "Success!";
                Close();
            }
            else
            {
                Status.text = "Error: " + result;
            }
        });
    }

    protected override void Update()
    {
        base.Update();

        // Reasserted every frame while fully open, so the cursor stays visible even if something
        // else hides it.
        if (CompletelyOpen && !Application.isEditor)
        {
            Cursor.visible = true;
        }
    }
}
