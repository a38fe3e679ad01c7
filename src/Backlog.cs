using System;
using System.Collections.Generic;

// The class holds all player messages (opened and unopened, read and unread) from the beginning of the game
// Messages can be visible in Tweeter app and Warrant messages
public class Backlog : List<BacklogMessage>
{
    public Backlog()
    {

    }

    // Player has access to backlog only then it has messages
    public bool IsUnlocked
    {
        get
        {
            return this.Count > 0;
        }
    }

    // Add a new message to the end of the backlog
    public int AddMessage(BacklogMessage message)
    {
        // Set new message id by adding 1 to id of the last message
        if (this.Count >= 1)
        {
            // The id is the last message's id plus one, and the first message gets 1. Ids only
            // stay increasing if messages are appended through this method.
            message.Id = this[this.Count - 1].Id + 1;
        }
        else
        {
            message.Id = 1;
        }

        this.Add(message);

        return message.Id;
    }

    // Update message progress
    public void SetMessageProgress(int messageId, BacklogItemProgress progress)
    {
        // Only the first message with the id is updated, and an unknown id changes nothing.
        for (int i = 0; i < this.Count; i++)
        {
            if (this[i].Id == messageId)
            {
                this[i].Progress = progress;
                break;
            }
        }
    }
}
