using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A clueslist contains all clue id's that have been found during the
/// investigation. Every cue is represented by a number between 1 and the number
/// of clues. Each clue corresponds to a witness like character that has
/// been found in the new neighborhood.
/// 
/// In order to get the name, description or story of a witness associated with a certain
/// clue a investigation id and the index of the witness are needed. 
/// 
/// For example: If the clues list contains the number 3 and the investigation id is
/// Broadway. Then the witness name would be BROADWAY_WITNESSNAME3
/// </summary>
[Serializable]
public class InvestigationClues : List<int>
{
    //Because the clueslist will be assosiated with one investigation
    //we can store it here. Only the numbers are serialized used the
    //xmlattributeoverrides so only a list of the numbers is stored in the xml
    //file.
    [NonSerialized]
    private string investigationId;

    /// <summary>
    /// Create an empty list. Needed for deserialization
    /// </summary>
    public InvestigationClues()
    {

    }

    public void Initialize(string investigationId)
    {
        this.investigationId = investigationId;
    }

    /// <summary>
    /// Get the name tag of a witnes
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetWitnessNameId(int index)
    {
        // index is a position in this list, while this[index] is the clue number appended to the
        // text id.
        return investigationId + "_WITNESSNAME" + this[index];
    }


    /// <summary>
    /// Get the description tag of a witness
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetWitnessDescriptionId(int index)
    {
        return investigationId + "_WITNESSDESC" + this[index];
    }

    /// <summary>
    /// Get the story tag of a witness
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetWitnessStoryId(int index)
    {
        return investigationId + "_WITNESSSTORY" + this[index];
    }

    /// <summary>
    /// Get the clue color of a certain clue.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Color GetClueColor(int index)
    {
        // Clue numbers start at 1, so they are shifted to index ClueColors from 0.
        return InvestigationDatabase.Instance.ClueColors[this[index]-1];
    }

    public bool AddRandomeClues(int count)
    {
        List<int> clues = new List<int>();
        // Collects clue numbers 1 to 5 not found yet. Five is the total number of clues.
        for (int i = 1; i <= 5; i++)
        {
            if (!Contains(i))
            {
                clues.Add(i);
            }
        }

        bool found = false;

        // Adds at most count clues. Returns false when all five are known or count is 0 or less.
        for (int i = 0; i < count && clues.Count > 0; i++)
        {
            Add(clues.PopItem());
            found = true;
        }

        return found;
    }
}
