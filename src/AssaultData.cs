/*
 * Assault entry loaded from JSON: the base class reads the shared call fields first, then the
 * optional deadline is read into Deadline.
 */
using System;
using LitJson;

[Serializable]
public class AssaultData : CallData
{
#pragma warning disable 0649
    // Deadline of this assault.
    public int Deadline;
#pragma warning restore 0649

    protected override void LoadFromJson(JsonData data)
    {
        base.LoadFromJson(data);

        data.TryGetValue("deadline", out Deadline);
    }
}
