using System;

[Serializable]
public class BacklogMessage
{
    public BacklogMessage()
    {

    }

    /// <summary>
    /// Assigned by Backlog.AddMessage starting at 1. It stays 0 until the message is added there.
    /// </summary>
    public int Id
    {
        get;
        set;
    }

    public MessageItemTypes Category
    {
        get;
        set;
    }

    // Day when message was received
    public int Day
    {
        get;
        set;
    }

    public string Title
    {
        get;
        set;
    }

    public string Sender
    {
        get;
        set;
    }

    public string Text
    {
        get;
        set;
    }

    // Image asset category
    public AssetCategory ImageCategory
    {
        get;
        set;
    }

    public string ImagePath
    {
        get;
        set;
    }

    // Message in a voice
    public string AudioPath
    {
        get;
        set;
    }

    // Message progress in Tweeter - change when player calls the number of clicks the go to crime etc.
    public BacklogItemProgress Progress
    {
        get;
        set;
    }
}
