/*
 * A backlog list row. Initialie copies a message's title and sender into the labels and keeps the
 * message. Clicking the row opens the shared message window with the full message, unless that
 * window is already open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BacklogMessageItem : ListUIItem
{
    [SerializeField]
    private TextMeshProUGUI Title;

    [SerializeField]
    private TextMeshProUGUI Sender;

    [SerializeField]
    private Image Icon;

    private BacklogMessage message;

    public void Initialie(BacklogMessage message)
    {
        this.message = message;
        Title.text = message.Title;
        Sender.text = message.Sender;
    }

    public void ShowMessage()
    {
        if (GenericMessageWindow.Instance.IsOpen)
        {
            return;
        }

        GenericMessageWindow.Instance.Show(message.Title, message.Sender, message.Text, message.ImageCategory, message.ImagePath, message.AudioPath);
    }

    private void OnEnable()
    {
    }

    public void OnClickMessage()
    {
        ShowMessage();
    }
}
