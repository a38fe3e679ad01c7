/*
 * Records which day-zero stages were reached; HasProgress is true if any was reached, and it is
 * not serialized.
 */
using System.Xml.Serialization;

[System.Serializable]
public class DayZeroProgress
{
    public bool ReachedInterrogation { get; set; }
    public bool ReachedInvestigation { get; set; }
    public bool ReachedAssault { get; set; }

    [XmlIgnore]
    public bool HasProgress { get { return ReachedInterrogation || ReachedInvestigation || ReachedAssault; } }
}
