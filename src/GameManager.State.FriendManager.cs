/*
 * Holds one Friend per FriendDatabase item. Initialize builds the list for a new game,
 * OnDeserialization rebinds each friend's data after loading, and InitializeNewDay reactivates all
 * of them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class FriendManager
{
    public FriendManager()
    {
        Friends = new List<Friend>();
    }

    public List<Friend> Friends { get; set; }

    /// <summary>
    /// Linear search by Id; returns the first match, or null if none matches.
    /// </summary>
    public Friend this[string id]
    {
        get
        {
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].Id == id)
                {
                    return Friends[i];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Counts only unlocked friends and skips locked ones: with friends [A locked, B unlocked, C
    /// unlocked], index 0 is B, 1 is C and 2 is null. Valid indexes run from 0 to ServiceCount - 1.
    /// </summary>
    public Friend this[int index]
    {
        get
        {
            int j = 0;
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].Unlocked)
                {
                    if (j == index)
                    {
                        return Friends[i];
                    }
                    j++;
                }
            }

            return null;
        }
    }

    [XmlIgnore]
    public int ServiceCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Friends.Count; i++)
            {
                if (Friends[i].Unlocked)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public void Initialize()
    {
        // Appends without clearing; calling it on a filled list adds a second Friend for each id.
        for (int i = 0; i < FriendDatabase.Instance.Items.Length; ++i)
        {
            Friend friend = new Friend(FriendDatabase.Instance.Items[i].Id);
            Friends.Add(friend);
        }
    }

    public void InitializeNewDay()
    {
        foreach (Friend friend in Friends)
        {
            friend.IsActive = true;
        }
    }

    public void OnDeserialization()
    {
        foreach (Friend friend in Friends)
        {
            friend.OnDeserialization();
            friend.IsActive = true;
        }
    }
}
